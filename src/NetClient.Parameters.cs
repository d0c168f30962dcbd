/*
 * Builds the parameter editor for one command of the routine being edited. Create_Parameter reads
 * the record Com_Info[Access_Routine, No] and picks a layout from its Command_Name and the kind
 * selected in Command_Kind_Combo. It then creates labels, sliders, text boxes, time pickers,
 * address boxes, address lists or colour swatches on Command_Panel. The new controls go into the
 * form's shared slot arrays (Para_Label, Para_TrackBar, Para_Edit, Para_ClockCombo, IP_Edit and
 * others), where the handlers wired here can reach them. Most layouts then fill their controls
 * with fixed defaults or with values from the record's comma-separated Para text, depending on
 * whether the kind code stored in the record matches the selected kind.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Net.Sockets;
using HidSharp;
using System.Drawing.Imaging;
using System.Net;
using System.Net.NetworkInformation;

namespace MILANOR
{
    public partial class NetClient : Form
    {
        /// <summary>
        /// No indexes a command inside routine Access_Routine of Com_Info. Command_Kind_Combo must
        /// already show the kind for this command, because every layout decision keys on its
        /// SelectedIndex. The method only creates controls and adds them to Command_Panel; it
        /// removes nothing that is already there. Some kinds have no parameters and return before
        /// any control is made.
        /// </summary>
        private void Create_Parameter(int No)
        {
            // para holds every comma-separated field of Para, and the layouts load values from
            // para[1] and para[2]. Some paths read para[1] unconditionally, for example the file
            // box of prog and the text box of m_pass. On those paths a Para with fewer fields
            // throws IndexOutOfRangeException even when a default would replace the value
            // afterwards.
            string[] para = Com_Info[Access_Routine, No].Para.Split(',');
            // tu is the top y coordinate of the parameter area on Command_Panel, and every control
            // below is placed as an offset from it. Changing this one value moves the whole editor
            // together: a slider at tu + 17 lands at y 500, and a list at tu - 27 lands at y 456.
            int tu = 483;
            if (Com_Info[Access_Routine, No].Command_Name == "if")
            {
                // This relies on the order of N_if_Kind. Kinds at or after hantei have no
                // parameter and return, kinds up to s_Onshitu get a slider with a value box, and
                // the kinds in between get an hour-and-minute picker. Reordering the enum
                // therefore changes which editor appears for a kind.
                if (Command_Kind_Combo.SelectedIndex >= (int)N_if_Kind.hantei)
                {
                    return;
                }
                if (Command_Kind_Combo.SelectedIndex <= (int)N_if_Kind.s_Onshitu)
                {
                    // Para_Label[0] is the caption left of the value box at x 83, and
                    // Para_Label[1] is the unit shown right of it at x 119. Both sit on the row
                    // tu, and the slider runs underneath them at tu + 17.
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(60, 12);
                    Para_Label[0].Location = new Point(3, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    // lx and s_lx get the brightness caption with no unit text. Every other slider
                    // kind gets the temperature caption, and the degree sign is placed in
                    // Para_Label[1].
                    if (Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.lx || Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.s_lx)
                    {
                        Para_Label[0].Text = "明るさ　：";
                    }
                    else
                    {
                        Para_Label[0].Text = "温度　　：";
                    }
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_Label[1] = new Label();
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Visible = true;
                    Para_Label[1].Size = new Size(12, 12);
                    Para_Label[1].Location = new Point(119, tu);
                    if (Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.lx || Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.s_lx)
                    {
                        Para_Label[1].Text = "";
                    }
                    else
                    {
                        Para_Label[1].Text = "度";
                    }
                    Command_Panel.Controls.Add(Para_Label[1]);
                    // AutoSize is turned off before Size is set, so the slider keeps the height
                    // 20 px and does not grow to the default track height.
                    Para_TrackBar[0] = new TrackBar();
                    Para_TrackBar[0].AutoSize = false;
                    Para_TrackBar[0].Size = new Size(148, 20);
                    Para_TrackBar[0].Location = new Point(5, tu + 17);
                    Para_TrackBar[0].TickStyle = TickStyle.None;
                    Para_TrackBar[0].BackColor = Color.White;
                    Para_TrackBar[0].Name = "Para_TrackBar0";
                    Para_TrackBar[0].BringToFront();
                    // With LargeChange set to 1, a click on the track moves the slider by one
                    // step, the same as an arrow key. Every integer in the range can therefore be
                    // reached without jumping past values.
                    Para_TrackBar[0].LargeChange = 1;
                    // Brightness kinds range from 1 to 100 and the other readings from 1 to 50. A
                    // value written later must fall inside the chosen range, because
                    // TrackBar.Value throws ArgumentOutOfRangeException outside Minimum..Maximum.
                    // For example, a stored 80 is accepted for lx but throws for a temperature
                    // kind.
                    if (Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.lx || Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.s_lx)
                    {
                        Para_TrackBar[0].Maximum = 100;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 3;
                    }
                    else
                    {
                        Para_TrackBar[0].Maximum = 50;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 1;
                    }
                    // trackBar_Scroll_ETC is shared by every slider this method builds, so it
                    // receives the slider as sender rather than reading a fixed field.
                    Para_TrackBar[0].Scroll += new EventHandler(trackBar_Scroll_ETC);
                    Command_Panel.Controls.Add(Para_TrackBar[0]);
                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(35, 20);
                    // The text box and the slider point at each other through Tag; the slider's
                    // Tag is filled once the box exists. A handler given either control as sender,
                    // such as ParaEdit_Leave_ETC or trackBar_Scroll_ETC, can therefore find its
                    // partner without knowing which command built the pair.
                    Para_Edit[0].Tag = Para_TrackBar[0];
                    Para_Edit[0].Location = new Point(83, tu - 3);
                    Para_Edit[0].Leave += new EventHandler(ParaEdit_Leave_ETC);
                    Command_Panel.Controls.Add(Para_Edit[0]);
                    Para_TrackBar[0].Tag = Para_Edit[0];
                }
                else
                {
                    // Timer kinds of the if command get a caption row and two drop-down pickers,
                    // hours at x 45 and minutes at x 90, placed 20 px below the caption.
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(90, 12);
                    Para_Label[0].Location = new Point(43, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "　　時　　　　分";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_ClockCombo[0] = new ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, tu + 20);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";
                    // Hour items are "00" through "23", padded to two digits by the D2 format, so
                    // SelectedIndex equals the hour. Index 12 shows "12", and int.Parse of a
                    // stored "7" selects "07".
                    for (int i = 0; i < 24; i++)
                    {
                        Para_ClockCombo[0].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[0].SelectedIndex = 12;
                    // DropDownList lets the user choose only listed items and type no free text,
                    // so the selection always stays a valid index into the list.
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);
                    Para_ClockCombo[1] = new ComboBox();
                    Para_ClockCombo[1].Size = new Size(40, 20);
                    Para_ClockCombo[1].Location = new Point(90, tu + 20);
                    Para_ClockCombo[1].Name = "Para_ClockCombo1";
                    // Minute items are "00" through "59", so here too the index equals the minute
                    // value.
                    for (int i = 0; i < 60; i++)
                    {
                        Para_ClockCombo[1].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[1].SelectedIndex = 0;
                    Para_ClockCombo[1].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[1]);

                }
                // Chooses between defaults and stored values. The code that CutData returns for
                // position 1 of Para is compared with the number each kind pairs with: lx 0, s_lx
                // 1, on 2, s_on 3, siturei 4, timer 5, s_timer 6. When the selected kind's number
                // differs, defaults are used. Example: s_lx selected with a stored "1" fails every
                // test and reaches the final else, which loads para[1] into the slider.
                if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                    && Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.lx) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "1"
                    && Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.s_lx))
                {
                    // 50 is the midpoint of the 1 to 100 brightness range.
                    Para_TrackBar[0].Value = 50;
                    Para_Edit[0].Text = "50";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "2"
                    && Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.on) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "3"
                    && Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.s_on) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                    && Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.siturei))
                {
                    // 25 is the midpoint of the 1 to 50 temperature range.
                    Para_TrackBar[0].Value = 25;
                    Para_Edit[0].Text = "25";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "5"
                    && Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.timer) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "6"
                    && Command_Kind_Combo.SelectedIndex == (int)N_if_Kind.s_timer))
                {
                    // Resets the pickers to 12:00 for a timer kind whose stored code does not
                    // match, so no hour or minute left over from another kind is shown.
                    Para_ClockCombo[0].SelectedIndex = 12;
                    Para_ClockCombo[1].SelectedIndex = 0;
                }
                else
                {
                    // A stored "5" or "6" marks a timer record, and its para[1] and para[2] are
                    // the hour and minute indexes. Other codes load para[1] into the slider pair,
                    // and the same text goes into the box so both show one number.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "5" || MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "6")
                    {
                        // int.Parse throws FormatException on text that is not a number. An index
                        // outside 0 to 23 or 0 to 59 makes SelectedIndex throw
                        // ArgumentOutOfRangeException.
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                        Para_ClockCombo[1].SelectedIndex = int.Parse(para[2]);
                    }
                    else
                    {
                        Para_TrackBar[0].Value = int.Parse(para[1]);
                        Para_Edit[0].Text = para[1];
                    }
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "wait")
            {
                // The wait command tests timer first and then the slider kinds at or below
                // s_Onshitu; any other kind returns with no editor. The codes paired with kinds in
                // this branch are lx 0, s_lx 1, on 2, s_on 3 and timer 4, which differ from the if
                // command's numbering.
                if (Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.timer)
                {
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(90, 12);
                    Para_Label[0].Location = new Point(43, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "　　時　　　　分";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_ClockCombo[0] = new ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, tu + 20);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";
                    for (int i = 0; i < 24; i++)
                    {
                        Para_ClockCombo[0].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[0].SelectedIndex = 12;
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);
                    Para_ClockCombo[1] = new ComboBox();
                    Para_ClockCombo[1].Size = new Size(40, 20);
                    Para_ClockCombo[1].Location = new Point(90, tu + 20);
                    Para_ClockCombo[1].Name = "Para_ClockCombo1";
                    for (int i = 0; i < 60; i++)
                    {
                        Para_ClockCombo[1].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[1].SelectedIndex = 0;
                    Para_ClockCombo[1].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[1]);
                }
                else if (Command_Kind_Combo.SelectedIndex <= (int)N_wait_Kind.s_Onshitu)
                {
                    // The slider layout is the same as in the if branch: caption at (3, tu), unit
                    // at x 119, slider at tu + 17 and value box at (83, tu - 3). Only the kinds
                    // tested come from N_wait_Kind.
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(60, 12);
                    Para_Label[0].Location = new Point(3, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    // lx and s_lx show the brightness caption and a 1 to 100 range; the remaining
                    // slider kinds show the temperature caption, the degree unit and a 1 to 50
                    // range.
                    if (Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.lx || Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.s_lx)
                    {
                        Para_Label[0].Text = "明るさ　：";
                    }
                    else
                    {
                        Para_Label[0].Text = "温度　　：";
                    }
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_Label[1] = new Label();
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Visible = true;
                    Para_Label[1].Size = new Size(12, 12);
                    Para_Label[1].Location = new Point(119, tu);
                    if (Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.lx || Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.s_lx)
                    {
                        Para_Label[1].Text = "";
                    }
                    else
                    {
                        Para_Label[1].Text = "度";
                    }
                    Command_Panel.Controls.Add(Para_Label[1]);
                    Para_TrackBar[0] = new TrackBar();
                    Para_TrackBar[0].AutoSize = false;
                    Para_TrackBar[0].Size = new Size(148, 20);
                    Para_TrackBar[0].Location = new Point(5, tu + 17);
                    Para_TrackBar[0].TickStyle = TickStyle.None;
                    Para_TrackBar[0].BackColor = Color.White;
                    Para_TrackBar[0].Name = "Para_TrackBar0";
                    Para_TrackBar[0].BringToFront();
                    Para_TrackBar[0].LargeChange = 1;
                    if (Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.lx || Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.s_lx)
                    {
                        Para_TrackBar[0].Maximum = 100;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 3;
                    }
                    else
                    {
                        Para_TrackBar[0].Maximum = 50;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 1;
                    }
                    Para_TrackBar[0].Scroll += new EventHandler(trackBar_Scroll_ETC);
                    Command_Panel.Controls.Add(Para_TrackBar[0]);
                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(35, 20);
                    Para_Edit[0].Tag = Para_TrackBar[0];
                    Para_Edit[0].Location = new Point(83, tu - 3);
                    Para_Edit[0].Leave += new EventHandler(ParaEdit_Leave_ETC);
                    Command_Panel.Controls.Add(Para_Edit[0]);
                    Para_TrackBar[0].Tag = Para_Edit[0];
                }
                else
                {
                    // Returning here also skips the fill step below, which reads controls that
                    // only the two layouts above create.
                    return;
                }
                // Same rule as in the if command, using the wait numbering. Example: timer
                // selected with a stored "1" fails the first two tests and meets the third, so the
                // pickers are reset to 12:00.
                if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                    && Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.lx) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "1"
                    && Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.s_lx))
                {
                    Para_TrackBar[0].Value = 50;
                    Para_Edit[0].Text = "50";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "2"
                    && Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.on) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "3"
                    && Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.s_on))
                {
                    Para_TrackBar[0].Value = 25;
                    Para_Edit[0].Text = "25";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                    && Command_Kind_Combo.SelectedIndex == (int)N_wait_Kind.timer))
                {
                    Para_ClockCombo[0].SelectedIndex = 12;
                    Para_ClockCombo[1].SelectedIndex = 0;
                }
                else
                {
                    // Reached only when the stored code matches the selected kind. A stored "4" is
                    // the timer record with hour in para[1] and minute in para[2]; any other
                    // matching code is a slider record whose para[1] is the value.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "4")
                    {
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                        Para_ClockCombo[1].SelectedIndex = int.Parse(para[2]);
                    }
                    else
                    {
                        Para_TrackBar[0].Value = int.Parse(para[1]);
                        Para_Edit[0].Text = para[1];
                    }
                }

            }
            else if (Com_Info[Access_Routine, No].Command_Name == "prog")
            {
                // prog has a single layout: the file caption at tu + 30, a 140 px text box at tu +
                // 50, and a browse button at (70, tu + 73), under the box's right end.
                Para_Label[0] = new Label();
                Para_Label[0].Size = new Size(140, 12);
                Para_Label[0].Location = new Point(3, tu + 30);
                Para_Label[0].Name = "Para_Label0";
                Para_Label[0].BackColor = Color.White;
                Para_Label[0].Text = "送信するファイル：";
                Command_Panel.Controls.Add(Para_Label[0]);
                Para_Edit[0] = new TextBox();
                Para_Edit[0].Name = "Para_Edit0";
                Para_Edit[0].Visible = true;
                Para_Edit[0].Size = new Size(140, 20);
                Para_Edit[0].Location = new Point(3, tu + 50);
                // ImeMode.NoControl leaves the input method state as the user set it instead of
                // forcing it on or off for this box.
                Para_Edit[0].ImeMode = ImeMode.NoControl;
                // The file text comes straight from para[1] and is not checked here.
                Para_Edit[0].Text = para[1];
                Command_Panel.Controls.Add(Para_Edit[0]);
                Para_Button[0] = new Button();
                Para_Button[0].Name = "Para_Button0";
                Para_Button[0].Visible = true;
                Para_Button[0].Size = new Size(75, 23);
                Para_Button[0].Location = new Point(70, tu + 73);
                Para_Button[0].Text = "参照";
                // Para_Button0_click handles the browse button. Para_Edit[0] is the box on this
                // panel that shows the file text.
                Para_Button[0].Click += new EventHandler(Para_Button0_click);
                Command_Panel.Controls.Add(Para_Button[0]);
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "prog_ip")
            {
                // prog_ip has two layouts. s_Uchi edits one address in four octet boxes. Every
                // other kind edits a list of addresses with entry boxes and add and delete
                // buttons. Both layouts then get the same file row, placed lower for the list
                // layout.
                if (Command_Kind_Combo.SelectedIndex == (int)N_prog_IP_Kind.s_Uchi)
                {
                    Para_Label[1] = new Label();
                    Para_Label[1].Size = new Size(140, 12);
                    Para_Label[1].Location = new Point(3, tu);
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Text = "IPアドレス：";
                    Command_Panel.Controls.Add(Para_Label[1]);
                    // The stored address is taken from position 2 of Para and split at dots. The
                    // loop reads new_para[0] to new_para[3], so the stored text needs at least
                    // four dot-separated parts, otherwise IndexOutOfRangeException is thrown; text
                    // of the form a.b.c.d fills the boxes with a, b, c and d.
                    string[] new_para = MyFunction.CutData(Com_Info[Access_Routine, No].Para, 2, ',').Split('.');
                    for (int i = 0; i < 4; i++)
                    {
                        IP_Edit[i] = new TextBox();
                        IP_Edit[i].Name = "IP_Edit" + i.ToString();
                        IP_Edit[i].Visible = true;
                        IP_Edit[i].Size = new Size(25, 19);
                        // The octet boxes sit at x = 10 + 38 × i, which gives 10, 48, 86 and 124.
                        // Each box is 25 px wide, leaving a 13 px gap between boxes for a dot.
                        IP_Edit[i].Location = new Point(10 + (i * 38), tu + 20);
                        IP_Edit[i].Text = new_para[i];
                        // Every octet box shares the IP_Edit_keypress handler, which gets the
                        // pressed box as sender.
                        IP_Edit[i].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                        Command_Panel.Controls.Add(IP_Edit[i]);
                    }
                    // There are three dot labels for the four boxes, at x = 32 + 38 × i, which
                    // gives 32, 70 and 108, each just after the right edge of the box before it.
                    for (int i = 0; i < 3; i++)
                    {
                        IP_Label[i] = new Label();
                        IP_Label[i].Name = "IP_Label" + i.ToString();
                        IP_Label[i].Visible = true;
                        IP_Label[i].BackColor = Color.White;
                        // The dots use a 25 pt font in a 22x34 label so they read as separators
                        // between the boxes. This is also why the labels sit above the boxes (tu +
                        // 7 against tu + 20).
                        IP_Label[i].Font = new Font("MS UI Gothic", 25);
                        IP_Label[i].Size = new Size(22, 34);
                        IP_Label[i].Location = new Point(32 + (i * 38), tu + 7);
                        IP_Label[i].Text = ".";
                        Command_Panel.Controls.Add(IP_Label[i]);
                    }
                }
                else
                {
                    // The address list has one column 150 px wide, the same as the control, so
                    // each row shows one address. It starts 27 px above tu, and the entry boxes
                    // and buttons follow below it.
                    IP_List[0] = new ListView();
                    IP_List[0].Size = new Size(150, 80);
                    IP_List[0].Location = new Point(3, tu - 27);
                    IP_List[0].Name = "IP_List";
                    IP_List[0].View = View.Details;
                    IP_List[0].Columns.Add("IPアドレス", 150, HorizontalAlignment.Left);
                    Command_Panel.Controls.Add(IP_List[0]);
                    // para[1] holds the list as entries separated by '/'. Empty pieces, such as
                    // the one after a trailing slash, are skipped by the check below, so "a/b/"
                    // yields two rows.
                    string[] ip_add_list = para[1].Split('/');
                    // With searchAllChildren true, Find walks this form's whole control tree by
                    // name, which includes the list just added to Command_Panel. The length check
                    // skips filling when nothing named IP_List is found.
                    Control[] c = this.Controls.Find("IP_List", true);
                    if (c.Length != 0)
                    {
                        for (int i = 0; i < ip_add_list.Length; i++)
                        {
                            if (ip_add_list[i] != "")
                            {
                                ((ListView)c[0]).Items.Add(ip_add_list[i]);
                            }
                        }
                    }
                    Para_Label[1] = new Label();
                    Para_Label[1].Size = new Size(140, 12);
                    Para_Label[1].Location = new Point(3, tu + 57);
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Text = "IPアドレス：";
                    Command_Panel.Controls.Add(Para_Label[1]);
                    // ip_add collects the octets of this machine's first IPv4 address to prefill
                    // the entry boxes. A new address usually differs only in its last part.
                    string[] ip_add = new string[4];
                    // Resolves this host's own name to its addresses. This is a name lookup that
                    // can throw SocketException when resolution fails. Only InterNetwork (IPv4)
                    // entries are used, and the loop stops at the first one.
                    IPHostEntry ipe = System.Net.Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress ip in ipe.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            // IP2列を.区切りで配列に入れる
                            string[] ipaddressbuff = ip.ToString().Split('.');
                            // The dotted text of an IPv4 address always splits into exactly four
                            // parts, which fits the four slots of ip_add.
                            ipaddressbuff.CopyTo(ip_add, 0);

                            break;
                        }
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        IP_Edit[i] = new TextBox();
                        IP_Edit[i].Name = "IP_Edit" + i.ToString();
                        IP_Edit[i].Visible = true;
                        IP_Edit[i].Size = new Size(25, 19);
                        IP_Edit[i].Location = new Point(10 + (i * 38), tu + 69);
                        // Only the first three octets are prefilled and the fourth is left blank
                        // for the user to type. If no IPv4 address was found, the ip_add entries
                        // stay null and the boxes show empty text.
                        if (i == 3)
                        {
                            IP_Edit[i].Text = "";
                        }
                        else
                        {
                            IP_Edit[i].Text = ip_add[i];
                        }
                        IP_Edit[i].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                        Command_Panel.Controls.Add(IP_Edit[i]);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        IP_Label[i] = new Label();
                        IP_Label[i].Name = "IP_Label" + i.ToString();
                        IP_Label[i].Visible = true;
                        IP_Label[i].Font = new Font("MS UI Gothic", 25);
                        IP_Label[i].BackColor = Color.White;
                        IP_Label[i].Size = new Size(22, 34);
                        IP_Label[i].Location = new Point(32 + (i * 38), tu + 55);
                        IP_Label[i].Text = ".";
                        Command_Panel.Controls.Add(IP_Label[i]);
                    }
                    // Two buttons sit on the row under the entry boxes at tu + 88. Index 0 adds an
                    // entry at x 97 through IP_List_AddButton_Click, and index 1 deletes one at x
                    // 35 through IP_List_DeleteButton_Click.
                    for (int i = 0; i < 2; i++)
                    {
                        IP_ListButton[i] = new Button();
                        IP_ListButton[i].Visible = true;
                        IP_ListButton[i].Name = "IP_ListButton" + i.ToString();
                        IP_ListButton[i].BackColor = Color.White;
                        IP_ListButton[i].Size = new Size(52, 23);
                        if (i == 0)
                        {
                            IP_ListButton[i].Location = new Point(97, tu + 88);
                            IP_ListButton[i].Text = "追加";
                            IP_ListButton[i].Click += new EventHandler(IP_List_AddButton_Click);
                        }
                        else
                        {
                            IP_ListButton[i].Location = new Point(35, tu + 88);
                            IP_ListButton[i].Text = "削除";
                            IP_ListButton[i].Click += new EventHandler(IP_List_DeleteButton_Click);
                        }
                        Command_Panel.Controls.Add(IP_ListButton[i]);
                    }
                }
                // The file caption, box and browse button are shared by both prog_ip layouts. For
                // the list layout they move 65 px lower (tu + 111, 123 and 143 against tu + 46, 58
                // and 78) to clear the list, entry boxes and buttons above.
                Para_Label[0] = new Label();
                Para_Label[0].Size = new Size(140, 12);
                if (Command_Kind_Combo.SelectedIndex == (int)N_prog_IP_Kind.s_Uchi)
                {
                    Para_Label[0].Location = new Point(3, tu + 46);
                }
                else
                {
                    Para_Label[0].Location = new Point(3, tu + 111);
                }
                Para_Label[0].Name = "Para_Label0";
                Para_Label[0].BackColor = Color.White;
                Para_Label[0].Text = "送信するファイル：";
                Command_Panel.Controls.Add(Para_Label[0]);
                Para_Edit[0] = new TextBox();
                Para_Edit[0].Name = "Para_Edit0";
                Para_Edit[0].Visible = true;
                Para_Edit[0].Size = new Size(140, 20);
                if (Command_Kind_Combo.SelectedIndex == (int)N_prog_IP_Kind.s_Uchi)
                {
                    Para_Edit[0].Location = new Point(3, tu + 58);
                }
                else
                {
                    Para_Edit[0].Location = new Point(3, tu + 123);
                }
                Para_Edit[0].ImeMode = ImeMode.NoControl;
                // The file text comes from para[2]. In prog it came from para[1], but here the
                // address data takes that place.
                Para_Edit[0].Text = para[2];
                Command_Panel.Controls.Add(Para_Edit[0]);
                Para_Button[0] = new Button();
                Para_Button[0].Name = "Para_Button0";
                Para_Button[0].Visible = true;
                Para_Button[0].Size = new Size(52, 23);
                if (Command_Kind_Combo.SelectedIndex == (int)N_prog_IP_Kind.s_Uchi)
                {
                    Para_Button[0].Location = new Point(93, tu + 78);
                }
                else
                {
                    Para_Button[0].Location = new Point(93, tu + 143);
                }
                Para_Button[0].Text = "参照";
                Para_Button[0].Click += new EventHandler(Para_Button0_click);
                Command_Panel.Controls.Add(Para_Button[0]);
                // For s_Uchi, a record saved under another kind (a stored code other than "0")
                // clears the last octet box. The first three boxes keep what the split of the
                // stored address put there.
                if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                    && Command_Kind_Combo.SelectedIndex == (int)N_prog_IP_Kind.s_Uchi)
                {
                    IP_Edit[3].Text = "";
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_loop_s")
            {
                // The r_shuryo kind of m_loop_s has no parameter, so no control is built for it.
                if (Command_Kind_Combo.SelectedIndex == (int)N_m_loop_s_Kind.r_shuryo)
                {
                    return;
                }
                Para_Label[0] = new Label();
                Para_Label[0].Size = new Size(60, 12);
                Para_Label[0].Location = new Point(3, tu);
                Para_Label[0].Name = "Para_Label0";
                Para_Label[0].BackColor = Color.White;
                // The repeat-count caption sits at (3, tu), the value box at (83, tu - 3) and the
                // count unit at x 119, the same positions as the sensor sliders.
                Para_Label[0].Text = "繰返回数：";
                Command_Panel.Controls.Add(Para_Label[0]);
                Para_Label[1] = new Label();
                Para_Label[1].Name = "Para_Label1";
                Para_Label[1].BackColor = Color.White;
                Para_Label[1].Visible = true;
                Para_Label[1].Size = new Size(12, 12);
                Para_Label[1].Location = new Point(119, tu);
                Para_Label[1].Text = "回";
                Command_Panel.Controls.Add(Para_Label[1]);
                Para_TrackBar[0] = new TrackBar();
                Para_TrackBar[0].AutoSize = false;
                Para_TrackBar[0].Size = new Size(148, 20);
                Para_TrackBar[0].Location = new Point(5, tu + 17);
                Para_TrackBar[0].TickStyle = TickStyle.None;
                Para_TrackBar[0].BackColor = Color.White;
                Para_TrackBar[0].Name = "Para_TrackBar0";
                Para_TrackBar[0].BringToFront();
                Para_TrackBar[0].LargeChange = 1;
                // The loop count runs from 1 to 5. A stored para[1] outside that range makes the
                // Value assignment below throw ArgumentOutOfRangeException.
                Para_TrackBar[0].Maximum = 5;
                Para_TrackBar[0].Minimum = 1;
                Para_TrackBar[0].TickFrequency = 1;
                Para_TrackBar[0].Scroll += new EventHandler(trackBar_Scroll_ETC);
                Command_Panel.Controls.Add(Para_TrackBar[0]);
                Para_Edit[0] = new TextBox();
                Para_Edit[0].Name = "Para_Edit0";
                Para_Edit[0].Visible = true;
                Para_Edit[0].Size = new Size(35, 20);
                Para_Edit[0].Tag = Para_TrackBar[0];
                Para_Edit[0].Location = new Point(83, tu - 3);
                Para_Edit[0].Leave += new EventHandler(ParaEdit_Leave_ETC);
                Command_Panel.Controls.Add(Para_Edit[0]);
                Para_TrackBar[0].Tag = Para_Edit[0];
                // A loop record saved under another kind (a stored code other than "0") starts at
                // one repeat. Otherwise para[1] is parsed into the slider and its text is copied
                // into the box.
                if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0" &&
                    Command_Kind_Combo.SelectedIndex == (int)N_m_loop_s_Kind.loop)
                {
                    Para_TrackBar[0].Value = 1;
                    Para_Edit[0].Text = "1";
                }
                else
                {
                    Para_TrackBar[0].Value = int.Parse(para[1]);
                    Para_Edit[0].Text = para[1];
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_message_s"
                || Com_Info[Access_Routine, No].Command_Name == "m_message_ip_s")
            {
                // When m_message_ip_s is combined with the all kind, the layout has an address
                // list, entry boxes, add and delete buttons, and a group-name box. Every other
                // message kind gets the sound picker and, for the ip variant, a destination
                // address.
                if (Com_Info[Access_Routine, No].Command_Name == "m_message_ip_s"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_message_ip_s_Kind.all)
                {
                    IP_List[0] = new ListView();
                    // This list is 83 px tall and starts at tu - 25, so every row below it is 6 to
                    // 15 px lower than in the prog_ip list layout (for example, buttons at tu +
                    // 103 against tu + 88).
                    IP_List[0].Size = new Size(150, 83);
                    IP_List[0].Location = new Point(3, tu - 25);
                    IP_List[0].Name = "IP_List";
                    IP_List[0].View = View.Details;
                    IP_List[0].Columns.Add("IPアドレス", 150, HorizontalAlignment.Left);
                    Command_Panel.Controls.Add(IP_List[0]);
                    // The entries are filled the same way as the prog_ip list: '/'-separated, with
                    // empty pieces skipped.
                    string[] ip_add_list = para[1].Split('/');
                    Control[] c = this.Controls.Find("IP_List", true);
                    if (c.Length != 0)
                    {
                        for (int i = 0; i < ip_add_list.Length; i++)
                        {
                            if (ip_add_list[i] != "")
                            {
                                ((ListView)c[0]).Items.Add(ip_add_list[i]);
                            }
                        }
                    }
                    Para_Label[1] = new Label();
                    Para_Label[1].Size = new Size(140, 12);
                    Para_Label[1].Location = new Point(3, tu + 63);
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Text = "IPアドレス：";
                    Command_Panel.Controls.Add(Para_Label[1]);
                    string[] ip_add = new string[4];
                    // The entry boxes are prefilled from the first IPv4 address of this host, as
                    // in prog_ip, and the fourth octet is left blank.
                    IPHostEntry ipe = System.Net.Dns.GetHostEntry(Dns.GetHostName());
                    foreach (IPAddress ip in ipe.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            // IP2列を.区切りで配列に入れる
                            string[] ipaddressbuff = ip.ToString().Split('.');
                            ipaddressbuff.CopyTo(ip_add, 0);

                            break;
                        }
                    }
                    for (int i = 0; i < 4; i++)
                    {
                        IP_Edit[i] = new TextBox();
                        IP_Edit[i].Name = "IP_Edit" + i.ToString();
                        IP_Edit[i].Visible = true;
                        IP_Edit[i].Size = new Size(25, 19);
                        IP_Edit[i].Location = new Point(10 + (i * 38), tu + 79);
                        if (i == 3)
                        {
                            IP_Edit[i].Text = "";
                        }
                        else
                        {
                            IP_Edit[i].Text = ip_add[i];
                        }
                        IP_Edit[i].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                        Command_Panel.Controls.Add(IP_Edit[i]);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        IP_Label[i] = new Label();
                        IP_Label[i].Name = "IP_Label" + i.ToString();
                        IP_Label[i].Visible = true;
                        IP_Label[i].Font = new Font("MS UI Gothic", 25);
                        IP_Label[i].BackColor = Color.White;
                        IP_Label[i].Size = new Size(22, 34);
                        IP_Label[i].Location = new Point(32 + (i * 38), tu + 65);
                        IP_Label[i].Text = ".";
                        Command_Panel.Controls.Add(IP_Label[i]);
                    }
                    for (int i = 0; i < 2; i++)
                    {
                        IP_ListButton[i] = new Button();
                        IP_ListButton[i].Visible = true;
                        IP_ListButton[i].Name = "IP_ListButton" + i.ToString();
                        IP_ListButton[i].BackColor = Color.White;
                        IP_ListButton[i].Size = new Size(52, 23);
                        if (i == 0)
                        {
                            IP_ListButton[i].Location = new Point(97, tu + 103);
                            IP_ListButton[i].Text = "追加";
                            IP_ListButton[i].Click += new EventHandler(IP_List_AddButton_Click);
                        }
                        else
                        {
                            IP_ListButton[i].Location = new Point(35, tu + 103);
                            IP_ListButton[i].Text = "削除";
                            IP_ListButton[i].Click += new EventHandler(IP_List_DeleteButton_Click);
                        }
                        Command_Panel.Controls.Add(IP_ListButton[i]);
                    }
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(140, 12);
                    // The group-name caption and box sit at tu + 128 and tu + 143, under the
                    // buttons. The box text comes from para[2], and the final step of this branch
                    // may replace it.
                    Para_Label[0].Location = new Point(3, tu + 128);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "グループ名：";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(140, 20);
                    Para_Edit[0].Location = new Point(3, tu + 143);
                    Para_Edit[0].ImeMode = ImeMode.NoControl;
                    Para_Edit[0].Text = para[2];
                    Command_Panel.Controls.Add(Para_Edit[0]);
                }
                else
                {
                    // Only onkai_shup gets the sound picker. It has ten items numbered 01 to 10,
                    // so index 0 shows number 01 and index 9 shows number 10.
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_message_s_Kind.onkai_shup)
                    {
                        Para_ClockCombo[0] = new ComboBox();
                        Para_ClockCombo[0].Size = new Size(90, 20);
                        Para_ClockCombo[0].Location = new Point(45, tu + 10);
                        Para_ClockCombo[0].Name = "Para_ClockCombo0";
                        for (int i = 0; i < 10; i++)
                        {
                            Para_ClockCombo[0].Items.Add("音番号 " + (i + 1).ToString("D2"));
                        }
                        Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                        Command_Panel.Controls.Add(Para_ClockCombo[0]);
                        // m_message_s reads the sound index from para[1], while m_message_ip_s
                        // reads it from para[2]. Both fall back to index 0 unless the stored code
                        // is "0". The parsed value is used as an index and must be 0 to 9.
                        if (Com_Info[Access_Routine, No].Command_Name == "m_message_s")
                        {
                            if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0")
                            {
                                Para_ClockCombo[0].SelectedIndex = 0;
                            }
                            else
                            {
                                Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                            }
                        }
                        else
                        {
                            if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0")
                            {
                                Para_ClockCombo[0].SelectedIndex = 0;
                            }
                            else
                            {
                                Para_ClockCombo[0].SelectedIndex = int.Parse(para[2]);
                            }
                        }
                    }
                    // Every m_message_ip_s kind except all gets the destination address: caption
                    // at tu + 50, boxes at tu + 71 and dots at tu + 57. This includes kinds that
                    // have no sound picker above.
                    if (Com_Info[Access_Routine, No].Command_Name == "m_message_ip_s")
                    {
                        Para_Label[1] = new Label();
                        Para_Label[1].Size = new Size(140, 12);
                        Para_Label[1].Location = new Point(3, tu + 50);
                        Para_Label[1].Name = "Para_Label1";
                        Para_Label[1].BackColor = Color.White;
                        Para_Label[1].Text = "送信先のIPアドレス：";
                        Command_Panel.Controls.Add(Para_Label[1]);
                        // The destination address is taken from position 2 of Para and split at
                        // dots. It must have at least four parts or the loop throws
                        // IndexOutOfRangeException.
                        string[] new_para = MyFunction.CutData(Com_Info[Access_Routine, No].Para, 2, ',').Split('.');
                        for (int i = 0; i < 4; i++)
                        {
                            IP_Edit[i] = new TextBox();
                            IP_Edit[i].Name = "IP_Edit" + i.ToString();
                            IP_Edit[i].Visible = true;
                            IP_Edit[i].Size = new Size(25, 19);
                            IP_Edit[i].Location = new Point(10 + (i * 38), tu + 71);
                            IP_Edit[i].Text = new_para[i];
                            IP_Edit[i].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                            Command_Panel.Controls.Add(IP_Edit[i]);
                        }
                        for (int i = 0; i < 3; i++)
                        {
                            IP_Label[i] = new Label();
                            IP_Label[i].Name = "IP_Label" + i.ToString();
                            IP_Label[i].Visible = true;
                            IP_Label[i].Font = new Font("MS UI Gothic", 25);
                            IP_Label[i].BackColor = Color.White;
                            IP_Label[i].Size = new Size(22, 34);
                            IP_Label[i].Location = new Point(32 + (i * 38), tu + 57);
                            IP_Label[i].Text = ".";
                            Command_Panel.Controls.Add(IP_Label[i]);
                        }
                    }

                }
                // A stored code of "2" may blank the last octet. With any other code, selecting
                // all empties the group-name box and overwrites the para[2] text placed there
                // while building.
                if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "2")
                {
                    // The octet boxes exist only for the ip variant, built above.
                    if (Com_Info[Access_Routine, No].Command_Name == "m_message_ip_s" &&
                        (Command_Kind_Combo.SelectedIndex == (int)N_m_message_s_Kind.onkai_shup ||
                        Command_Kind_Combo.SelectedIndex == (int)N_m_message_s_Kind.onkai_temp))
                    {
                        IP_Edit[3].Text = "";
                    }
                }
                else
                {
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_message_ip_s_Kind.all)
                    {
                        Para_Edit[0].Text = "";
                    }
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_pass_s"
                || Com_Info[Access_Routine, No].Command_Name == "m_pass_r")
            {
                // The touroku kind of m_pass_s and m_pass_r takes no parameter.
                if (Command_Kind_Combo.SelectedIndex == (int)N_m_pass_Kind.touroku)
                {
                    return;
                }
                Para_Label[0] = new Label();
                Para_Label[0].Size = new Size(140, 12);
                Para_Label[0].Location = new Point(3, tu);
                Para_Label[0].Name = "Para_Label0";
                Para_Label[0].BackColor = Color.White;
                // p_setting shows the password-setting caption. Every other remaining kind shows
                // the display-text caption over the same 140 px box.
                if (Command_Kind_Combo.SelectedIndex == (int)N_m_pass_Kind.p_setting)
                {
                    Para_Label[0].Text = "パスワード設定：";
                }
                else
                {
                    Para_Label[0].Text = "表示内容：";
                }
                Command_Panel.Controls.Add(Para_Label[0]);
                Para_Edit[0] = new TextBox();
                Para_Edit[0].Name = "Para_Edit0";
                Para_Edit[0].Visible = true;
                Para_Edit[0].Size = new Size(140, 20);
                Para_Edit[0].Location = new Point(3, tu + 20);
                Para_Edit[0].ImeMode = ImeMode.NoControl;
                // The box first gets para[1]. The two checks below may replace it, so the order
                // matters: the last assignment is the one shown.
                Para_Edit[0].Text = para[1];
                Command_Panel.Controls.Add(Para_Edit[0]);
                // A p_setting record saved under another kind (a stored code other than "0")
                // starts with "0000"; any other case keeps para[1].
                if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0" &&
                    Command_Kind_Combo.SelectedIndex == (int)N_m_pass_Kind.p_setting)
                {
                    Para_Edit[0].Text = "0000";
                }
                else
                {
                    Para_Edit[0].Text = para[1];
                }
                // The second check applies the p_setting rule again and adds one for jyushin_on.
                // When its stored code is not "2", the box shows a fixed confirmation prompt
                // instead of para[1].
                if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0" &&
                    Command_Kind_Combo.SelectedIndex == (int)N_m_pass_Kind.p_setting)
                {
                    Para_Edit[0].Text = "0000";
                }
                else if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "2" &&
                    Command_Kind_Combo.SelectedIndex == (int)N_m_pass_Kind.jyushin_on)
                {
                    Para_Edit[0].Text = "送信します。よろしいですか？";
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_font_s"
                || Com_Info[Access_Routine, No].Command_Name == "m_font_r")
            {
                // m_font_s and m_font_r share the N_m_font_s_Kind values. font_size gets a size
                // slider, and every other kind gets an eight-colour palette with a preview.
                if (Command_Kind_Combo.SelectedIndex == (int)N_m_font_s_Kind.font_size)
                {
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(90, 12);
                    Para_Label[0].Location = new Point(3, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "フォントの大きさ：";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_TrackBar[0] = new TrackBar();
                    Para_TrackBar[0].AutoSize = false;
                    Para_TrackBar[0].Size = new Size(148, 20);
                    Para_TrackBar[0].Location = new Point(5, tu + 17);
                    Para_TrackBar[0].TickStyle = TickStyle.None;
                    Para_TrackBar[0].BackColor = Color.White;
                    Para_TrackBar[0].Name = "Para_TrackBar0";
                    Para_TrackBar[0].BringToFront();
                    Para_TrackBar[0].LargeChange = 1;
                    // The size range comes from the form's Max_Font_Size and Min_Font_Size. The
                    // default 9 and any stored para[1] must fall inside that range, or the Value
                    // assignment throws ArgumentOutOfRangeException.
                    Para_TrackBar[0].Maximum = Max_Font_Size;
                    Para_TrackBar[0].Minimum = Min_Font_Size;
                    Para_TrackBar[0].TickFrequency = 1;
                    Para_TrackBar[0].Scroll += new EventHandler(trackBar_Scroll_ETC);
                    Command_Panel.Controls.Add(Para_TrackBar[0]);
                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(35, 20);
                    Para_Edit[0].Tag = Para_TrackBar[0];
                    // The value box sits at x 93 rather than 83, because this caption is 90 px
                    // wide against 60 for the sensor captions.
                    Para_Edit[0].Location = new Point(93, tu - 3);
                    Para_Edit[0].Leave += new EventHandler(ParaEdit_Leave_ETC);
                    Command_Panel.Controls.Add(Para_Edit[0]);
                    Para_TrackBar[0].Tag = Para_Edit[0];
                    // A font_size record saved under another kind (a stored code other than "0")
                    // starts at size 9. Otherwise para[1] sets both the slider and the box.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0" &&
                    Command_Kind_Combo.SelectedIndex == (int)N_m_font_s_Kind.font_size)
                    {
                        Para_TrackBar[0].Value = 9;
                        Para_Edit[0].Text = "9";
                    }
                    else
                    {
                        Para_TrackBar[0].Value = int.Parse(para[1]);
                        Para_Edit[0].Text = para[1];
                    }
                }
                else
                {
                    int x_point = 0, y_point = 0;
                    // There are eight swatches, four per row. The column is i for i below 4 and i
                    // - 4 after that, x = 9 + 36 × column gives 9, 45, 81 and 117, and the rows
                    // sit at tu - 3 and tu + 24. For example, i = 5 lands at (45, tu + 24).
                    for (int i = 0; i < 8; i++)
                    {
                        if (i < 4)
                        {
                            x_point = 9 + (36 * i);
                            y_point = tu - 3;
                        }
                        else
                        {
                            x_point = 9 + (36 * (i - 4));
                            y_point = tu + 24;
                        }
                        Color_Disp[i] = new Panel();
                        Color_Disp[i].Size = new Size(30, 25);
                        Color_Disp[i].Location = new Point(x_point, y_point);
                        // Each swatch takes the colour that MyFunction.Get_ColorName gives for its
                        // index as text. The same function turns para[1] into the preview colour,
                        // so a stored value equal to a swatch's index string shows that swatch's
                        // colour.
                        Color_Disp[i].BackColor = MyFunction.Get_ColorName(i.ToString());
                        Color_Disp[i].Name = "Color_Disp" + i.ToString();
                        Color_Disp[i].BorderStyle = BorderStyle.FixedSingle;
                        // All eight swatches share Color_Disp_Click, which receives the clicked
                        // panel as sender.
                        Color_Disp[i].Click += new EventHandler(Color_Disp_Click);
                        Command_Panel.Controls.Add(Color_Disp[i]);
                    }
                    // Color_Panel is the 30 px preview at (119, tu + 122), below the
                    // selected-colour caption at (80, tu + 92). Its colour is set from para[1]
                    // here and decided again by the check below.
                    Color_Panel = new Panel();
                    Color_Panel.Size = new Size(30, 30);
                    Color_Panel.Location = new Point(119, tu + 122);
                    Color_Panel.Name = "Color_Panel";
                    Color_Panel.BackColor = MyFunction.Get_ColorName(para[1]);
                    Command_Panel.Controls.Add(Color_Panel);
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(75, 12);
                    Para_Label[0].Location = new Point(80, tu + 92);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "選択中の色";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    // When the stored code is "0", the preview shows red. Otherwise it shows the
                    // colour for para[1], the same value assigned above.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "0" &&
                    Command_Kind_Combo.SelectedIndex != (int)N_m_font_s_Kind.font_size)
                    {
                        Color_Panel.BackColor = Color.Red;
                    }
                    else
                    {
                        Color_Panel.BackColor = MyFunction.Get_ColorName(para[1]);
                    }
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_wait_s"
                || Com_Info[Access_Routine, No].Command_Name == "m_wait_r")
            {
                // The r_shuryo kind of m_wait_s and m_wait_r takes no parameter.
                if (Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_shuryo)
                {
                    return;
                }
                // The timer kind reads para[1] and para[2] into the pickers while building them
                // only when the stored kind is the timer (0); any other record gets the 12:00
                // default below.
                if (Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.timer)
                {
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(90, 12);
                    Para_Label[0].Location = new Point(43, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "　　時　　　　分";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_ClockCombo[0] = new ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, tu + 20);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";
                    for (int i = 0; i < 24; i++)
                    {
                        Para_ClockCombo[0].Items.Add(i.ToString("D2"));
                    }
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "0") Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);
                    Para_ClockCombo[1] = new ComboBox();
                    Para_ClockCombo[1].Size = new Size(40, 20);
                    Para_ClockCombo[1].Location = new Point(90, tu + 20);
                    Para_ClockCombo[1].Name = "Para_ClockCombo1";
                    for (int i = 0; i < 60; i++)
                    {
                        Para_ClockCombo[1].Items.Add(i.ToString("D2"));
                    }
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "0") Para_ClockCombo[1].SelectedIndex = int.Parse(para[2]);
                    Para_ClockCombo[1].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[1]);
                }
                else if (Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_rotary
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_touch
                     || Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_change || Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_kyori)
                {
                    // Four kinds get a slider. r_rotary and r_touch use the brightness caption
                    // with a 1 to 100 range, while r_change and r_kyori use the temperature
                    // caption, the degree unit and a 1 to 50 range.
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(60, 12);
                    Para_Label[0].Location = new Point(3, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_rotary
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_touch)
                    {
                        Para_Label[0].Text = "明るさ　：";
                    }
                    else
                    {
                        Para_Label[0].Text = "温度　　：";
                    }
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_Label[1] = new Label();
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Visible = true;
                    Para_Label[1].Size = new Size(12, 12);
                    Para_Label[1].Location = new Point(119, tu);
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_rotary
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_touch)
                    {
                        Para_Label[1].Text = "";
                    }
                    else
                    {
                        Para_Label[1].Text = "度";
                    }
                    Command_Panel.Controls.Add(Para_Label[1]);
                    Para_TrackBar[0] = new TrackBar();
                    Para_TrackBar[0].AutoSize = false;
                    Para_TrackBar[0].Size = new Size(148, 20);
                    Para_TrackBar[0].Location = new Point(5, tu + 17);
                    Para_TrackBar[0].TickStyle = TickStyle.None;
                    Para_TrackBar[0].BackColor = Color.White;
                    Para_TrackBar[0].Name = "Para_TrackBar0";
                    Para_TrackBar[0].BringToFront();
                    Para_TrackBar[0].LargeChange = 1;
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_rotary
                   || Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_touch)
                    {
                        Para_TrackBar[0].Maximum = 100;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 3;
                    }
                    else
                    {
                        Para_TrackBar[0].Maximum = 50;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 1;
                    }
                    Para_TrackBar[0].Scroll += new EventHandler(trackBar_Scroll_ETC);
                    Command_Panel.Controls.Add(Para_TrackBar[0]);
                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(35, 20);
                    Para_Edit[0].Tag = Para_TrackBar[0];
                    Para_Edit[0].Location = new Point(83, tu - 3);
                    Para_Edit[0].Leave += new EventHandler(ParaEdit_Leave_ETC);
                    Command_Panel.Controls.Add(Para_Edit[0]);
                    Para_TrackBar[0].Tag = Para_Edit[0];
                }
                // The codes paired with kinds here are timer 0, r_rotary 1, r_touch 2, r_change 3
                // and r_kyori 4. Example: r_touch with a stored "2" reaches the final else and
                // loads para[1] into the slider, while r_touch with a stored "1" gets 50.
                if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "1"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_rotary) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "2"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_touch))
                {
                    Para_TrackBar[0].Value = 50;
                    Para_Edit[0].Text = "50";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "3"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_change) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.r_kyori))
                {
                    Para_TrackBar[0].Value = 25;
                    Para_Edit[0].Text = "25";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_wait_Kind.timer))
                {
                    Para_ClockCombo[0].SelectedIndex = 12;
                    Para_ClockCombo[1].SelectedIndex = 0;
                }
                else
                {
                    // A matching stored "0" is a timer record and sets both pickers from para[1]
                    // and para[2]; the pickers already took these values while being built. Any
                    // other matching code is a slider record.
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "0")
                    {
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                        Para_ClockCombo[1].SelectedIndex = int.Parse(para[2]);
                    }
                    else
                    {
                        Para_TrackBar[0].Value = int.Parse(para[1]);
                        Para_Edit[0].Text = para[1];
                    }
                }
            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_if_s")
            {
                // For m_if_s, kinds at or below N_m_s_if_Kind.time get an hour-and-minute picker.
                // run_min and run_hour get a single picker, five sensor kinds get a slider, and
                // anything else returns.
                if (Command_Kind_Combo.SelectedIndex <= (int)N_m_s_if_Kind.time)
                {
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(90, 12);
                    Para_Label[0].Location = new Point(43, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "　　時　　　　分";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_ClockCombo[0] = new ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, tu + 20);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";
                    for (int i = 0; i < 24; i++)
                    {
                        Para_ClockCombo[0].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);
                    Para_ClockCombo[1] = new ComboBox();
                    Para_ClockCombo[1].Size = new Size(40, 20);
                    Para_ClockCombo[1].Location = new Point(90, tu + 20);
                    Para_ClockCombo[1].Name = "Para_ClockCombo1";
                    for (int i = 0; i < 60; i++)
                    {
                        Para_ClockCombo[1].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[1].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[1]);
                    // touchpanel pairs with code 0 and time with code 1. A mismatch gives 12:00,
                    // while a match loads hour and minute from para[1] and para[2].
                    if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.touchpanel) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "1"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.time))
                    {
                        Para_ClockCombo[0].SelectedIndex = 12;
                        Para_ClockCombo[1].SelectedIndex = 0;
                    }
                    else
                    {
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                        Para_ClockCombo[1].SelectedIndex = int.Parse(para[2]);
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_min
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_hour)
                {
                    Para_ClockCombo[0] = new ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, tu + 20);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";
                    // These items start at "01" and stop at "59", so the shown number is the index
                    // plus one. The label after the picker at x 93 shows the minute unit.
                    for (int i = 1; i < 60; i++)
                    {
                        Para_ClockCombo[0].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(40, 12);
                    Para_Label[0].Location = new Point(93, tu + 25);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "分";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_min)
                    || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "5"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_hour))
                    {
                        Para_ClockCombo[0].SelectedIndex = 0;
                    }
                    else
                    {
                        // para[1] is used directly as an index, so a stored 4 selects "05". The
                        // value must be 0 to 58, or SelectedIndex throws
                        // ArgumentOutOfRangeException.
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.chou_on
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.toui
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.shaker
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.buzzer
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.jyushin)
                {
                    // chou_on and toui get the brightness caption with a 1 to 100 range. shaker,
                    // buzzer and jyushin get the temperature caption, the degree unit and a 1 to
                    // 50 range.
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(60, 12);
                    Para_Label[0].Location = new Point(3, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.chou_on
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.toui)
                    {
                        Para_Label[0].Text = "明るさ　：";
                    }
                    else
                    {
                        Para_Label[0].Text = "温度　　：";
                    }
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_Label[1] = new Label();
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Visible = true;
                    Para_Label[1].Size = new Size(12, 12);
                    Para_Label[1].Location = new Point(119, tu);
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.chou_on
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.toui)
                    {
                        Para_Label[1].Text = "";
                    }
                    else
                    {
                        Para_Label[1].Text = "度";
                    }

                    Command_Panel.Controls.Add(Para_Label[1]);
                    Para_TrackBar[0] = new TrackBar();
                    Para_TrackBar[0].AutoSize = false;
                    Para_TrackBar[0].Size = new Size(148, 20);
                    Para_TrackBar[0].Location = new Point(5, tu + 17);
                    Para_TrackBar[0].TickStyle = TickStyle.None;
                    Para_TrackBar[0].BackColor = Color.White;
                    Para_TrackBar[0].Name = "Para_TrackBar0";
                    Para_TrackBar[0].BringToFront();
                    Para_TrackBar[0].LargeChange = 1;
                    if (Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.chou_on
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.toui)
                    {
                        Para_TrackBar[0].Maximum = 100;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 3;
                    }
                    else
                    {
                        Para_TrackBar[0].Maximum = 50;
                        Para_TrackBar[0].Minimum = 1;
                        Para_TrackBar[0].TickFrequency = 1;
                    }
                    Para_TrackBar[0].Scroll += new EventHandler(trackBar_Scroll_ETC);
                    Command_Panel.Controls.Add(Para_TrackBar[0]);
                    Para_Edit[0] = new TextBox();
                    Para_Edit[0].Name = "Para_Edit0";
                    Para_Edit[0].Visible = true;
                    Para_Edit[0].Size = new Size(35, 20);
                    Para_Edit[0].Tag = Para_TrackBar[0];
                    Para_Edit[0].Location = new Point(83, tu - 3);
                    Para_Edit[0].Leave += new EventHandler(ParaEdit_Leave_ETC);
                    Command_Panel.Controls.Add(Para_Edit[0]);
                    Para_TrackBar[0].Tag = Para_Edit[0];
                }
                else
                {
                    // Returning skips the fill step below for kinds that built nothing.
                    return;
                }
                // The codes used here are touchpanel 0, time 1, run_min 4, run_hour 5, chou_on 6,
                // toui 7, shaker 8, buzzer 9 and jyushin 10. The picker layouts above have already
                // filled their controls, and this chain sets them again by the same rule.
                if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "6"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.chou_on) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "7"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.toui))
                {
                    Para_TrackBar[0].Value = 50;
                    Para_Edit[0].Text = "50";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "8"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.shaker)
                    || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "9"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.buzzer)
                    || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "10"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.jyushin))
                {
                    Para_TrackBar[0].Value = 25;
                    Para_Edit[0].Text = "25";
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.touchpanel) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "1"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.time))
                {
                    Para_ClockCombo[0].SelectedIndex = 12;
                    Para_ClockCombo[1].SelectedIndex = 0;
                }
                else if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_min)
                    || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "5"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_hour))
                {
                    Para_ClockCombo[0].SelectedIndex = 0;
                }
                else
                {
                    // Among matching records, a stored "0" or "1" fills hour and minute, and a
                    // stored "4" or "5" fills the single picker from para[1]. Every other matching
                    // code fills the slider pair from para[1].
                    if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "0" ||
                        MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "1")
                    {
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                        Para_ClockCombo[1].SelectedIndex = int.Parse(para[2]);
                    }
                    else if (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "4" ||
                        MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') == "5")
                    {
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                    }
                    else
                    {
                        Para_TrackBar[0].Value = int.Parse(para[1]);
                        Para_Edit[0].Text = para[1];
                    }
                }

            }
            else if (Com_Info[Access_Routine, No].Command_Name == "m_if_r")
            {
                // m_if_r uses the same picker layouts as m_if_s, but bounds the first one by
                // N_m_r_if_Kind.time. In place of the sensor sliders it has an address editor for
                // my_ip and it_ip; any other kind returns.
                if (Command_Kind_Combo.SelectedIndex <= (int)N_m_r_if_Kind.time)
                {
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(90, 12);
                    Para_Label[0].Location = new Point(43, tu);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "　　時　　　　分";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    Para_ClockCombo[0] = new ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, tu + 20);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";
                    for (int i = 0; i < 24; i++)
                    {
                        Para_ClockCombo[0].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);
                    Para_ClockCombo[1] = new ComboBox();
                    Para_ClockCombo[1].Size = new Size(40, 20);
                    Para_ClockCombo[1].Location = new Point(90, tu + 20);
                    Para_ClockCombo[1].Name = "Para_ClockCombo1";
                    for (int i = 0; i < 60; i++)
                    {
                        Para_ClockCombo[1].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[1].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[1]);
                    if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "0"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.touchpanel) || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "1"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.time))
                    {
                        Para_ClockCombo[0].SelectedIndex = 12;
                        Para_ClockCombo[1].SelectedIndex = 0;
                    }
                    else
                    {
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                        Para_ClockCombo[1].SelectedIndex = int.Parse(para[2]);
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_min
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_hour)
                {
                    Para_ClockCombo[0] = new ComboBox();
                    Para_ClockCombo[0].Size = new Size(40, 20);
                    Para_ClockCombo[0].Location = new Point(45, tu + 20);
                    Para_ClockCombo[0].Name = "Para_ClockCombo0";
                    for (int i = 1; i < 60; i++)
                    {
                        Para_ClockCombo[0].Items.Add(i.ToString("D2"));
                    }
                    Para_ClockCombo[0].DropDownStyle = ComboBoxStyle.DropDownList;
                    Command_Panel.Controls.Add(Para_ClockCombo[0]);
                    Para_Label[0] = new Label();
                    Para_Label[0].Size = new Size(40, 12);
                    Para_Label[0].Location = new Point(93, tu + 25);
                    Para_Label[0].Name = "Para_Label0";
                    Para_Label[0].BackColor = Color.White;
                    Para_Label[0].Text = "分";
                    Command_Panel.Controls.Add(Para_Label[0]);
                    if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "4"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_min)
                    || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "5"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_if_Kind.run_hour))
                    {
                        Para_ClockCombo[0].SelectedIndex = 0;
                    }
                    else
                    {
                        Para_ClockCombo[0].SelectedIndex = int.Parse(para[1]);
                    }
                }
                else if (Command_Kind_Combo.SelectedIndex == (int)N_m_r_if_Kind.my_ip
                    || Command_Kind_Combo.SelectedIndex == (int)N_m_r_if_Kind.it_ip)
                {
                    // The address editor has its caption at tu + 50, boxes at tu + 71 and dots at
                    // tu + 57. The boxes are created empty and filled by the check below.
                    Para_Label[1] = new Label();
                    Para_Label[1].Size = new Size(140, 12);
                    Para_Label[1].Location = new Point(3, tu + 50);
                    Para_Label[1].Name = "Para_Label1";
                    Para_Label[1].BackColor = Color.White;
                    Para_Label[1].Text = "IPアドレス：";
                    Command_Panel.Controls.Add(Para_Label[1]);
                    for (int i = 0; i < 4; i++)
                    {
                        IP_Edit[i] = new TextBox();
                        IP_Edit[i].Name = "IP_Edit" + i.ToString();
                        IP_Edit[i].Visible = true;
                        IP_Edit[i].Size = new Size(25, 19);
                        IP_Edit[i].Location = new Point(10 + (i * 38), tu + 71);
                        IP_Edit[i].KeyPress += new KeyPressEventHandler(IP_Edit_keypress);
                        Command_Panel.Controls.Add(IP_Edit[i]);
                    }
                    for (int i = 0; i < 3; i++)
                    {
                        IP_Label[i] = new Label();
                        IP_Label[i].Name = "IP_Label" + i.ToString();
                        IP_Label[i].Visible = true;
                        IP_Label[i].Font = new Font("MS UI Gothic", 25);
                        IP_Label[i].BackColor = Color.White;
                        IP_Label[i].Size = new Size(22, 34);
                        IP_Label[i].Location = new Point(32 + (i * 38), tu + 57);
                        IP_Label[i].Text = ".";
                        Command_Panel.Controls.Add(IP_Label[i]);
                    }
                    // my_ip pairs with code 6 and it_ip with code 7. On a mismatch, the boxes get
                    // the first three octets of this host's first IPv4 address and a blank fourth.
                    // On a match, they get the stored address from position 2 of Para, which needs
                    // at least four dot-separated parts.
                    if ((MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "6"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_r_if_Kind.my_ip)
                    || (MyFunction.CutData(Com_Info[Access_Routine, No].Para, 1, ',') != "7"
                    && Command_Kind_Combo.SelectedIndex == (int)N_m_r_if_Kind.it_ip))
                    {
                        string[] ip_add = new string[4];
                        IPHostEntry ipe = System.Net.Dns.GetHostEntry(Dns.GetHostName());
                        foreach (IPAddress ip in ipe.AddressList)
                        {
                            if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                // IP2列を.区切りで配列に入れる
                                string[] ipaddressbuff = ip.ToString().Split('.');
                                ipaddressbuff.CopyTo(ip_add, 0);

                                break;
                            }
                        }
                        for (int i = 0; i < 4; i++)
                        {
                            if (i == 3)
                            {
                                IP_Edit[i].Text = "";
                            }
                            else
                            {
                                IP_Edit[i].Text = ip_add[i];
                            }
                        }
                    }
                    else
                    {
                        string[] new_para = MyFunction.CutData(Com_Info[Access_Routine, No].Para, 2, ',').Split('.');
                        for (int i = 0; i < 4; i++)
                        {
                            IP_Edit[i].Text = new_para[i];
                        }
                    }
                }
                else
                {
                    // Any other m_if_r kind builds no editor.
                    return;
                }
            }
        }
    }
}
