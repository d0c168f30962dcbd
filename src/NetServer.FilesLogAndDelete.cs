/*
 * Loads saved network program files, keeps and reloads the communication log, and deletes commands
 * or their arrows from the flow chart held in Com_Info. Read_File parses every command row of a
 * SERVER3, SERVER5 or SERVER6 file into a fresh array before Delete_Program runs. Read_OKFile
 * instead lays out a flat START to END listing in routine 0, deriving x, y and the Before/Next
 * links from its if, else and endif nesting. Log_Add writes each new log line into a plain and a
 * Get_encryption copy, both as display text and as six-field CSV rows; Log_Clear seeds the rows
 * with a header, and log loading rebuilds all four from either kind of file. The two context-menu
 * handlers first push an undo record of the selected commands and their linked neighbours, then
 * cut links, and end with Drop_Image_Create and Re_Paint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using HidSharp;

namespace MILANOR
{
    public partial class NetServer : Form
    {
        /*---------------------------------------------------------------------------------------*/
        #region ［ファイルツールメニュー処理］
        private void 保存ファイルの読み込みToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Any exception in this handler is caught below and reported with a message box;
            // nothing is rethrown to the caller.
            try
            {
                // The unsaved-changes question is only considered when Get_Com_Count reports at
                // least one command, so an empty program loads without asking.
                if(Get_Com_Count() > 0)
                {
                    //保存されていない場合は、メッセージを表示
                    if (Undo_List.Count > 0)
                    {
                        // The last undo entry is compared literally with "20=0"; an empty
                        // Undo_List skips the question, and any other last entry raises it.
                        if (Undo_List[Undo_List.Count - 1] != "20=0")
                        {
                            DialogResult result = MessageBox.Show("プログラムが保存されておりません。よろしいですか？"
                                , "確認"
                                , MessageBoxButtons.YesNo);

                            // Answering No abandons the load before the file dialog ever opens, so
                            // nothing has changed yet.
                            if (result == DialogResult.No)
                            {
                                return;
                            }
                        }
                    }
                }

                // The same openFileDialog1 is reused by the log loader with a CSV filter, so both
                // the file name and the filter are set again on every use.
                openFileDialog1.FileName = "";/* ファイルのタイトルをクリア */
                openFileDialog1.Filter = "SF-18ネットワークファイル(*.sfnet)|*.sfnet";

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // The extension test is an exact, case-sensitive string compare, so a name
                    // such as "prog.SFNET" is refused here even if the dialog accepted it.
                    if (Path.GetExtension(openFileDialog1.FileName) != ".sfnet")
                    {
                        MessageBox.Show("指定したファイルを開くことが出来ません。ファイル名を確認して下さい。"
                            , "エラー"
                            , MessageBoxButtons.OK);
                        return;
                    }
                    else
                    {
                        /* ファイルの読込み（読めなかったファイルは題名にも保存先にもしない） */
                        if (!Read_File(openFileDialog1.FileName)) return;
                        /* ファイルのタイトルをフォームに表示 */
                        this.Text = Form_Title + openFileDialog1.FileName;
                        /* アンドゥ情報のクリア */
                        Undo_List.Clear();
                        // Undo_List and Repair_List are emptied only after Read_File returned
                        // true, together with the title and Total_FileName, so a refused or failed
                        // file changes none of them.
                        Repair_List.Clear();
                        /* 保存ファイル名の記憶 */
                        Total_FileName = openFileDialog1.FileName;
                    }
                }
            }
            catch
            {
                // Read_File catches and reports its own failures and returns false, so this
                // message only appears for exceptions thrown by the dialog or the steps around it.
                MessageBox.Show("ファイルの読み込みに失敗しました。"
                    , "エラー"
                    , MessageBoxButtons.OK);
            }
        }

        /* 
        * 機能概要 : コンポーネントファイルの読込み
        *  
        * 引数     : string FileName  読み込むファイル
        * 
        * 戻り値 　: bool  読み込めた時 true
        */
        private bool Read_File(string FileName)
        {
            string[] arr;
            int pt_s;
            int i, j;

            pt_s = 0;

            // Every failure inside, from an unreadable file to a short or non-numeric command row
            // or an index past the end of arr, is caught at the bottom, reported, and turned into
            // a false return.
            try
            {
                /* ファイルの読み込み */
                arr = File.ReadAllLines(FileName, Encoding.Default);

                // Lines are scanned in order until the first one that is exactly a server marker;
                // everything before it is ignored, and that first marker decides the whole load
                // because both paths below return.
                for (int line_No = 0; line_No < arr.Length; line_No++)
                {
                    /* 通信で作成されたファイルかのチェックを行う。 */
                    if (arr[line_No] != "SERVER5" && arr[line_No] != "SERVER6" && arr[line_No] != "SERVER3")
                    {
                        continue;
                    }

                    // Remove(0, 6) strips the six-character "SERVER" prefix and leaves the single
                    // digit: "SERVER6" becomes "6", which must equal _peopleCount or the file is
                    // refused with a message naming the mode it was saved in.
                    if (arr[line_No].Remove(0,6) != _peopleCount)
                    {
                        if (arr[line_No] == "SERVER5")
                        {
                            MessageBox.Show("このファイルはプログラム通信２人で保存されたファイルです。"
                                , "エラー"
                                , MessageBoxButtons.OK);
                        }
                        else if(arr[line_No] == "SERVER6")
                        { 
                            MessageBox.Show("このファイルはプログラム通信３人で保存されたファイルです。"
                                , "エラー"
                                , MessageBoxButtons.OK);
                        }
                        else
                        {
                            MessageBox.Show("このファイルはメッセージ通信で保存されたファイルです。"
                                , "エラー"
                                , MessageBoxButtons.OK);
                        }
                        // The refusal happens before anything is changed, so the current program,
                        // lists and title remain as they were.
                        return false;
                    }

                    //命令情報の読込み（今のプログラムを消す前に全行を読むので、途中で切れたり
                    //壊れた行のあるファイルでは、プログラムも各リストもそのまま残る）
                    Command_Info[,] File_Info = new Command_Info[Max_Routine, Max_Command_No];
                    // Get_FileData_No gives the index of the "COMMAND" header line; the command
                    // rows are then read purely by position from that index.
                    pt_s = Get_FileData_No(arr, "COMMAND");

                    // The file must hold at least Max_Routine times Max_Command_No command rows,
                    // routine by routine, including rows for empty slots; running short pushes the
                    // index past the end of arr and the load fails through the catch.
                    for (i = 0; i < Max_Routine; i++)
                    {
                        for (j = 0; j < Max_Command_No; j++)
                        {
                            // With pt_s = 10 and Max_Command_No = 100, routine 1 command 2 is read
                            // from arr[10 + 1*100 + 2 + 1] = arr[113]; the +1 skips the header
                            // line itself.
                            int ary_p_No = pt_s + i * Max_Command_No + j + 1;
                            // Fields are dash-separated in the order No, Command_Name, x, y,
                            // Before_No, Next_No, Next_No2, Para, the same order the two handlers
                            // at the end use when they write undo records.
                            string[] tan_ary = arr[ary_p_No].Split('-');

                            File_Info[i, j].No = int.Parse(tan_ary[0]);
                            File_Info[i, j].Command_Name = tan_ary[1];
                            File_Info[i, j].x = int.Parse(tan_ary[2]);
                            File_Info[i, j].y = int.Parse(tan_ary[3]);
                            File_Info[i, j].Before_No = tan_ary[4];
                            File_Info[i, j].Next_No = tan_ary[5];
                            File_Info[i, j].Next_No2 = tan_ary[6];
                            // More than eight fields means the parameter text itself contained
                            // dashes, so every field from index 7 on is rejoined:
                            // "4-cmd-50-170-3-5--1-2" splits into nine parts, Next_No2 is empty
                            // and Para becomes "1-2".
                            if (tan_ary.Length > 8)
                            {
                                string para = "";
                                for(int para_No = 7;para_No < tan_ary.Length;para_No++)
                                {
                                    // The first piece is taken as is, so the rebuilt Para gets no
                                    // leading dash.
                                    if(para == "")
                                    {
                                        para = tan_ary[para_No];
                                    }
                                    else
                                    {
                                        para = para + "-" + tan_ary[para_No];
                                    }
                                }
                                File_Info[i, j].Para = para;
                            }
                            else
                            {
                                // With exactly eight fields Para is simply the last one; a row
                                // with fewer fields makes this index out of range and the load
                                // ends in the catch.
                                File_Info[i, j].Para = tan_ary[7];
                            }
                        }
                    }

                    // Delete_Program runs before any list item is added and before Com_Info is
                    // replaced by File_Info.
                    Delete_Program();
                    //チェックOKで保存されたファイルの読込み

                    //通信の場合は、各種リストを読み込む
                    if (arr[line_No] == "SERVER3")
                    {
                        //禁止リストの読込み
                        int ban_list_No = Get_FileData_No(arr, "BAN");
                        // The three lists are read only from a SERVER3 file; SERVER5 and SERVER6
                        // files are loaded with their commands alone.
                        int ban_list_end_No = Get_FileData_No(arr, "BAN_END");

                        // Get_FileData_No returns -1 when a section header is missing, and the
                        // section is then skipped; rows strictly between the header and its _END
                        // marker are comma-split, and a row is added only when its first two
                        // fields are both non-empty.
                        if (ban_list_No != -1)
                        {
                            for (i = ban_list_No + 1; i < ban_list_end_No; i++)
                            {
                                string[] tan_ary = arr[i].Split(',');

                                if (!string.IsNullOrEmpty(tan_ary[0]) && !string.IsNullOrEmpty(tan_ary[1]))
                                {
                                    string[] arr_list = new string[] { tan_ary[0], tan_ary[1] };
                                    listView_kinsi.Items.Add(new ListViewItem(arr_list));
                                }
                            }
                        }

                        //登録リスト
                        ban_list_No = Get_FileData_No(arr, "REGIST");
                        // The REGIST and NAME sections follow the same header and _END pattern and
                        // the same two-column rule, feeding listView_toroku and listView1.
                        ban_list_end_No = Get_FileData_No(arr, "REGIST_END");
                        if (ban_list_No != -1)
                        {
                            for (i = ban_list_No + 1; i < ban_list_end_No; i++)
                            {
                                string[] tan_ary = arr[i].Split(',');

                                if (!string.IsNullOrEmpty(tan_ary[0]) && !string.IsNullOrEmpty(tan_ary[1]))
                                {
                                    string[] arr_list = new string[] { tan_ary[0], tan_ary[1] };
                                    listView_toroku.Items.Add(new ListViewItem(arr_list));
                                }
                            }
                        }

                        //名前リスト
                        ban_list_No = Get_FileData_No(arr, "NAME");
                        ban_list_end_No = Get_FileData_No(arr, "NAME_END");
                        if (ban_list_No != -1)
                        {
                            for (i = ban_list_No + 1; i < ban_list_end_No; i++)
                            {
                                string[] tan_ary = arr[i].Split(',');

                                if (!string.IsNullOrEmpty(tan_ary[0]) && !string.IsNullOrEmpty(tan_ary[1]))
                                {
                                    string[] arr_list = new string[] { tan_ary[0], tan_ary[1] };
                                    listView1.Items.Add(new ListViewItem(arr_list));
                                }
                            }
                        }
                    }
                    // Com_Info is replaced by the freshly parsed array as a whole, so no entry of
                    // the previous program survives in it.
                    Com_Info = File_Info;

                    //プログラムエリアのスクロールを初期化する。
                    panel1.AutoScrollPosition = new Point(0, 0);

                    // The drop images are rebuilt and the chart repainted from the new Com_Info,
                    // and Click_No is emptied because its numbers referred to the old program.
                    Drop_Image_Create();
                    Re_Paint();
                    Click_No.Clear();
                    return true;
                }

                // Reached only when no line at all is one of the three server markers.
                MessageBox.Show("ファイルを作成したステップで開いて下さい。"
                    , "エラー");
            }
            catch
            {
                MessageBox.Show("ファイルの読み込みに失敗しました。"
                    , "エラー"
                    , MessageBoxButtons.OK);
            }
            return false;
        }

        /* 
        * 機能概要 : フォーマット付き健太君ファイルの読込み
        *  
        * 引数     : string[] Data  読み込んだテキスト
        * 
        * 戻り値 　: void
        */
        private void Read_OKFile(string[] Data)
        {
            // If_List holds the tokens of the level being processed, K_List collects those outside
            // else branches for linking, Key_List those inside else branches for the next pass,
            // stack the open if numbers, and endif_List the command numbers that follow a finished
            // branch.
            List<string> If_List = new List<string>();
            List<string> Key_List = new List<string>();
            List<string> K_List = new List<string>();
            List<string> stack = new List<string>();
            List<string> endif_List = new List<string>();
            int pt_s = 0;
            int pt_e = 0;
            int i, j, n, y;
            n = 0;

            //スタートからエンドのレンジをpt_s pt_eに入れる。
            for (i = 0; i < Max_Command_No; i++)
            {
                // Only the first Max_Command_No lines are searched; a later START overwrites pt_s,
                // so the last START before the first END is used, and the scan stops at that END.
                if (Data[i] == "START")
                {
                    pt_s = i;
                }
                if (Data[i] == "END")
                {
                    pt_e = i;
                    break;
                }
            }

            //命令情報に保存

            j = 0;
            // First pass: each non-blank line from START to END inclusive becomes command j of
            // routine 0, with j counting only stored lines, so command numbers are dense and no
            // number is given to blank, else or endif lines.
            for (i = pt_s; i <= pt_e; i++)
            {

                if (Data[i] != "")
                {
                    if (Data[i] == "START")
                    {
                        //命令情報に保存
                        Com_Info[0, j].No = j;
                        // client_mode 0 selects "start" and "end"; any other value selects the
                        // "m_" names.
                        if (client_mode == 0) Com_Info[0, j].Command_Name = "start";
                        else Com_Info[0, j].Command_Name = "m_start";
                        // START and END get six zero parameters, the same six-field form every
                        // other command receives below.
                        Com_Info[0, j].Para = "0,0,0,0,0,0";
                    }
                    else if (Data[i] == "END")
                    {
                        Com_Info[0, j].No = j;
                        if (client_mode == 0) Com_Info[0, j].Command_Name = "end";
                        else Com_Info[0, j].Command_Name = "m_end";
                        Com_Info[0, j].Para = "0,0,0,0,0,0";
                    }
                    else
                    {
                        // Column 0 is the code passed to Get_ComName and columns 1 to 6 are joined
                        // into Para, so each command line must have at least seven comma fields.
                        string[] ary = Data[i].Split(',');
                        if (ary[0] != "78" && ary[0] != "79") //else・endif以外
                        {
                            Com_Info[0, j].No = j;
                            Com_Info[0, j].Command_Name = Get_ComName(ary[0]);
                            Com_Info[0, j].Para = ary[1] + "," + ary[2] + "," + ary[3] + "," + ary[4] + "," + ary[5] + "," + ary[6];
                        }
                        else continue;
                    }
                    // j advances only for stored commands, because the continue above skips else
                    // and endif lines.
                    j++;
                }
            }

            //健太君ファイルから配置格納用にデータを整形する。 

            n = 0;
            // Second pass builds If_List over the same range: "else" and "endif" as words, "if,n"
            // for codes 74 and 54, and the bare number n for every other line. START, an if line,
            // a command, else, a command, endif, END gives "0", "if,1", "2", "else", "3", "endif",
            // "4".
            for (i = pt_s; i <= pt_e; i++)
            {
                string[] ary = Data[i].Split(',');
                if (ary[0] != "")
                {
                    if (ary[0] == "78")
                    {
                        If_List.Add("else");
                    }
                    else if (ary[0] == "79")
                    {
                        If_List.Add("endif");
                    }
                    else if (ary[0] == "74" || ary[0] == "54")
                    {
                        If_List.Add("if" + "," + n);
                        // n is numbered like j in the first pass: one number per command line and
                        // none for else or endif, so it can index Com_Info directly.
                        n++;
                    }
                    else
                    {
                        If_List.Add("" + n);
                        n++;
                    }
                }
            }
            //XY軸の決定

            //(X,Y)=>(50,10)から配置する。
            int position_X = 50;
            // X layout: every command starts in column 50, each else moves the commands after it
            // 150 to the right and each endif moves them back; in the example commands 0, 1, 2 and
            // 4 get x = 50 and command 3 gets x = 200.
            int position_nomb = 0;
      
            //ifとelseの下がる分だけ
            for (i = 0; i < If_List.Count; i++)
            {
                //配置格納の座標
                if (If_List[i] == "else")
                {
                    position_X = position_X + 150;
                }
                else if (If_List[i] == "endif")
                {
                    position_X = position_X - 150;
                }
                else
                {
                    if (If_List[i].IndexOf("if,") != -1)
                    {
                        string[] if_Parts = If_List[i].Split(',');
                        // The number after "if," is the command index of the if itself.
                        position_nomb = int.Parse(if_Parts[1]);
                    }
                    else
                    {
                        position_nomb = int.Parse(If_List[i]);
                    }

                    Com_Info[0, position_nomb].x = position_X;
                }
            }

            //X軸の決定終わり

            int position = 10;
            // Y layout: commands are stacked 80 apart from y = 10, and each if pushes its number
            // on stack. In the example, commands 0, 1 and 2 get y = 10, 90 and 170.
            y = 0;
            //Y軸の決定
            for (i = 0; i < If_List.Count; i++)
            {
                if (If_List[i] == "else")
                {
                    // An else restarts at its if's y plus 80, so the else branch sits level with
                    // the first command of the then branch; in the example command 3 also gets y =
                    // 170.
                    position = Com_Info[0, int.Parse(stack[stack.Count - 1])].y + 80;
                }
                else if (If_List[i] == "endif")
                {
                    // position_nomb still holds the last command placed, so the search covers
                    // every command up to the end of the branch; y keeps the largest value found
                    // so far, and in the example command 4 lands at 170 + 80 = 250.
                    for (j = 0; j <= position_nomb; j++)
                    {
                        if (Com_Info[0, j].y > y)
                        {
                            y = Com_Info[0, j].y;
                        }
                    }
                    position = y + 80;
                    stack.RemoveAt(stack.Count - 1);   //閉じたifは外側のelseの基準にしない
                }
                else
                {
                    if (If_List[i].IndexOf("if,") != -1)
                    {

                        string[] ary = If_List[i].Split(',');
                        stack.Add(ary[1]);
                        position_nomb = int.Parse(ary[1]);
                    }
                    else
                    {
                        position_nomb = int.Parse(If_List[i]);
                    }
                    Com_Info[0, position_nomb].y = position;
                    position = position + 80;
                }
            }

            // The layout stack is emptied so the linking passes below start with no open ifs.
            stack.Clear();

            //////座標決定終わり
            //以下命令編集

            while (true)
            {
                // Linking works level by level: each pass links the tokens outside any else branch
                // and hands those inside else branches to the next pass through Key_List, until a
                // pass receives no tokens.
                if (If_List.Count == 0)
                {
                    break;
                }
                else
                {
                    //要素がなくなるまで
                    int else_Depth = 0;
                    // endif_Count starts at 1 and grows each time a branch end is directly
                    // followed by another else; when a command finally follows, that many copies
                    // of its number are queued in endif_List.
                    int endif_Count = 1;
                    string n_1 = "";
                    string n_2;

                    //f命令までをK_Listに格納する。
                    //f命令があったら、f命令を読み飛ばしてKey_Listに格納する

                    for (n = 0; n < If_List.Count; n++)
                    {
                        // An if at depth 0 joins K_List and pushes its number on stack to wait for
                        // its else; inside an else branch it is only passed on to the next level.
                        if (If_List[n].IndexOf("if,") != -1)
                        {
                            //fカウントが０なら
                            if (else_Depth == 0)
                            {
                                K_List.Add(If_List[n]);
                                string[] if_Parts = If_List[n].Split(',');
                                stack.Add(if_Parts[1]);
                            }
                            else
                            {
                                Key_List.Add(If_List[n]);
                            }
                        }
                        else if (If_List[n] == "else")
                        {
                            // At depth 0 this else belongs to the if on top of stack; the token
                            // right after it becomes that if's Next_No2 target.
                            if (else_Depth == 0)
                            {
                                string next_No = "";
                                //fに対するelseのBefore

                                int if_No = stack.Count - 1;

                                //命令間の接続の為に前後接続情報差し込み
                                //ifに対するelse
                                //elseの次の命令番号を取得する。
                                if (If_List[n + 1].IndexOf("if,") != -1)
                                {

                                    string[] if_Parts = If_List[n + 1].Split(',');
                                    next_No = if_Parts[1];
                                }
                                else
                                {
                                    next_No = If_List[n + 1];
                                }
                                // An else directly followed by endif is an empty branch, so the
                                // link goes to the first command after that endif, or to the head
                                // of endif_List when another endif is met first.
                                if (next_No == "endif")
                                {
                                    //空のelseの場合、endif以降の命令を探す
                                    string next = "";
                                    for (int bit = n + 2; bit < If_List.Count; bit++)
                                    {
                                        if (If_List[bit] != "else" && If_List[bit] != "endif")
                                        {
                                            if (If_List[bit].IndexOf("if,") != -1)
                                            {
                                                string[] Sentence = If_List[bit].Split(',');
                                                next = Sentence[1];
                                                break;
                                            }
                                            else
                                            {
                                                next = If_List[bit];
                                                break;

                                            }
                                        }
                                        else
                                        {
                                            //endifの場合は、endif格納変数の先頭を使う
                                            if (If_List[bit] == "endif")
                                            {
                                                next = endif_List[0];
                                                break;

                                            }
                                        }
                                    }
                                    if (next != "")
                                    {
                                        // Before_No can list several predecessors separated by
                                        // commas, so the if is appended when an entry already
                                        // exists instead of overwriting it.
                                        if (!string.IsNullOrEmpty(Com_Info[0, int.Parse(next)].Before_No))
                                        {
                                            //複数接続OK
                                            //指定IFを見つけて、その命令にnext格納変数を複数接続OKの形で前命令に格納
                                            Com_Info[0, int.Parse(next)].Before_No = Com_Info[0, int.Parse(next)].Before_No + "," + stack[if_No];
                                        }
                                        else
                                        {
                                            Com_Info[0, int.Parse(next)].Before_No = stack[if_No];
                                        }
                                        //if文のelse側の次命令にendif以降の命令を格納
                                        Com_Info[0, int.Parse(stack[if_No])].Next_No2 = next;
                                    }
                                }
                                else
                                {
                                    // Non-empty else branch: its first command gets the if as
                                    // Before_No and the if's second exit points to it; in the
                                    // example command 3 gets Before_No "1" and command 1 gets
                                    // Next_No2 "3".
                                    Com_Info[0, int.Parse(next_No)].Before_No = stack[if_No];
                                    Com_Info[0, int.Parse(stack[if_No])].Next_No2 = next_No;
                                }
                                // The if is removed from stack once its else is handled, so the
                                // next else at this level pairs with the if below it.
                                stack.RemoveAt(if_No);
                            }
                            else
                            {
                                Key_List.Add(If_List[n]);
                            }
                            // else_Depth rises on every else, so everything up to the matching
                            // endif is routed to Key_List for a later pass.
                            else_Depth++;
                        }
                        else if (If_List[n] == "endif")
                        {
                            // An endif at depth 0 closes a branch carried down from an else: its
                            // last command gets Next_No set to the head of endif_List and is added
                            // to that command's Before_No. In the example this is the second pass,
                            // where command 3 gets Next_No "4" and command 4's Before_No becomes
                            // "2,3".
                            if (else_Depth == 0)
                            {
                                //前命令情報を記憶させる
                                //Kリストが空だった場合前命令情報を記憶させない
                                string before = "";
                                // A branch with no tokens, or one ending right after else, has no
                                // last command to link here; the empty-else case was already
                                // linked at the else.
                                if (K_List.Count != 0 && If_List[n - 1] != "else")
                                {
                                    if (K_List[K_List.Count - 1].IndexOf("if,") != -1)
                                    {
                                        string[] if_Parts = K_List[K_List.Count - 1].Split(',');
                                        before = if_Parts[1];
                                    }
                                    else
                                    {
                                        before = K_List[K_List.Count - 1];
                                    }
                                    if (!string.IsNullOrEmpty(Com_Info[0, int.Parse(endif_List[0])].Before_No))
                                    {
                                        //複数接続OK
                                        Com_Info[0, int.Parse(endif_List[0])].Before_No = Com_Info[0, int.Parse(endif_List[0])].Before_No + "," + before;
                                    }
                                    else
                                    {
                                        Com_Info[0, int.Parse(endif_List[0])].Before_No = before;
                                    }
                                    //endifの次命令を設定
                                    Com_Info[0, int.Parse(before)].Next_No = endif_List[0];
                                    // The endif is kept in K_List so the chaining loop below sees
                                    // a blank there and does not link across it, and the used head
                                    // of endif_List is dropped.
                                    K_List.Add(If_List[n]);
                                    endif_List.RemoveAt(0);
                                }
                            }
                            else
                            {
                                Key_List.Add(If_List[n]);
                                // When the depth returns to 0, the token after this endif decides
                                // what the branch end will later be linked to.
                                else_Depth--;
                                if (else_Depth == 0)
                                {
                                    //f終わりの次命令情報を記憶させる
                                    if (If_List[n + 1].IndexOf("if,") != -1)
                                    {
                                        string[] if_Parts = If_List[n + 1].Split(',');
                                        endif_List.Add(if_Parts[1]);
                                    }
                                    else
                                    {
                                        if (If_List[n + 1] == "endif")
                                        {
                                            endif_List.Add(endif_List[0]);
                                        }
                                        else if (If_List[n + 1] == "else")
                                        {
                                            //if文2個目以降の前命令指定用
                                            endif_Count++;
                                        }
                                        else
                                        {
                                            //if文終わりと複数elseの設定
                                            for (j = 0; j < endif_Count; j++)
                                            {
                                                endif_List.Add(If_List[n + 1]);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Plain commands go to K_List at depth 0 and to Key_List inside an
                            // else branch.
                            if (else_Depth == 0)
                            {
                                K_List.Add(If_List[n]);
                            }
                            else
                            {
                                Key_List.Add(If_List[n]);
                            }
                        }
                    }
                    //f以外の命令間の接続を行う。
                    n_1 = "";
                    n_2 = "";
                    // Each adjacent pair in K_List is linked Next_No to Before_No, unwrapping
                    // "if,n" to n and skipping pairs that touch an endif; in the example K_List 0,
                    // if,1, 2, 4 links 0 to 1, 1 to 2 and 2 to 4.
                    for (n = 0; n < K_List.Count - 1; n++)
                    {
                        //命令間の接続の為に前後接続情報差し込み

                        if (K_List[n].IndexOf("if,") != -1)
                        {
                            string[] if_Parts = K_List[n].Split(',');
                            n_1 = if_Parts[1];
                        }
                        else
                        {
                            if (K_List[n] == "endif")
                            {
                                n_1 = "";
                            }
                            else
                            {
                                n_1 = K_List[n];
                            }
                        }

                        if (K_List[n + 1].IndexOf("if,") != -1)
                        {
                            string[] if_Parts = K_List[n + 1].Split(',');
                            n_2 = if_Parts[1];
                        }
                        else
                        {
                            if (K_List[n + 1] == "endif")
                            {
                                n_2 = "";
                            }
                            else
                            {
                                n_2 = K_List[n + 1];
                            }
                        }

                        if (n_1 != "" && n_2 != "")
                        {
                            Com_Info[0, int.Parse(n_1)].Next_No = n_2;
                            // This assignment overwrites Before_No; branch ends found in later
                            // passes are appended to the value set here, as with "2,3" for command
                            // 4.
                            Com_Info[0, int.Parse(n_2)].Before_No = n_1;
                        }
                    }

                    //データIF_Listにf内の命令情報をセットする。
                    If_List.Clear();
                    // The else-branch tokens become the next pass's If_List; the loop ends when no
                    // else branch remains.
                    K_List.Clear();

                    for (n = 0; n < Key_List.Count; n++)
                    {
                        If_List.Add(Key_List[n]);
                    }
                    Key_List.Clear();
                }
            }

            //プログラムエリアのスクロールを初期化する。
            panel1.AutoScrollPosition = new Point(0, 0);

            // The view is reset as after Read_File: scroll to origin, drop images rebuilt,
            // selection emptied, chart repainted.
            Drop_Image_Create();
            Click_No.Clear();
            Re_Paint();

        }

        /* 
        * 機能概要 : 暗号化処理
        *  
        * 引数     : string St  暗号化する文字列
        * 
        * 戻り値 　: string 暗号化された文字列
        */
        string Get_encryption(string St)
        {
            // RijndaelManaged defaults to a 256-bit key, a 128-bit block, CBC mode and PKCS7
            // padding, so the derived key is 32 bytes and the IV 16 bytes.
            RijndaelManaged r = new RijndaelManaged();
            byte[] key, iv;
            // Key and IV are derived again on every call from fixed inputs, so every call uses the
            // same pair and Back_encryption can reverse any string produced here, including ones
            // saved in earlier sessions.
            GenerateKeyFromPassword("0000", r.KeySize, out key, r.BlockSize, out iv);
            r.Key = key;
            r.IV = iv;

            // CBCモードを使用して文字列を暗号化
            byte[] bytesEncrypted =
                System.Text.Encoding.UTF8.GetBytes(St);
            ICryptoTransform encrypto = r.CreateEncryptor();
            byte[] cipheredBytea = encrypto.TransformFinalBlock(
                bytesEncrypted, 0, bytesEncrypted.Length);
            // Base64で出力
            encrypto.Dispose();
            // Base64 output holds no commas or line breaks, so an encrypted log line fits on one
            // line of a CSV file.
            return Convert.ToBase64String(cipheredBytea);

        }

        /* 
        * 機能概要 : 復号処理
        *  
        * 引数     : string St   
        * 
        * 戻り値 　: string
        */
        string Back_encryption(string St)
        {
            // Must derive the same key and IV as Get_encryption; input that is not valid Base64
            // throws a FormatException, which the log loader reports as a read failure.
            RijndaelManaged r = new RijndaelManaged();
            byte[] key, iv;
            GenerateKeyFromPassword("0000", r.KeySize, out key, r.BlockSize, out iv);
            r.Key = key;
            r.IV = iv;

            // CBCモードを使用して復号化
            byte[] bytesEncrypted = Convert.FromBase64String(St);
            ICryptoTransform decrypto = r.CreateDecryptor();
            byte[] cipheredBytea = decrypto.TransformFinalBlock(
                bytesEncrypted, 0, bytesEncrypted.Length);
            // 文字列に直す
            decrypto.Dispose();
            // UTF-8 is used in both directions, so Japanese log text survives the round trip
            // unchanged.
            return System.Text.Encoding.UTF8.GetString(cipheredBytea);

        }

        /* 
        * 機能概要 : 文字から鍵を作る関数
        *  
        * 引数     : 
        * 
        * 戻り値 　: 
        */
        private static void GenerateKeyFromPassword(string password, int keySize,
            out byte[] key, int blockSize, out byte[] iv)
        {
            // salt.lengthは8Byte以上必要であること
            byte[] salt = Encoding.UTF8.GetBytes("saltは必ず8バイト以上");

            // Rfc2898DeriveBytes is PBKDF2; the bytes come from the literal and salt given here,
            // run through 1000 iterations.
            Rfc2898DeriveBytes deriveBytes =
                new Rfc2898DeriveBytes("0000", salt);
            // 反復回数
            deriveBytes.IterationCount = 1000;

            // 鍵と初期化ベクトルを作成
            key = deriveBytes.GetBytes(keySize / 8);
            // GetBytes continues the same derived stream, so the IV is the bytes after the key,
            // not a repeat of its start.
            iv = deriveBytes.GetBytes(blockSize / 8);

        }
        #endregion

        /*---------------------------------------------------------------------------------------*/
        #region ログメニュー処理

        /* 受信内容の表示や送信メッセージの記憶所理 */
        /* 機能概要 : 送られた内容をログに記憶するようにした
        *  
        * 引数     : string St
        * 
        * 戻り値 　: void
        */
        private void Log_Add(string St)
        {
            string Log;

            string Log_CSV;

            // The separator line is logged without a time stamp; every other line gets Get_Time
            // and a full-width space in front.
            if (St == "----------------")
            {
                Log = St;
            }
            else
            {
                Log = Get_Time() + "　" + St;
            }

            // Each line is stored four ways: encrypted and plain display text, then plain and
            // encrypted CSV rows, keeping Log_List_CSV and Log_List_CSV_enc in step.
            logTextBox_enc.AppendText(Get_encryption(Log) + Environment.NewLine);
            logTextBox.AppendText(Log + Environment.NewLine);

            if (St == "----------------")
            {
                // CSV rows have six fields: day, time, ClientA_IP, Server_IP, ClientB_IP and the
                // message; the separator row leaves the three address fields empty so it still
                // splits into six.
                Log_CSV = Get_Day() + "," + Get_Time() + ",,,," + "----------------";
            }
            else
            {
                // The message is appended unescaped, so commas inside it become extra fields; the
                // loader splits with a limit of six to keep them in the message.
                Log_CSV = Get_Day() + "," + Get_Time() + "," + ClientA_IP + "," + Server_IP + "," + ClientB_IP + "," + St;
            }

            Log_List_CSV.Add(Log_CSV);
            Log_List_CSV_enc.Add(Get_encryption(Log_CSV));
        }





        /* 
        * 機能概要 : ファイルボタンを押下した場合
        *  
        * 引数     : object sender,EventArgs e
        * 
        * 戻り値 　: void
        */
        private void LogSave_btn_Click(object sender, EventArgs e)
        {
            try
            {
                saveFileDialog1.Filter = "ログファイル(*.csv)|*.csv";

                /* ファイルのタイトルをクリア */
                saveFileDialog1.FileName = "";

                if (saveFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    /* 暗号化のチェックOK */
                    string[] data_Csv;

                    // The checkbox picks which list is written; once Log_Clear has run, both lists
                    // begin with the header row, so either file starts with one.
                    if (enc_checkBox.Checked)
                    {
                        /* CSVデータに変換（暗号化） */
                        data_Csv = Log_List_CSV_enc.ToArray();
                    }
                    else
                    {
                        /* CSVデータに変換 */
                        data_Csv = Log_List_CSV.ToArray();
                    }
                    /* ファイルの読み書きを行うオブジェクトを作成する */
                    File_Read_Write.File file = new File_Read_Write.File();

                    /* 選択したファイル名で保存する */
                    file.File_Save(data_Csv, saveFileDialog1.FileName);
                }
            }
            catch (Exception)
            {
                // Any exception from the dialog or from File_Save ends here with only a message.
                MessageBox.Show("ファイルの書き込みに失敗しました。", "エラー");
            }
        }

        /* 
        * 機能概要 : ログクリアボタンを押下した場合
        *  
        * 引数     : object sender,EventArgs e
        * 
        * 戻り値 　: void
        */
        private void LogClear_btn_Click(object sender, EventArgs e)
        {
            Log_Clear();
        }

        /* 
        * 機能概要 : 通常ログ／暗号化ログの両方を画面から削除する
        *  
        * 引数     : 
        * 
        * 戻り値 　: void
        */
        private void Log_Clear()
        {
            /* ログ消去 */
            logTextBox.ResetText();
            // Each list is reseeded with log_Head, encrypted for the _enc list, so a saved file
            // starts with a header row that the loader skips and uses to tell plain from encrypted
            // files.
            logTextBox_enc.ResetText();
            Log_List_CSV.Clear();
            Log_List_CSV.Add(log_Head);
            Log_List_CSV_enc.Clear();
            Log_List_CSV_enc.Add(Get_encryption(log_Head));
        }


        /* 
        * 機能概要 : ログの読込み処理
        *  
        * 引数     : 
        * 
        * 戻り値 　: void
        */
        private void ログの読み込みToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The question appears only when the plain log display holds text; answering No
                // leaves the current log untouched.
                if (logTextBox.Text != "")
                {
                    DialogResult result = MessageBox.Show("ログを破棄して読み込みします。よろしいですか？"
                        , "確認"
                        , MessageBoxButtons.YesNo);

                    if (result == DialogResult.No)
                        return;
                }
                openFileDialog1.FileName = "";/* ファイルのタイトルをクリア */
                openFileDialog1.Filter = "ログファイル(*.csv)|*.csv";

                if (openFileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Same exact, case-sensitive extension test as for program files: "log.CSV" is
                    // refused.
                    if (Path.GetExtension(openFileDialog1.FileName) != ".csv")
                    {
                        MessageBox.Show("指定したファイルを開くことが出来ません。ファイル名を確認して下さい。"
                            , "エラー"
                            , MessageBoxButtons.OK);
                        return;
                    }
                    else
                    {
                        // The old log is cleared before the file is read, so after a failure the
                        // log holds the fresh header plus only the rows read before it.
                        Log_Clear();

                        /* ファイルの読み込み */
                        string[] Data = File.ReadAllLines(openFileDialog1.FileName, System.Text.Encoding.Default);
                        bool encrypted;
                        string Log;

                        // A plain file is recognised by its first line containing the header text
                        // "日付"; an encrypted file's header is Base64, which is ASCII only and
                        // cannot contain it.
                        if (Data[0].IndexOf("日付") != -1)
                        {
                            encrypted = false;   // 暗号化していないファイル
                        }
                        else
                        {
                            encrypted = true;    // 暗号化されたファイル
                        }

                        for (int i = 0; i < Data.Length; i++)
                        {
                            // The file's header is not copied; the header placed by Log_Clear
                            // stands in both lists instead.
                            if (i == 0)
                            {
                                //先頭行は見出しのため読み飛ばす
                            }
                            else if (encrypted == false)
                            {
                                /* 暗号化されていない場合の処理（内容の「,」では分けない） */
                                string[] ary = Data[i].Split(new char[] { ',' }, 6);

                                if (ary[5] == "----------------")
                                {
                                    Log = ary[5];
                                }
                                else
                                {
                                    // Rebuilds the display form Log_Add writes: the time from
                                    // ary[1] and the message joined by a full-width space.
                                    Log = ary[1] + "　" + ary[5];
                                }

                                logTextBox.AppendText(Log + Environment.NewLine);
                                string Log_enc = Get_encryption(Log);

                                /* ログの暗号化 */
                                logTextBox_enc.AppendText(Log_enc + Environment.NewLine);

                                // The original row is kept verbatim and its encrypted copy is
                                // computed now, matching what Log_Add stores for a new line.
                                Log_List_CSV.Add(Data[i]);
                                Log_List_CSV_enc.Add(Get_encryption(Data[i]));
                            }
                            else
                            {
                                /* 暗号化されている場合の処理 */
                                //暗号化を解除したものを、ログ、CSVログにセット
                                string Back_Log = Back_encryption(Data[i]);

                                string Log_tmp;
                                string[] ary = Back_Log.Split(new char[] { ',' }, 6);

                                if (ary[5] == "----------------")
                                {
                                    Log_tmp = ary[5];
                                }
                                else
                                {
                                    Log_tmp = ary[1] + "　" + ary[5];
                                }
                                //暗号化された状態でログにセット
                                string Log_enc = Get_encryption(Log_tmp);

                                logTextBox_enc.AppendText(Log_enc + Environment.NewLine);

                                logTextBox.AppendText(Log_tmp + Environment.NewLine);
                                //暗号化されてない状態でCSVログにセット
                                Log_List_CSV.Add(Back_Log);
                                // The file's encrypted row is kept as it is; with the fixed key
                                // and IV it equals what Get_encryption would produce for Back_Log.
                                Log_List_CSV_enc.Add(Data[i]);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Reports any failure, including a row that cannot be decrypted, after the rows
                // before it were already added.
                MessageBox.Show("ファイルの読み込みに失敗しました。"
                    , "エラー"
                    , MessageBoxButtons.OK);
            }
        }
        #endregion

        /*---------------------------------------------------------------------------------------*/
        #region コンテキストメニュー処理
        // 命令の削除でコンポーネント情報をおとす
        /* 
        * 機能概要 : 命令の削除
        *  
        * 引数     : object sender, EventArgs e
        * 
        * 戻り値 　: void
        */
        private void 命令の削除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string info = "";       //命令情報文字列
            string sentakuInfo = "";       //命令情報文字列
            // tmplist collects the numbers of every command linked to or from the selection, so
            // their state can go into the undo record too.
            List<string> tmplist = new List<string>();
            //選択が無ければ何もしない（空のアンドゥ情報を残さない）
            if (Click_No.Count == 0) return;
           
            //取出し位置
            for (int i = 0; i < Click_No.Count; i++)
            {
                // Each selected command is written in the file's dash format
                // No-Command_Name-x-y-Before_No-Next_No-Next_No2-Para, and the records are joined
                // with "/".
                info = Com_Info[Access_Routine, int.Parse(Click_No[i])].No + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].x + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].y + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Para;

                if (sentakuInfo == "")
                {
                    sentakuInfo = info;
                }
                else
                {
                    sentakuInfo = sentakuInfo + "/" + info;
                }

                // Before_No is split on commas because it can list several predecessors; Next_No
                // and Next_No2 each hold one number.
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No))
                {
                    string[] aryIf = Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No.Split(',');
                    foreach (string s in aryIf)
                    {
                        tmplist.Add(s);
                    }
                }
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No))
                {
                    tmplist.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No);
                }
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2))
                {
                    tmplist.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2);
                }

            }

            //選択された周辺のコンポーネント情報をUNDO
            for (int i = 0; i < tmplist.Count; i++)
            {
                // A neighbour is recorded only when the inner loop reaches the last selected
                // number without a match, so selected commands are not written twice; a neighbour
                // linked to several selected commands is recorded once per link.
                for (int x = 0; x < Click_No.Count; x++)
                {
                    if (tmplist[i] == Click_No[x])
                    {
                        break;
                    }
                    else
                    {
                        if (x == Click_No.Count - 1)
                        {
                            if (!string.IsNullOrEmpty(tmplist[i]))
                            {
                                info = Com_Info[Access_Routine, int.Parse(tmplist[i])].No + "-" +
                                       Com_Info[Access_Routine, int.Parse(tmplist[i])].Command_Name + "-" +
                                       Com_Info[Access_Routine, int.Parse(tmplist[i])].x + "-" +
                                       Com_Info[Access_Routine, int.Parse(tmplist[i])].y + "-" +
                                       Com_Info[Access_Routine, int.Parse(tmplist[i])].Before_No + "-" +
                                       Com_Info[Access_Routine, int.Parse(tmplist[i])].Next_No + "-" +
                                       Com_Info[Access_Routine, int.Parse(tmplist[i])].Next_No2 + "-" +
                                       Com_Info[Access_Routine, int.Parse(tmplist[i])].Para;

                                // The record holds the full state of the selected commands first,
                                // then of their unselected neighbours, all taken before any link
                                // is cut.
                                sentakuInfo = sentakuInfo + "/" + info;

                            }

                        }
                    }
                }
            }
            //情報の退避
            Undo_List.Add("2=" + sentakuInfo);

            /* アンドゥ情報の調整 */
            UndoList_Adjust();

            /* ドロップのDispose */
            Drop_Image_Dispose();

            /* 選択されたコンポーネント情報の破棄 */
            for (int i = 0; i < Click_No.Count; i++)
            {
                // The slot is emptied field by field; a null Command_Name is what the loop below
                // uses to skip empty slots.
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].No = 0;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].x = 0;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].y = 0;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Para = null;
              
                //他の命令を分離する。

                for (int j = 0; j < Max_Command_No; j++)
                {

                    // Every remaining command is detached from the deleted number: Next_No and
                    // Next_No2 equal to it are cleared, and it is removed from Before_No lists.
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, j].Command_Name))
                    {

                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, j].Next_No))
                        {
                            if (Com_Info[Access_Routine, j].Next_No == Click_No[i])
                            {
                                Com_Info[Access_Routine, j].Next_No = null;
                            }

                        }

                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, j].Next_No2))
                        {
                            if (Com_Info[Access_Routine, j].Next_No2 == Click_No[i])
                            {
                                Com_Info[Access_Routine, j].Next_No2 = null;
                            }

                        }

                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, j].Before_No))
                        {
                            string Before = Com_Info[Access_Routine, j].Before_No;

                            // IndexOf is only a substring pre-check and the exact compare after
                            // the split decides: deleting "3" turns "3,13" into "13", while
                            // deleting "1" matches inside "13" but leaves "3,13" unchanged.
                            if (Before.IndexOf(Click_No[i]) != -1)
                            {
                                string wk = "";

                                string[] bukken_ary = Before.Split(',');
                                foreach (string bef in bukken_ary)
                                {
                                    if (bef != Click_No[i])
                                    {
                                        if (wk != "")
                                        {
                                            wk += ",";
                                        }
                                        wk += bef;

                                    }

                                }
                                // Becomes an empty string when the deleted command was the only
                                // predecessor.
                                Com_Info[Access_Routine, j].Before_No = wk;
                            }


                        }

                    }
                }
            }

            Dispose_Combo();
            Dispose_Parameter();

            /* コンポーネントを削除したので、-1を設定する。 */
            Delete_Compornent_No = -1;
            // Click_No is emptied so no later action refers to the freed slots.
            Click_No.Clear();

            // The drop images disposed before the edit are rebuilt from the changed Com_Info, then
            // the chart is repainted.
            Drop_Image_Create();
            Re_Paint();

        }

        // 矢印を消すでコンポーネント情報をおとす
        /* 
        * 機能概要 : 矢印を消すをクリックした場合
        *  
        * 引数     : object sender, EventArgs e
        * 
        * 戻り値 　: void
        */
        private void 矢印を消すToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string info = "";
            string sentakuInfo = "";
            List<string> tmplist = new List<string>();
            //選択が無ければ何もしない（空のアンドゥ情報を残さない）
            if (Click_No.Count == 0) return;

            //選択された命令情報退避
            for (int i = 0; i < Click_No.Count; i++)
            {
                // Undo capture works as in the delete handler, but the record is tagged "5="
                // rather than "2=".
                info = Com_Info[Access_Routine, int.Parse(Click_No[i])].No + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].x + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].y + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 + "-" +
                       Com_Info[Access_Routine, int.Parse(Click_No[i])].Para;

                if (sentakuInfo == "")
                {
                    sentakuInfo = info;
                }
                else
                {
                    sentakuInfo = sentakuInfo + "/" + info;
                }

                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No))
                {
                    string[] aryIf = Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No.Split(',');
                    foreach (string s in aryIf)
                    {
                        tmplist.Add(s);
                    }
                }

                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No))
                {
                    tmplist.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No);
                }

                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2))
                {
                    tmplist.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2);
                }
            }
            //影響の受ける命令情報退避
            for (int i = 0; i < tmplist.Count; i++)
            {
                for (int x = 0; x < Click_No.Count; x++)
                {
                    if (tmplist[i] == Click_No[x])
                    {
                        break;
                    }
                    else
                    {
                        if (x == Click_No.Count - 1)
                        {
                            info = Com_Info[Access_Routine, int.Parse(tmplist[i])].No + "-" +
                                   Com_Info[Access_Routine, int.Parse(tmplist[i])].Command_Name + "-" +
                                   Com_Info[Access_Routine, int.Parse(tmplist[i])].x + "-" +
                                   Com_Info[Access_Routine, int.Parse(tmplist[i])].y + "-" +
                                   Com_Info[Access_Routine, int.Parse(tmplist[i])].Before_No + "-" +
                                   Com_Info[Access_Routine, int.Parse(tmplist[i])].Next_No + "-" +
                                   Com_Info[Access_Routine, int.Parse(tmplist[i])].Next_No2 + "-" +
                                   Com_Info[Access_Routine, int.Parse(tmplist[i])].Para;

                            sentakuInfo = sentakuInfo + "/" + info;
                        }
                    }
                }
            }
            //情報の退避
            Undo_List.Add("5=" + sentakuInfo);

            /* アンドゥ情報の調整 */
            UndoList_Adjust();

            /* ドロップのDispose */
            Drop_Image_Dispose();

            //命令間を分ける
            for (int i = 0; i < Click_No.Count; i++)
            {
                // Only outgoing links are cut: the selected command is removed from the Before_No
                // of its Next_No and Next_No2 targets, then its own two exits are cleared, while
                // links coming into it and its own Before_No stay. If command 4 has Before_No
                // "2,3" and selected command 3 has Next_No "4", command 4 ends with "2".
                string wk = Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No;

                if (!string.IsNullOrEmpty(wk))
                {
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(wk)].Before_No))
                    {
                        string before = "";
                        string[] ary = Com_Info[Access_Routine, int.Parse(wk)].Before_No.Split(',');
                        foreach (string bef in ary)
                        {
                            if (bef != Click_No[i])
                            {
                                if (before != "")
                                {
                                    before = before + "," + bef;
                                }
                                else
                                {
                                    before = bef;
                                }
                            }
                        }
                        // Becomes an empty string when the selected command was the target's only
                        // predecessor.
                        Com_Info[Access_Routine, int.Parse(wk)].Before_No = before;
                    }
                }

                wk = Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2;
                if (!string.IsNullOrEmpty(wk))
                {
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(wk)].Before_No))
                    {
                        string before = "";
                        string[] ary = Com_Info[Access_Routine, int.Parse(wk)].Before_No.Split(',');
                        foreach (string bef in ary)
                        {
                            if (bef != Click_No[i])
                            {
                                if (before != "")
                                {
                                    before = before + "," + bef;
                                }
                                else
                                {
                                    before = bef;
                                }
                            }
                        }
                        Com_Info[Access_Routine, int.Parse(wk)].Before_No = before;
                    }
                }
                //命令情報の消去
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 = null;
            }
            // The drop images disposed before the edit are rebuilt and the chart repainted; the
            // selection in Click_No is kept.
            Drop_Image_Create();
            Re_Paint();
        }
        #endregion
    }
}
