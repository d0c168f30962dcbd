/*
 * Builds and drives the flowchart editor inside the NetServer form. Each placed part is a
 * PictureBox in Drop_Image whose command name, position, links and comma-separated Para are kept
 * in Com_Info for the current routine (Access_Routine). Mouse handlers select, drag and link parts
 * by rewriting Next_No, Next_No2 and Before_No, recording undo entries before they change
 * anything. A click on one part builds its kind combo box and parameter inputs. Zukei_Output,
 * Change_Image and Com_Detail together redraw a part's picture from its command and Para. A drop
 * from the palette replaces a part's command, and one method outlines the part that is running.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;
using Microsoft.Win32;


namespace MILANOR
{
    public partial class NetServer : Form
    {

        #region == Ip_addressConfigパーツ作成 ==
        /// <summary>
        /// Builds the kind selector for part No, with an item list chosen by its Command_Name, and
        /// the OK button in Command_Panel. The item order must match the kind numbers that
        /// Com_Detail reads from the first Para field: for client_ip, item 3 "通過させる" is the same as
        /// Com_Detail's fallback branch for that command. Both controls go into the shared fields
        /// Command_Kind_Combo and OK_Button, so the earlier ones are expected to be removed through
        /// Dispose_Combo first.
        /// </summary>
        private void Create_Combo(int No)
        {
            // パーツ左端に表示するcomboboxの設定
            Command_Kind_Combo = new ComboBox();
            Command_Kind_Combo.Size = new Size(150, 20);
            Command_Kind_Combo.Location = new Point(3, 389);

            Command_Kind_Combo.Name = "Command_Kind_Combo";
            Command_Kind_Combo.DropDownStyle = ComboBoxStyle.DropDownList;
          

            // client, client_ip and client_g share their first three items, and only client_ip
            // adds the pass-through choice as index 3.
            if (Com_Info[Access_Routine, No].Command_Name == "client")
            {
                Command_Kind_Combo.Items.Add("プログラムを送る");
                Command_Kind_Combo.Items.Add("警告音を鳴らす");
                Command_Kind_Combo.Items.Add("警告メッセージを表示する");
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "client_ip")
            {
                Command_Kind_Combo.Items.Add("プログラムを送る");
                Command_Kind_Combo.Items.Add("警告音を鳴らす");
                Command_Kind_Combo.Items.Add("警告メッセージを表示する");
                Command_Kind_Combo.Items.Add("通過させる");
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "client_g")
            {
                Command_Kind_Combo.Items.Add("プログラムを送る");
                Command_Kind_Combo.Items.Add("警告音を鳴らす");
                Command_Kind_Combo.Items.Add("警告メッセージを表示する");
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "standby")
            {
                Command_Kind_Combo.Items.Add("「１」を受信するまで停止");
                Command_Kind_Combo.Items.Add("「２」を受信するまで停止");
                Command_Kind_Combo.Items.Add("「３」を受信するまで停止");
                Command_Kind_Combo.Items.Add("「４」を受信するまで停止");
                Command_Kind_Combo.Items.Add("「５」を受信するまで停止");
                Command_Kind_Combo.Items.Add("「６」を受信するまで停止");
                Command_Kind_Combo.Items.Add("「７」を受信するまで停止");
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "if")
            {
                Command_Kind_Combo.Items.Add("「１」を受信すれば");
                Command_Kind_Combo.Items.Add("「２」を受信すれば");
                Command_Kind_Combo.Items.Add("「３」を受信すれば");
                Command_Kind_Combo.Items.Add("「４」を受信すれば");
                Command_Kind_Combo.Items.Add("「５」を受信すれば");
                Command_Kind_Combo.Items.Add("「６」を受信すれば");
                Command_Kind_Combo.Items.Add("「７」を受信すれば");
                Command_Kind_Combo.Items.Add("プログラムを受信すれば");
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_if")
            {
                Command_Kind_Combo.Items.Add("禁止ワードがあれば");
                Command_Kind_Combo.Items.Add("禁止ワードがなければ");
                Command_Kind_Combo.Items.Add("登録ワードを含む？");
                Command_Kind_Combo.Items.Add("登録ワードを含まない？");
                Command_Kind_Combo.Items.Add("設定時刻より前なら");
                Command_Kind_Combo.Items.Add("設定時刻より後なら");
                Command_Kind_Combo.Items.Add("パスワードが一致？");
                Command_Kind_Combo.Items.Add("パスワードが不一致？");
                Command_Kind_Combo.Items.Add("ファイルサイズが設定値以上？");
                Command_Kind_Combo.Items.Add("ファイルサイズが設定値以下？");
                Command_Kind_Combo.Items.Add("繰返回数が設定値より多い？");
                Command_Kind_Combo.Items.Add("繰返回数が設定値より少ない？");
                Command_Kind_Combo.Items.Add("重要？");
                Command_Kind_Combo.Items.Add("重要でない？");
                Command_Kind_Combo.Items.Add("設定したアドレスなら");
                Command_Kind_Combo.Items.Add("設定したアドレスでないなら");
                Command_Kind_Combo.Items.Add("クライアントなら");
                Command_Kind_Combo.Items.Add("サーバなら");
                Command_Kind_Combo.Items.Add("文字数が設定値より多い？");
                Command_Kind_Combo.Items.Add("文字数が設定値より少ない？");
                Command_Kind_Combo.Items.Add("名前を登録していれば");
                Command_Kind_Combo.Items.Add("名前を登録していなければ");
                // A nonzero display_if_item_count cuts the list down to its first
                // display_if_item_count items, and zero keeps all 22.
                if (display_if_item_count != 0)
                {
                    // i holds the starting count, so the loop runs count minus
                    // display_if_item_count times and each pass removes whatever item now sits at
                    // that index. With 22 items and a limit of 14, it removes 8 items and leaves
                    // indexes 0 to 13.
                    for (int i = Command_Kind_Combo.Items.Count,
                        j = display_if_item_count; j < i; j++)
                        Command_Kind_Combo.Items.RemoveAt(display_if_item_count);
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_pass")
            {
                Command_Kind_Combo.Items.Add("パスワードを設定する");
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "alarm")
            {
                Command_Kind_Combo.Items.Add("警告音を鳴らす");
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "display")
            {
                Command_Kind_Combo.Items.Add("警告メッセージを表示する");
            }
            else
            {
                // Every command name not tested above falls here, m_message included, and
                // Com_Detail's m_message branch numbers its kinds 0 to 7 in this same order.
                Command_Kind_Combo.Items.Add("受信メッセージを送る");
                Command_Kind_Combo.Items.Add("禁止ワードエラーを返す");
                Command_Kind_Combo.Items.Add("時刻エラーを返す");
                Command_Kind_Combo.Items.Add("パスワードエラーを返す");
                Command_Kind_Combo.Items.Add("ファイルサイズエラーを返す");
                Command_Kind_Combo.Items.Add("繰り返しエラーを返す");
                Command_Kind_Combo.Items.Add("その他メッセージを返す");
                Command_Kind_Combo.Items.Add("別のサーバに送る");
            }
            // The stored kind is parsed from Para through CutData and must be a valid index for
            // the list just built, because the SelectedIndex setter throws
            // ArgumentOutOfRangeException for anything else, including an index trimmed away by
            // display_if_item_count.
            Command_Kind_Combo.SelectedIndex = int.Parse(MyFunction.CutData(
                Com_Info[Access_Routine, No].Para, 1, ','));
            // The handler is attached only after the initial selection is set, so restoring the
            // stored kind does not raise Command_Kind_Combo_Changed.
            Command_Kind_Combo.SelectedIndexChanged +=
                new System.EventHandler(this.Command_Kind_Combo_Changed);
            Command_Panel.Controls.Add(Command_Kind_Combo);




            // OK ボタンを作成する
            OK_Button = new Button();
            OK_Button.Size = new Size(141, 23);
            OK_Button.Location = new Point(9, 649);
            OK_Button.Text = "OK";
            OK_Button.Name = "OK_Button";
            OK_Button.BackColor = SystemColors.Control;
            // Setting AcceptButton makes Enter anywhere on the form click this OK button.
            AcceptButton = OK_Button;
            OK_Button.Click += new System.EventHandler(this.OK_Button_Click);
            Command_Panel.Controls.Add(OK_Button);
        }

        
        #endregion

        #region == Ip_addressConfigパーツ作成 ==
        
        /// <summary>
        /// Joins the four IP_Edit boxes into a dotted address and appends it to the IP_List list
        /// view. If any box is empty, it shows an error and nothing is added.
        /// </summary>
        private void IP_List_AddButton_Click(object sender,EventArgs e)
        {
            // リストビューにIPを追加する
            string IP = "";
            // Boxes 0 to 3 give w, x, y and z, and a dot goes only after the first three, which
            // yields "w.x.y.z". The text is not checked for digits or range.
            for (int i = 0; i < 4; i++)
            {
                if (IP_Edit[i].Text == "")
                {
                    MessageBox.Show("IPアドレスが設定されておりません。",
                        "エラー", MessageBoxButtons.OK);
                    return;
                }
                IP += IP_Edit[i].Text;
                if (i < 3)
                {
                    IP += ".";
                }
            }
            var lvt = new ListViewItem();
            lvt.Text = IP;
            // Controls.Find searches all nested controls for the name, and when IP_List is absent
            // the new item is simply dropped. An address already in the list is added again.
            Control[] lvc = this.Controls.Find("IP_List", true);
            if (lvc.Length != 0)
            {
                (lvc[0] as ListView).Items.Add(lvt);
            }

            // Only the last box is cleared, so the next address in the same first three groups
            // needs only its final number typed.
            IP_Edit[3].Text = "";
        }

        /// <summary>
        /// Removes every item selected in IP_List. When no control of that name exists it does
        /// nothing.
        /// </summary>
        private void IP_List_DeleteButton_Click(object sender,EventArgs e)
        {
            // リストビューから削除する

            Control[] lvc = this.Controls.Find("IP_List", true);
            if (lvc.Length != 0)
            {
                foreach (ListViewItem item in (lvc[0] as ListView).SelectedItems)
                {
                    (lvc[0] as ListView).Items.Remove(item);
                }
            }
        }
        #endregion

        // 図形をPictureBoxに描く
        private void Zukei_Output(int cNo)
        {

            // 文字列の長さによって、画像の横幅が変わるように調整する
            graphic_width = Get_graphic_Width(Com_Info[Access_Routine, cNo].Command_Name,
                Com_Info[Access_Routine, cNo].Para);
            // Both sizes are written to the shared graphic_width and graphic_height fields, which
            // later code on the same path also reads.
            graphic_height = Get_graphic_Height(Com_Info[Access_Routine, cNo].Command_Name,
                Com_Info[Access_Routine, cNo].Para);

            // 図形を書く ＝ PictureBoxに絵を書く
            Bitmap bmp = new Bitmap(graphic_width, graphic_height);
            // A fresh bitmap of the computed size replaces the part's image, and everything below
            // draws onto it.
            Drop_Image[cNo].Image = bmp;
            Graphics g = Graphics.FromImage(Drop_Image[cNo].Image);

            // The template picture from Change_Image is drawn at its own size at the top-left
            // corner and is not scaled to the bitmap.
            Image im = Image.FromFile(Change_Image(Access_Routine, cNo));
            g.DrawImage(im, 0, 0, im.Width, im.Height);
            // Image.FromFile keeps the file open until the image is disposed, so releasing it here
            // frees the template file.
            im.Dispose();

            // Start and end parts, in both the normal and the m_ forms, show only their template
            // picture and get no text.
            if (Com_Info[Access_Routine, cNo].Command_Name !=
                "start" && Com_Info[Access_Routine, cNo].Command_Name !=
                "end" && Com_Info[Access_Routine, cNo].Command_Name !=
                "m_start" && Com_Info[Access_Routine, cNo].Command_Name !=
                "m_end")
            {
                //図形にラベルを書く
                StringFormat sf = new StringFormat();
                sf.Alignment = StringAlignment.Center;        // 水平方向の中央に配置
                sf.LineAlignment = StringAlignment.Center;    // 垂直方向の中央に配置
                // objFont is a shared field that each label replaces, so it must already hold a
                // font before the first call reaches this line.
                objFont.Dispose();                            // 前のラベルのフォントを解放する

                // In activity-diagram mode, if and m_if labels are bold blue and other labels are
                // plain black. In colour mode, all labels are plain black.
                if (アクティビティ図ToolStripMenuItem.Checked)
                {
                    // Drawing into a rectangle that covers the whole bitmap, with both alignments
                    // set to Center, centres the label on the part.
                    string writelabel = Com_Detail(Com_Info[Access_Routine, cNo].Command_Name,
                        Com_Info[Access_Routine, cNo].Para);
                    Rectangle Wr = new Rectangle(0, 0, graphic_width, graphic_height);

                    // if文関連のコマンドの時は文字を青くする
                    if (Com_Info[Access_Routine, cNo].Command_Name == "if" ||
                        Com_Info[Access_Routine, cNo].Command_Name == "m_if")
                    {
                        objFont = new System.Drawing.Font("ＭＳ Ｐゴシック", 10, FontStyle.Bold);
                        g.DrawString(writelabel, objFont, Brushes.Blue, Wr, sf);
                    }
                    else
                    {
                        objFont = new System.Drawing.Font("ＭＳ Ｐゴシック", 10);
                        g.DrawString(writelabel, objFont, Brushes.Black, Wr, sf);
                    }
                }
                else
                {
                    objFont = new System.Drawing.Font("ＭＳ Ｐゴシック", 10);

                    string writelabel = Com_Detail(Com_Info[Access_Routine, cNo].Command_Name,
                        Com_Info[Access_Routine, cNo].Para);
                    Rectangle Wr = new Rectangle(0, 0, graphic_width, graphic_height);

                    g.DrawString(writelabel, objFont, Brushes.Black, Wr, sf);


                }
                sf.Dispose();

            }
            g.Dispose();
        }

        // 通信コマンドを文字程度に直す
        private string Com_Detail(string comname,string para)
        {
            // Splits Para on commas, where div[0] is the kind number chosen in the combo and later
            // fields hold that kind's values. A kind that reads div[1] or div[2] assumes those
            // fields exist. An unknown command returns an empty string, so its part gets no label.
            string[] div = para.Split(',');

            // For kind 0 the second field is a file path and only its file name is shown. Any kind
            // other than 0 or 1 shows the message text.
            if (comname == "client")
            {
                if (div[0] == "0"){
                    return Path.GetFileName(div[1]) + "を送る";

                } else if (div[0] == "1") {

                    return "警告音を鳴らす";

                } else
                {
                    return "警告メッセージを表示";
                }
            }
            else if (comname == "client_ip")
            {
                // Here div[1] is a dotted address and div[2] is the file path, and each label ends
                // with the address's fourth group. For example, Para "0,w.x.y.12,C:\dir\a.txt"
                // gives "a.txtを送る(12)".
                string[] ip = div[1].Split('.');
                if (div[0] == "0")
                {
                    return Path.GetFileName(div[2]) + "を送る(" + ip[3] + ")";
                }
                else if (div[0] == "1")
                {
                    return "警告音を鳴らす(" + ip[3] + ")";
                }
                else if (div[0] == "2")
                {
                    return "警告メッセージを表示(" + ip[3] + ")";
                }
                else
                {
                    return "通過させる";
                }
            }
            else if (comname == "client_g")
            {
                // Group sends use the same field layout as client_ip, but the label ends with the
                // group marker instead of an address group.
                string[] ip = div[1].Split('.');
                if (div[0] == "0")
                {
                    return Path.GetFileName(div[2]) + "を送る(グループ)";
                }
                else if (div[0] == "1")
                {
                    return "警告音を鳴らす(グループ)";
                }
                else
                {
                    return "警告メッセージを表示(グループ)";
                }
            }
            else if (comname == "alarm")
            {
                return "警告音を鳴らす";
            }
            else if (comname == "display")
            {
                return "警告メッセージを表示";
            }
            else if (comname == "standby")
            {
                // Kinds 0 and 1 are spelled out, and any other kind picks its full-width digit
                // from "１２３４５６７" at the index parsed from div[0], so "4" gives "「５」を受信するまで停止". The
                // kind must be 0 to 6.
                if (div[0] == "0")
                {
                    return "「１」を受信するまで停止";
                }
                else if (div[0] == "1")
                {
                    return "「２」を受信するまで停止";
                }
                else
                {
                    // 3番目から7番目の種類は、選んだ番号（全角）をそのまま示す
                    return "「" + "１２３４５６７"[int.Parse(div[0])] + "」を受信するまで停止";
                }
            }
            else if (comname == "if")
            {
                // Kinds 0 to 6 ask whether the digits １ to ７ were received, and any other kind
                // asks about a received program, which matches the combo's item 7.
                if (div[0] == "0")
                {
                    return "「１」を受信？";
                }
                else if (div[0] == "1")
                {
                    return "「２」を受信？";
                }
                else if (div[0] == "2")
                {
                    return "「３」を受信？";
                }
                else if (div[0] == "3")
                {
                    return "「４」を受信？";
                }
                else if (div[0] == "4")
                {
                    return "「５」を受信？";
                }
                else if (div[0] == "5")
                {
                    return "「６」を受信？";
                }
                else if (div[0] == "6")
                {
                    return "「７」を受信？";
                }
                else
                {
                    return "プログラムを受信？";
                }
            }
            else if (comname == "m_message")
            {
                // Kind 6 shows the custom message text from div[1], and kind 7 or higher shows
                // div[1] as the target server.
                if (div[0] == "0")
                {
                    return "メッセージを送る";
                }
                else if (div[0] == "1")
                {
                    return "禁止メッセージを返す";
                }
                else if (div[0] == "2")
                {
                    return "時刻エラーを返す";
                }
                else if (div[0] == "3")
                {
                    return "パスワードエラーを返す";
                }
                else if (div[0] == "4")
                {
                    return "ファイルサイズエラーを返す";
                }
                else if (div[0] == "5")
                {
                    return "繰り返しエラーを返す";
                }
                else if (div[0] == "6")
                {
                    return div[1] + "を返す";
                }
                else
                {
                    return div[1] + "のサーバに送る";
                }
            }
            else if (comname ==
                "m_pass")
            {
                // The password label shows the second Para field after "Pass ".
                return "Pass " + div[1];
            }
            else if (comname == "m_if")
            {
                // Kinds 0 to 21 follow the 22 combo items for m_if in order, and anything from 21
                // up falls to the last branch.
                if (div[0] == "0"){
                    return "禁止ワードを含む？";
                }
                else if (div[0] == "1")
                {
                    return "禁止ワードを含まない？";
                }
                else if (div[0] == "2")
                {
                    return "登録ワードを含む？";
                }
                else if (div[0] == "3")
                {
                    return "登録ワードを含まない？";
                }
                else if (div[0] == "4")
                {
                    // Kinds 4 and 5 take the hour from div[1] and the minute from div[2]. For
                    // example, "4,9,30" gives "9時30分より前？".
                    return div[1] + "時" + div[2] + "分より前？";
                }
                else if (div[0] == "5")
                {
                    return div[1] + "時" + div[2] + "分より後？";
                }
                else if (div[0] == "6")
                {
                    // Kinds 6 and 7 pad "パスワード" with full-width spaces, five before 一致 and four
                    // before 不一致.
                    return "パスワード\u3000\u3000\u3000\u3000\u3000一致？";
                }
                else if (div[0] == "7")
                {
                    return "パスワード\u3000\u3000\u3000\u3000不一致？";
                }
                else if (div[0] == "8")
                {
                    // Kinds 8 to 11 append the threshold from div[1] with its unit, MB or 回.
                    return "ファイルサイズ > " + div[1] + "MB";
                }
                else if (div[0] == "9")
                {
                    return "ファイルサイズ < " + div[1] + "MB";
                }
                else if (div[0] == "10")
                {
                    return "繰返回数 > " + div[1] + "回";
                }
                else if (div[0] == "11")
                {
                    return "繰返回数 < " + div[1] + "回";
                }
                else if (div[0] == "12")
                {
                    return "重要？";
                }
                else if (div[0] == "13")
                {
                    return "重要でない？";
                }
                else if (div[0] == "14")
                {
                    // Kinds 14 and 15 show the configured address itself from div[1].
                    return div[1] + "？";
                }
                else if (div[0] == "15")
                {
                    return div[1] + "でない？";
                }

                else if (div[0] == "16")
                {
                    return "クライアント？";
                }
                else if (div[0] == "17")
                {
                    return "サーバー？";
                }
                else if (div[0] == "18")
                {
                    return "文字数 > " + div[1] ?? "";
                }
                else if (div[0] == "19")
                {
                    return "文字数 < " + div[1] ?? "";
                }
                else if (div[0] == "20")
                {
                    return "名前登録してる？";
                }
                else
                {
                    return "名前登録してない？";
                }
            }
            else
            {
                // Commands with no label text, such as start and end, land here.
                return "";
            }
        }

        // 図形画像ファイルを変更する
        private string Change_Image(int R_NO, int AC_NO)
        {
            // Returns the template .gif path for part AC_NO of routine R_NO. The folder depends on
            // the activity-diagram menu check, and related commands share a picture.
            string comname = Com_Info[R_NO, AC_NO].Command_Name;
            string ZUkei_Path;

            // The folder is appended to Application.StartupPath, so the Img tree must sit beside
            // the executable.
            if (アクティビティ図ToolStripMenuItem.Checked)
            {
                // アクティビティ図
                ZUkei_Path = Application.StartupPath + @"/Img/Icon/Fro/ZU/Activity/";
            }
            else
            {
                // 色塗りの図
                ZUkei_Path = Application.StartupPath + @"/Img/Icon/Fro/ZU/Color/";
            }

            // The normal and m_ forms of start, end and if share one picture each, and client,
            // client_ip and client_g all use client.gif.
            if (comname == "start" || comname == "m_start")
            {
                return ZUkei_Path + "start.gif";
            }
            else if (comname == "end" || comname == "m_end")
            {
                return ZUkei_Path + "end.gif";
            }
            else if (comname == "if" || comname == "m_if")
            {
                return ZUkei_Path + "if.gif";
            }
            else if (comname == "client" || comname == "client_ip" ||
                comname == "client_g")
            {
                return ZUkei_Path + "client.gif";
            }
            else
            {
                // Any other command uses a file named after itself, so "alarm" becomes
                // "alarm.gif", and each new command needs a matching .gif in both folders.
                return ZUkei_Path + comname + ".gif";
            }
        }

        #region == 実行中の処理 ==

        /// <summary>
        /// Outlines in red the part that is running, for address AddressNo, by looking it up in
        /// Jikko_Address_List. It draws only for routine 0 and does nothing when AddressNo is "0"
        /// or matches no entry.
        /// </summary>
        private void Draw_Com_Line_Jikko(string AddressNo)
        {
            // 通信プログラムを実行時、枠付きパーツで動作している部分を表示

            if (Access_Routine != 0)
            {
                // クライアントプログラムの場合は描かない
                return;
            }

            if (AddressNo == "0")
            {
                // 実行中じゃない時は何もしない
                return;
            }

            // Each entry has the form "address,partNo", and only the first entry whose address
            // equals AddressNo is drawn.
            for (int i = 0; i < Jikko_Address_List.Count; i++)
            {
                string[] div = Jikko_Address_List[i].Split(',');
                string div0 = div[0];
                string div1 = div[1];

                if (AddressNo == div0)
                {
                    // Clearing the whole surface to the lavender background (230,230,250) erases
                    // the previous outline, and the links are repainted afterwards.
                    grfx.Clear(Color.FromArgb(230, 230, 250));
                    Pen p = new Pen(Color.Red, 5);
                    // The position comes from Com_Info, but the size comes from whatever
                    // graphic_width and graphic_height held from the last size computation.
                    int x = Com_Info[Access_Routine, int.Parse(div1)].x;
                    int y = Com_Info[Access_Routine, int.Parse(div1)].y;
                    // A part at x 0 or y 0 fails this test and gets no outline. The rectangle
                    // starts 2 px up and left of the part and is 3 px larger than it, so a 100x40
                    // part at (50,80) gives (48,78,103,43).
                    if (x > 0 && y > 0)
                    {
                        grfx.DrawRectangle(p, x - 2, y - 2, graphic_width + 3, graphic_height + 3);
                        // After drawing, the calling thread pauses for 50 ms before the links are
                        // repainted and the panel refreshed.
                        Thread.Sleep(50);
                    } 
                    p.Dispose();
                    // Paint_Line redraws the links that Clear removed, and Refresh then shows the
                    // result on DropPanel.
                    Paint_Line();  // 線の再描画
                    DropPanel.Refresh();

                    return;
                }
            }
        }

        #endregion

        #region == コンポーネント全般についてのイベント ==

        // ---   パーツイベント   ---

        private void Drop_ImageMouseDown(object sender, MouseEventArgs e)
        {
            // パーツ単体にマウスカーソルが合った時
            PictureBox part = sender as PictureBox;
            // Control names are "Drop_Image" followed by the part number, so removing the first 10
            // characters leaves the number: "Drop_Image12" gives 12.
            string Pi_Name = part.Name.Remove(0, 10);
          
            // Access_Image_No stays set after the press, and the move, up, click and drop handlers
            // all work on it.
            Access_Image_No = int.Parse(Pi_Name);

            // 選択中でないパーツをクリックした時は選択し直す
            if (Click_No.Count == 0)
            {
                Click_No.Add(Access_Image_No.ToString());
              
            }
            else
            {
                // Pressing a part that is already selected keeps the whole selection, so several
                // parts can be dragged together. Pressing an unselected part replaces the
                // selection with that part alone.
                bool already_Selected = false;
                foreach (string Click_No_string in Click_No)
                {
                    if (Click_No_string == Access_Image_No.ToString())
                    {
                        already_Selected = true;
                        break;
                    }
                }
                if (already_Selected == false)
                {   
                    Click_No.Clear();
                    Click_No.Add(Access_Image_No.ToString());
                }
            }

            int P_X;
            int P_Y;
            // P_X and P_Y appear on both sides of each comparison below, so the hit tests really
            // work on e.X and e.Y inside the part.
            P_X = Com_Info[Access_Routine, Access_Image_No].x;
            P_Y = Com_Info[Access_Routine, Access_Image_No].y;

            // 文字列の長さによって、画像の横幅が変わるように調整する
            graphic_width = Get_graphic_Width(Com_Info[Access_Routine, Access_Image_No].Command_Name,
                Com_Info[Access_Routine, Access_Image_No].Para);
            graphic_height = Get_graphic_Height(Com_Info[Access_Routine, Access_Image_No].Command_Name,
                Com_Info[Access_Routine, Access_Image_No].Para);

            // Math.Floor(graphic_width / 2 + 0.5) works out to the integer half-width, so a 120 px
            // wide part has its bottom handle where 45 < e.X < 75.
            if (P_X + e.X > P_X + (int)Math.Floor(graphic_width / 2 + 0.5) - 15 && P_X + e.X
                < P_X + (int)Math.Floor(graphic_width / 2 + 0.5) + 15)
            {
                // A press within the bottom 20 px of that central band starts the main outgoing
                // link, unless the part is an end. A press higher in the band starts a drag.
                if (P_Y + e.Y > P_Y + graphic_height - 20 && P_Y + e.Y < P_Y + graphic_height)
                {
                    if (Com_Info[Access_Routine, Access_Image_No].Command_Name !=
                        "end" && Com_Info[Access_Routine, Access_Image_No].Command_Name !=
                        "m_end")
                    {
                        // endでなければ線を引く
                        isLineStart = true;
                        startX = P_X + e.X;
                        startY = P_Y + e.Y;   // 線のスタート位置を決定
                    }
                }
                else{
                    // パーツをドラッグで移動
                    isDraggable = true;
                    Dragpoint.X = e.X;
                    Dragpoint.Y = e.Y;
                }
            }
            else if (P_X + e.X > P_X + graphic_width - 20 && P_X + e.X < P_X + graphic_width)
            {
                // The middle 30 px of the right strip starts the second, true-branch link, and
                // only if and m_if parts react. On other parts, a press there neither links nor
                // drags.
                if (P_Y + e.Y > P_Y + (int)Math.Floor(graphic_height / 2 + 0.5) - 15
                    && P_Y + e.Y < P_Y + (int)Math.Floor(graphic_height / 2 + 0.5) + 15)
                {
                    // if-true
                    if (Com_Info[Access_Routine, Access_Image_No].Command_Name == "if" ||
                        Com_Info[Access_Routine, Access_Image_No].Command_Name == "m_if")
                    {
                        isLineStart2 = true;  // ２本目の線を引く
                        startX = P_X + e.X; startY = P_Y + e.Y;
                    }
                }
                else
                {
                    // パーツをドラッグで移動
                    isDraggable = true;
                    Dragpoint.X = e.X;
                    Dragpoint.Y = e.Y;
                }
            }
            else
            {
                // パーツをドラッグで移動
                isDraggable = true;
                Dragpoint.X = e.X;
                Dragpoint.Y = e.Y;
            }
        }

        /// <summary>
        /// Moves the selected parts while dragging, or tracks the end of a link being drawn.
        /// </summary>
        private void Drop_ImageMouseMove(object sender, MouseEventArgs e)
        {
            if (isDraggable)
            {
                // e.X is relative to the pressed PictureBox, which moves with the mouse, so the
                // offset from Dragpoint stays the step since the last event. Every selected part
                // moves by that step, clamped at 0 on the left and top.
                foreach (string selected_Con_No in Click_No)
                {
                    Drop_Image[int.Parse(selected_Con_No)].Left += e.X - Dragpoint.X;
                    if (Drop_Image[int.Parse(selected_Con_No)].Left < 0)
                    {
                        Drop_Image[int.Parse(selected_Con_No)].Left = 0;
                    }
                    Drop_Image[int.Parse(selected_Con_No)].Top += e.Y - Dragpoint.Y;
                    if (Drop_Image[int.Parse(selected_Con_No)].Top < 0)
                    {
                        Drop_Image[int.Parse(selected_Con_No)].Top = 0;
                    }
                    // The part's text image, DropFont_Image plus the number, is moved along only
                    // when it exists, so the label does not lag behind during the drag.
                    Control[] ctlShow = this.Controls.Find("DropFont_Image" + selected_Con_No, true);
                    if (ctlShow.Length != 0)
                    {
                        DropFont_Image[int.Parse(selected_Con_No)].Left += e.X - Dragpoint.X;  // 文字は後で解消されるが、しないと文字が一時的に置いていかれるように見える
                        DropFont_Image[int.Parse(selected_Con_No)].Top += e.Y - Dragpoint.Y;
                    }
                }
            }
            // Setting isLineEnd marks that the pointer moved after a link press. MouseUp ignores a
            // link press without it.
            if (isLineStart || isLineStart2)
            {
                isLineEnd = true;
                // The link end is turned into panel coordinates using the pressed part's stored
                // position, which does not change while a link is drawn.
                endX = Com_Info[Access_Routine, Access_Image_No].x + e.X;
                endY = Com_Info[Access_Routine, Access_Image_No].y + e.Y;

                // 線を引く
                if (!Jikko_Flag)
                {
                    // Refresh repaints the panel so the link is drawn to the current point, and
                    // this is skipped while a program is running.
                    DropPanel.Refresh();
                }
            }
        }

        /// <summary>
        /// Finishes a drag or a link when the button is released, then calls Re_Paint. A link press
        /// released without any movement returns early and skips Re_Paint.
        /// </summary>
        private void Drop_ImageMouseUp(object sender, MouseEventArgs e)
        {
            string div = "";
            string allpara = "";

            // パーツ上でマウスのLボタンが解除された時
            // 移動した時の操作を記憶する
            if (isDraggable == true)
            {
                isDraggable = false;
                // The undo snapshot is taken before positions are copied, so it keeps each part's
                // old state. Fields are joined with "-" and parts with "/" under the "9=" prefix.
                foreach (string ClickNo in Click_No)
                {
                    div = Com_Info[Access_Routine, int.Parse(ClickNo)].No.ToString() + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].x.ToString() + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].y.ToString() + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Before_No + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Next_No + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Para;
                    if (allpara == "")
                    {
                        allpara = div;
                    }
                    else
                    {
                        allpara = allpara + "/" + div;
                    }
                }
                // UndoList_Adjust runs right after each Undo_List addition.
                Undo_List.Add("9=" + allpara);
                UndoList_Adjust();
                // Com_Info gets the PictureBox positions only here on release, clamped so x and y
                // are never negative.
                foreach (string ClickNo in Click_No)
                {
                    // 移動したあとのパーツの座標更新
                    Com_Info[Access_Routine, int.Parse(ClickNo)].x = Drop_Image[int.Parse(ClickNo)].Left;
                    Com_Info[Access_Routine, int.Parse(ClickNo)].y = Drop_Image[int.Parse(ClickNo)].Top;
                    if (Com_Info[Access_Routine, int.Parse(ClickNo)].x < 0)
                    {
                        Com_Info[Access_Routine, int.Parse(ClickNo)].x = 0;
                    }
                    if (Com_Info[Access_Routine, int.Parse(ClickNo)].y < 0)
                    {
                        Com_Info[Access_Routine, int.Parse(ClickNo)].y = 0;
                    }
                }
            }

            if (isLineStart)
            {
                isLineStart = false;

                // isLineStart is cleared before this check, so a link attempt without movement
                // leaves no flag set.
                if (isLineEnd == false) return;  // 線が全く引かれていなかったら終了
                isLineEnd = false;

                string newNo, befNo;  // endをnewNo befNoの間に挿入する
                string NthbefNo = "";
                // Searches the parts in index order and links to the first one whose bounds
                // strictly contain the release point. Empty slots are skipped, and graphic_width
                // and graphic_height end up holding the size of the last part checked.
                for (int i = 0; i < Max_Command_No; i++)
                {
                    if (string.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name))
                    {
                        continue;
                    }

                    // 文字列の長さによって、画像の横幅が変わるように調整する
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name,
                        Com_Info[Access_Routine, i].Para);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name,
                        Com_Info[Access_Routine, i].Para);

                    if (endX > Com_Info[Access_Routine, i].x && endX < Com_Info[Access_Routine, i].x
                        + graphic_width && endY > Com_Info[Access_Routine, i].y && endY <
                        Com_Info[Access_Routine, i].y + graphic_height)
                    {
                        // A release on a start part ends the search without linking, because start
                        // parts accept no incoming link.
                        if (Com_Info[Access_Routine, i].Command_Name == "start" ||
                            Com_Info[Access_Routine, i].Command_Name == "m_start")
                        {
                            break;  // スタートにはつけられない
                        }

                        // パーツリストに操作を記録 (選んだパーツと、Before_Noが変わる新旧の接続先)
                        foreach (string ClickNo in (string.Join(",", Click_No) + "," + i + "," + Com_Info[Access_Routine, Access_Image_No].Next_No).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            // This snapshot covers the selected parts, the target i and the old
                            // Next_No, which are every part whose links change. An empty Next_No
                            // is dropped by RemoveEmptyEntries, and the entry is added under the
                            // "4=" prefix.
                            div = Com_Info[Access_Routine, int.Parse(ClickNo)].No.ToString() + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].x.ToString() + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].y.ToString() + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Before_No + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Next_No + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(ClickNo)].Para;
                            if (allpara == "")
                            {
                                allpara = div;
                            }
                            else
                            {
                                allpara = allpara + "/" + div;
                            }
                        }
                        Undo_List.Add("4=" + allpara);
                        UndoList_Adjust();

                        // When a main link already exists, the pressed part's number is removed
                        // from the old target's comma list of predecessors. For example, "3,5,7"
                        // becomes "3,7" when part 5 is relinked.
                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, Access_Image_No].Next_No))
                        {
                            // もともと下にパーツがある時は、それをずらす
                            newNo = Com_Info[Access_Routine, Access_Image_No].Next_No;
                            befNo = Com_Info[Access_Routine, int.Parse(newNo)].Before_No;
                            string[] beflist = befNo.Split(',');
                            foreach (string befNo_string in beflist)
                            {
                                if (befNo_string != Access_Image_No.ToString())
                                {
                                    if (!string.IsNullOrEmpty(NthbefNo))
                                    {
                                        NthbefNo = NthbefNo + ",";
                                    }
                                    NthbefNo = NthbefNo + befNo_string;
                                }
                            }
                            Com_Info[Access_Routine, int.Parse(newNo)].Before_No = NthbefNo;
                        }

                        // The pressed part now points at i, and i gains the pressed part in
                        // Before_No. It is appended after a comma only when Check_Before_No
                        // returns false, and it becomes the whole value when Before_No was empty.
                        Com_Info[Access_Routine, Access_Image_No].Next_No = i.ToString();
                      
                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Before_No))
                        {
                            if (!Check_Before_No(Com_Info[Access_Routine, i].Before_No,
                                Access_Image_No.ToString()))
                            {
                                Com_Info[Access_Routine, i].Before_No =
                                    Com_Info[Access_Routine, i].Before_No + "," +
                                    Access_Image_No.ToString();
                            }
                        }
                        else
                        {
                            Com_Info[Access_Routine, i].Before_No = Access_Image_No.ToString();
                        }
                        break;
                    }
                }
            }

            // Runs the same search and relinking for the second, true-branch link, and writes
            // Next_No2 in place of Next_No.
            if (isLineStart2)
            {
                isLineStart2 = false;

                if (isLineEnd == false) return;  // 線が全く引かれていなかったら終了
                isLineEnd = false;

                string newNo, befNo;  // endをnewNo befNoの間に挿入する
                string NthbefNo = "";
                for (int i = 0; i < Max_Command_No; i++)
                {
                    if (string.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name))
                    {
                        continue;
                    }

                    // 文字列の長さによって、画像の横幅が変わるように調整する
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name,
                        Com_Info[Access_Routine, i].Para);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name,
                        Com_Info[Access_Routine, i].Para);

                    if (endX > Com_Info[Access_Routine, i].x && endX < Com_Info[Access_Routine, i].x
                        + graphic_width && endY > Com_Info[Access_Routine, i].y && endY <
                        Com_Info[Access_Routine, i].y + graphic_height)
                    {
                        if (Com_Info[Access_Routine, i].Command_Name == "start" ||
                            Com_Info[Access_Routine, i].Command_Name == "m_start")
                        {
                            break;  // スタートにはつけられない
                        }

                        // The old Next_No2 target loses the pressed part from its Before_No list
                        // in the same way as for the main link.
                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, Access_Image_No].Next_No2))
                        {
                            // もともと下にパーツがある時は、それをずらす
                            newNo = Com_Info[Access_Routine, Access_Image_No].Next_No2;
                            befNo = Com_Info[Access_Routine, int.Parse(newNo)].Before_No;
                            string[] beflist = befNo.Split(',');
                            foreach (string befNo_string in beflist)
                            {
                                if (befNo_string != Access_Image_No.ToString())
                                {
                                    if (!string.IsNullOrEmpty(NthbefNo))
                                    {
                                        NthbefNo = NthbefNo + ",";
                                    }
                                    NthbefNo = NthbefNo + befNo_string;
                                }
                            }
                            Com_Info[Access_Routine, int.Parse(newNo)].Before_No = NthbefNo;
                        }

                        Com_Info[Access_Routine, Access_Image_No].Next_No2 = i.ToString();
                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Before_No))
                        {
                            if (!Check_Before_No(Com_Info[Access_Routine, i].Before_No,
                                Access_Image_No.ToString()))
                            {
                                Com_Info[Access_Routine, i].Before_No =
                                    Com_Info[Access_Routine, i].Before_No + "," +
                                    Access_Image_No.ToString();
                            }
                        }
                        else
                        {
                            Com_Info[Access_Routine, i].Before_No = Access_Image_No.ToString();
                        }
                        break;
                    }
                }
            }

            // Re_Paint redraws the flowchart from the updated Com_Info after any drag or link.
            Re_Paint();
        }

        /// <summary>
        /// When exactly one part is selected, replaces the editing controls with ones for
        /// Access_Image_No. A multiple selection leaves the controls as they are.
        /// </summary>
        private void Drop_Image_Click(object sender, EventArgs e)
        {
            // パーツをクリックした時
           
            // ２回目以降で他のパーツを選択した場合は、操作部分消去
            if (Click_No.Count == 1)
            {
                // Delete_Compornent_No is -1 when no controls exist, and any other value means the
                // previous combo and parameter inputs must be removed first.
                if (Delete_Compornent_No != -1)
                {
                    Dispose_Parameter();
                    Dispose_Combo();
                }

                // 入出力指定の場合はパラメータ入力なし
                if (Com_Info[Access_Routine, Access_Image_No].Command_Name !=
                    "start" && Com_Info[Access_Routine, Access_Image_No].Command_Name !=
                    "end" && Com_Info[Access_Routine, Access_Image_No].Command_Name !=
                    "m_start" && Com_Info[Access_Routine, Access_Image_No].Command_Name !=
                    "m_end")
                {
                    // パーツの左にコンボボックスを設定する
                    Create_Combo(Access_Image_No);

                    // パーツ配置へのパラメータ入力欄を作る
                    Create_Parameter(Access_Image_No);
                }
                // The result of Get_ComNo for the part's command is stored here, which also marks
                // that controls now exist. Start and end parts also set it even though they get no
                // controls.
                Delete_Compornent_No = Get_ComNo(Com_Info[Access_Routine, Access_Image_No].Command_Name);
            }
        }


        /// <summary>
        /// Handles a palette item, identified by Drag_No, that is dropped on an existing part, and
        /// replaces that part's command and Para.
        /// </summary>
        private void Drop_ImageDragDrop(object sender, DragEventArgs e)
        {
            // パーツリスト以外からパーツ配置場でドロップした時
            PictureBox part = sender as PictureBox;
            // The part number is taken from the control name by removing the 10-character
            // "Drop_Image" prefix.
            Access_Image_No = int.Parse(part.Name.Remove(0, 10));

            // ドロップ前の操作を記憶（ctrl + zで戻る機能）
            Undo_List.Add("8=" +
                Com_Info[Access_Routine, Access_Image_No].No.ToString() +
                "-" + Com_Info[Access_Routine, Access_Image_No].Command_Name +
                "-" + Com_Info[Access_Routine, Access_Image_No].x.ToString() +
                "-" + Com_Info[Access_Routine, Access_Image_No].y.ToString() +
                "-" + Com_Info[Access_Routine, Access_Image_No].Before_No +
                "-" + Com_Info[Access_Routine, Access_Image_No].Next_No +
                "-" + Com_Info[Access_Routine, Access_Image_No].Next_No2 +
                "-" + Com_Info[Access_Routine, Access_Image_No].Para);
            UndoList_Adjust();

            // The whole previous state of the part is saved under "8=" before any field changes,
            // so the drop can be undone.
            string ComName = Get_ComName(Drag_No);

            // Only if and m_if parts use the second link, so when one of them becomes another
            // command, its Next_No2 is cleared.
            if ((Com_Info[Access_Routine, Access_Image_No].Command_Name == "if" &&
                ComName != "if") ||
                (Com_Info[Access_Routine, Access_Image_No].Command_Name == "m_if" &&
                ComName != "m_if"))
            {
                Com_Info[Access_Routine, Access_Image_No].Next_No2 = null;
            }

            // ドロップ後の設定
            Com_Info[Access_Routine, Access_Image_No].Command_Name = ComName;

            // PC間ioエリアは省略
            if (Drag_No != "70" && Drag_No != "71" && Drag_No != "50" && Drag_No != "51")
            {
                // 詳細情報をドロップ位置、大きさを突き合わせながら設定する
                Net_Para Net_Para = new Net_Para();
                // The palette numbers 70, 71, 50 and 51 skip this block. Every other kind gets a
                // Net_Para dialog set to that mode.
                Net_Para.Drop_Mode = int.Parse(Drag_No);

                // The dialog is placed near the cursor, and Get_Fro_Para_x and Get_Fro_Para_y
                // receive the panel size, the cursor point in form coordinates, the dialog size
                // and the vertical scroll value.
                int V_Scroll = panel1.VerticalScroll.Value;
                Net_Para.Left = this.Left + Get_Fro_Para_x(panel1.Width,
                    this.PointToClient(Cursor.Position).X, Net_Para.Width, V_Scroll);
                Net_Para.Top = this.Top + Get_Fro_Para_y(panel1.Height,
                    this.PointToClient(Cursor.Position).Y, Net_Para.Height, V_Scroll);
                
            // In submenu mode, Para is set and the picture redrawn only when the dialog returns
            // OK. Otherwise the dialog is never shown, and the default Para from Get_DropPara is
            // used.
            if (MyConst.submenu_Mode)
            {
                if (Net_Para.ShowDialog() == DialogResult.OK)
                {
                    Com_Info[Access_Routine, Access_Image_No].Para = Net_Para.Para_Result;
                    Zukei_Output(Access_Image_No);
                }
            }
            else
            {
                Com_Info[Access_Routine, Access_Image_No].Para = Get_DropPara
                    (Drag_No);
                Zukei_Output(Access_Image_No);
            }
            Net_Para.Dispose();
            }

            // PC間ioは省略
            else
            {
                // The four palette kinds above get six zero fields as their Para.
                Com_Info[Access_Routine, Access_Image_No].Para = "0,0,0,0,0,0";
                Zukei_Output(Access_Image_No);
            }

            // コンボボックスが複数表示されるのを防ぐため、前回のを破棄する
            if (Delete_Compornent_No != -1)
            {
                // Any editing controls left from an earlier click are removed and the marker is
                // reset to -1, so a later click builds fresh ones.
                Dispose_Combo();
                Dispose_Parameter();
                Delete_Compornent_No = -1;
            }
        }
        #endregion
    }

    // ---------名前空間終わり------------------------
}
