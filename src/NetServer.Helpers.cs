// 追加ハンドラ: 上書き保存ToolStripMenuItem_Click, ファイルへ保存toolStripMenuItem_Click (名前を付けて保存 も同じ), プログラム全削除ToolStripMenuItem_Click
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using File_Read_Write;

namespace MILANOR
{
    public partial class NetServer : Form
    {
        // Command = No,Command_Name,x,y,Before_No,Next_No,Next_No2,Para
        private struct Command_Info
        {
            /// <summary>
            /// No is the slot index, and the other fields refer to slots by that number: Next_No
            /// holds the following slot, Next_No2 holds the branch target of an if command, and
            /// Before_No holds a comma-separated list of predecessor slots. All three are kept as
            /// strings and parsed with int.Parse wherever the graph is walked.
            /// </summary>
            public Int32 No;
            public string Command_Name;
            public Int32 x, y;
            public string Next_No;
            public string Before_No;
            public string Next_No2;
            /// <summary>
            /// Para is a comma-separated parameter string. Its first field is the mode number k,
            /// which Get_Com_Code adds to a base code; later fields are arguments.
            /// </summary>
            public string Para;
        }

        private delegate void DoActionCommandDelegate();

        /// <summary>保存ファイルの控え（終了時の比較用）</summary>
        private const string Save_Copy_Name = "savefile_server.sfnet";

        #region 描画サイズ・初期値

        /// <summary>
        /// With the activity-diagram view checked, MyFunction computes the box size from the
        /// command name and its parameters. Otherwise every command is drawn as a fixed 100×50 box.
        /// </summary>
        private int Get_graphic_Width(string ComN, string ComP)
        {
            if (アクティビティ図ToolStripMenuItem.Checked)
            {
                return MyFunction.Graphic_Width(ComN, ComP);
            }
            else
            {
                return 100;
            }
        }

        private int Get_graphic_Height(string ComN, string ComP)
        {
            if (アクティビティ図ToolStripMenuItem.Checked)
            {
                return MyFunction.Graphic_Height(ComN, ComP);
            }
            else
            {
                return 50;
            }
        }

        /// <summary>
        /// ドロップしたコマンドの設定値を初期化する。client_ip は自分のIPの上3桁を入れる。
        /// </summary>
        private string Get_DropPara(string DragNo)
        {
            if (DragNo == "77")
            {
                string[] IP = label13.Text.Split('.');
                return "0," + IP[0] + "." + IP[1] + "." + IP[2] + ".0,,0,0,0";
            }
            else if (DragNo == "53")
            {
                // Command 53 gets a four-digit "0000" in its second field. Every other command
                // gets six zero fields.
                return "0,0000,0,0,0,0";
            }
            return "0,0,0,0,0,0";
        }

        /// <summary>命令に対するアイコン番号（Get_ComNo と同じ番号）</summary>
        private string Get_AiconNo(string Com)
        {
            return Get_ComNo(Com).ToString();
        }

        #endregion

        #region プログラムのチェックと変換

        /// <summary>
        /// Each pair of names (plain and "m_" prefixed) is treated as the same kind of node when
        /// the flow graph is walked.
        /// </summary>
        private bool Is_Start(string n) { return n == "start" || n == "m_start"; }
        private bool Is_End(string n) { return n == "end" || n == "m_end"; }
        private bool Is_If(string n) { return n == "if" || n == "m_if"; }

        /// <summary>
        /// プログラムの正常かチェック（"0":正常 "-1":結ばれていない "-2":開始命令なし）
        /// 戻りフローがあれば BackFlowBool を立てる。
        /// </summary>
        private string Program_Check(int rNo)
        {
            // If_List is a FIFO queue of if slots whose Next_No2 branch still has to be walked.
            // End_List records every slot already visited on any path.
            List<string> If_List = new List<string>();
            List<string> End_List = new List<string>();
            int No1 = -1;

            //スタートNoを取得
            for (int i = 0; i < Max_Command_No; i++)
            {
                // If several start commands exist, the loop keeps the last one found. No1 is then
                // used directly as a slot index, so No must equal the slot's position.
                if (Is_Start(Com_Info[rNo, i].Command_Name))
                {
                    No1 = Com_Info[rNo, i].No;
                }
            }
            if (No1 == -1)
            {
                return "-2";
            }

            int Before_Check = 0;
            BackFlowBool = false;

            while (true)
            {
                // A non-end command with no successor makes the program disconnected and gives
                // "-1".
                if (string.IsNullOrEmpty(Com_Info[rNo, No1].Next_No) && !Is_End(Com_Info[rNo, No1].Command_Name))
                {
                    return "-1";
                }
                End_List.Add(No1.ToString());

                if (Is_End(Com_Info[rNo, No1].Command_Name))
                {
                    if (If_List.Count == 0)
                    {
                        return "0";
                    }
                    // When an end is reached, the walk resumes at the Next_No2 branch of the
                    // oldest pending if. The walk finishes with "0" only once no branches remain.
                    Before_Check = int.Parse(If_List[0]);
                    No1 = int.Parse(Com_Info[rNo, Before_Check].Next_No2);
                    If_List.RemoveAt(0);
                }
                else
                {
                    //if文の追加
                    if (Is_If(Com_Info[rNo, No1].Command_Name))
                    {
                        // An if without a false branch is also reported as disconnected.
                        if (string.IsNullOrEmpty(Com_Info[rNo, No1].Next_No2))
                        {
                            return "-1";
                        }
                        If_List.Add(No1.ToString());
                    }
                    // Before_Check remembers the slot the jump came from, so a revisit can be
                    // classified as a back edge.
                    Before_Check = No1;
                    No1 = int.Parse(Com_Info[rNo, No1].Next_No);
                }

                //通過済みの地点に到着した場合は、戻りフローか調べて次の分岐へ
                while (End_List.Contains(No1.ToString()))
                {
                    // Landing on a visited slot ends this path. Get_Searched decides whether the
                    // edge Before_Check → No1 points back to an ancestor, which marks a loop. The
                    // loop then pops further pending branches until it reaches an unvisited slot
                    // or none remain.
                    if (Get_Searched(rNo, Before_Check, No1))
                    {
                        BackFlowBool = true;
                    }
                    if (If_List.Count == 0)
                    {
                        return "0";
                    }
                    Before_Check = int.Parse(If_List[0]);
                    No1 = int.Parse(Com_Info[rNo, Before_Check].Next_No2);
                    If_List.RemoveAt(0);
                }
            }
        }

        /// <summary>
        /// 再帰関数を指定して数値を取得する。（NetClient と同じ）
        /// </summary>
        private bool Get_Searched(int rNo, int dNo, int NextNo)
        {
            // No_List is a breadth-first queue over predecessors, starting from dNo. The search
            // answers whether NextNo can be reached by walking Before_No links backward from dNo.
            List<string> No_List = new List<string>();
            int Now_No = dNo;
            No_List.Add(Now_No.ToString());

            int i = 0;
            while (true)
            {
                //無限ループ防止
                if (i > Max_Command_No)
                {
                    return true;
                }
                i++;

                if (!string.IsNullOrEmpty(Com_Info[rNo, Now_No].Before_No))
                {
                    string[] Before_No = Com_Info[rNo, Now_No].Before_No.Split(',');
                    foreach (string a in Before_No)
                    {
                        // Meeting dNo itself among predecessors means a cycle passes through dNo,
                        // which also counts as true.
                        if (a != dNo.ToString())
                        {
                            No_List.Add(a);
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
                // Reaching NextNo means the target lies upstream of dNo, so the jump goes
                // backward.
                if (NextNo == Now_No)
                {
                    return true;
                }
                // The current slot is dequeued. The search fails when the queue is empty, or when
                // slot 0 is dequeued, because the walk stops there.
                No_List.Remove(No_List[0]);

                if (No_List.Count == 0 || Now_No == 0)
                {
                    return false;
                }
                Now_No = int.Parse(No_List[0]);
            }
        }

        /// <summary>
        /// 1命令分のコード（コード、引数、"Y"=次、"N"=分岐先）。DoActionCommand の読み方に合わせる。
        /// </summary>
        private List<string> Get_Com_Code(int i)
        {
            string Name = Com_Info[0, i].Command_Name;
            // A null Para is treated as "0", so k is 0. Para must hold as many fields as the
            // chosen mode reads, or the indexing throws and Create_Data_List returns an empty
            // list.
            string[] Para = (Com_Info[0, i].Para ?? "0").Split(',');
            int k = int.Parse(Para[0]);
            List<string> L = new List<string>();

            // Each command becomes an opcode (a base number plus k), its arguments, then "Y"/"N"
            // placeholders. Create_Data_List later replaces those placeholders with jump
            // addresses.
            if (Name == "m_start") { L.Add("500"); }
            else if (Name == "start") { L.Add("300"); }
            else if (Name == "m_end") { L.Add("501"); return L; }
            else if (Name == "end") { L.Add("301"); return L; }
            else if (Name == "m_message")
            {
                L.Add((520 + k).ToString());
                if (k != 0) L.Add(Para[1]);
            }
            else if (Name == "m_pass") { L.Add("530"); L.Add(Para[1]); }
            else if (Name == "m_if")
            {
                L.Add((540 + k).ToString());
                // For example, m_if with k = 4 emits "544", Para[1], Para[2], "Y", "N". That is
                // five tokens. The listed modes take one argument and the rest take none.
                if (k == 4 || k == 5) { L.Add(Para[1]); L.Add(Para[2]); }
                else if ((k >= 8 && k <= 11) || k == 14 || k == 15 || k == 18 || k == 19) L.Add(Para[1]);
                L.Add("Y"); L.Add("N");
                return L;
            }
            else if (Name == "if") { L.Add((330 + k).ToString()); L.Add("Y"); L.Add("N"); return L; }
            else if (Name == "client")
            {
                // For example, client with k = 1 emits only "311" and "Y". Every other mode also
                // carries Para[1].
                L.Add((310 + k).ToString());
                if (k != 1) L.Add(Para[1]);
            }
            else if (Name == "client_g" || Name == "client_ip")
            {
                // client_g and client_ip share the layout but use bases 350 and 360. Mode 3 has no
                // arguments, and modes 0 and 2 have two.
                L.Add(((Name == "client_g" ? 350 : 360) + k).ToString());
                if (k != 3) L.Add(Para[1]);
                if (k == 0 || k == 2) L.Add(Para[2]);
            }
            else
            {
                // Unknown command names produce no tokens. They then take up no addresses and are
                // left out of the output.
                return L;
            }
            L.Add("Y");
            return L;
        }

        /// <summary>
        /// セットしたプログラムを DoActionCommand が読むリストに変換する。
        /// 飛び先はリスト内の番号（前にある命令のデータ数の合計）。
        /// </summary>
        private List<string> Create_Data_List()
        {
            List<string> Com_List = new List<string>();
            try
            {
                // Jikko_Address_List is rebuilt on each call. It gets one "address,slot" pair per
                // resolved jump.
                Jikko_Address_List.Clear();

                //プログラムの内容をチェック
                string My_St = Program_Check(0);
                if (My_St != "0")
                {
                    MessageBox.Show(My_St == "-2" ? "プログラム開始命令がありません。プログラムを確認して下さい。"
                        : "プログラムが正しく結ばれておりません。プログラムを確認して下さい。", "エラー", MessageBoxButtons.OK);
                    return Com_List;
                }

                //各命令の番地
                List<string>[] Code = new List<string>[Max_Command_No];
                // First pass: each slot's address is the running total of tokens before it. For
                // example, if slot 0 is start ("300","Y", two tokens), slot 1 begins at address 2.
                // Empty slots share the address of the next filled slot.
                int[] Address = new int[Max_Command_No];
                int Count_no = 0;
                for (int i = 0; i < Max_Command_No; i++)
                {
                    Address[i] = Count_no;
                    if (!string.IsNullOrEmpty(Com_Info[0, i].Command_Name))
                    {
                        Code[i] = Get_Com_Code(i);
                        Count_no += Code[i].Count;
                    }
                }

                // Second pass: tokens are written in slot order. Execution order comes only from
                // the resolved addresses, not from this order.
                for (int i = 0; i < Max_Command_No; i++)
                {
                    if (Code[i] == null) continue;
                    foreach (string a in Code[i])
                    {
                        if (a == "Y" || a == "N")
                        {
                            string Next = (a == "Y") ? Com_Info[0, i].Next_No : Com_Info[0, i].Next_No2;
                            if (string.IsNullOrEmpty(Next))
                            {
                                // A missing successor is written as address 0.
                                Com_List.Add("0");
                            }
                            else
                            {
                                int Get_Byte = Address[int.Parse(Next)];
                                Com_List.Add(Get_Byte.ToString());
                                Jikko_Address_List.Add(Get_Byte.ToString() + "," + Next);
                            }
                        }
                        else
                        {
                            Com_List.Add(a);
                        }
                    }
                }
                return Com_List;
            }
            catch
            {
                Com_List.Clear();
                return Com_List;
            }
        }

        /// <summary>
        /// コマンド実行ルートを検索（"命令名,ルーチン,No" を "-" でつなぐ。開始・終了命令は除く）
        /// </summary>
        private string Command_Connect(int rNo)
        {
            // The result is either a route string or an error code: "-1"/"-2" from Program_Check,
            // or "-5" when a loop was detected.
            string Check = Program_Check(rNo);
            if (Check != "0")
            {
                return Check;
            }
            if (BackFlowBool)
            {
                return "-5";
            }

            List<int> Done = new List<int>();
            Stack<int> Todo = new Stack<int>();
            string Re_Data = "";
            // A depth-first walk starts from slot 0, not from the located start command. Done
            // prevents revisiting merge points.
            Todo.Push(0);
            while (Todo.Count > 0)
            {
                int No1 = Todo.Pop();
                if (Done.Contains(No1) || string.IsNullOrEmpty(Com_Info[rNo, No1].Command_Name)) continue;
                Done.Add(No1);
                string Name = Com_Info[rNo, No1].Command_Name;
                if (!Is_Start(Name) && !Is_End(Name))
                {
                    // The output is entries like "client,0,3-if,0,5", with start and end nodes
                    // left out.
                    Re_Data += (Re_Data == "" ? "" : "-") + Name + "," + rNo + "," + No1;
                }
                // The false branch is pushed first, so the Next_No path is popped and listed
                // before it.
                if (Is_If(Name)) Todo.Push(int.Parse(Com_Info[rNo, No1].Next_No2));
                if (!string.IsNullOrEmpty(Com_Info[rNo, No1].Next_No)) Todo.Push(int.Parse(Com_Info[rNo, No1].Next_No));
            }
            return Re_Data;
        }

        #endregion

        #region ファイル保存・全削除

        private void プログラム全削除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // If there are no commands in any routine, the menu does nothing and no confirmation
            // is shown.
            if (Get_Com_Count() == 0)
            {
                return;
            }

            DialogResult dr = MessageBox.Show("プログラムを全て消去します。よろしいですか？", "情報", MessageBoxButtons.YesNo);
            if (dr == DialogResult.Yes)
            {
                Delete_Program();
            }
        }

        /// <summary>
        /// 全ルーチンの命令とセットしたプログラムを消去する。メッセージ通信では各リストも消去する。
        /// </summary>
        void Delete_Program()
        {
            for (int i = 0; i < Max_Routine; i = i + 1)
            {
                for (int j = 0; j < Max_Command_No; j = j + 1)
                {
                    // Each slot is reset to a default struct, which leaves Command_Name null.
                    // Every other method treats a null name as an empty slot.
                    Com_Info[i, j] = new Command_Info();
                }
            }
            Drop_Image_Dispose();

            // The parameter editor and combo box still refer to the selected command, so they are
            // disposed before the selection index is cleared.
            if (Delete_Compornent_No != -1) // パラメータ設定画面が開かれている場合
            {
                Dispose_Parameter();
                Dispose_Combo();
            }
            Copy_List.Clear();
            Undo_List.Clear();
            Repair_List.Clear();
            Command_List.Clear();
            // Only mode "3" has the ban, registration and terminal-name lists, matching what
            // Create_Save_List writes.
            if (_peopleCount == "3")
            {
                listView_kinsi.Items.Clear();
                listView_toroku.Items.Clear();
                listView1.Items.Clear();
            }
            Delete_Compornent_No = -1;
            Click_No.Clear();
            Re_Paint();

            // Routine 0 becomes active again and no image stays selected.
            Access_Routine = 0;
            Access_Image_No = -1;
            this.Text = Form_Title;
        }

        private void 上書き保存ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Without a current file name, saving falls through to the save-as dialog.
            if (Total_FileName != "")
            {
                try
                {
                    Create_Save_List(); // 保存する情報をリストへ転送
                    Save_File_update(Save_List);
                }
                catch (Exception)
                {
                    MessageBox.Show("ファイルの保存に失敗しました。", "エラー", MessageBoxButtons.OK);
                }
            }
            else
            {
                // PerformClick runs the save-as handler, which asks for a path and sets
                // Total_FileName.
                名前を付けて保存ToolStripMenuItem.PerformClick(); // 名前を付けて保存のクリックイベントを実行
            }
        }

        private void ファイルへ保存toolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Create_Save_List(); // 保存する情報をリストへ転送
                Save_File(Save_List);
            }
            catch (Exception)
            {
                MessageBox.Show("ファイルの保存に失敗しました。", "エラー", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Read_File が読む形: SERVER+モード、(3のみ) BAN/REGIST/NAME の各リスト、COMMAND と 5×40 行
        /// </summary>
        void Create_Save_List()
        {
            Save_List.Clear();
            // The first line is the mode, for example "SERVER3". The file always holds Max_Routine
            // × Max_Command_No command lines after "COMMAND", one per slot, including empty ones.
            Save_List.Add("SERVER" + _peopleCount);
            if (_peopleCount == "3")
            {
                Add_List_Lines("BAN", listView_kinsi);
                Add_List_Lines("REGIST", listView_toroku);
                Add_List_Lines("NAME", listView1);
            }
            Save_List.Add("COMMAND");
            for (int j = 0; j < Max_Routine; j = j + 1)
            {
                for (int i = 0; i < Max_Command_No; i = i + 1)
                {
                    if (string.IsNullOrEmpty(Com_Info[j, i].Command_Name))
                    {
                        // The empty-slot placeholder has the same eight '-'-separated fields as a
                        // filled line, with a zero number and zero coordinates.
                        Save_List.Add("0--0-0----");
                    }
                    else
                    {
                        // The fields are joined with '-' in the order number, name, x, y,
                        // Before_No, Next_No, Next_No2, Para. The comma-separated lists stay
                        // intact inside their own fields.
                        Save_List.Add(Com_Info[j, i].No.ToString() + "-" + Com_Info[j, i].Command_Name + "-" + Com_Info[j, i].x.ToString() + "-" + Com_Info[j, i].y.ToString() + "-" + Com_Info[j, i].Before_No + "-" + Com_Info[j, i].Next_No + "-" + Com_Info[j, i].Next_No2 + "-" + Com_Info[j, i].Para);
                    }
                }
            }
        }

        void Add_List_Lines(string Head, ListView List)
        {
            // A block is the header, one "name,ip" line per row (first two columns), then a Head +
            // "_END" line. Rows without a second column would throw here.
            Save_List.Add(Head);
            foreach (ListViewItem item in List.Items)
            {
                Save_List.Add(item.SubItems[0].Text + "," + item.SubItems[1].Text);
            }
            Save_List.Add(Head + "_END");
        }

        void Save_File(List<string> DataList)
        {
            try
            {
                saveFileDialog1.Filter = "ネットワークファイル(*.sfnet)|*.sfnet";
                saveFileDialog1.FileName = "";
                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The chosen path is given the "(ネット)" suffix, so "a.sfnet" becomes
                    // "a(ネット).sfnet". Replace affects every ".sfnet" in the path.
                    if (saveFileDialog1.FileName.IndexOf("(ネット).sfnet") == -1)
                    {
                        saveFileDialog1.FileName = saveFileDialog1.FileName.Replace(".sfnet", "(ネット).sfnet");
                    }
                    // Total_FileName is set before writing, so later overwrite-saves reuse this
                    // path.
                    Total_FileName = saveFileDialog1.FileName;
                    Save_File_update(DataList);
                }
            }
            catch (Exception)
            {
                MessageBox.Show("ファイルの書き込みに失敗しました。", "エラー");
            }
        }

        void Save_File_update(List<string> DataList)
        {
            try
            {
                string[] Arr = DataList.ToArray();
                File file = new File();
                // The same lines are written to the chosen path and to the copy in the base
                // folder. Check_SaveFile compares against that copy.
                file.File_Save(Arr, Total_FileName);
                file.File_Save(Arr, MyFunction.Base_Folder_Name() + Save_Copy_Name);
                this.Text = Form_Title + Total_FileName;
                // An undo entry "20=0" is recorded after each successful save, then
                // UndoList_Adjust is called.
                Undo_List.Add("20=0");
                UndoList_Adjust();
            }
            catch (Exception)
            {
                MessageBox.Show("ファイルの書き込みに失敗しました。", "エラー");
            }
        }

        /// <summary>
        /// 控えのファイルがあり、savelist と行ごとに一致すれば true
        /// </summary>
        bool Check_SaveFile(List<string> savelist)
        {
            string filename = MyFunction.Base_Folder_Name() + Save_Copy_Name;
            if (System.IO.File.Exists(filename) == false)
            {
                return false;
            }
            // The copy is read back with Encoding.Default. Any difference in line count or in any
            // single line means the program has changed since the last save.
            string[] strArr = System.IO.File.ReadAllLines(filename, Encoding.Default);
            if (strArr.Length != savelist.Count)
            {
                return false;
            }
            for (int i = 0; i < strArr.Length; i++)
            {
                if (strArr[i] != savelist[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 指定した文字列と一致する行の番号を返す(無い場合は-1)
        /// </summary>
        private int Get_FileData_No(string[] Data, string St)
        {
            for (int i = 0; i < Data.Length; i++)
            {
                // The index of the first exact match is returned.
                if (Data[i] == St)
                {
                    return i;
                }
            }
            return -1;
        }

        private int Get_Com_Count()
        {
            int count_no = 0;
            for (int Num = 0; Num < Max_Routine; Num++)
            {
                for (int No = 0; No < Max_Command_No; No++)
                {
                    // Slots in every routine are counted, not only the routine being shown.
                    if (string.IsNullOrEmpty(Com_Info[Num, No].Command_Name) == false)
                    {
                        count_no = count_no + 1;
                    }
                }
            }
            return count_no;
        }

        /// <summary>
        /// プログラム画面を切り取り Report/Server.jpg に保存する（命令がなければ作らない）
        /// </summary>
        private void Save_Picture()
        {
            MyFunction.Report_Folder_Create();
            string ReportPath = MyFunction.Base_Folder_Name() + "Report/Server.jpg";
            try
            {
                // The previous image is removed first, ignoring errors. An empty program therefore
                // leaves no Server.jpg at all.
                if (System.IO.File.Exists(ReportPath)) System.IO.File.Delete(ReportPath);
            }
            catch { }

            // This computes the bounding box of the top-left corners of routine 0's commands only.
            // maxX stays -1 when routine 0 is empty.
            int minX = int.MaxValue, minY = int.MaxValue, maxX = -1, maxY = -1;
            for (int No = 0; No < Max_Command_No; No++)
            {
                if (string.IsNullOrEmpty(Com_Info[0, No].Command_Name) == false)
                {
                    minX = Math.Min(minX, Com_Info[0, No].x); maxX = Math.Max(maxX, Com_Info[0, No].x);
                    minY = Math.Min(minY, Com_Info[0, No].y); maxY = Math.Max(maxY, Com_Info[0, No].y);
                }
            }
            if (maxX == -1)
            {
                return;
            }

            Bitmap bp = new Bitmap(DropPanel.Width, DropPanel.Height);
            DropPanel.DrawToBitmap(bp, new Rectangle(0, 0, DropPanel.Width, DropPanel.Height));
            // The panel is captured, then MyFunction.Draw_Blocks draws the blocks onto the bitmap.
            MyFunction.Draw_Blocks(bp, DropPanel);

            // 周囲に22ピクセルの余白を付け、パネルの中に収める
            if (minX >= 22) minX = minX - 22;
            // The right and bottom edges add one box size plus a 22-pixel margin, clamped to the
            // panel. A left or top edge under 22 keeps its value instead of going negative. For
            // example, minX = 10 stays 10, and maxX = 300 with width 100 gives 422 unless the
            // panel is narrower.
            maxX = Math.Min(maxX + graphic_width + 22, DropPanel.Width);
            if (minY >= 22) minY = minY - 22;
            maxY = Math.Min(maxY + graphic_height + 22, DropPanel.Height);

            // Cropping into a 24-bit format drops any alpha channel before the image is saved as
            // JPEG.
            Bitmap cut = bp.Clone(new Rectangle(minX, minY, maxX - minX, maxY - minY), System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            cut.Save(ReportPath, System.Drawing.Imaging.ImageFormat.Jpeg);
            cut.Dispose();
            bp.Dispose();
        }

        #endregion

        #region 時刻・端末リスト

        private string Get_Time()
        {
            return MyFunction.Get_Time();
        }

        private string Get_Day()
        {
            return (DateTime.Now.ToString("yyyy/MM/dd"));
        }

        /// <summary>サーバーが作るデータの時刻（クライアントと同じ形で、削除のキーになる）</summary>
        private string Get_Time1()
        {
            // This gives the same value as Get_Time. Per its summary, the result serves as the key
            // used for deletion.
            return MyFunction.Get_Time();
        }

        /// <summary>端末リストに登録された名前（無い場合は""）</summary>
        private string Check_IP_Entry(string ip)
        {
            // Rows are matched on the IP column (second), and the name column (first) of the first
            // match is returned.
            foreach (ListViewItem item in listView1.Items)
            {
                if (item.SubItems[1].Text == ip)
                {
                    return item.SubItems[0].Text;
                }
            }
            return "";
        }

        /// <summary>端末リストに無いIPなら名前と一緒に登録する</summary>
        private void Check_IP_add(string ip, string name)
        {
            // An IP already listed is not added again, even if the name differs.
            foreach (ListViewItem item in listView1.Items)
            {
                if (item.SubItems[1].Text == ip)
                {
                    return;
                }
            }
            listView1.Items.Add(new ListViewItem(new string[] { name, ip }));
        }

        private bool CheckIPAddress(string ip)
        {
            int dotcount = ip.Length - ip.Replace(".", "").Length;
            if (dotcount != 3)
            {
                return false;
            }

            string[] ip_array = ip.Split('.');

            foreach (string txt in ip_array)
            {
                try
                {
                    // An empty or non-numeric part, as in "1..2.3", fails parsing and the address
                    // is rejected.
                    int.Parse(txt);
                }
                catch
                {
                    return false;
                }

                if (Int32.Parse(txt) < 0 || Int32.Parse(txt) > 255)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// ログファイル(ip.sflog)で時刻が key の行の、メッセージの no 番目を St に書き換える
        /// </summary>
        private void change_File_Data(string ip, string key, int no, string St)
        {
            try
            {
                string path = log_path_St + "/" + ip.Replace(".", "") + ".sflog";
                Encoding enc = Encoding.GetEncoding("shift_jis");
                string[] lines = System.IO.File.ReadAllLines(path, enc);
                for (int i = 0; i < lines.Length; i++)
                {
                    string[] sp = lines[i].Split(',');
                    // Field 1 is the time key and field 8 is a '/'-separated message list. The
                    // no-th message is replaced, and field 8 is written back into the line.
                    if (sp.Length > 8 && sp[1] == key)
                    {
                        lines[i] = MyFunction.change_Array_Data(lines[i], ',', 8, MyFunction.change_Array_Data(sp[8], '/', no, St));
                        // Only the first matching line is changed. The whole file is rewritten in
                        // Shift_JIS, and any I/O error is silently ignored.
                        System.IO.File.WriteAllLines(path, lines, enc);
                        break;
                    }
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
