/*
 * Builds the parameter-editing controls on Command_Panel for one command record,
 * Com_Info[Access_Routine, No], based on the record's Command_Name and the current
 * Command_Kind_Combo selection. The record's Para string is split on commas, and each branch
 * creates labels, text boxes, clock combos, a list view or buttons. These are stored in the form's
 * shared arrays (Para_Label, Para_Edit, IP_Edit and so on) and added to Command_Panel. When the
 * kind stored in the record matches the current selection, the controls show the stored values.
 * Otherwise they get defaults, such as the local IPv4 prefix, a fixed message, 12:00, 3 or 15.
 * Each control also gets a fixed Name such as "Para_Edit0" or "IP_Edit2".
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Timers;
using HidSharp;

namespace MILANOR
{
    public partial class NetServer : Form
    {
        /// <summary>
        /// No is the column of Com_Info read under the current Access_Routine row. The method only
        /// creates controls and adds them to Command_Panel; it removes none, so whatever is already
        /// on the panel stays. Each branch reassigns the array slots it uses (for example
        /// Para_Edit[0] or IP_Edit[0..3]), so after the call those slots point at the newly built
        /// controls. A Command_Name with no matching branch adds nothing.
        /// </summary>
        private void Create_Parameter(int No)
        {
            // Para is split once and indexed directly further down. Any branch that reads Para[1]
            // or Para[2] throws IndexOutOfRangeException if the stored string has fewer commas
            // than that, for example "7" alone has only Para[0].
            string[] Para = Com_Info[Access_Routine, No].Para.Split(',');

            // Branches compare Command_Name by exact, case-sensitive string equality. The pattern
            // that recurs below compares MyFunction.CutData(Para, 1, ',') with the current combo
            // index written as a string. A match means the record was saved under the kind now
            // selected, so its values are shown.
            if (Com_Info[Access_Routine, No].Command_Name == "m_message")
            {
                // For m_message, kind 0 has no parameters, so nothing is built.
                if (Command_Kind_Combo.SelectedIndex == 0)
                {
                    return;
                }
                else if (Command_Kind_Combo.SelectedIndex == 7)
                {
                    // Kind 7 uses Para_Label[1] rather than Para_Label[0] and shows four octet
                    // boxes in place of a message text box.
                    Para_Label[1] = new System.Windows.Forms.Label();
                    Para_Label[1].Size = new Size(150, 12);
                    Para_Label[1].Location = new Point(3, 438);
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Text = "転送するサーバーのIPアドレス：";
                    Command_Panel.Controls.Add(Para_Label[1]);

                    // The four octet boxes sit at x = 10, 48, 86 and 124 (10 + Lp*38), each 25
                    // pixels wide, all at y = 458.
                    for (int Lp = 0; Lp < 4; Lp++)
                    {
                        IP_Edit[Lp] = new TextBox();                        
                        IP_Edit[Lp].Name = "IP_Edit" + Lp;
                        IP_Edit[Lp].Visible = true;
                        IP_Edit[Lp].Size = new Size(25, 19);
                        IP_Edit[Lp].Location = new Point(10 + (Lp * 38), 458);
                        // IP_Edit_keypress is the same handler that is attached to the
                        // numeric-only size, count and character fields further down.
                        IP_Edit[Lp].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                        Command_Panel.Controls.Add(IP_Edit[Lp]);
                    }

                    // Three dot labels sit at x = 32, 70 and 108, between the octet boxes. The
                    // 25-point font makes the "." large enough to read, and the label starts at y
                    // = 445, above the boxes at 458, so the dot falls at box height.
                    for (int Lp = 0; Lp < 3; Lp++)
                    {
                        IP_Label[Lp] = new Label();
                        IP_Label[Lp].Name = "IP_Label" + Lp;
                        IP_Label[Lp].Visible = true;
                        IP_Label[Lp].Font = new Font("MS UI Gothic", 25f);
                        IP_Label[Lp].Size = new Size(22, 34);
                        IP_Label[Lp].Location = new Point(32 + (Lp * 38), 445);
                        IP_Label[Lp].Text = ".";
                        Command_Panel.Controls.Add(IP_Label[Lp]);
                    }

                    // The second condition repeats the enclosing check, so only the stored kind
                    // decides. If the record was not saved as kind 7, the boxes are filled from
                    // this machine's address; if it was, the stored address is shown.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "7"
                        && Command_Kind_Combo.SelectedIndex == 7)
                    {
                        string[] IP = new string[4];

                        // Resolves this machine's own host name to get its address list. This
                        // makes a DNS call and can throw SocketException if the name cannot be
                        // resolved.
                        IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

                        // Takes the first IPv4 (InterNetwork) address in the list and ignores IPv6
                        // entries. If there is no IPv4 address, every element of IP stays null.
                        foreach (System.Net.IPAddress address in host.AddressList)
                        {
                            if (address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                string[] IP_numeric = address.ToString().Split('.');
                                IP_numeric.CopyTo(IP, 0);
                                break;
                            }
                        }

                        for (int Lp = 0; Lp < 4; Lp++)
                        {
                            if (Lp == 3)
                            {
                                IP_Edit[Lp].Text = "";
                            }
                            else
                            {
                                IP_Edit[Lp].Text = IP[Lp];
                            }
                        }
                    }
                    else
                    {
                        // The stored address comes from CutData position 2 of Para. It needs at
                        // least four dot-separated parts; "10.0.0" would throw
                        // IndexOutOfRangeException at IP_numeric[3] in the loop below.
                        string[] IP_numeric = MyFunction.CutData(Com_Info[Access_Routine, No].Para, 2, ',').Split('.');

                        for (int Lp = 0; Lp < 4; Lp++)
                        {
                            IP_Edit[Lp].Text = IP_numeric[Lp];
                        }
                    }
                }
                else
                {
                    // Every other m_message kind (1 to 6 and any higher index) gets a single
                    // message text box, first filled from Para[1].
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(140, 12);
                    Para_Label[0].Location = new Point(3, 438);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "メッセージ内容：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(150, 20);
                    Para_Edit[0].Location = new Point(3, 458);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    // This text is a starting value; the checks below replace it when the stored
                    // kind differs from the selected one.
                    Para_Edit[0].Text = Para[1];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    // Each kind from 1 to 6 has its own fixed default message. It replaces Para[1]
                    // only when the record was saved under a different kind, for example a record
                    // saved as kind 3 and viewed as kind 1. When the stored kind matches, or the
                    // selection is above 6, Para[1] stays in the box.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "1"
                        && Command_Kind_Combo.SelectedIndex == 1)
                    {
                        Para_Edit[0].Text = "禁止ワードエラー";
                    }
                    else if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "2"
                        && Command_Kind_Combo.SelectedIndex == 2)
                    {
                        Para_Edit[0].Text = "時刻エラー";
                    }
                    else if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "3"
                        && Command_Kind_Combo.SelectedIndex == 3)
                    {
                        Para_Edit[0].Text = "パスワードエラー";
                    }
                    else if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                        && Command_Kind_Combo.SelectedIndex == 4)
                    {
                        Para_Edit[0].Text = "ファイルサイズエラー";
                    }
                    else if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "5"
                        && Command_Kind_Combo.SelectedIndex == 5)
                    {
                        Para_Edit[0].Text = "繰り返しエラー";
                    }
                    else if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "6"
                        && Command_Kind_Combo.SelectedIndex == 6)
                    {
                        Para_Edit[0].Text = "エラー";
                    }
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "client")
            {
                // For client, kind 0 builds a file field with a browse button and kind 2 a message
                // field. Any other selection builds nothing. Unlike the branches below, there is
                // no stored-kind check here, so Para[1] is always shown as stored.
                if (Command_Kind_Combo.SelectedIndex == 0)
                {
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(140, 12);
                    Para_Label[0].Location = new Point(3, 438);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "送信するファイル：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(140, 20);
                    Para_Edit[0].Location = new Point(3, 458);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Para_Edit[0].Text = Para[1];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    // The browse button is placed at y = 493, below the file box at 458. Its click
                    // goes to Para_Button0_click, which is shared with the file fields in the
                    // client_ip and client_g branches.
                    Para_Button[0] = new System.Windows.Forms.Button();
                    Para_Button[0].Name = "Para_Button0";
                    Para_Button[0].Visible = true;
                    Para_Button[0].Size = new Size(75, 23);
                    Para_Button[0].Location = new Point(70, 493);
                    Para_Button[0].Text = "参照";
                    Para_Button[0].Click += new EventHandler(Para_Button0_click);
                    Command_Panel.Controls.Add(Para_Button[0]);
                }
                else if (Command_Kind_Combo.SelectedIndex == 2)
                {
                    // Same label and text box layout as the file field above, but without a browse
                    // button.
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(140, 12);
                    Para_Label[0].Location = new Point(3, 438);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "メッセージ内容：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(140, 20);
                    Para_Edit[0].Location = new Point(3, 458);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Para_Edit[0].Text = Para[1];
                    Command_Panel.Controls.Add(Para_Edit[0]);
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "client_ip")
            {
                // client_ip builds nothing for kind 3. Every other kind gets the IP label and
                // octet boxes.
                if (Command_Kind_Combo.SelectedIndex == 3)
                {
                    return;
                }
                // The IP label is at y = 439, one pixel below the 438 used by the other branches.
                Para_Label[1] = new System.Windows.Forms.Label();
                Para_Label[1].Size = new Size(140, 12);
                Para_Label[1].Location = new Point(3, 439);
                Para_Label[1].Name = "Para_Label1";
                Para_Label[1].BackColor = Color.White;
                Para_Label[1].Text = "IPアドレス：";
                Command_Panel.Controls.Add(Para_Label[1]);

                // The boxes are always filled from the stored address at CutData position 2. This
                // needs four dot-separated parts, or IP_numeric[3] throws. The kind checks further
                // down may then blank the fourth box.
                string[] IP_numeric = MyFunction.CutData(Com_Info[Access_Routine, No].Para, 2, ',').Split('.');

                for (int Lp = 0; Lp < 4; Lp++)
                {
                    IP_Edit[Lp] = new TextBox();
                    IP_Edit[Lp].Name = "IP_Edit" + Lp;
                    IP_Edit[Lp].Visible = true;
                    IP_Edit[Lp].Size = new Size(25, 19);
                    IP_Edit[Lp].Location = new Point(10 + (Lp * 38), 458);
                    // All four octets, including the last, start with their stored values.
                    IP_Edit[Lp].Text = IP_numeric[Lp];
                    IP_Edit[Lp].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                    Command_Panel.Controls.Add(IP_Edit[Lp]);
                }

                for (int Lp = 0; Lp < 3; Lp++)
                {
                    IP_Label[Lp] = new Label();
                    IP_Label[Lp].Name = "IP_Label" + Lp;
                    IP_Label[Lp].Visible = true;
                    IP_Label[Lp].Font = new Font("MS UI Gothic", 25f);
                    IP_Label[Lp].Size = new Size(22, 34);
                    IP_Label[Lp].Location = new Point(32 + (Lp * 38), 445);
                    IP_Label[Lp].Text = ".";
                    Command_Panel.Controls.Add(IP_Label[Lp]);
                }

                // Extra fields for kind 0 or 2 start at y = 498, below the octet row. Other kinds
                // end with only the address boxes.
                if (Command_Kind_Combo.SelectedIndex == 0)
                {
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(140, 12);
                    Para_Label[0].Location = new Point(3, 498);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "送信するファイル：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(140, 20);
                    Para_Edit[0].Location = new Point(3, 518);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    // The file path is at Para[2] here, because in client_ip Para[1] holds the
                    // address that is read through CutData position 2.
                    Para_Edit[0].Text = Para[2];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    Para_Button[0] = new System.Windows.Forms.Button();
                    Para_Button[0].Name = "Para_Button0";
                    Para_Button[0].Visible = true;
                    Para_Button[0].Size = new Size(75, 23);
                    Para_Button[0].Location = new Point(70, 553);
                    Para_Button[0].Text = "参照";
                    Para_Button[0].Click += new EventHandler(Para_Button0_click);
                    Command_Panel.Controls.Add(Para_Button[0]);

                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                        && Command_Kind_Combo.SelectedIndex == 0)
                    {
                        Para_Edit[0].Text = "";
                        IP_Edit[3].Text = "";
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == 2)
                {
                    // Kind 2 replaces the file field with a message box at the same position, with
                    // no browse button.
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(140, 12);
                    Para_Label[0].Location = new Point(3, 498);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "メッセージ内容：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(140, 20);
                    Para_Edit[0].Location = new Point(3, 518);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Para_Edit[0].Text = Para[2];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    // A record not saved as kind 2 gets a fixed default warning message, and the
                    // fourth octet is cleared as in the file case.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "2"
                        && Command_Kind_Combo.SelectedIndex == 2)
                    {
                        Para_Edit[0].Text = "サーバーより警告メッセージ";
                        IP_Edit[3].Text = "";
                    }
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "client_g")
            {
                // client_g builds nothing for kind 3. Every other kind gets the address list, the
                // single-address entry row and the add and delete buttons.
                if (Command_Kind_Combo.SelectedIndex == 3)
                {
                    return;
                }
                // The list is named "IP_List" so that it can be found by name just below. It has
                // one 150-pixel column and lists each address on its own row.
                IP_List[0] = new ListView();
                IP_List[0].Size = new Size(150, 90);
                IP_List[0].Location = new Point(3, 419);
                IP_List[0].Name = "IP_List";
                IP_List[0].View = View.Details;
                IP_List[0].Columns.Add("IPアドレス", 150, HorizontalAlignment.Left);
                Command_Panel.Controls.Add(IP_List[0]);

                string[] IP_numeric_Group = Para[1].Split('/');

                // Searches the whole control tree of the form, not only Command_Panel, and fills
                // the first control named "IP_List". If none is found, the list simply stays
                // empty.
                var IP_List_Array = this.Controls.Find("IP_List", true);

                if (IP_List_Array.Length != 0)
                {
                    for (int Lp = 0; Lp < IP_numeric_Group.Length; Lp++)
                    {
                        // Empty parts and "0" parts are skipped, so doubled slashes and "0"
                        // placeholders in the stored string add no rows.
                        if (IP_numeric_Group[Lp] != "" && IP_numeric_Group[Lp] != "0")
                        {
                            ((ListView)IP_List_Array[0]).Items.Add(IP_numeric_Group[Lp]);
                        }
                    }
                }

                // The single-address entry row goes below the list (label at y = 514, boxes at
                // 529). This gives the user an address to add to the list.
                Para_Label[1] = new System.Windows.Forms.Label();
                Para_Label[1].Size = new Size(140, 12);
                Para_Label[1].Location = new Point(3, 514);
                Para_Label[1].Name = "Para_Label1";
                Para_Label[1].BackColor = Color.White;
                Para_Label[1].Text = "IPアドレス：";
                Command_Panel.Controls.Add(Para_Label[1]);

                string[] IP_numeric = new string[4];

                // The entry boxes always start from this machine's first IPv4 address, whatever is
                // stored. If there is no IPv4 address, IP_numeric stays all null.
                IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

                foreach (System.Net.IPAddress address in host.AddressList)
                {
                    if (address.AddressFamily == AddressFamily.InterNetwork)
                    {
                        string[] IP_num = address.ToString().Split('.');
                        IP_num.CopyTo(IP_numeric, 0);
                        break;
                    }
                }
                for (int Lp = 0; Lp < 4; Lp++)
                {
                    IP_Edit[Lp] = new TextBox();
                    IP_Edit[Lp].Name = "IP_Edit" + Lp;
                    IP_Edit[Lp].Visible = true;
                    IP_Edit[Lp].Size = new Size(25, 19);
                    IP_Edit[Lp].Location = new Point(10 + (Lp * 38), 529);

                    if (Lp == 3)
                    {
                        IP_Edit[Lp].Text = "";
                    }
                    else
                    {
                        IP_Edit[Lp].Text = IP_numeric[Lp];
                    }

                    IP_Edit[Lp].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                    Command_Panel.Controls.Add(IP_Edit[Lp]);
                }

                for (int Lp = 0; Lp < 3; Lp++)
                {
                    IP_Label[Lp] = new Label();
                    IP_Label[Lp].Name = "IP_Label" + Lp;
                    IP_Label[Lp].Visible = true;
                    IP_Label[Lp].Font = new Font("MS UI Gothic", 25f);
                    IP_Label[Lp].BackColor = Color.White;
                    IP_Label[Lp].Size = new Size(22, 34);
                    IP_Label[Lp].Location = new Point(32 + (Lp * 38), 515);
                    IP_Label[Lp].Text = ".";
                    Command_Panel.Controls.Add(IP_Label[Lp]);
                }

                // Two buttons on the row at y = 553: index 0 is placed on the right at x = 97, and
                // index 1 on the left at x = 35.
                for (int Lp = 0; Lp < 2; Lp++)
                {
                    IP_ListButton[Lp] = new System.Windows.Forms.Button();
                    IP_ListButton[Lp].Visible = true;
                    IP_ListButton[Lp].Name = "IP_ListButton" + Lp;
                    IP_ListButton[Lp].BackColor = Color.White;
                    IP_ListButton[Lp].Size = new Size(52, 23);

                    if (Lp == 0)
                    {
                        // The add and delete clicks go to IP_List_AddButton_Click and
                        // IP_List_DeleteButton_Click. They are the only handlers in this method
                        // attached to the list.
                        IP_ListButton[Lp].Location = new Point(97, 553);
                        IP_ListButton[Lp].Text = "追加";
                        IP_ListButton[Lp].Click += new EventHandler(IP_List_AddButton_Click);
                    }
                    else
                    {
                        IP_ListButton[Lp].Location = new Point(35, 553);
                        IP_ListButton[Lp].Text = "削除";
                        IP_ListButton[Lp].Click += new EventHandler(IP_List_DeleteButton_Click);
                    }

                    Command_Panel.Controls.Add(IP_ListButton[Lp]);
                }

                // The file or message field for client_g starts at y = 589, below the buttons.
                // Here the file path and message are read from Para[2].
                if (Command_Kind_Combo.SelectedIndex == 0)
                {
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Visible = true;
                    Para_Label[0].Size = new Size(140, 12);
                    Para_Label[0].Text = "送信するファイル：";
                    Para_Label[0].Location = new Point(3, 589);
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(140, 20);
                    Para_Edit[0].Location = new Point(3, 602);

                    // A stored "0" means no file, so the box shows empty text rather than a
                    // literal 0.
                    if (Para[2] != "0")
                    {
                        Para_Edit[0].Text = Para[2];
                    }
                    else
                    {
                        Para_Edit[0].Text = "";
                    }

                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    Para_Button[0] = new System.Windows.Forms.Button();
                    Para_Button[0].Name = "Para_Button0";
                    Para_Button[0].Visible = true;
                    Para_Button[0].Size = new Size(75, 23);
                    Para_Button[0].Location = new Point(70, 624);
                    Para_Button[0].Text = "参照";
                    Para_Button[0].Click += new EventHandler(Para_Button0_click);
                    Command_Panel.Controls.Add(Para_Button[0]);

                    // A record not saved as kind 0 clears the file box and the fourth entry octet.
                    // That octet is already blank here, because the entry row always starts from
                    // the local address.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                        && Command_Kind_Combo.SelectedIndex == 0)
                    {
                        Para_Edit[0].Text = "";
                        IP_Edit[3].Text = "";
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == 2)
                {
                    // The message variant uses the same position as the file field and has no
                    // browse button.
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(140, 12);
                    Para_Label[0].Location = new Point(3, 589);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "メッセージ内容：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(140, 20);
                    Para_Edit[0].Location = new Point(3, 602);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Para_Edit[0].Text = Para[2];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    // A record not saved as kind 2 gets the same fixed default warning message as
                    // in client_ip.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "2"
                        && Command_Kind_Combo.SelectedIndex == 2)
                    {
                        Para_Edit[0].Text = "サーバーより警告メッセージ";
                        IP_Edit[3].Text = "";
                    }
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_pass")
            {
                // m_pass always shows a single text box filled from Para[1], whatever kind is
                // selected, and does not check the stored kind.
                Para_Label[0] = new System.Windows.Forms.Label();
                Para_Label[0].Size = new Size(140, 12);
                Para_Label[0].Location = new Point(3, 438);
                Para_Label[0].Name = "Para_Label0";
                Para_Label[0].BackColor = Color.White;
                Para_Label[0].Text = "パスワード設定：";
                Command_Panel.Controls.Add(Para_Label[0]);

                Para_Edit[0] = new TextBox();
                Para_Edit[0].Name = "Para_Edit0";
                Para_Edit[0].Visible = true;
                Para_Edit[0].Size = new Size(140, 20);
                Para_Edit[0].Location = new Point(3, 458);
                Para_Edit[0].ImeMode = ImeMode.NoControl;
                Para_Edit[0].Text = Para[1];
                Command_Panel.Controls.Add(Para_Edit[0]);
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_if")
            {
                // m_if builds controls only for kinds 4/5, 8/9, 10/11, 14/15 and 18/19, each pair
                // sharing one layout. Any other selection adds nothing.
                if (Command_Kind_Combo.SelectedIndex == 4 || Command_Kind_Combo.SelectedIndex == 5)
                {
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(90, 12);
                    Para_Label[0].Location = new Point(43, 438);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "　　時　　　　分";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    // Hour combo at x = 45 and minute combo at x = 90. Both sit under one label
                    // whose spacing lines its two text characters up over the two combos.
                    Para_ClockCombo[0] = new System.Windows.Forms.ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, 458);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";

                    // The hours are added as "00" to "23" in order, so an item's index equals its
                    // numeric value, for example index 7 is "07". The minute loop does the same
                    // for "00" to "59".
                    for (int Lp = 0; Lp < 24; Lp++)
                    {
                        Para_ClockCombo[0].Items.Add(Lp.ToString("D2"));
                    }

                    // Starts the hour at 12; the stored-kind check below sets the final value.
                    Para_ClockCombo[0].SelectedIndex = 12;
                    // DropDownList restricts input to the listed values, so only the 24 hours and
                    // 60 minutes can be chosen.
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);

                    Para_ClockCombo[1] = new System.Windows.Forms.ComboBox();
                    Para_ClockCombo[1].Size = new Size(40, 20);
                    Para_ClockCombo[1].Location = new Point(90, 458);
                    Para_ClockCombo[1].Name = "Para_ClockCombo1";

                    for (int Lp = 0; Lp < 60; Lp++)
                    {
                        Para_ClockCombo[1].Items.Add(Lp.ToString("D2"));
                    }

                    Para_ClockCombo[1].SelectedIndex = 0;
                    Para_ClockCombo[1].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[1]);

                    // && binds tighter than ||, so each kind is checked against its own stored
                    // index. A mismatch sets the time to 12:00; a match shows the stored hour and
                    // minute from Para[1] and Para[2].
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                        && Command_Kind_Combo.SelectedIndex == 4
                        || MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "5"
                        && Command_Kind_Combo.SelectedIndex == 5)
                    {
                        // Resets the time to 12:00 when the stored record belongs to another kind.
                        Para_ClockCombo[0].SelectedIndex = 12;
                        Para_ClockCombo[1].SelectedIndex = 0;
                    }
                    else
                    {
                        // int.Parse turns the stored text into an index, for example "07" becomes
                        // 7 and selects "07". A non-numeric value throws FormatException, and an
                        // hour outside 0 to 23 or a minute outside 0 to 59 throws
                        // ArgumentOutOfRangeException.
                        Para_ClockCombo[0].SelectedIndex = int.Parse(Para[1]);
                        Para_ClockCombo[1].SelectedIndex = int.Parse(Para[2]);
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == 8 || Command_Kind_Combo.SelectedIndex == 9)
                {
                    // Kinds 8 and 9 take a size in megabytes, typed into a narrow right-aligned
                    // box at x = 103.
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(150, 12);
                    Para_Label[0].Location = new Point(3, 438);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "ファイルサイズ設定(ﾒｶﾞﾊﾞｲﾄ)：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(30, 20);
                    Para_Edit[0].Location = new Point(103, 458);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    // Uses the same KeyPress handler as the octet boxes, and does so for this size
                    // field, the repeat count and the character count.
                    Para_Edit[0].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                    Para_Edit[0].TextAlign = HorizontalAlignment.Right;
                    Para_Edit[0].Text = Para[1];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    // A record saved under another kind starts the size at "3".
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "8"
                        && Command_Kind_Combo.SelectedIndex == 8
                        || MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "9"
                        && Command_Kind_Combo.SelectedIndex == 9)
                    {
                        Para_Edit[0].Text = "3";
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == 10 || Command_Kind_Combo.SelectedIndex == 11)
                {
                    // Kinds 10 and 11 take a repeat count, shown in a box at x = 80 followed by a
                    // unit label.
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(150, 12);
                    Para_Label[0].Location = new Point(3, 438);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "繰り返しメッセージ回数：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(30, 20);
                    Para_Edit[0].Location = new Point(80, 458);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Para_Edit[0].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                    Para_Edit[0].TextAlign = HorizontalAlignment.Right;
                    Para_Edit[0].Text = Para[1];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    // The unit label sits at x = 115, just right of the count box, which ends at
                    // 80 + 30 = 110. Its y of 462 is 4 pixels lower than the box.
                    Para_Label[1] = new System.Windows.Forms.Label();
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Visible = true;
                    Para_Label[1].Size = new Size(23, 12);
                    Para_Label[1].Text = "回";
                    Para_Label[1].Location = new Point(115, 462);
                    Command_Panel.Controls.Add(Para_Label[1]);

                    // A record saved under another kind starts the repeat count at "3".
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "10"
                        && Command_Kind_Combo.SelectedIndex == 10
                        || MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "11"
                        && Command_Kind_Combo.SelectedIndex == 11)
                    {
                        Para_Edit[0].Text = "3";
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == 14 || Command_Kind_Combo.SelectedIndex == 15)
                {
                    // Kinds 14 and 15 take a single IP address, using the same octet layout as
                    // m_message kind 7 but at y = 459.
                    Para_Label[1] = new System.Windows.Forms.Label();
                    Para_Label[1].Size = new Size(140, 12);
                    Para_Label[1].Location = new Point(3, 438);
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Text = "IPアドレス：";
                    Command_Panel.Controls.Add(Para_Label[1]);

                    for (int Lp = 0; Lp < 4; Lp++)
                    {
                        IP_Edit[Lp] = new TextBox();
                        IP_Edit[Lp].Name = "IP_Edit" + Lp;
                        IP_Edit[Lp].Visible = true;
                        IP_Edit[Lp].Size = new Size(25, 19);
                        IP_Edit[Lp].Location = new Point(10 + (Lp * 38), 459);
                        IP_Edit[Lp].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                        Command_Panel.Controls.Add(IP_Edit[Lp]);
                    }

                    for (int Lp = 0; Lp < 3; Lp++)
                    {
                        IP_Label[Lp] = new Label();
                        IP_Label[Lp].Name = "IP_Label" + Lp;
                        IP_Label[Lp].Visible = true;
                        IP_Label[Lp].Font = new Font("MS UI Gothic", 25f);
                        IP_Label[Lp].BackColor = Color.White;
                        IP_Label[Lp].Size = new Size(22, 34);
                        IP_Label[Lp].Location = new Point(32 + (Lp * 38), 445);
                        IP_Label[Lp].Text = ".";
                        Command_Panel.Controls.Add(IP_Label[Lp]);
                    }

                    // A record saved under another kind shows the first three octets of this
                    // machine's first IPv4 address and a blank fourth. A matching record shows the
                    // stored address from CutData position 2, which must have four dot-separated
                    // parts.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "14"
                        && Command_Kind_Combo.SelectedIndex == 14
                        || MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "15"
                        && Command_Kind_Combo.SelectedIndex == 15)
                    {
                        string[] IP = new string[4];

                        IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

                        foreach (System.Net.IPAddress address in host.AddressList)
                        {
                            if (address.AddressFamily == AddressFamily.InterNetwork)
                            {
                                string[] IP_numeric = address.ToString().Split('.');
                                IP_numeric.CopyTo(IP, 0);
                                break;
                            }
                        }

                        for (int Lp = 0; Lp < 4; Lp++)
                        {
                            if (Lp == 3)
                            {
                                IP_Edit[Lp].Text = "";
                            }
                            else
                            {
                                IP_Edit[Lp].Text = IP[Lp];
                            }
                        }
                    }
                    else
                    {
                        string[] IP_numeric = MyFunction.CutData(Com_Info[Access_Routine, No].Para, 2, ',').Split('.');

                        for (int Lp = 0; Lp < 4; Lp++)
                        {
                            IP_Edit[Lp].Text = IP_numeric[Lp];
                        }
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == 18 || Command_Kind_Combo.SelectedIndex == 19)
                {
                    // Kinds 18 and 19 take a character count, using the same box and unit-label
                    // layout as the repeat count.
                    Para_Label[0] = new System.Windows.Forms.Label();
                    Para_Label[0].Size = new Size(150, 12);
                    Para_Label[0].Location = new Point(3, 438);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "文字数：";
                    Command_Panel.Controls.Add(Para_Label[0]);

                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(30, 20);
                    Para_Edit[0].Location = new Point(80, 458);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Para_Edit[0].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                    Para_Edit[0].TextAlign = HorizontalAlignment.Right;
                    Para_Edit[0].Text = Para[1];
                    Command_Panel.Controls.Add(Para_Edit[0]);

                    Para_Label[1] = new System.Windows.Forms.Label();
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Visible = true;
                    Para_Label[1].Size = new Size(40, 12);
                    Para_Label[1].Text = "文字";
                    Para_Label[1].Location = new Point(115, 462);
                    Command_Panel.Controls.Add(Para_Label[1]);

                    // A record saved under another kind starts the character count at "15". A
                    // matching record keeps Para[1].
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "18"
                        && Command_Kind_Combo.SelectedIndex == 18
                        || MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "19"
                        && Command_Kind_Combo.SelectedIndex == 19)
                    {
                        Para_Edit[0].Text = "15";
                    }
                }
            }
        }
    }
}
