/*
 * Runs the program editor's visual side: it swaps which panels and palette tabs are shown, drags
 * command blocks from the palette onto a main or interrupt canvas, loads a dropped .sfnet file,
 * and rebuilds or removes the placed blocks. A drag starts in DragImage0_MouseDown, which stores
 * the command ID in Drag_No; DropPanel_DragDrop reads that ID later. The drop writes the block
 * into Com_Info[Access_Routine, slot] and creates its PictureBox in Drop_Image at index
 * Access_Routine * Max_Command_No + slot. Drop_Image_Create rebuilds those controls from Com_Info,
 * and Drop_Image_Dispose removes them by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace MILANOR
{
    public partial class NetClient : Form
    {
        // ---<コンポーネント表示の切り替え>----------
        private void showProgram()
        {
            // Comm_panel1 goes to the same spot (7, 235) that show_Send and show_Recieve use, so
            // the three panels overlap and only the visible one shows.
            Comm_panel1.Left = 7;   // 左寄せに配置
            Comm_panel1.Top = 235;  // 上下位置新規設定
            Comm_panel1.Visible = true;
            Comm_panel3.Visible = false;
            Comm_panel2.Visible = false;
            logMessageBox.Visible = false;
            // The log box fills panel2 except a 90 px strip at the bottom; with panel2 at 400 px
            // high, the log is 310 px high.
            logTextBox.Visible = true;
            logTextBox.Top = 0;
            logTextBox.Left = 0;
            logTextBox.Width = panel2.Width;
            logTextBox.Height = panel2.Height - 90;
        }

        // ---<コンポーネント表示の切り替え>----------
        private void show_2()
        {
            // Moves the DragImage62 tab to the left slot and hides DragImage63. Of the check tabs,
            // DragImage82 is shown and DragImage85 and DragImage86 are hidden.
            DragImage62.Left = 3;   // タスクタブの位置をずらす
            DragImage62.Top = 44;
            DragImage62.Visible = true;
            DragImage63.Visible = false;
            DragImage82.Left = 3;   // チェックタブを左側に表示
            DragImage82.Top = 45;
            DragImage82.Visible = true;
            DragImage85.Visible = false;
            DragImage86.Visible = false;
        }

        // ---<コンポーネント表示の切り替え>----------
        private void show_2_1()
        {
            // Same layout as show_2, except that DragImage85 is the check tab shown and
            // DragImage82 and DragImage86 are hidden.
            DragImage62.Left = 3;   // タスクタブの位置をずらす
            DragImage62.Top = 44;
            DragImage62.Visible = true;
            DragImage63.Visible = false;
            DragImage85.Left = 3;   // チェックタブを左側に表示
            DragImage85.Top = 45;
            DragImage85.Visible = true;
            DragImage86.Visible = false;
            DragImage82.Visible = false;
        }

        // ---<コンポーネント表示の切り替え>----------
        private void show_3()
        {
            // Shows DragImage63 in the left slot in place of DragImage62, and puts DragImage86 at
            // x = 72 beside it. DragImage82 is not touched here, so it keeps whatever visibility
            // an earlier call gave it.
            DragImage63.Left = 3;   // インタフェースタブを左に寄せて表示
            DragImage63.Top = 44;
            DragImage62.Visible = false;
            DragImage63.Visible = true;
            DragImage86.Left = 72;  // チェックタブをセカンドポジションに移動
            DragImage86.Top = 45;
            DragImage86.Visible = true;
            DragImage85.Visible = false;
        }

        // ---<コンポーネント表示の切り替え(メッセージ)>----------
        private void show_Send()
        {
            // Comm_panel2 uses the shared position (7, 235), and the other two panels are hidden.
            Comm_panel2.Left = 7;   // 左寄せに配置
            Comm_panel2.Top = 235;  // 上下位置新規設定
            Comm_panel1.Visible = false;
            Comm_panel2.Visible = true;
            Comm_panel3.Visible = false;
        }

        // ---<コンポーネント表示の切り替え>----------
        private void show_Recieve()
        {
            // Comm_panel3 uses the shared position (7, 235), and the other two panels are hidden.
            Comm_panel3.Left = 7;   // 左寄せに配置
            Comm_panel3.Top = 235;  // 上下位置新規設定
            Comm_panel1.Visible = false;
            Comm_panel2.Visible = false;
            Comm_panel3.Visible = true;
        }

        // ---<アプリケーション終了イベント>------------------------------
        private void Fro_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The prompt appears only when commands are placed and the current program (Save_List,
            // made anew here) does not match a saved file. The timer is stopped only when the form
            // really closes.
            Create_Save_List();
            if (Get_Com_Count() > 0 && !Check_SaveFile(Save_List))
            {
                // Answering Yes falls through to the timer stop below and lets the close go ahead.
                DialogResult ret = MessageBox.Show("画面を閉じるとプログラムは消去されます。よろしいですか？", "確認", MessageBoxButtons.YesNo);
                if (ret == DialogResult.No)
                {
                    e.Cancel = true;    // キャンセルの場合は閉じない
                    return;
                }
            }
            // The timer is stopped after the prompt, so a cancelled close leaves USBRecieveTimer
            // running.
            USBRecieveTimer.Enabled = false; // タイマー停止
        }

        // ---<画面が閉じた>------------------------------
        private void NetClient_FormClosed(object sender, FormClosedEventArgs e)
        {
            // server may still be null here, and it is closed only if it was created.
            if(server != null)
                server.Close();
            // 保留中の受信（時刻待ちなど）も画面と共に消す。受信処理スレッド（LongTask）はこれを見て止まる
            lock (Log_process) { Log_process.Clear(); Log_Pool.Clear(); Log_process_Count = 0; }

            // フォルダ内の全ファイルを削除する
            DirectoryInfo dir = new DirectoryInfo(MyFunction.Base_Folder_Name());
            // Deletes every file directly inside the base folder. GetFiles() without a search
            // option does not descend into subfolders, so those are left as they are.
            foreach (var file in dir.GetFiles())
            {
                file.Delete();
            }
            // The menu is shown modelessly as a new top-level window, so it stays open after this
            // form has closed.
            var menu = new Menu();
            // メニュー画面を表示
            menu.StartPosition = FormStartPosition.CenterScreen;
            menu.Visible = true;
        }

        // ---<ドラッグイメージイベント>-----------------------------
        private void DragImage0_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // 既定のドラッグアンドドロップのようなフィードバック
            e.UseDefaultCursors = true;
        }

        // ---<ドラッグ開始イベント>-----------------------------
        private void DragImage0_MouseDown(object sender, MouseEventArgs e)
        {
            // Remove(0, 9) strips the first nine characters of the control name, the length of
            // "DragImage", so "DragImage62" yields "62". This runs for any mouse button, and the
            // value stays in Drag_No until the next press.
            Drag_No = ((PictureBox)sender).Name.Remove(0, 9);   // ドラッグした命令の識別番号を取る

            // Only a left-button press starts a drag; other buttons only update Drag_No.
            if (e.Button == MouseButtons.Left)
            {
                // DoDragDrop メソッド を発行する
                PictureBox p = (PictureBox)sender;
                Bitmap bmp = (Bitmap)((PictureBox)sender).Image;
                // The drag carries the palette bitmap. The drop handler takes it back out as the
                // image of the new block.
                DataObject data = new DataObject(DataFormats.Bitmap, bmp);
                p.DoDragDrop(data, DragDropEffects.All);
            }
        }
        
        // ---<コンポーネントドラッグイベント>-----------------------------
        private void DropPanel_DragEnter(object sender, DragEventArgs e)
        {
            // Palette drags (bitmap data) are always accepted as Copy. Any other drag is accepted
            // only if it is a file list in which every path is an existing file.
            if (e.Data.GetDataPresent(DataFormats.Bitmap))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                string[] FileName = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Data that is neither a bitmap nor a file list gives null here and is refused.
                if (FileName == null)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }
                foreach (string f in FileName)
                {
                    // Folders fail File.Exists, so dropping a folder is refused.
                    if (!File.Exists(f))
                    {
                        e.Effect = DragDropEffects.None;
                        return;
                    }
                }
                e.Effect = DragDropEffects.Copy;
            }
        }

        // ---<コンポーネントドロップイベント>--------------
        private void DropPanel_DragDrop(object sender, DragEventArgs e)
        {
            // Any exception in the drop ends in one generic message. State written before the
            // throw, such as a Com_Info entry, stays as it is.
            try
            {
                // ファイル名取得処理
                string[] FileName = (string[])e.Data.GetData(DataFormats.FileDrop);    
                // A file drop returns inside this branch, so it never reaches the block-placement
                // code that follows.
                if (FileName != null)
                {
                    // ファイルをドロップした場合
                    if (FileName.Length > 1)
                    {
                        // Exactly one file is accepted; a multi-file drop is refused before its
                        // extension is checked.
                        MessageBox.Show("複数のファイルは開けません。ドロップするファイルは１つにして下さい。", "エラー");
                        return;
                    }

                    // The extension is compared in lower case, so ".SFNET" is accepted too.
                    if(Path.GetExtension(FileName[0]).ToLower() != ".sfnet")
                    {
                        MessageBox.Show("指定したファイルを開くことが出来ません。ファイル名を確認して下さい。", "エラー");

                        return;
                    }

                    // If Read_File returns false, the title and Total_FileName keep their earlier
                    // values.
                    if (!Read_File(FileName[0])) return;
                    this.Text = Form_Title + FileName[0];      // タイトルにファイル名を表示
                    Total_FileName = FileName[0];              // ファイル名を取得

                    return;
                }

                // DragEventArgs gives X and Y in screen coordinates. The code converts them below
                // with PointToClient on the target panel.
                Point pos = new Point(e.X, e.Y);           // ドロップ位置を取得

                // -1 means no free slot is left in the current routine, which is checked next.
                Access_Image_No = Get_Image_No();

                // 配置できる命令数以下の場合
                if (Access_Image_No == -1)                 // -1だったら配置出来ない命令
                {
                    MessageBox.Show("配置できる命令数は" + Max_Command_No.ToString() + "個までです。これ以上命令を追加できません。", "エラー", MessageBoxButtons.OK);
                    return;
                }

                // スタート命令と割り込み開始命令だったら
                if ((Drag_No == "80") || (Drag_No == "60") || (Drag_No == "90"))
                {
                    // スタート命令は重複配置を出来なくさせる
                    if ((Com_Info[Access_Routine, 0].Command_Name == "start") || (Com_Info[Access_Routine, 0].Command_Name == "m_start_s") || (Com_Info[Access_Routine, 0].Command_Name == "m_start_r"))
                    {
                        MessageBox.Show("スタート命令はすでに配置しております。" + Environment.NewLine + "プログラムを確認して下さい。", "エラー", MessageBoxButtons.OK);
                        return;
                    }
                    // Start blocks (IDs 80, 60 and 90) always take slot 0, overriding the slot
                    // Get_Image_No chose. This is why the duplicate check above looks at slot 0
                    // only.
                    Access_Image_No = 0;        // スタート命令は０に置く
                }

                // データ配列に書き込む
                Com_Info[Access_Routine, Access_Image_No].No = Access_Image_No;                                              // 配置番号
                // Get_ComName turns the ID into the stored command name. An ID it does not list
                // stores "".
                Com_Info[Access_Routine, Access_Image_No].Command_Name = Get_ComName(Drag_No);                               // 配置命令種別
                // From here the block lives in Drop_Image at index Access_Routine * Max_Command_No
                // + slot and is named after that index. With Max_Command_No = 50, routine 1 slot 3
                // gives Drop_Image[53], named "Drop_Image53". Routine 0 stores coordinates
                // relative to DropPanel, and any other routine relative to DropPanel_Recieve. A
                // drop at screen (500, 400) on a panel whose origin is at (300, 250) stores (200,
                // 150).
                if (Access_Routine == 0)
                {
                    Com_Info[Access_Routine, Access_Image_No].x = DropPanel.PointToClient(pos).X;                            // Ｘ位置
                    Com_Info[Access_Routine, Access_Image_No].y = DropPanel.PointToClient(pos).Y;                            // Ｙ位置
                }
                else
                {
                    Com_Info[Access_Routine, Access_Image_No].x = DropPanel_Recieve.PointToClient(pos).X;                    // Ｘ位置
                    Com_Info[Access_Routine, Access_Image_No].y = DropPanel_Recieve.PointToClient(pos).Y;                    // Ｙ位置
                }

                // ドロップ先の処理
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No] = new PictureBox();

                // コピーするコンポーネントサイズ
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].SizeMode = PictureBoxSizeMode.AutoSize;
                // コピーした位置を指定
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].Location = new System.Drawing.Point(Com_Info[Access_Routine, Access_Image_No].x, Com_Info[Access_Routine, Access_Image_No].y);
                // コピーしたコンポーネントにコントロール名を指定
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].Name = "Drop_Image" + ((Access_Routine * Max_Command_No) + Access_Image_No).ToString();
                // コピーしたコンポーネントの背景色を決める
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].BackColor = Color.White;
                // コピーしたコンポーネントの図柄を指定
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].Image = (Bitmap)e.Data.GetData(DataFormats.Bitmap, false);
                // コピーしたコンポーネントの表示位置を指定
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].BringToFront();

                //　コピーしたコンポーネントにイベント(マウス押されて動かした時)を追加
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].ContextMenuStrip = contextMenuStrip1;
                // Every placed block gets the same move, click and drop handlers, so it can be
                // dragged around, selected and used as a drop target.
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].MouseDown += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseDown);
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].MouseMove += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseMove);
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].MouseUp += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseUp);
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].Click += new System.EventHandler(Drop_Image_Click);
                // The block reuses DropPanel_DragEnter to decide what it accepts. A drop onto it
                // goes to Drop_ImageDragDrop, not to this method.
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].DragEnter += new DragEventHandler(DropPanel_DragEnter);     // ドラッグエンター時のイベント
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].DragDrop += new DragEventHandler(Drop_ImageDragDrop);
                Drop_Image[Access_Routine * Max_Command_No + Access_Image_No].AllowDrop = true;

                // ルーチンの区別をしてドロップイベントを登録
                if (Access_Routine == 0)
                {
                    // 親パネルにコントロールを登録
                    Control[] ch = this.Controls.Find("DropPanel", true);
                    // Controls.Find searches child controls recursively and the drop area is cast
                    // to PictureBox. If no such control is found, the new block is left without a
                    // parent.
                    if (ch.Length > 0)
                    {
                        ((PictureBox)ch[0]).Controls.Add(Drop_Image[Access_Routine * Max_Command_No + Access_Image_No]);
                    }
                }
                else
                {
                    // 親パネルにコントロールを登録
                    Control[] ch = this.Controls.Find("DropPanel_Recieve", true);
                    if (ch.Length > 0)
                    {
                        ((PictureBox)ch[0]).Controls.Add(Drop_Image[Access_Routine * Max_Command_No + Access_Image_No]);
                    }
                }

                // 汎用系命令の場合
                if ((Drag_No != "80") && (Drag_No != "81") && (Drag_No != "60") && (Drag_No != "61") && (Drag_No != "90") && (Drag_No != "91"))
                {
                    // Every ID except the start/end pairs 80/81, 60/61 and 90/91 gets its
                    // parameters through a Net_Para dialog or from Get_DropPara.
                    Net_Para n = new Net_Para();

                    // 命令IDごとにパラメータを作る
                    n.Drop_Mode = int.Parse(Drag_No);

                    // The vertical scroll position of panel1 is passed along so the dialog
                    // placement can take a scrolled canvas into account.
                    int scr = this.panel1.VerticalScroll.Value;

                    // The helpers return offsets that are added to the form's own screen position,
                    // which places the dialog near the drop point.
                    n.Left = this.Left + Get_Fro_Para_x(panel1.Width, this.PointToClient(pos).X, n.Width, scr);    // パネルの幅を基準にする
                    n.Top = this.Top + Get_Fro_Para_y(panel1.Height, this.PointToClient(pos).Y, n.Height,scr);      // パネルの高さを基準にする
       					
                    // メニューモードの場合はパラメータ画面を開く
				    if (MyConst.submenu_Mode)
                    {
                        // OKボタンを押した時だけパラメータを登録するので、設定後のパラメータを格納しておくことが重要
                        if (n.ShowDialog() == DialogResult.OK)
                        {
                            // Para_Result is read only after OK. Cancel falls back to the same
                            // Get_DropPara defaults that menuless mode uses.
                            Com_Info[Access_Routine, Access_Image_No].Para = n.Para_Result;
                            Zukei_Output(Access_Image_No);                      // 図形を出力する
                        }
                        else
                        {
                            // キャンセルの場合はドロップ時の初期値にする
                            Com_Info[Access_Routine, Access_Image_No].Para = Get_DropPara(Drag_No);
                            // In each branch, Zukei_Output runs only after Para has been stored
                            // for this slot.
                            Zukei_Output(Access_Image_No);
                        }
                    }
                    else
                    {
                        // メニューレスモードはドラッグ操作によって全てのパラメータを決めていく
                        Com_Info[Access_Routine, Access_Image_No].Para = Get_DropPara(Drag_No);
                        // Menuless mode does not open a dialog, so every new block starts with its
                        // ID's drop defaults.
                        Zukei_Output(Access_Image_No);      // 図形を出力する
                    }
                }
                else
                {
                    // スタート命令でパラメータが無い場合
                    Com_Info[Access_Routine, Access_Image_No].Para = "0,0,0,0,0,0";
                    // Start and end blocks carry six zero fields, the same comma-separated shape
                    // the other parameter strings are split by.
                    Zukei_Output(Access_Image_No);  // 図形を出力する
                }

                // フォント設定値があったら
                if ((Drag_No == "66") || (Drag_No == "96"))    // 伝令フォント命令
                {
                    // Font blocks keep a flag in field 0 and a colour name in field 1; a non-zero
                    // flag paints the block background with that colour. This must run after the
                    // parameters are set.
                    string[] buf = Com_Info[Access_Routine, Access_Image_No].Para.Split(',');
                    // The outer test already limits Drag_No to 66 or 96, so this condition comes
                    // down to whether field 0 is not "0".
                    if (((Drag_No == "66") && (buf[0] != "0")) || ((Drag_No == "96") && (buf[0] != "0"))) // 設定色がターゲット設定されていたら
                    {
                        // The block is looked up by the name given to it above, which is the same
                        // control as the Drop_Image entry.
                        Control[] ch = this.Controls.Find("Drop_Image" + ((Access_Routine * Max_Command_No) + Access_Image_No).ToString(), true);
                        if (ch.Length > 0)
                        {
                            ((PictureBox)ch[0]).BackColor = MyFunction.Get_ColorName(buf[1]);
                        }
                    }
                }

                panel1.Focus();                                    // コンポートを押してもスクロールしないようにする

                // パラメータの表示中にコンポーネントをドロップしたら消去する
                if (!(Delete_Compornent_No == -1))
                {
                    // Delete_Compornent_No is -1 when no block's editor is open. Otherwise the
                    // editor controls, the command combo, the selection number and Click_No are
                    // cleared, so no stale editor stays attached to another block.
                    Dispose_Parameter();    // 表示中の命令のパラメーターをすべて消去する
                    Dispose_Combo();        // コンポーネント削除のコンボボックスを消去する
                    Delete_Compornent_No = -1;
                    Click_No.Clear();
                }

                // 配置文字列の情報をUndoバッファに入れる
                Undo_List.Add("1=" + Access_Routine.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].No.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].Command_Name + "-" + Com_Info[Access_Routine, Access_Image_No].x.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].y.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].Before_No + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No2 + "-" + Com_Info[Access_Routine, Access_Image_No].Para);

                // Undoバッファの整理
                UndoList_Adjust();
            }
            catch (Exception)
            {
                // The message is the same for every exception type, whether it comes from parsing,
                // the dialog, or control setup.
                MessageBox.Show("エラーが発生しました。" + Environment.NewLine + "ソフトを再起動するか再度インストールして下さい。", "警告", MessageBoxButtons.OK);
            }
        }

        // ---<配置した命令の命令名を取得する>-------------
        private string Get_ComName(string No)
        {
            // IDs 60–69 map to names ending in "_s", 90–99 to names ending in "_r", and 80–86 to
            // names without a suffix. IDs not listed, such as 68 or 93, fall to default and return
            // "".
            switch (No)
            {
                default:     // スタート命令は該当しない
                    return "";

                case "60":
                    return "m_start_s";
                case "61":
                    return "m_end_s";
                case "62":
                    return "m_message_s";
                case "63":
                    return "m_message_ip_s";
                case "64":
                    return "m_pass_s";
                case "65":
                    return "m_loop_s";
                case "66":
                    return "m_font_s";
                case "67":
                    return "m_wait_s";
                case "69":
                    return "m_if_s";

                case "90":
                    return "m_start_r";
                case "91":
                    return "m_end_r";
                case "92":
                    return "m_message_r";
                case "94":
                    return "m_pass_r";
                case "95":
                    return "m_sound_r";
                case "96":
                    return "m_font_r";
                case "97":
                    return "m_wait_r";
                case "99":
                    return "m_if_r";

                case "80":
                    return "start";
                case "81":
                    return "end";  
                case "82":
                    return "server";
                case "83":
                    return "wait";
                case "84":
                    return "if";
                case "85":
                    return "prog";
                case "86":
                    return "prog_ip";
            }
        }

        // ---<コンポーネントを削除する>--------------
        private void Drop_Image_Dispose()
        {
            // Covers the indices of both routines, 0 to 2 * Max_Command_No − 1. Each control found
            // is disposed, which also removes it from its panel. The Drop_Image array still holds
            // references to the disposed controls until Drop_Image_Create replaces them.
            for (int i = 0; i < Max_Command_No * 2; i++)
            {
                Control[] ch = this.Controls.Find("Drop_Image" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((PictureBox)ch[0]).Dispose();
                }
            }
        }

        // ---<保存したファイルを開いて再配置する>--------------
        private void Drop_Image_Create()
        {
            // 現在の状態を整理して開く
            for (int i = 0; i < 2; i++)
            {
                // Access_Routine is kept equal to i while rebuilding, because Zukei_Output is
                // passed only the slot number j.
                if (i == 0) { Access_Routine = 0; }   // メインルーチン
                else { Access_Routine = 1; }      // 割り込みルーチン

                // ループして配置したい命令の数を作る
                for (int j = 0; j < Max_Command_No; j++)
                {
                    // A null or empty Command_Name marks a free slot, and no control is created
                    // for it.
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, j].Command_Name))
                    {
                        Drop_Image[(i * Max_Command_No) + j] = new PictureBox();    // 再度作り直し

                        // コピーするコンポーネントサイズ
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, j].Command_Name, Com_Info[Access_Routine, j].Para);
                        // i and Access_Routine are equal here, so Com_Info[i, j] is the same entry
                        // as Com_Info[Access_Routine, j].
                        graphic_height = Get_graphic_Height(Com_Info[i, j].Command_Name, Com_Info[i, j].Para);

                        // The size is set explicitly from the command name and parameters, while a
                        // freshly dropped block uses AutoSize instead.
                        Drop_Image[(i * Max_Command_No) + j].Size = new Size(graphic_width, graphic_height);
                        // コピーした位置を指定
                        Drop_Image[(i * Max_Command_No) + j].Location = new System.Drawing.Point(Com_Info[i, j].x, Com_Info[i,j].y);
                        // コピーしたコンポーネントに番号を指定
                        Drop_Image[(i * Max_Command_No) + j].Name = "Drop_Image" + ((i * Max_Command_No) + j).ToString();
                        // コピーしたコンポーネントの背景色を決める
                        Drop_Image[(i * Max_Command_No) + j].BackColor = Color.White;
                        // 図柄を変える
                        Zukei_Output(j);
                        // コピーしたコンポーネントの表示位置を指定
                        Drop_Image[(i * Max_Command_No) + j].BringToFront();

                        // 伝令フォント命令の場合
                        if ((Com_Info[i, j].Command_Name == "m_font_s")  || (Com_Info[i, j].Command_Name == "m_font_r"))   
                        {
                            string[] buf = Com_Info[i, j].Para.Split(',');    // パラメータを分解して読み込み
                            // Same rule as on drop: a non-zero field 0 colours the block
                            // background with the colour named in field 1.
                            if (buf[0] != "0")  // 対象色(0以外だったら無条件で設定される。
                            {
                                Drop_Image[(i * Max_Command_No) + j].BackColor = MyFunction.Get_ColorName(buf[1]);
                            }
                        }
                        
                        // コンポートにドロップした時にパラメータが出来るようにコンテキストメニューを追加
                        Drop_Image[(i * Max_Command_No) + j].ContextMenuStrip = this.contextMenuStrip1;
                        
                        //　コピーしたコンポーネントにイベントを追加 マウスが押された時
                        Drop_Image[(i * Max_Command_No) + j].MouseDown += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseDown);
                        // マウスを動かした時
                        Drop_Image[(i * Max_Command_No) + j].MouseMove += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseMove);
                        // マウスが離れた時
                        Drop_Image[(i * Max_Command_No) + j].MouseUp += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseUp);

                        //　命令を踏んだら
                        Drop_Image[(i * Max_Command_No) + j].Click += new System.EventHandler(Drop_Image_Click);

                        // DropPanel上にドラッグエンターとドラッグドロップイベントを発生させる
                        Drop_Image[(i * Max_Command_No) + j].DragEnter += new DragEventHandler(DropPanel_DragEnter);
                        // These are the same handlers a dropped block receives, so a loaded block
                        // behaves like one placed by hand.
                        Drop_Image[(i * Max_Command_No) + j].DragDrop += new DragEventHandler(Drop_ImageDragDrop);
                        Drop_Image[(i * Max_Command_No) + j].AllowDrop = true;

                        // Routine 0 goes onto DropPanel and routine 1 onto DropPanel_Recieve,
                        // matching where the stored coordinates were measured.
                        if (i == 0)
                        {
                            // 親パネルにコントロールを登録
                            Control[] ch = this.Controls.Find("DropPanel", true);
                            if (ch.Length > 0)
                            {
                                ((PictureBox)ch[0]).Controls.Add(Drop_Image[(i * Max_Command_No) + j]);
                            }
                        }
                        else
                        {
                            // 親パネルにコントロールを登録
                            Control[] ch = this.Controls.Find("DropPanel_Recieve", true);
                            if (ch.Length > 0)
                            {
                                ((PictureBox)ch[0]).Controls.Add(Drop_Image[(i * Max_Command_No) + j]);
                            }
                        }
                    }
                }
            }

            
            // タブの状態によって書き込むルーチンが異なるので、書き込むルーチンを初期化
            if (Program_tab.SelectedIndex == 0)
            {
                // The loop leaves Access_Routine at 1, so it is reset from the selected tab: tab 0
                // writes to routine 0, and any other tab to routine 1.
                Access_Routine = 0;          // メインルーチン
            }
            else
            {
                Access_Routine = 1;          // 割り込みルーチン
            }
        }

        // ---<パラメータのコンポーネントを消去する>-----------------
        private void Dispose_Parameter()
        {
            // 名前を含んでいるコンポーネントが有ったら消去する
            for (int i = 0; i < 2; i++)
            {
                // Each editor control is looked up by a fixed name anywhere on the form and
                // disposed if found. A name that is not present is skipped, so calling this with
                // no editor open does nothing.
                Control[] ch = this.Controls.Find("Para_Label" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((Label)ch[0]).Dispose();
                }
            }

            // Loops with an upper bound of 1 check only index 0, for example "Para_Edit0".
            for (int i = 0; i < 1; i++)
            {
                Control[] ch = this.Controls.Find("Para_Edit" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((TextBox)ch[0]).Dispose();
                }
            }

            for (int i = 0; i < 1; i++)
            {
                Control[] ch = this.Controls.Find("Para_TrackBar" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((TrackBar)ch[0]).Dispose();
                }
            }

            for (int i = 0; i < 1; i++)
            {
                Control[] ch = this.Controls.Find("Para_Button" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((Button)ch[0]).Dispose();
                }
            }

            // Four boxes, IP_Edit0 to IP_Edit3, and three labels, IP_Label0 to IP_Label2, are
            // removed by name.
            for (int i = 0; i < 4; i++)
            {
                Control[] ch = this.Controls.Find("IP_Edit" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((TextBox)ch[0]).Dispose();
                }
            }

            for (int i = 0; i < 3; i++)
            {
                Control[] ch = this.Controls.Find("IP_Label" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((Label)ch[0]).Dispose();
                }
            }

            for (int i = 0; i < 2; i++)
            {
                Control[] ch = this.Controls.Find("Para_ClockCombo" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((ComboBox)ch[0]).Dispose();
                }
            }

            // Up to eight colour swatches, Color_Disp0 to Color_Disp7, are removed, then the panel
            // that holds them.
            for (int i = 0; i < 8; i++)
            {
                Control[] ch = this.Controls.Find("Color_Disp" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((Panel)ch[0]).Dispose();
                }
            }

            for (int i = 0; i < 1; i++)
            {
                Control[] ch = this.Controls.Find("Para_Button" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((Button)ch[0]).Dispose();
                }
            }

            Control[] cc = this.Controls.Find("Color_Panel", true);
            if (cc.Length > 0)
            {
                ((Panel)cc[0]).Dispose();
            }

            Control[] cw = this.Controls.Find("Para_Check", true);
            if (cw.Length > 0)
            {
                ((CheckBox)cw[0]).Dispose();
            }

            // リストボタンの処理
            for (int i = 0; i < 2; i++)
            {
                Control[] ch = this.Controls.Find("IP_ListButton" + i.ToString(), true);
                if (ch.Length > 0)
                {
                    ((Button)ch[0]).Dispose();
                }
            }

            // ListViewの処理
            Control[] cy = this.Controls.Find("IP_List", true);
            if (cy.Length > 0)
            {
                ((ListView)cy[0]).Dispose();
            }


        }

        // ---<コンボボックスが存在するか調べる>--------------
        private void Dispose_Combo()
        {
            // Removes the OK button and the command-kind combo by name. DropPanel_DragDrop calls
            // this together with Dispose_Parameter when a block is dropped while an editor is
            // open.
            Control[] cz = this.Controls.Find("OK_Button", true);
            if (cz.Length > 0)
            {
                ((Button)cz[0]).Dispose();
                this.AcceptButton = null;   // 消したボタンをEnterで押さない
            }
            Control[] cbox = this.Controls.Find("Command_Kind_Combo", true);
            if (cbox.Length > 0)
            {
                ((ComboBox)cbox[0]).Dispose();
            }
        }
    }
}
