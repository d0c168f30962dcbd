/*
 * Turns the flowchart program held in Com_Info (indexed by routine, then command number) into the
 * text lists that are saved or sent, and supports the editor screen around it. Program_Check walks
 * routine rNo from its start node to check branches and loops, and it sets the shared BackFlowBool
 * flag. Command_Connect calls Program_Check first, then flattens the graph into "-"-separated
 * "name,routine,no" tokens with else/endif markers, which Connect_Routine and Create_Share_List
 * turn into START/END framed lines. Create_Data_List and Create_Data_List_recieve instead emit
 * numeric codes, arguments and jump addresses for routines 0 and 1, logging addresses in
 * Jikko_Address_List, which only the first one clears. The remaining methods pick files, draw tabs
 * and connector lines, map colors to number strings and fill in default parameters for dropped
 * icons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace MILANOR
{

    public partial class NetClient : Form
    {
        /// <summary>
        /// プログラム参照ボタンがクリックされたとき。
        /// [参照]ダイアログを表示する。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Para_Button0_click(object sender, EventArgs e)
        {
            // [ファイルを開く]ダイアログのフィルタを設定する 
            openFileDialog1.FileName = "";
            // The filter only narrows what the dialog lists; a name typed by hand can still have
            // another extension, which the check below catches.
            openFileDialog1.Filter =
                "SF-16ファイル(*.sf16)|*.sf16";

            // [ファイルを開く]ダイアログを表示する 
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                //拡張子の確認
                if (Path.GetExtension(openFileDialog1.FileName).ToLower() != ".sf16")
                {
                    // Shown when the extension is not .sf16; ToLower makes the test
                    // case-insensitive, so a name ending in .SF16 passes.
                    MessageBox.Show("指定したファイルを選択する事が出来ません。ファイル名を確認して下さい。",
                        "エラー",
                        MessageBoxButtons.OK);
                }
                else
                {
                    //プログラムを送信しているかチェック
                    string[] Data = System.IO.File.ReadAllLines(openFileDialog1.FileName, Encoding.Default);
                    // A file is accepted only if one of its lines is exactly "SEND", with no
                    // trimming or case folding; the file is read with Encoding.Default, and only
                    // its path is kept, not its contents.
                    for (int i = 0; i < Data.Length; i++)
                    {
                        if (Data[i] == "SEND")
                        {
                            // The path goes into the first parameter box, and the first matching
                            // line ends the method with no further message.
                            Para_Edit[0].Text = openFileDialog1.FileName;
                            return;
                        }
                    }
                    // Reached when no line equals "SEND", which includes an empty file.
                    MessageBox.Show("指定したファイルを選択する事が出来ません。プログラム内容を確認して下さい。" 
                        + Environment.NewLine + "(プログラム内容が間違っているか旧バージョンのソフトで保存されています。)" ,
                        "エラー",
                        MessageBoxButtons.OK);
                }
            }
        }

        /// <summary>
        /// [TabPages] の各タブを描画します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TabControl1_DrawItem(object sender, DrawItemEventArgs e)
        {
            // タブコントロールの参照を取得
            TabControl tab = (TabControl)sender;
            //タブページのテキストを取得
            string txt = tab.TabPages[e.Index].Text;

            //背景と文字色
            Brush my_Char;
            Brush my_Back;

            //選択されているタブの判定
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                // The selected tab gets a PeachPuff background and the others white; the text is
                // black in both cases.
                my_Char = Brushes.Black;
                my_Back = Brushes.PeachPuff;
            }
            else
            {
                my_Char = Brushes.Black;
                my_Back = Brushes.White;
            }
            //StringFormatを作成
            StringFormat sf = new StringFormat();
            //中央に表示する
            sf.Alignment = StringAlignment.Center;
            // Both alignments are centred, so the text sits in the middle of e.Bounds horizontally
            // and vertically.
            sf.LineAlignment = StringAlignment.Center;

            //背景を描く
            e.Graphics.FillRectangle(my_Back, e.Bounds);

            //DrawStringで文字を描く
            e.Graphics.DrawString(txt, e.Font, my_Char, e.Bounds, sf);
            // Only the StringFormat is disposed; the Brushes values are shared stock brushes, and
            // disposing them would break later drawing.
            sf.Dispose();
        }

        /// <summary>
        /// No に対応した Brushes を返す
        /// </summary>
        /// <param name="No"></param>
        public static Brush Get_Font_Color(string No)
        {
            // Maps the strings "0" to "6" to seven fixed brushes and anything else, including "7",
            // null or "", to black; this reverses Get_ColorNo, so the "3" it returns for a yellow
            // panel gives back Brushes.Yellow.
            if (No=="0")
            {
                return Brushes.Red;
            }
            else if (No=="1")
            {
                return Brushes.Lime;
            }
            else if (No == "2")
            {
                return Brushes.Blue;
            }
            else if (No == "3")
            {
                return Brushes.Yellow;
            }
            else if (No == "4")
            {
                return Brushes.Fuchsia;
            }
            else if (No == "5")
            {
                return Brushes.Aqua;
            }
            else if (No == "6")
            {
                return Brushes.White;
            }
            else
            {
                return Brushes.Black;
            }
        }

        /// <summary>
        /// カラーNoで対応した数字を返す
        /// </summary>
        /// <returns></returns>
        private string Get_ColorNo()
        {
            //プログラム内容の取得
            Control[] control_Obj = this.Controls.Find("Color_Panel", true);
            // Controls.Find with true searches every nested child control by name; if no control
            // named Color_Panel exists, the method falls back to "0".
            if (control_Obj.Length>0)
            {
                Panel obj = control_Obj[0] as Panel;
                //選択しているカラーを取得
                Color my_Color = obj.BackColor;
                // Color equality compares how a color was made as well as its ARGB value, so this
                // chain matches the named colors copied in by Color_Disp_Click; a panel color with
                // the same value built through FromArgb falls through to "7".
                if(my_Color== Color.Red)
                {
                    return "0";
                }
                else if (my_Color == Color.Lime)
                {
                    return "1";
                }
                else if (my_Color == Color.Blue)
                {
                    return "2";
                }
                else if (my_Color == Color.Yellow)
                {
                    return "3";
                }
                else if (my_Color == Color.Fuchsia)
                {
                    return "4";
                }
                else if (my_Color == Color.Aqua)
                {
                    return "5";
                }
                else if (my_Color == Color.White)
                {
                    return "6";
                }
                else
                {
                    // Any color outside the seven listed ones becomes "7", which Get_Font_Color
                    // draws as black.
                    return "7";
                }
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// ユーザーが自由に色を選択します。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Color_Disp_Click(object sender, EventArgs e)
        {
            // The clicked swatch's color becomes the current selection that Get_ColorNo reads;
            // sender must be a Panel, or the cast yields null and the property access throws.
            Color_Panel.BackColor = (sender as Panel).BackColor;
        }

        /// <summary>
        /// リストの整理
        /// </summary>
        private void UndoList_Adjust()
        {
            // Drops the oldest entry when the list holds more than ten. Only one entry goes per
            // call, so calling this after each single push keeps the list at ten: 11 entries
            // become 10.
            if (Undo_List.Count > 10)
            {
                Undo_List.RemoveAt(0);
            }
            // Repair_List is emptied on every call, whether or not anything was trimmed.
            Repair_List.Clear();
        }

        /// <summary>
        /// ルーチン送信確認
        /// </summary>
        /// <returns></returns>
        private string Connect_Routine()
        {
            //プログラムの正常かチェック
            string Check = Command_Connect(0);

            //プログラムの正常かチェック
            if (Check == "-1" || 
                Check == "-2" || 
                Check == "-3" || 
                Check == "-4" || 
                Check == "-5" || 
                Check == "-6")
            {
                // Error codes from Command_Connect and Program_Check are passed through unchanged
                // so that callers can test for them.
                return Check;
            }
            else if (Check != "")
            {
                //送信用のプログラムを作成
                string Send_Program = "";
                // Rebuilds the program without tokens whose name is exactly "routine" and repeats
                // while any kept token still contains that word; for example,
                // "a,0,1-routine,0,3-b,0,4" becomes "a,0,1-b,0,4", and the loop ends because no
                // kept token contains "routine".
                while (true)
                {
                    if (Check == "")
                    {
                        break;
                    }
                    string[] t = Check.Split('-');
                    foreach (string a in t)
                    {
                        string[] b = a.Split(',');
                        // The separator is added only for an entry that is kept, so a dropped
                        // routine entry leaves no empty "-" slot.
                        if (Send_Program != "" && b[0] != "routine")
                        {
                            Send_Program += "-";
                        }
                        if (b[0] != "routine")
                        {
                            Send_Program += a;
                        }
                    }
                    // The kept tokens are scanned again: the first one containing "routine"
                    // anywhere sets Check for another pass; otherwise Check ends up empty and the
                    // loop above stops.
                    string[] q = Send_Program.Split('-');
                    //ルーチン呼び出しがもうない場合はプログラムを取得して終了
                    foreach (string a in q)
                    {
                        if (a.IndexOf("routine") != -1)
                        {
                            Check = Send_Program;
                            break;
                        }
                        else
                        {
                            Check = "";
                        }
                    }
                }
                return Send_Program;
            }
            // Reached only when Command_Connect returned an empty string, which is returned as it
            // is.
            return Check;
        }

        /// <summary>
        /// 送信及び保存用リスト作成
        /// </summary>
        /// <returns></returns>
        private List<string> Create_Share_List()
        {
            //プログラム用の変数
            textBox1.Clear();
            // textBox1 is cleared first, so an error result leaves it empty.
            List<string> Re_Data_List = new List<string>();

            //プログラム内容の取得
            string My_Data = Connect_Routine();

            //プログラムの正常かチェック
            if (My_Data == "-1" || 
                My_Data == "-2" || 
                My_Data == "-3" || 
                My_Data == "-4" || 
                My_Data == "-5" || 
                My_Data == "-6")
            {
                // On an error code the list is returned empty, with no START or END lines, and
                // textBox1 stays cleared.
                return Re_Data_List;
            }
            // A successful result is framed by START and END lines around one line per kept
            // command.
            Re_Data_List.Add("START");
            string[] TextData = My_Data.Split('-');
            foreach (string a in TextData)
            {
                //,で分割
                string[] ComData = a.Split(',');
                // Start and end nodes, including their m_ variants, produce no line of their own;
                // START and END stand for them.
                if (ComData[0] != "start" &&
                    ComData[0] != "end" &&
                    ComData[0] != "m_start_s" &&
                    ComData[0] != "m_end_s" &&
                    ComData[0] != "m_start_r" &&
                    ComData[0] != "m_end_r")
                {
                    //コマンドNoを取得
                    string ComNo = Get_AiconNo(ComData[0]);
                    // Codes "88" and "89" get six zero parameters. Every other token looks up the
                    // Para of Com_Info at the routine and number carried in its second and third
                    // fields. The else and endif markers from Command_Connect have a non-numeric
                    // second field, so int.Parse would throw for them unless Get_AiconNo maps them
                    // to 88 or 89.
                    if (ComNo == "88" || ComNo == "89")
                    {
                        ComNo += ",0,0,0,0,0,0";
                    }
                    else
                    {
                        // For a token "x,0,7" whose icon number is N, the line becomes N, a comma,
                        // then Com_Info[0, 7].Para.
                        ComNo += "," + Com_Info[int.Parse(ComData[1]), int.Parse(ComData[2])].Para;
                    }
                    Re_Data_List.Add(ComNo);
                }
            }
            Re_Data_List.Add("END");

            //表示用のデータを作成
            textBox1.Text = "";
            // The same lines are echoed into textBox1, one per line, for display.
            foreach (string a in Re_Data_List)
            {
                textBox1.AppendText(a + Environment.NewLine);
            }

            return Re_Data_List;
        }

        /// <summary>
        /// コマンド実行ルートを検索
        /// </summary>
        private string Command_Connect(int rNo)
        {
            //プログラム用の変数
            List<string> if_List = new List<string>();
            // TempData collects one else branch at a time before it is spliced into Re_Data.
            string TempData = "";
            // Re_Data holds the flattened program as "-"-separated "name,routine,no" tokens, later
            // joined by "else,kind," and "endif,kind," markers whose third field is empty.
            string Re_Data = "";
            // Line_Num is the depth stored with each pending if: 0 for ifs on the main path, and
            // one more than the parent's value for ifs found inside an else branch.
            int Line_Num = 0;
            // if_Num persists across all pending ifs and, together with the stored depth, decides
            // how many trailing endif markers a new else branch is placed inside.
            int if_Num = 0;

            //プログラム内容の取得
            string Check = Program_Check(rNo);

            //プログラムのエラーチェック
            if (Check != "0")
            {
                // Validation errors "-1", "-2" or "-3" from Program_Check are returned unchanged.
                return Check;
            }

            //戻りフローがあるかチェック
            if (BackFlowBool)
            {
                // BackFlowBool is set by the Program_Check call just above, so this check must
                // follow it; a flow that runs back to an earlier node is reported as "-5".
                return "-5";
            }

            int No1=-1;

            //スタートNoを取得
            for (int i = 0; i < Max_Command_No; i++)
            {
                if (Com_Info[rNo, i].Command_Name == "start" ||
                    Com_Info[rNo, i].Command_Name == "m_start_s" ||
                    Com_Info[rNo, i].Command_Name == "m_start_r")
                {
                    // The scan does not stop at the first hit, so if several start nodes exist,
                    // the last one in index order is used; its No is then used as the index into
                    // Com_Info.
                    No1 = Com_Info[rNo, i].No;
                }
            }
            //Start入力がない場合はここでエラー表示
            if (No1 == -1)
            {
                return "-2";
            }

            //プログラムの変換
            while (true)
            {
                //プログラムの終わりかチェックして終了
                if (string.IsNullOrEmpty(Com_Info[rNo, No1].Command_Name))
                {
                    // The main walk follows Next_No only and ends on an empty slot or on a node
                    // with no Next_No; else branches are recorded in if_List and handled
                    // afterwards.
                    break;
                }

                //順番にプログラムに登録
                if (Re_Data != "")
                {
                    Re_Data += "-";
                }
                // Each node becomes a token such as "a,0,3": name, routine, node number.
                Re_Data += Com_Info[rNo, No1].Command_Name 
                         + "," + rNo.ToString() 
                         + "," + Com_Info[rNo, No1].No.ToString();

                //次のプログラムがあるかチェック
                if (string.IsNullOrEmpty(Com_Info[rNo, No1].Next_No))
                {
                    break;
                }
                else
                {
                    // No1 now points at the next node. The if test below looks at that node before
                    // it is appended on the next pass, so the start node itself is never queued as
                    // an if.
                    No1 = int.Parse(Com_Info[rNo, No1].Next_No);
                }

                //if文の追加
                if (Com_Info[rNo, No1].Command_Name == "if" ||
                    Com_Info[rNo, No1].Command_Name == "m_if_s" ||
                    Com_Info[rNo, No1].Command_Name == "m_if_r")
                {
                    // A pending entry is "Next_No2,kind,Line_Num". The kind is "cds" for an if
                    // whose first parameter is "0" or "1", "temp" for other ifs, and "mess" for
                    // m_if_s and m_if_r; for example, an if with Para "1,..." and Next_No2 "8" on
                    // the main path adds "8,cds,0".
                    string[] Para = Com_Info[rNo, No1].Para.Split(',');
                    if (Com_Info[rNo, No1].Command_Name == "if")
                    {
                        if (Para[0] == "0" || Para[0] == "1")
                        {
                            if_List.Add(Com_Info[rNo, No1].Next_No2 + ",cds," + Line_Num.ToString());
                        }
                        else
                        {
                            if_List.Add(Com_Info[rNo, No1].Next_No2 + ",temp," + Line_Num.ToString());
                        }
                    }
                    else
                    {
                        if_List.Add(Com_Info[rNo, No1].Next_No2 + ",mess," + Line_Num.ToString());
                    }
                }
            }

            //リストがのこっているならチェック
            while (if_List.Count > 0)
            {
                //一番最後のプログラムを取得
                string if_Now = if_List[if_List.Count - 1];
                // Entries are taken last in, first out, so the if found last is handled first,
                // including ifs pushed while an earlier else branch was walked.
                if_List.Remove(if_Now);
                string[] if_Now_Data = if_Now.Split(',');
                // Ifs found inside this else branch get a depth one greater than this if's.
                Line_Num = int.Parse(if_Now_Data[2]) + 1;

                //次のプログラムが無い場合はとりあえずここでエラー
                if (if_Now_Data[0] == "")
                {
                    // An if with no else target cannot be flattened and yields "-4".
                    return "-4";
                }
                if (if_Now_Data[1] == "cds")
                {
                    TempData = "else,cds,";
                }
                else if (if_Now_Data[1] == "temp")
                {
                    TempData = "else,temp,";
                }
                else
                {
                    TempData = "else,mess,";
                }

                // The else target's No is used as the node index from here on.
                No1 = Com_Info[rNo, int.Parse(if_Now_Data[0])].No;

                //No2が 最終 又は 現在のエンドDATAと同じならそのまま追加
                if (Com_Info[rNo, No1].Command_Name == "end" ||
                    Com_Info[rNo, No1].Command_Name == "m_end_s" ||
                    Com_Info[rNo, No1].Command_Name == "m_end_r" ||
                    Check_All_Data(Re_Data, Com_Info[rNo, No1].No.ToString()))
                {
                    // Empty else case: the else target is an end node or is already in Re_Data, so
                    // "else,kind,-endif,kind," goes directly in front of that node's token.
                    if (if_Now_Data[1] == "cds")
                    {
                        TempData += "-endif,cds,";
                    }
                    else if (if_Now_Data[1] == "temp")
                    {
                        TempData += "-endif,temp,";
                    }
                    else
                    {
                        TempData += "-endif,mess,";
                    }
                    // i is the join node's token with a leading "-" to anchor the match. With
                    // Re_Data "start,0,0-if,0,2-a,0,3-end,0,9" and else target 9, the result is
                    // "start,0,0-if,0,2-a,0,3-else,cds,-endif,cds,-end,0,9".
                    string i = "-" + Com_Info[rNo, No1].Command_Name
                                  + "," + rNo.ToString() 
                                  + "," + No1.ToString();

                    //-が始めに付いているか
                    if (i.Substring(0, 1) == "-")
                    {
                        TempData = "-" + TempData + i;
                    }
                    else
                    {
                        TempData += i;
                    }
                    // Splices the else branch in front of the join command by replacing the whole
                    // token "-name,rNo,No" in Re_Data, followed by "-" or the end, so a longer
                    // number (for example "-end,0,12" for "-end,0,1") is left as it is.
                    Re_Data = (Re_Data + "-").Replace(i + "-", TempData + "-");
                    // Removes the "-" that was appended before the replace.
                    Re_Data = Re_Data.Remove(Re_Data.Length - 1);
                }
                else
                {
                    // Walks the else branch along Next_No, appending tokens to TempData and
                    // queuing nested ifs, until a node's Next_No is already present in Re_Data,
                    // which is where the branch rejoins.
                    while (true)
                    {
                        //if文の追加
                        if (Com_Info[rNo, No1].Command_Name == "if" ||
                            Com_Info[rNo, No1].Command_Name == "m_if_s" ||
                            Com_Info[rNo, No1].Command_Name == "m_if_r")
                        {
                            // Nested ifs are queued with the same kinds as on the main path, using
                            // this branch's depth.
                            string[] Para = Com_Info[rNo, No1].Para.Split(',');
                            if (Com_Info[rNo, No1].Command_Name == "if")
                            {
                                if (Para[0] == "0" || Para[0] == "1")
                                {
                                    if_List.Add(Com_Info[rNo, No1].Next_No2 + ",cds," + Line_Num.ToString());
                                }
                                else
                                {
                                    if_List.Add(Com_Info[rNo, No1].Next_No2 + ",temp," + Line_Num.ToString());
                                }
                            }
                            else
                            {
                                if_List.Add(Com_Info[rNo, No1].Next_No2 + ",mess," + Line_Num.ToString());
                            }
                        }

                        // TempData starts as "else,kind,", so every branch token gets a "-" before
                        // it.
                        if (TempData != "")
                        {
                            TempData += "-";
                        }
                        TempData += Com_Info[rNo, No1].Command_Name 
                                    + "," + rNo.ToString() 
                                    + "," + Com_Info[rNo, No1].No.ToString();

                        //if endDATAの作成
                        int OldEnd = 0;
                        int NewEnd = 0;
                        //次のコマンドが登録済みならendifをセットして終了
                        if (Check_All_Data(Re_Data, Com_Info[rNo, No1].Next_No))
                        {
                            if (if_Now_Data[1] == "cds")
                            {
                                TempData += "-endif,cds,";
                            }
                            else if (if_Now_Data[1] == "temp")
                            {
                                TempData += "-endif,temp,";
                            }
                            else
                            {
                                TempData += "-endif,mess,";
                            }
                            // OldEnd is the number of the rejoin node.
                            OldEnd = int.Parse(Com_Info[rNo, No1].Next_No);

                            //座標保存
                            string[] Data_Buffer = Re_Data.Split('-');
                            // NewEnd becomes the position of the last token in Re_Data that
                            // carries OldEnd's number; markers have an empty number field and
                            // never match.
                            for (int i = 0; i < Data_Buffer.Length; i++)
                            {
                                string[] Data_Com = Data_Buffer[i].Split(',');
                                //座標が同じNoならこの座標を保存
                                if (Data_Com[2] == OldEnd.ToString())
                                {
                                    NewEnd = i;
                                }
                            }

                            string Change_Send_List_Buffer = "";
                            int Change_Send_List_Num = 0;

                            // Scans backward from the token just before the rejoin node and
                            // collects the run of endif markers there. The new branch is later
                            // inserted in front of the collected markers, so it ends up inside
                            // those ifs. Collection stops at the first non-endif token, or at an
                            // endif once the number collected equals this if's depth minus if_Num.
                            for (int i = NewEnd - 1; i >= 0; i--)
                            {
                                // Re_Data is split again on every step, although it does not
                                // change inside this loop.
                                string[] Re_Data_Split = Re_Data.Split('-');
                                string TempData2 = Re_Data_Split[i];
                                if (Re_Data_Split[i].IndexOf("endif,") != -1)
                                {
                                    if (int.Parse(if_Now_Data[2]) - if_Num == Change_Send_List_Num)
                                    {
                                        Change_Send_List_Buffer += "-";
                                        break;
                                    }
                                    else
                                    {
                                        Change_Send_List_Buffer = "-" + TempData2 + Change_Send_List_Buffer;
                                        Change_Send_List_Num++;
                                    }
                                }
                                else
                                {
                                    // If the token right before the rejoin node is not an endif,
                                    // this if's depth is stored in if_Num for later pending ifs.
                                    if (i == NewEnd - 1)
                                    {
                                        if_Num = int.Parse(if_Now_Data[2]);
                                    }
                                    // The trailing "-" becomes the separator in front of the
                                    // rejoin node's token.
                                    Change_Send_List_Buffer += "-";
                                    break;
                                }
                            }
                            // Replace_Data is the collected endif run plus the rejoin token, for
                            // example "-endif,cds,-join,0,12", or just "-join,0,12" when nothing
                            // was collected; it is the text in Re_Data that the new branch goes in
                            // front of.
                            string Replace_Data = Change_Send_List_Buffer 
                                       + Com_Info[rNo, OldEnd].Command_Name
                                       + "," + rNo.ToString() 
                                       + "," + Com_Info[rNo, No1].Next_No;

                            //-が始めに付いているか
                            if (Replace_Data.StartsWith("-"))
                            {
                                // TempData becomes "-else,kind,-...-endif,kind," followed by
                                // Replace_Data, so replacing Replace_Data with it inserts the
                                // branch and keeps the original text after it.
                                TempData = "-" + TempData + Replace_Data;
                            }
                            else
                            {
                                TempData += Replace_Data;
                            }

                            // String.Replace changes every occurrence of Replace_Data in Re_Data,
                            // not only the one at NewEnd.
                            Re_Data = Re_Data.Replace(Replace_Data, TempData);
                            break;
                        }
                        else
                        {
                            //NEXTが無い(プログラムのエラー)
                            if (string.IsNullOrEmpty(Com_Info[rNo, No1].Next_No))
                            {
                                // A branch that stops before reaching an already placed node
                                // cannot be rejoined and yields "-4".
                                return "-4";
                            }
                            //次のプログラムNoを取得
                            No1 = int.Parse(Com_Info[rNo, No1].Next_No);
                        }
                    }
                }
            }

            //プログラムの変換
            string[] TempData1 = Re_Data.Split('-');
            string MyData = "";
            // The first and last tokens are dropped and the rest rejoined with "-":
            // "start,0,0-a,0,3-end,0,9" becomes "a,0,3", and a result of one or two tokens becomes
            // an empty string.
            for (int i = 1; i < TempData1.Length - 1; i++)
            {
                MyData += TempData1[i];
                if (i != TempData1.Length - 2)
                {
                    MyData += "-";
                }
            }

            //結果を返す
            return MyData;
        }

        /// <summary>
        /// 指定したコマンドがあるかチェック
        /// </summary>
        /// <param name="Data"></param>
        /// <param name="Check_St"></param>
        /// <returns></returns>
        private bool Check_All_Data(string Data, string Check_St)
        {
            //-で分割
            string[] Data_Buffer = Data.Split('-');
            // Returns true as soon as any "-"-separated token has Check_St as its third comma
            // field; name and routine are ignored, so "x,1,5" matches "5".
            foreach (string a in Data_Buffer)
            {
                string[] Data_Com = a.Split(',');
                // Every token needs at least three comma fields, or this index throws; an empty
                // Data splits into one empty token and throws too.
                if (Data_Com[2] == Check_St)
                {
                    return true;
                }
            }

            //戻りが無い場合はfalse
            return false;
        }

        /// <summary>
        /// プログラムの正常かチェック
        /// </summary>
        private string Program_Check(int rNo)
        {
            //プログラム用の変数
            List<string> If_List = new List<string>();
            // End_List records every node already visited, by number as text, not only end nodes.
            // If_List holds if nodes whose Next_No2 branch still has to be walked and is taken
            // first in, first out from index 0.
            List<string> End_List = new List<string>();
            int No1 = -1;

            //スタートNoを取得
            for (int i = 0; i < Max_Command_No; i++)
            {
                if (Com_Info[rNo, i].Command_Name == "start" ||
                    Com_Info[rNo, i].Command_Name == "m_start_s" ||
                    Com_Info[rNo, i].Command_Name == "m_start_r")
                {
                    // As in Command_Connect, the last start-type node in index order is used.
                    No1 = Com_Info[rNo, i].No;
                }
            }
            //Start入力がない場合はここでエラー表示
            if (No1 == -1)
            {
                return "-2";
            }

            //プログラムの変換
            bool Break_Flag = false;
            // Loop_Search is true between an opening and a closing loop marker, so only one loop
            // can be open at a time along the walk order.
            bool Loop_Search = false;
            // Before_Check holds the node the walk just came from and is passed to Get_Searched
            // when a visited node is reached again.
            int Before_Check = 0;
            int Start_No = No1;

            //戻りフローがあるかチェック用の変数
            BackFlowBool = false;

            // The flag reset above is read by Command_Connect after this method returns.
            while (true)
            {
                // A node with no Next_No that is not an end node leaves a dangling path and
                // returns "-1".
                if (string.IsNullOrEmpty(Com_Info[rNo, No1].Next_No)&&
                   Com_Info[rNo, No1].Command_Name != "end"&&
                   Com_Info[rNo, No1].Command_Name != "m_end_s" &&
                   Com_Info[rNo, No1].Command_Name != "m_end_r")
                {
                    return "-1";
                }

                //終了地点に到着しているものがあるか検索
                for (int i = 0; i < End_List.Count; i++)
                {
                    // If the current node was already visited, check whether reaching it from
                    // Before_Check goes backward, then resume at the next pending else branch, or
                    // stop if none remain.
                    if (No1 == int.Parse(End_List[i]))
                    {
                        if (Get_Searched(rNo, Before_Check, No1))
                        {
                            BackFlowBool = true;
                        }
                        if (If_List.Count == 0)
                        {
                            Break_Flag = true;
                            break;
                        }
                        // Continues at the oldest pending if's Next_No2 and drops that entry.
                        No1 = int.Parse(Com_Info[rNo, int.Parse(If_List[0])].Next_No2);
                        If_List.Remove(If_List[0]);
                        break;
                    }
                }
                if (Break_Flag)
                {
                    break;
                }

                //終了チェック
                if (Com_Info[rNo, No1].Command_Name == "end" ||
                    Com_Info[rNo, No1].Command_Name == "m_end_s" ||
                    Com_Info[rNo, No1].Command_Name == "m_end_r")
                {
                    // At an end node with no pending branch the walk is complete. Otherwise the
                    // end is marked visited and the walk resumes at the oldest pending if's else
                    // target, with that if as Before_Check.
                    if (If_List.Count == 0)
                    {
                        break;
                    }
                    End_List.Add(No1.ToString());
                    Before_Check = int.Parse(If_List[0]);
                    No1 = int.Parse(Com_Info[rNo, int.Parse(If_List[0])].Next_No2);
                    If_List.Remove(If_List[0]);
                }
                else
                {
                    //Para分割
                    string[] Para = Com_Info[rNo, No1].Para.Split(',');
                    
                    //if文の追加
                    if (Com_Info[rNo, No1].Command_Name == "if" ||
                        Com_Info[rNo, No1].Command_Name == "m_if_s" ||
                        Com_Info[rNo, No1].Command_Name == "m_if_r")
                    {
                        // An if without an else target returns "-1" before it is queued.
                        if (string.IsNullOrEmpty(Com_Info[rNo, No1].Next_No2))
                        {
                            return "-1";
                        }
                        If_List.Add(No1.ToString());
                    }

                    //loopの始点か終点かチェック
                    if (Com_Info[rNo, No1].Command_Name == "m_loop_s" ||
                        Com_Info[rNo, No1].Command_Name == "m_loop_r")
                    {
                        // A first parameter of "0" opens a loop and any other value closes it. A
                        // second open before a close, or a close with none open, returns "-3";
                        // markers met in walk order as 0 then 0 fail, while 0 then 1 pass.
                        if (Para[0] == "0")
                        {
                            if (!Loop_Search)
                            {
                                Loop_Search = true;
                            }
                            else
                            {
                                return "-3";
                            }
                        }
                        else
                        {
                            if (!Loop_Search)
                            {
                                return "-3";
                            }
                            Loop_Search = false;
                        }
                    }
                    Before_Check = No1;

                    //次のプログラムへ進行
                    End_List.Add(No1.ToString());
                    No1 = int.Parse(Com_Info[rNo, No1].Next_No);
                }

                //終了地点に到着しているものがあるか検索
                for (int i = 0; i < End_List.Count; i++)
                {
                    // The same visited check runs after stepping, so a move onto an already
                    // visited node is caught before the next pass.
                    if (No1 == int.Parse(End_List[i]))
                    {
                        if (Get_Searched(rNo, Before_Check, No1))
                        {
                            BackFlowBool = true;
                        }
                        if (If_List.Count == 0)
                        {
                            Break_Flag = true;
                            break;
                        }
                        No1 = int.Parse(Com_Info[rNo, int.Parse(If_List[0])].Next_No2);
                        If_List.Remove(If_List[0]);
                        break;
                    }
                }
                if (Break_Flag)
                {
                    break;
                }
            }

            //loopが終了していない場合はここでエラー
            if (Loop_Search)
            {
                // A loop still open when the walk ends also returns "-3".
                return "-3";
            }

            // "0" means the program passed every check above.
            return "0";
        }

        /// <summary>
        /// 再帰関数を指定して数値を取得する。
        /// </summary>
        /// <param name="dNo">現在のプログラム番号</param>
        /// <param name="NextNo">次のプログラム番号</param>
        private bool Get_Searched(int rNo, int dNo, int NextNo)
        {
            // Breadth-first walk backward over Before_No, the comma-separated list of predecessor
            // numbers, starting from dNo. Returns true if NextNo is reached, because it lies
            // upstream of dNo or equals it, or if dNo turns up as a predecessor. Returns false
            // once the queue runs out or node 0 has been processed.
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

                //Before_Noで分割
                if (!string.IsNullOrEmpty(Com_Info[rNo, Now_No].Before_No))
                {
                    string[] Before_No = Com_Info[rNo, Now_No].Before_No.Split(',');
                    foreach (string a in Before_No)
                    {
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
                // Example: on path 0→3→5 with dNo 5 and NextNo 3, node 5 queues "3", then node 3
                // matches NextNo and the result is true.
                if (NextNo == Now_No)
                {
                    return true;
                }
                //使用済みは削除
                No_List.Remove(No_List[0]);

                //ゼロの場合は終了
                if (No_List.Count == 0||Now_No == 0)
                {
                    // Processing node 0 ends the search even if other nodes are still queued.
                    return false;
                }
                Now_No = int.Parse(No_List[0]);
            }
        }

        /// <summary>
        /// 各バイトコードを作成して登録
        /// </summary>
        private List<string> Create_Data_List()
        {
            List<string> Com_List = new List<string>();
            try
            {
                // Only this method clears Jikko_Address_List; Create_Data_List_recieve appends to
                // it, so this method has to run first for the list to hold both routines.
                Jikko_Address_List.Clear();

                //プログラムの内容をチェック
                string My_St = Get_Error_St(0);

                //参照するプログラムがない場合はここで終了
                if (My_St != "0")
                {
                    // Any text from Get_Error_St other than "0" is shown as the error message.
                    MessageBox.Show(My_St, "エラー", MessageBoxButtons.OK);
                    return Com_List;
                }

                //命令を順番に取得
                for (int i = 0; i < Max_Command_No; i++)
                {
                    //nullじゃなかったら標準入力
                    if (!string.IsNullOrEmpty(Com_Info[0, i].Command_Name))
                    {
                        // Commands are emitted in slot index order, not flow order; the flow is
                        // expressed through the addresses added after each one. A code of "-1"
                        // adds no entry, but the arguments and addresses below are still added.
                        string My_Data = Get_ComSendNo(Com_Info[0, i].Command_Name, Com_Info[0, i].Para);
                        if (My_Data != "-1")
                        {
                            Com_List.Add(My_Data);
                        }
                        // Para needs enough fields for the arguments taken below; a short Para
                        // throws and ends in the catch block.
                        string[] Para = Com_Info[0, i].Para.Split(',');

                        //引数を持つ場合
                        if (My_Data == "420" ||
                            My_Data == "421" ||
                            My_Data == "422" ||
                            My_Data == "423" ||
                            My_Data == "430" ||
                            My_Data == "431" ||
                            My_Data == "432" ||
                            My_Data == "433" ||
                            My_Data == "434" ||
                            My_Data == "440" ||
                            My_Data == "611" ||
                            My_Data == "620" ||
                            My_Data == "640" ||
                            My_Data == "642" ||
                            My_Data == "650" ||
                            My_Data == "660" ||
                            My_Data == "661" ||
                            My_Data == "662" ||
                            My_Data == "663" ||
                            My_Data == "671" ||
                            My_Data == "672" ||
                            My_Data == "673" ||
                            My_Data == "674" ||
                            My_Data == "696" ||
                            My_Data == "697" ||
                            My_Data == "698" ||
                            My_Data == "699" ||
                            My_Data == "700" ||
                            My_Data == "694" ||
                            My_Data == "695")
                        {
                            // These codes take one argument, the second Para field: Para
                            // "0,5,0,0,0,0" adds "5".
                            Com_List.Add(Para[1]);
                        }
                        else if (My_Data == "425" ||
                                 My_Data == "437" ||
                                 My_Data == "438" ||
                                 My_Data == "450" ||
                                 My_Data == "451" ||
                                 My_Data == "621" ||
                                 My_Data == "622" ||
                                 My_Data == "670" ||
                                 My_Data == "690" ||
                                 My_Data == "691")
                        {
                            // These codes take two arguments, the second and third Para fields.
                            Com_List.Add(Para[1]);
                            Com_List.Add(Para[2]);
                        }
                        // Every command except end and m_end_s is followed by the address of its
                        // Next_No target, or by "0" when it has none.
                        if (Com_Info[0, i].Command_Name != "end" &&
                            Com_Info[0, i].Command_Name != "m_end_s")
                        {
                            if (!string.IsNullOrEmpty(Com_Info[0, i].Next_No))
                            {
                                // Each address is also logged in Jikko_Address_List as
                                // "address,nodeNo".
                                int Get_Byte=Get_Byte_Adrress(0, int.Parse(Com_Info[0, i].Next_No));
                                Com_List.Add(Get_Byte.ToString());
                                Jikko_Address_List.Add(Get_Byte.ToString() + "," +Com_Info[0, i].Next_No);
                            }
                            else
                            {
                                //次のプログラムが終了プログラムの場合は0を送る
                                Com_List.Add("0");
                            }
                        }

                        //if文の場合の例外処理
                        if (Com_Info[0, i].Command_Name == "if" ||
                            Com_Info[0, i].Command_Name == "m_if_s")
                        {
                            // if and m_if_s add a second address, for their Next_No2 target; code
                            // X with Next_No 7 and Next_No2 9 yields X, then the address for 7,
                            // then the address for 9.
                            if (!string.IsNullOrEmpty(Com_Info[0, i].Next_No2))
                            {
                                int Get_Byte = Get_Byte_Adrress(0, int.Parse(Com_Info[0, i].Next_No2));
                                Com_List.Add(Get_Byte.ToString());
                                Jikko_Address_List.Add(Get_Byte.ToString() + "," + Com_Info[0, i].Next_No2);
                            }
                            else
                            {
                                //次のプログラムが終了プログラムの場合は0を送る
                                Com_List.Add("0");
                            }
                        }
                    }
                }
                // textBox2 is rewritten only when there is output, so an empty result leaves its
                // previous text.
                if (Com_List.Count != 0) 
                {
                    textBox2.Clear();
                    foreach (string a in Com_List)
                    {
                        textBox2.Text += a + Environment.NewLine;
                    }
                }
                // The same rule applies to textBox4 and the address log.
                if (Jikko_Address_List.Count != 0)
                {
                    textBox4.Clear();
                    foreach (string a in Jikko_Address_List)
                    {
                        textBox4.Text += a + Environment.NewLine;
                    }
                }
                return Com_List;
            }
            catch
            {
                // Any exception in the loop, such as a failing int.Parse or a Para that is too
                // short, ends here with a message and an empty list.
                MessageBox.Show("送信プログラムが正しくありません。プログラムを確認して下さい。", "エラー", MessageBoxButtons.OK);
                Com_List.Clear();
                return Com_List;
            }
        }

        /// <summary>
        /// 各バイトコードを作成して登録(受信端末用)
        /// </summary>
        private List<string> Create_Data_List_recieve()
        {
            List<string> Com_List = new List<string>();
            try
            {
                //プログラムの内容をチェック
                string My_St = Get_Error_St(1);

                //参照するプログラムがない場合はここで終了
                if (My_St != "0")
                {
                    // Unlike Create_Data_List, an error here returns an empty list without showing
                    // a message.
                    return Com_List;
                }

                //命令を順番に取得
                for (int i = 0; i < Max_Command_No; i++)
                {
                    //nullじゃなかったら標準入力
                    if (!string.IsNullOrEmpty(Com_Info[1, i].Command_Name))
                    {
                        // The same emission rules as Create_Data_List apply, but for routine 1 and
                        // with its own sets of argument codes.
                        string My_Data = Get_ComSendNo(Com_Info[1, i].Command_Name, Com_Info[1, i].Para);
                        if (My_Data != "-1")
                        {
                            Com_List.Add(My_Data);
                        }
                        string[] Para = Com_Info[1, i].Para.Split(',');

                        //引数を持つ場合
                        if (My_Data == "940" ||
                            My_Data == "960" ||
                            My_Data == "961" ||
                            My_Data == "962" ||
                            My_Data == "963" ||
                            My_Data == "994" ||
                            My_Data == "995" ||
                            My_Data == "996" ||
                            My_Data == "997")
                        {
                            Com_List.Add(Para[1]);
                        }
                        else if (My_Data == "970" ||
                                 My_Data == "990" ||
                                 My_Data == "991")
                        {
                            Com_List.Add(Para[1]);
                            Com_List.Add(Para[2]);
                        }
                        // Here only m_end_r omits the next address.
                        if (Com_Info[1, i].Command_Name != "m_end_r")
                        {
                            if (!string.IsNullOrEmpty(Com_Info[1, i].Next_No))
                            {
                                int Get_Byte = Get_Byte_Adrress(1, int.Parse(Com_Info[1, i].Next_No));
                                Com_List.Add(Get_Byte.ToString());
                                // Entries are appended to the Jikko_Address_List left by
                                // Create_Data_List; this method neither clears nor displays that
                                // list.
                                Jikko_Address_List.Add(Get_Byte.ToString() + "," + Com_Info[1, i].Next_No);
                            }
                            else
                            {
                                //次のプログラムが終了プログラムの場合は0を送る
                                Com_List.Add("0");
                            }
                        }

                        //if文の場合の例外処理
                        if (Com_Info[1, i].Command_Name == "m_if_r")
                        {
                            // Only m_if_r adds a second address, for its Next_No2 target.
                            if (!string.IsNullOrEmpty(Com_Info[1, i].Next_No2))
                            {
                                int Get_Byte = Get_Byte_Adrress(1, int.Parse(Com_Info[1, i].Next_No2));
                                Com_List.Add(Get_Byte.ToString());
                                Jikko_Address_List.Add(Get_Byte.ToString() + "," + Com_Info[1, i].Next_No2);
                            }
                            else
                            {
                                //次のプログラムが終了プログラムの場合は0を送る
                                Com_List.Add("0");
                            }
                        }
                    }
                }
                // textBox6 is rewritten only when there is output.
                if (Com_List.Count != 0)
                {
                    textBox6.Clear();
                    foreach (string a in Com_List)
                    {
                        textBox6.Text += a + Environment.NewLine;
                    }
                }
                return Com_List;
            }
            catch
            {
                // Failures are silent here as well; the list is emptied and returned.
                Com_List.Clear();
                return Com_List;
            }
        }

        /// <summary>
        /// 指定した文字列と一致する行の番号を返す(無い場合は-1)
        /// </summary>
        private int Get_FileData_No(string[] Data, string St)
        {
            // Returns the first index whose line equals St exactly; an empty array or no match
            // gives -1.
            for (int i = 0; i < Data.Length; i++)
            {
                if (Data[i] == St)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 描画用の横幅を返します。
        /// </summary>
        /// <param name="ComN">コマンド名</param>
        /// <param name="ComP">コマンド設定値</param>
        /// <returns>横幅</returns>
        private int Get_graphic_Width(string ComN,string ComP)
        {
            // With アクティビティ図ToolStripMenuItem checked, the width comes from MyFunction using the
            // command name and its parameters; otherwise every node is 100 wide.
            if (アクティビティ図ToolStripMenuItem.Checked)
            {
                return MyFunction.Graphic_Width(ComN, ComP);
            }
            else
            {
                return 100;
            }
        }

        /// <summary>
        /// 描画用の縦幅を返します。
        /// </summary>
        /// <param name="ComN">コマンド名</param>
        /// <param name="ComP">コマンド設定値</param>
        /// <returns>縦幅</returns>
        private int Get_graphic_Height(string ComN, string ComP)
        {
            // The same switch applies to height: MyFunction's value, or a fixed 50.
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
        /// 再帰関数を指定してループスタートのプログラムNoを取得する。
        /// </summary>
        /// <param name="dNo">現在のプログラム番号</param>
        private int Get_Searched_Loop(int rNo, int dNo)
        {
            // Breadth-first walk backward over Before_No from dNo. It returns the first node found
            // whose name is m_loop_s and whose CutData(Para, 1, ',') value is not "1", and dNo
            // itself is tested first.
            List<string> No_List = new List<string>();
            int Now_No = dNo;
            No_List.Add(Now_No.ToString());

            int i = 0;
            while (true)
            {
                //無限ループ防止
                if (i > Max_Command_No)
                {
                    // 0 doubles as the not-found result and is also returned on a cycle back to
                    // dNo, an empty queue or after node 0, so a match at node 0 cannot be told
                    // apart from none.
                    return 0;
                }
                i++;

                //Before_Noで分割
                if (!string.IsNullOrEmpty(Com_Info[rNo, Now_No].Before_No))
                {
                    string[] Before_No = Com_Info[rNo, Now_No].Before_No.Split(',');
                    foreach (string a in Before_No)
                    {
                        if (a != dNo.ToString())
                        {
                            No_List.Add(a);
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }

                // A node whose Next_No points to itself ends the search with 0.
                if (Com_Info[rNo, Now_No].Next_No == Now_No.ToString())
                {
                    return 0;
                }

                //ループスタートの場合は処理を終了
                if (Com_Info[rNo, Now_No].Command_Name == "m_loop_s")
                {
                    // Paint_Line calls this only for m_loop_s nodes whose value is "1", so the
                    // starting node never matches itself here.
                    if (MyFunction.CutData(Com_Info[rNo, Now_No].Para, 1, ',') != "1")
                    {
                        return Now_No;
                    }
                }
                
                //使用済みは削除
                No_List.Remove(No_List[0]);

                //ゼロの場合は終了
                if (No_List.Count == 0 || Now_No == 0)
                {
                    return 0;
                }
                Now_No = int.Parse(No_List[0]);
            }
        }

        /// <summary>
        /// ドロップしたコマンドの設定値を初期化する。
        /// </summary>
        /// <param name="DragNo">ドロップしたコマンド</param>
        /// <returns>設定値</returns>
        private string Get_DropPara(string DragNo)
        {
            // Returns the six-field default Para for a dropped icon number; numbers not listed,
            // and several listed ones, get all zeros.
            if (DragNo == "82") //引数なし
            {
                return "0,0,0,0,0,0";
            }
            else if (DragNo == "83") //赤外線通信
            {
                return "0,50,0,0,0,0";
            }
            else if (DragNo == "84") //受信1秒大待機
            {
                return "0,50,0,0,0,0";
            }
            else if (DragNo == "85") //スタート
            {
                return "0,0,0,0,0,0";
            }
            else if (DragNo == "86") //アイコンを踏んだら
            {
                // IPLabel.Text needs at least three '.'-separated parts, or IP[2] throws; for
                // "a.b.c.d" this returns "0,a.b.c.0,,0,0,0", with an empty third field.
                string[] IP = IPLabel.Text.Split('.');
                string IP_Header = IP[0] + "." + IP[1] + "." + IP[2] + ".0";
                return "0," + IP_Header + ",,0,0,0";
            }
            else if (DragNo == "62") //引数なし
            {
                return "0,0,0,0,0,0";
            }
            else if (DragNo == "63") //基本送信
            {
                // The prefix is built from IPLabel in the same way, but the third field is "0":
                // "0,a.b.c.0,0,0,0,0".
                string[] IP = IPLabel.Text.Split('.');
                string IP_Header = IP[0] + "." + IP[1] + "." + IP[2] + ".0";
                return "0," + IP_Header + ",0,0,0,0";
            }
            else if (DragNo == "64") //送信番地
            {
                return "0,0000,0,0,0,0";
            }
            else if (DragNo == "65") //メッセージ待ち(小)
            {
                return "0,3,0,0,0,0";
            }
            else if (DragNo == "66") //メッセージ待ち(小)
            {
                return "0,9,0,0,0,0";
            }
            else if (DragNo == "67") //メッセージ待ち大(待ち秒数)
            {
                return "0,12,0,0,0,0";
            }
            else if (DragNo == "69") //メッセージ待ち大(デバイス用)
            {
                return "0,12,0,0,0,0";
            }
            else if (DragNo == "92") //引数なし
            {
                return "0,0,0,0,0,0";
            }
            else if (DragNo == "95") //引数なし
            {
                return "0,0,0,0,0,0";
            }
            else if (DragNo == "96") //メッセージ待ち小ただ待つ
            {
                return "0,9,0,0,0,0";
            }
            else if (DragNo == "97") //メッセージ待ち大(待ち秒数)
            {
                return "0,12,0,0,0,0";
            }
            else if (DragNo == "99") //メッセージ待ち大(デバイス用)
            {
                return "0,12,0,0,0,0";
            }
            else
            {
                return "0,0,0,0,0,0";
            }
        }

        /// <summary>
        /// 再描画をします。
        /// </summary>
        private void Re_Paint()
        {
            // Both the send and receive drawing surfaces are cleared to the same background;
            // Paint_Line then draws only the connectors of Access_Routine.
            grfx.Clear(Color.FromArgb(230, 230, 250));
            grfx_Recieve.Clear(Color.FromArgb(230, 230, 250));

            //線を描く
            Paint_Line();
            // Draw_Com_Line runs only when Click_No has entries.
            if (Click_No.Count != 0)
            {
                Draw_Com_Line();
            }

            //PictureBoxにイメージ(Bitmap)を設定する
            if (Program_tab.SelectedIndex == 0)
            {
                // Only the panel of the selected program tab is refreshed: tab 0 shows DropPanel,
                // and any other tab shows DropPanel_Recieve.
                DropPanel.Refresh();
            }
            else
            {
                DropPanel_Recieve.Refresh();
            }
        }

        /// <summary>
        /// 線を描きます。
        /// </summary>
        private void Paint_Line()
        {
            // blackPen is shared; its start cap is set once, and its end cap is reset to round
            // before each connector is drawn.
            blackPen.StartCap = LineCap.Round;
            int EndNo;
            for (int i = 0; i < Max_Command_No; i++)
            {
                blackPen.EndCap = LineCap.Round;
                // Pass 1: each Next_No link runs from the bottom centre of the node to the top
                // centre of its target.
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Next_No))
                {
                    EndNo = int.Parse(Com_Info[Access_Routine, i].Next_No);
                    // graphic_width and graphic_height are fields and are overwritten here for
                    // every link.
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                    int end_start_w = Get_graphic_Width(Com_Info[Access_Routine, EndNo].Command_Name, Com_Info[Access_Routine, EndNo].Para);
                    var xl1 = Com_Info[Access_Routine, i].x + (int)Math.Floor(graphic_width / 2 + 0.5);
                    var yl1 = Com_Info[Access_Routine, i].y + graphic_height;
                    // end_start_w is an int, so end_start_w / 2 is integer division and Floor(x +
                    // 0.5) leaves it unchanged: a width of 101 gives 50 + 0.5, floored to 50.
                    var xl2 = Com_Info[Access_Routine, EndNo].x + (int)Math.Floor(end_start_w / 2 + 0.5);
                    var yl2 = Com_Info[Access_Routine, EndNo].y;

                    Coordinates_Paint(i, EndNo, xl1, yl1, xl2, yl2);
                }
            }
            //else文じゃないNoをチェック
            for (int i = 0; i < Max_Command_No; i++)
            {
                // Pass 2: each Next_No2 link runs from the right middle of the node to the top
                // centre of its target and is drawn with Coordinates_Paint1.
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine,i].Next_No2))
                {
                    // A Next_No2 of "0" draws no branch line, so node 0 is never shown as a branch
                    // target.
                    EndNo = int.Parse(Com_Info[Access_Routine, i].Next_No2);
                    //終点が0の場合は終了
                    if (EndNo != 0)
                    {
                        blackPen.EndCap = LineCap.Round;
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                        int end_start_w = Get_graphic_Width(Com_Info[Access_Routine, EndNo].Command_Name, Com_Info[Access_Routine, EndNo].Para);
                        var xl1 = Com_Info[Access_Routine, i].x + graphic_width;
                        var yl1 = Com_Info[Access_Routine, i].y + (int)Math.Floor(graphic_height / 2 + 0.5);
                        var xl2 = Com_Info[Access_Routine, EndNo].x + (int)Math.Floor(end_start_w / 2 + 0.5);
                        var yl2 = Com_Info[Access_Routine, EndNo].y;

                        Coordinates_Paint1(i, EndNo, xl1, yl1, xl2, yl2);
                    }
                }
            }
            //アクティビティ図ON時のループ描画の際は変数用のループ終わりに線を引く
            if (アクティビティ図ToolStripMenuItem.Checked)
            {
                // Pass 3, activity-diagram view only: each m_loop_s node whose CutData value is
                // "1" is joined from its right middle to the right middle of the loop start found
                // by Get_Searched_Loop; a result of 0 draws nothing.
                for (int i = 0; i < Max_Command_No; i++)
                {
                    if (Com_Info[Access_Routine, i].Command_Name == "m_loop_s")
                    {
                        if (MyFunction.CutData(Com_Info[Access_Routine, i].Para, 1, ',') == "1")
                        {
                            int Loop_No = Get_Searched_Loop(Access_Routine, i);
                            if (Loop_No != 0)
                            {
                                blackPen.EndCap = LineCap.Round;
                                graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                                graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                                int end_start_w = Get_graphic_Width(Com_Info[Access_Routine, Loop_No].Command_Name, Com_Info[Access_Routine, Loop_No].Para);
                                int end_start_h = Get_graphic_Height(Com_Info[Access_Routine, Loop_No].Command_Name, Com_Info[Access_Routine, Loop_No].Para);
                                var xl1 = Com_Info[Access_Routine, i].x + graphic_width;
                                var yl1 = Com_Info[Access_Routine, i].y + (int)Math.Floor(graphic_height / 2 + 0.5);
                                var xl2 = Com_Info[Access_Routine, Loop_No].x + end_start_w;
                                var yl2 = Com_Info[Access_Routine, Loop_No].y + (int)Math.Floor(end_start_h / 2 + 0.5);

                                Coordinates_Paint2(xl1, yl1, xl2, yl2);
                            }
                        }
                    }
                }
            }
        }
    }
}
