/*
 * Handles drops onto DropPanel. A single dropped .sfnet file is loaded through Read_File and
 * becomes the current file. Any other drop turns the dragged bitmap into a command icon, recorded
 * both in Com_Info for the routine Access_Routine and in Drop_Image at the same index.
 * Drop_Image_Dispose and Drop_Image_Create tear down and rebuild every icon from Com_Info, pairing
 * controls with entries through the name "Drop_Image" plus index. Dispose_Parameter and
 * Dispose_Combo remove the parameter-editing controls by name, and the drop handler calls them
 * whenever a selection is active.
 */
using HidSharp;
using System;
using System.Data;
using System.Drawing;
using System.Net.Mail;
using System.Net.Sockets;
using System.Windows.Forms;
using System.IO;

namespace MILANOR {
    public partial class NetServer : Form {

        // ドラッグされたオブジェクトがDropPanelにドロップされたとき
        private void DropPanel_DragDrop(object sender, DragEventArgs e) {
            // Any exception anywhere below ends in the generic warning box, and assignments made
            // to Com_Info or Drop_Image before the failure are left in place.
            try {
                // ドロップされたファイルの全ファイル名を取得する
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // ドロップされたものがファイルの場合
                if (files != null) {
                    // ドロップされたファイルが複数(２つ以上)の場合
                    if (files.Length > 1) {
                        // Only a count above one is rejected here; an empty array would make
                        // files[0] throw and end in the catch block.
                        MessageBox.Show("複数のファイルは開けません。ドロップするファイルは１つにして下さい。", "エラー");
                        return;
                    }
                    // ドロップされたファイルが拡張子付きアプリケーションファイルではない場合
                    if (Path.GetExtension(files[0]) != ".sfnet") {
                        // Path.GetExtension keeps the leading dot and != compares ordinally, so
                        // "a.SFNET" is rejected just like "a.txt".
                        MessageBox.Show("指定したファイルを開くことが出来ません。ファイル名を確認して下さい。"
                                       , "エラー");
                        return;
                    }
                    // The title and Total_FileName change only when Read_File reports the file
                    // loaded; otherwise both keep their old values.
                    if (!Read_File(files[0])) return;
                    // The title is Form_Title followed by the full dropped path.
                    this.Text = Form_Title + files[0];
                    Total_FileName = files[0];
                    return;
                }
                // ドロップした画像の左上座標を取得する
                Point Mouse_Drag = new Point(e.X, e.Y);

                // ドロップ画像の配置数を取得する
                Access_Image_No = Get_Image_No();

                // 配置数が最大の場合はドロップさせない
                if (Access_Image_No == -1) {
                    // Get_Image_No returns -1 when every slot up to Max_Command_No is taken, so
                    // nothing is written.
                    MessageBox.Show("配置できる命令数は" + Max_Command_No + "個までです。これ以上命令を追加できません。"
                                   , "エラー", MessageBoxButtons.OK);
                    return;
                }

                //スタート命令は１つしか配置できない
                if (Drag_No == "70" || Drag_No == "50") {
                    // Per Get_ComName, "70" is start and "50" is m_start. Slot 0 of the routine is
                    // checked for either name, so an existing start of one kind also blocks the
                    // other kind.
                    if (Com_Info[Access_Routine, 0].Command_Name == "start" || Com_Info[Access_Routine, 0].Command_Name == "m_start") {
                        MessageBox.Show("スタート命令はすでに配置しております。" + Environment.NewLine + "プログラムを確認して下さい。"
                                       , "エラー", MessageBoxButtons.OK);
                        return;
                    }
                    // A start command always goes to slot 0, overriding the free slot Get_Image_No
                    // found.
                    Access_Image_No = 0;
                }

                // データの挿入
                Com_Info[Access_Routine, Access_Image_No].No = Access_Image_No;
                // Get_ComName yields "" for codes it does not list, and Drop_Image_Create skips
                // entries with an empty name, so such an entry would not be rebuilt.
                Com_Info[Access_Routine, Access_Image_No].Command_Name = Get_ComName(Drag_No);
                // e.X and e.Y are screen coordinates; PointToClient turns them into DropPanel
                // coordinates, for example screen (500,300) becomes (140,60) when the panel's
                // client origin is at (360,240).
                Com_Info[Access_Routine, Access_Image_No].x = DropPanel.PointToClient(Mouse_Drag).X;
                Com_Info[Access_Routine, Access_Image_No].y = DropPanel.PointToClient(Mouse_Drag).Y;

                // ドロップ画像のインスタンスを生成し、
                // 各プロパティを設定する
                Drop_Image[Access_Image_No] = new PictureBox();
                // AutoSize sizes the box to the dropped bitmap, whereas Drop_Image_Create sets an
                // explicit size from Get_graphic_Width and Get_graphic_Height.
                Drop_Image[Access_Image_No].SizeMode = PictureBoxSizeMode.AutoSize;
                Drop_Image[Access_Image_No].Location = new Point(DropPanel.PointToClient(Mouse_Drag).X
                                                               , DropPanel.PointToClient(Mouse_Drag).Y);
                // Drop_Image_Dispose finds icons by this exact name, so it must stay "Drop_Image"
                // plus the slot index.
                Drop_Image[Access_Image_No].Name = "Drop_Image" + Access_Image_No;
                Drop_Image[Access_Image_No].BackColor = Color.White;

                // The icon image comes from the bitmap carried in the drag data, not from
                // Com_Info.
                Drop_Image[Access_Image_No].Image = (Bitmap)e.Data.GetData(DataFormats.Bitmap, false);
                Drop_Image[Access_Image_No].BringToFront();

                // 右クリックを有効にする
                Drop_Image[Access_Image_No].ContextMenuStrip = contextMenuStrip1;

                // Eventの登録
                Drop_Image[Access_Image_No].MouseDown += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseDown);
                Drop_Image[Access_Image_No].MouseMove += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseMove);
                Drop_Image[Access_Image_No].MouseUp += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseUp);
                Drop_Image[Access_Image_No].Click += new System.EventHandler(Drop_Image_Click);
                // Icons accept drops themselves, so a drop onto an existing icon goes to
                // Drop_ImageDragDrop instead of this handler.
                Drop_Image[Access_Image_No].DragEnter += new DragEventHandler(DropPanel_DragEnter);
                Drop_Image[Access_Image_No].DragDrop += new DragEventHandler(Drop_ImageDragDrop);
                Drop_Image[Access_Image_No].AllowDrop = true;

                // DropPanelのPictureBoxに対し、
                // ドロップ画像のコントロールを追加する
                Control[] control_array = this.Controls.Find("DropPanel", true);
                // Controls.Find with true searches nested containers, and the icon is added only
                // if a control named DropPanel exists.
                if (control_array.Length != 0) {
                    control_array[0].Controls.Add(Drop_Image[Access_Image_No]);
                }

                //スタート命令・エンド命令の場合はパラメータウィンドウは起動しない
                if (Drag_No != "70" && Drag_No != "71" && Drag_No != "50" && Drag_No != "51") {
                    // The parameter dialog is skipped only for the four start and end codes 70,
                    // 71, 50 and 51.
                    Net_Para para_form = new Net_Para();

                    // The command code in Drag_No is passed to the dialog as an integer, which
                    // requires it to be numeric.
                    para_form.Drop_Mode = int.Parse(Drag_No);

                    int Y_ScrollBar = panel1.VerticalScroll.Value;
                    // The dialog is placed relative to the form. The drop point is converted to
                    // form coordinates, and panel1's size, the dialog's size and the vertical
                    // scroll offset are passed to Get_Fro_Para_x and Get_Fro_Para_y.
                    para_form.Left = this.Left + Get_Fro_Para_x(panel1.Width, this.PointToClient(Mouse_Drag).X, para_form.Width, Y_ScrollBar);
                    para_form.Top = this.Top + Get_Fro_Para_y(panel1.Height, this.PointToClient(Mouse_Drag).Y, para_form.Height, Y_ScrollBar);
                    if (MyConst.submenu_Mode) {
                        // When the dialog is cancelled, Para is not set and Zukei_Output is not
                        // called, but the name and position stay in Com_Info and the undo record
                        // below is still added.
                        if (para_form.ShowDialog() == DialogResult.OK) {
                            Com_Info[Access_Routine, Access_Image_No].Para = para_form.Para_Result;
                            Zukei_Output(Access_Image_No);
                        }
                    } else {
                        // When submenu_Mode is off, no dialog is shown and the command's default
                        // parameters come from Get_DropPara.
                        Com_Info[Access_Routine, Access_Image_No].Para = Get_DropPara(Drag_No);
                        Zukei_Output(Access_Image_No);
                    }
                    // A form shown with ShowDialog is not disposed on close, and a form that was
                    // never shown also needs disposing, so both paths release it here.
                    para_form.Dispose();
                } else {
                    // Start and end commands get a fixed parameter string of six zero fields.
                    Com_Info[Access_Routine, Access_Image_No].Para = ("0,0,0,0,0,0");
                    Zukei_Output(Access_Image_No);
                }

                panel1.Focus();

                //新規配置時はクリックされた添字を-1に戻す
                if (Delete_Compornent_No != -1) {
                    // A value other than -1 means an icon is selected with its editors open. Those
                    // editors and the combo are removed and the selection is reset, so they do not
                    // stay tied to the old icon.
                    Dispose_Parameter();
                    Dispose_Combo();
                    Delete_Compornent_No = -1;
                    Click_No.Clear();
                }
                // The undo record is "1=" followed by No, name, x, y, Before_No, Next_No, Next_No2
                // and Para, joined with '-'. For example, a start at (40,25) produces
                // "1=0-start-40-25-" then the three link numbers and "-0,0,0,0,0,0".
                Undo_List.Add("1=" + Com_Info[Access_Routine, Access_Image_No].No + "-" + Com_Info[Access_Routine, Access_Image_No].Command_Name
                              + "-" + Com_Info[Access_Routine, Access_Image_No].x + "-" + Com_Info[Access_Routine, Access_Image_No].y
                              + "-" + Com_Info[Access_Routine, Access_Image_No].Before_No
                              + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No
                              + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No2
                              + "-" + Com_Info[Access_Routine, Access_Image_No].Para);
                UndoList_Adjust(); //保存数を管理

            } catch (System.Exception) {
                MessageBox.Show("エラーが発生しました。" + Environment.NewLine + "ソフトを再起動するか再度インストールして下さい。", "警告", MessageBoxButtons.OK);
            }
        }

        //要素番号を要素別コマンド名に変換
        private string Get_ComName(string No) {
            // Codes in the 70s map to the plain command names and codes in the 50s to the m_
            // names. Any other code maps to the empty string.
            switch (No) {
                case "70":
                    return "start";
                case "71":
                    return "end";
                case "72":
                    return "client";
                case "73":
                    return "standby";
                case "74":
                    return "if";
                case "75":
                    return "alarm";
                case "76":
                    return "client_g";
                case "77":
                    return "client_ip";
                case "50":
                    return "m_start";
                case "51":
                    return "m_end";
                case "52":
                    return "m_message";
                case "53":
                    return "m_pass";
                case "54":
                    return "m_if";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Controls are found by name for indices 0 to Max_Command_No-1. Missing names are skipped,
        /// and the Drop_Image array still holds references to the disposed boxes.
        /// </summary>
        private void Drop_Image_Dispose() {
            //ドロップ画像を破棄する
            for (int i = 0; i < Max_Command_No; i++) {
                Control[] control_array = this.Controls.Find("Drop_Image" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            //文字画像を破棄する
            for (int i = 0; i < Max_Command_No; i++) {
                // The companion DropFont_Image controls are disposed the same way.
                Control[] control_array = this.Controls.Find("DropFont_Image" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
        }

        /// <summary>
        /// Icons are rebuilt only for the current routine, and only for slots whose Command_Name is
        /// non-empty. Each gets the same handlers and context menu as a freshly dropped icon.
        /// </summary>
        private void Drop_Image_Create() {
            //ドロップ画像を生成する
            for (int i = 0; i < Max_Command_No; i++) {
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name)) {
                    Drop_Image[i] = new PictureBox();
                    // graphic_width and graphic_height are shared fields and are overwritten on
                    // every iteration.
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                    Drop_Image[i].Size = new System.Drawing.Size(graphic_width, graphic_height);
                    Drop_Image[i].Location = new Point(Com_Info[Access_Routine, i].x, Com_Info[Access_Routine, i].y);
                    Drop_Image[i].Name = "Drop_Image" + i;
                    Drop_Image[i].BackColor = Color.White;

                    // Zukei_Output is called before the box is added to DropPanel.
                    Zukei_Output(i);

                    Drop_Image[i].BringToFront();

                    // 右クリックを有効にする
                    Drop_Image[i].ContextMenuStrip = contextMenuStrip1;

                    // Eventの登録
                    Drop_Image[i].MouseDown += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseDown);
                    Drop_Image[i].MouseMove += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseMove);
                    Drop_Image[i].MouseUp += new System.Windows.Forms.MouseEventHandler(Drop_ImageMouseUp);
                    Drop_Image[i].Click += new System.EventHandler(Drop_Image_Click);
                    Drop_Image[i].DragEnter += new DragEventHandler(DropPanel_DragEnter);
                    Drop_Image[i].DragDrop += new DragEventHandler(Drop_ImageDragDrop);
                    Drop_Image[i].AllowDrop = true;

                    Control[] control_array = this.Controls.Find("DropPanel", true);
                    if (control_array.Length != 0) {
                        control_array[0].Controls.Add(Drop_Image[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Each loop bound is the fixed number of instances looked for: Para_Label0-1, Para_Edit0,
        /// Para_Button0, IP_Label0-2, IP_Edit0-3, Para_ClockCombo0-1 and IP_ListButton0-1, plus
        /// IP_List. Any that are absent are skipped.
        /// </summary>
        private void Dispose_Parameter() {
            //パラメータ用の設定要素を破棄
            for (int i = 0; i < 2; i++) {
                Control[] control_array = this.Controls.Find("Para_Label" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            for (int i = 0; i < 1; i++) {
                Control[] control_array = this.Controls.Find("Para_Edit" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            for (int i = 0; i < 1; i++) {
                Control[] control_array = this.Controls.Find("Para_Button" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            for (int i = 0; i < 3; i++) {
                Control[] control_array = this.Controls.Find("IP_Label" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            for (int i = 0; i < 4; i++) {
                Control[] control_array = this.Controls.Find("IP_Edit" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            for (int i = 0; i < 2; i++) {
                Control[] control_array = this.Controls.Find("Para_ClockCombo" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            for (int i = 0; i < 2; i++) {
                Control[] control_array = this.Controls.Find("IP_ListButton" + i, true);
                if (control_array.Length != 0) {
                    control_array[0].Dispose();
                }
            }
            Control[] control_array2 = this.Controls.Find("IP_List", true);
            if (control_array2.Length != 0) {
                control_array2[0].Dispose();
            }
        }

        //パラメータ決定ボタンを削除
        private void Dispose_Combo () {
            //決定ボタン
            Control[] control_array = this.Controls.Find("OK_Button", true);
            if (control_array.Length != 0) {
                control_array[0].Dispose();
                AcceptButton = null;   // 消したボタンをEnterで押さない
            }

            //コンボリスト
            Control[] control_array2 = this.Controls.Find("Command_Kind_Combo", true);
            // Like the OK button, the combo is disposed only if it is found by name.
            if (control_array2.Length != 0) {
                control_array2[0].Dispose();
            }
        }
    }
}
