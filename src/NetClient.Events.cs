/*
 * Handles the mouse and UI events of the block editor. The handlers move selected blocks, link one
 * block to another, drop a palette command onto a block, and write a block's parameters back from
 * generated controls. Block state lives in Com_Info, indexed by the current routine
 * (Access_Routine) and a block number. Each edit first pushes a serialized snapshot of the blocks
 * it touches onto Undo_List and then calls UndoList_Adjust. Drop_Image_Click builds the parameter
 * editor for Access_Image_No, OK_Button_Click reads it back, and Delete_Compornent_No shows
 * whether that editor is open (-1 means closed). The rest handle the stamp panel, port setup,
 * reports, the send/receive tab and help files.
 */
using System;
using System.Drawing;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Media;

namespace MILANOR
{
    public partial class NetClient : Form
    {
        #region ここから下はマウスの挙動

        /// <summary>
        /// Finishes whichever gesture is active when the mouse is released. A move (isDraggable)
        /// saves the new control positions into Com_Info, with negative values clamped to 0. A link
        /// (isLineStart or isLineStart2) hit-tests endX,endY against every block and points Next_No
        /// or Next_No2 of Access_Image_No at the block found, updating Before_No on both the old
        /// and the new target. Re_Paint runs at the end unless a link branch returns early because
        /// isLineEnd is not set.
        /// </summary>
        private void Drop_ImageMouseUp(Object sender, MouseEventArgs e)
        {
            // t holds one block snapshot and t5 joins snapshots with "/". Each snapshot is
            // routine-No-Command_Name-x-y-Before_No-Next_No-Next_No2-Para, joined by "-". For
            // example, "0-3-wait-120-80-2-4--0,5,0,0,0,0" has an empty Next_No2, and Para keeps
            // its own commas.
            string t = "";
            string t5 = "";

            string t2;
            string t3;
            if (isDraggable)
            {
                isDraggable = false;
                // The snapshots are taken before any position changes, so the "9=" record keeps
                // the old coordinates of every selected block.
                foreach (string i in Click_No)
                {
                    t = Access_Routine.ToString() + "-" + Com_Info[Access_Routine, int.Parse(i)].No.ToString()
                        + "-" + Com_Info[Access_Routine, int.Parse(i)].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(i)].x.ToString()
                        + "-" + Com_Info[Access_Routine, int.Parse(i)].y.ToString() + "-" + Com_Info[Access_Routine, int.Parse(i)].Before_No
                        + "-" + Com_Info[Access_Routine, int.Parse(i)].Next_No + "-" + Com_Info[Access_Routine, int.Parse(i)].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(i)].Para;
                    if (t5 == "")
                    {
                        t5 = t;
                    }
                    else
                    {
                        t5 += "/" + t;
                    }
                }
                // A move is tagged "9=". The other edits in this file use "4=" for a link, "8="
                // for a drop and "3=" for a parameter change.
                Undo_List.Add("9=" + t5);
                UndoList_Adjust();
                // Click_No stores block numbers as strings, so each one is parsed before it is
                // used as an index.
                foreach (string i in Click_No)
                {
                    // The control index is flattened as routine * Max_Command_No + block number.
                    // With Max_Command_No 40, block 7 of routine 1 is control 47.
                    Com_Info[Access_Routine, int.Parse(i)].x = Drop_Image[Access_Routine * Max_Command_No + int.Parse(i)].Left;
                    Com_Info[Access_Routine, int.Parse(i)].y = Drop_Image[Access_Routine * Max_Command_No + int.Parse(i)].Top;
                    // A block dragged past the left or top edge is stored at 0 rather than at a
                    // negative coordinate.
                    if (Com_Info[Access_Routine, int.Parse(i)].x < 0)
                    {
                        Com_Info[Access_Routine, int.Parse(i)].x = 0;
                    }
                    if (Com_Info[Access_Routine, int.Parse(i)].y < 0)
                    {
                        Com_Info[Access_Routine, int.Parse(i)].y = 0;
                    }
                }

            }
            if (isLineStart)
            {
                // The flag is cleared before the early return, so a release that did not reach a
                // target cancels the link. That return also skips the isLineStart2 branch and
                // Re_Paint.
                isLineStart = false;
                if (!isLineEnd) return;
                isLineEnd = false;
                // t1 collects the old target's Before_No with the source block removed.
                string t1 = "";
                // Every block slot is scanned, and slots with no Command_Name are skipped. The
                // first block containing the release point wins.
                for (int i = 0; i < Max_Command_No; i++)
                {
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name))
                    {
                        // Width and height depend on both the command and its Para, so the hit box
                        // matches each block's drawn size. The results overwrite the shared
                        // graphic_width and graphic_height fields.
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);

                        // The comparisons are strict, so a point exactly on an edge misses. A
                        // block at x 100 with width 60 matches endX from 101 to 159.
                        if (endX > Com_Info[Access_Routine, i].x && endX < Com_Info[Access_Routine, i].x + graphic_width)
                        {
                            if (endY > Com_Info[Access_Routine, i].y && endY < Com_Info[Access_Routine, i].y + graphic_height)
                            {
                                // Start blocks cannot receive a link. The break stops the search
                                // without any change and without an undo record.
                                if (Com_Info[Access_Routine, i].Command_Name == "start" || Com_Info[Access_Routine, i].Command_Name == "m_start_s" || Com_Info[Access_Routine, i].Command_Name == "m_start_r")
                                {
                                    break;
                                }

                                // The undo record holds the selected blocks (Click_No) and the new
                                // and old targets, whose Before_No the link changes. t5 carries on
                                // from any move record built above in the same call.
                                foreach (string j in (string.Join(",", Click_No) + "," + i + "," + Com_Info[Access_Routine, Access_Image_No].Next_No).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                                {
                                    t = Access_Routine.ToString() + "-" + Com_Info[Access_Routine, int.Parse(j)].No.ToString()
                                        + "-" + Com_Info[Access_Routine, int.Parse(j)].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(j)].x.ToString()
                                        + "-" + Com_Info[Access_Routine, int.Parse(j)].y.ToString() + "-" + Com_Info[Access_Routine, int.Parse(j)].Before_No
                                        + "-" + Com_Info[Access_Routine, int.Parse(j)].Next_No + "-" + Com_Info[Access_Routine, int.Parse(j)].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(j)].Para;

                                    if (t5 == "")
                                    {
                                        t5 = t;
                                    }
                                    else
                                    {
                                        t5 += "/" + t;
                                    }
                                }
                                Undo_List.Add("4=" + t5);
                                UndoList_Adjust();
                                // Unlinks from the previous target. If source 3 pointed at block 5
                                // and block 5 had Before_No "2,3", that becomes "2".
                                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, Access_Image_No].Next_No))
                                {
                                    t2 = Com_Info[Access_Routine, Access_Image_No].Next_No;//前に接続していた図形を取得する
                                    t3 = Com_Info[Access_Routine, int.Parse(t2)].Before_No;//その図形の前に接続している図形を取得する
                                    string[] p = t3.Split(',');
                                    foreach (string j in p)
                                    {
                                        if (j != Access_Image_No.ToString())//他の図形は維持
                                        {
                                            if (!string.IsNullOrEmpty(t1)) t1 += ",";
                                            t1 += j;
                                        }

                                    }
                                    Com_Info[Access_Routine, int.Parse(t2)].Before_No = t1;
                                }
                                // The link now points at block i. Next_No is a block number stored
                                // as a string.
                                Com_Info[Access_Routine, Access_Image_No].Next_No = i.ToString();
                                // The source number is appended to the target's Before_No only
                                // when Check_Before_No returns false for it.
                                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Before_No))
                                {
                                    if (!Check_Before_No(Com_Info[Access_Routine, i].Before_No, Access_Image_No.ToString()))
                                    {
                                        Com_Info[Access_Routine, i].Before_No += "," + Access_Image_No.ToString();
                                    }
                                }
                                else
                                {
                                    // A target with no incoming links gets the source number
                                    // alone, with no leading comma.
                                    Com_Info[Access_Routine, i].Before_No = Access_Image_No.ToString();
                                }
                                break;
                            }
                        }
                    }
                }
            }
            // Same hit test and rewiring as the Next_No branch, but for Next_No2, the second
            // outgoing link of the source block.
            if (isLineStart2)
            {
                isLineStart2 = false;
                if (!isLineEnd) return;
                isLineEnd = false;
                string t1 = "";
                for (int i = 0; i < Max_Command_No; i++)
                {
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Command_Name))
                    {
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, i].Command_Name, Com_Info[Access_Routine, i].Para);

                        if (endX > Com_Info[Access_Routine, i].x && endX < Com_Info[Access_Routine, i].x + graphic_width)
                        {
                            if (endY > Com_Info[Access_Routine, i].y && endY < Com_Info[Access_Routine, i].y + graphic_height)
                            {
                                if (Com_Info[Access_Routine, i].Command_Name == "start" || Com_Info[Access_Routine, i].Command_Name == "m_start_s" || Com_Info[Access_Routine, i].Command_Name == "m_start_r")
                                {
                                    break;
                                }

                                // The previous Next_No2 target drops the source from its
                                // Before_No, the same way as in the Next_No branch.
                                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, Access_Image_No].Next_No2))
                                {
                                    t2 = Com_Info[Access_Routine, Access_Image_No].Next_No2;//前に接続していた図形を取得する
                                    t3 = Com_Info[Access_Routine, int.Parse(t2)].Before_No;//その図形の前に接続している図形を取得する
                                    string[] p2 = t3.Split(',');
                                    foreach (string j in p2)
                                    {
                                        if (j != Access_Image_No.ToString())//他の図形は維持
                                        {
                                            if (!string.IsNullOrEmpty(t1))
                                                t1 += ",";
                                            t1 += j;
                                        }

                                    }
                                    Com_Info[Access_Routine, int.Parse(t2)].Before_No = t1;
                                }
                                Com_Info[Access_Routine, Access_Image_No].Next_No2 = i.ToString();
                                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, i].Before_No))
                                {
                                    if (!Check_Before_No(Com_Info[Access_Routine, i].Before_No, Access_Image_No.ToString()))
                                    {
                                        Com_Info[Access_Routine, i].Before_No += "," + Access_Image_No.ToString();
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
                }
            }

            Re_Paint();
        }

        /// <summary>
        /// Opens the parameter editor for the clicked block, but only when exactly one block is
        /// selected. Any editor already open (Delete_Compornent_No not -1) is disposed first. Start
        /// and end blocks of all three kinds get no editor. Delete_Compornent_No is then set from
        /// Get_ComNo of the block's command, and later handlers dispose the editor whenever it is
        /// not -1.
        /// </summary>
        private void Drop_Image_Click(Object sender, EventArgs e)
        {
            if (Click_No.Count == 1)
            {
                if (Delete_Compornent_No != -1)
                {
                    Dispose_Parameter();
                    Dispose_Combo();
                }
                if (Com_Info[Access_Routine, Access_Image_No].Command_Name != "start" && Com_Info[Access_Routine, Access_Image_No].Command_Name != "end"
                    && Com_Info[Access_Routine, Access_Image_No].Command_Name != "m_start_s" && Com_Info[Access_Routine, Access_Image_No].Command_Name != "m_end_s"
                    && Com_Info[Access_Routine, Access_Image_No].Command_Name != "m_start_r" && Com_Info[Access_Routine, Access_Image_No].Command_Name != "m_end_r")
                {
                    Create_Combo(Access_Image_No);
                    Create_Parameter(Access_Image_No);
                }
                Delete_Compornent_No = Get_ComNo(Com_Info[Access_Routine, Access_Image_No].Command_Name);
            }
        }

        /// <summary>
        /// Replaces the command of the block the palette item was dropped on with the command named
        /// by Drag_No. An "8=" snapshot of the block is pushed before anything changes. The block's
        /// Para then comes from a Net_Para dialog, from Get_DropPara, or from a fixed all-zero
        /// list, and Zukei_Output redraws the block.
        /// </summary>
        private void Drop_ImageDragDrop(Object sender, DragEventArgs e)
        {
            string t;
            // The block number comes from the control name after the 10-character prefix
            // "Drop_Image", less Access_Routine * Max_Command_No. For example, "Drop_Image12" gives
            // 12 in routine 0.
            Access_Image_No = int.Parse((sender as PictureBox).Name.Remove(0, 10)) - Access_Routine * Max_Command_No;
            Undo_List.Add("8=" + Access_Routine.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].No.ToString()
                        + "-" + Com_Info[Access_Routine, Access_Image_No].Command_Name + "-" + Com_Info[Access_Routine, Access_Image_No].x.ToString()
                        + "-" + Com_Info[Access_Routine, Access_Image_No].y.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].Before_No
                        + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No2
                        + "-" + Com_Info[Access_Routine, Access_Image_No].Para);
            UndoList_Adjust();
            // Get_ComName maps the palette code Drag_No to a command name.
            t = Get_ComName(Drag_No);
            // Only an "if" block keeps a second link, so turning an "if" into any other command
            // clears Next_No2.
            if (Com_Info[Access_Routine, Access_Image_No].Command_Name == "if" && t != "if")
            {
                Com_Info[Access_Routine, Access_Image_No].Next_No2 = null;
            }
            Com_Info[Access_Routine, Access_Image_No].Command_Name = t;
            Point Start_Point = new Point(Com_Info[Access_Routine, Access_Image_No].x, Com_Info[Access_Routine, Access_Image_No].y);
            // The six palette codes listed here take Para "0,0,0,0,0,0" with no dialog. Every
            // other code asks Net_Para when MyConst.submenu_Mode is set and otherwise uses
            // Get_DropPara's value.
            if (Drag_No != "80" && Drag_No != "81" && Drag_No != "60" && Drag_No != "61" && Drag_No != "90" && Drag_No != "91")
            {
                Net_Para netPara = new Net_Para();
                netPara.Drop_Mode = int.Parse(Drag_No);
                int dhight = panel1.VerticalScroll.Value;
                // The dialog is positioned in screen coordinates: the form's Left and Top plus the
                // client offset returned by Get_Fro_Para_x and Get_Fro_Para_y.
                netPara.Left = this.Left + Get_Fro_Para_x(panel1.Width, PointToClient(Cursor.Position).X, netPara.Width, dhight);
                netPara.Top = this.Top + Get_Fro_Para_y(panel1.Height, PointToClient(Cursor.Position).Y, netPara.Height, dhight);
                if (MyConst.submenu_Mode)
                {
                    // When the dialog is not OK, Command_Name has already changed, Para keeps its
                    // previous value and Zukei_Output is not called.
                    if (netPara.ShowDialog() == DialogResult.OK)
                    {
                        Com_Info[Access_Routine, Access_Image_No].Para = netPara.Para_Result;
                        Zukei_Output(Access_Image_No);
                    }
                }
                else
                {

                    Com_Info[Access_Routine, Access_Image_No].Para = Get_DropPara(Drag_No);
                    Zukei_Output(Access_Image_No);
                }

            }
            else
            {
                Com_Info[Access_Routine, Access_Image_No].Para = "0,0,0,0,0,0";
                Zukei_Output(Access_Image_No);
            }
            // For codes 66 and 96, a first Para field other than "0" means the second field names
            // a color. MyFunction.Get_ColorName turns it into the control's BackColor, so Para
            // "1,3,0,0,0,0" colors the control with Get_ColorName("3").
            if ((Drag_No == "66" || Drag_No == "96"))
            {
                string[] p = Com_Info[Access_Routine, Access_Image_No].Para.Split(',');
                if ((Drag_No == "66" && p[0] != "0") || (Drag_No == "96" && p[0] != "0"))
                {
                    // Controls.Find with true also searches child containers. The name uses the
                    // flattened routine*Max_Command_No+block index.
                    Control[] c = Controls.Find("Drop_Image" + ((Access_Routine) * Max_Command_No + Access_Image_No).ToString(), true);
                    if (c.Length != 0)
                    {
                        c[0].BackColor = MyFunction.Get_ColorName(p[1]);
                    }
                }
            }
            // A drop closes any open parameter editor and marks it closed.
            if (Delete_Compornent_No != -1)
            {
                Dispose_Combo();
                Dispose_Parameter();

                Delete_Compornent_No = -1;
            }
        }

        /// <summary>
        /// Keeps the dialog at the cursor x unless it would pass the panel's right edge, then
        /// shifts it left by its own width. With a panel width of 800 and a dialog width of 300, x
        /// 400 stays 400 and x 600 becomes 300.
        /// </summary>
        private int Get_Fro_Para_x(int DPWidth, int x, int gw ,int scrollvalue)
        {
            if (x < DPWidth-gw)
            {
                return x;
            }
            else
            {
                return x -gw;
            }
        }
        /// <summary>
        /// The dialog is placed below the cursor, offset by 40 pixels. Near the bottom
        /// it is pinned so its lower edge meets the panel's lower edge.
        /// </summary>
        private int Get_Fro_Para_y(int DPHeight, int y, int gh , int scrollvalue)
        {
            // With a panel height of 600 and a dialog height of 200, y 300 is below 360 and gives
            // 340, while y 400 gives 400.
            if (y < DPHeight - gh - 40)
            {
                return y + 40;
            }
            else
            {
                return DPHeight - gh;
            }
        }

        /// <summary>
        /// Changing the kind rebuilds the parameter controls, because each kind uses different
        /// controls.
        /// </summary>
        private void Command_Kind_Combo_Changed(Object sender, EventArgs e)
        {
            Dispose_Parameter();
            Create_Parameter(Access_Image_No);
        }

        /// <summary>
        /// Builds the Para string for Access_Image_No from the open editor. The first field is
        /// Command_Kind_Combo's index, followed by values from generated controls named
        /// Para_TrackBar{i}, Para_ClockCombo{i}, Para_Edit{i}, IP_Edit{i} or IP_List, depending on
        /// the command and kind. A "3=" snapshot is pushed first. The editor is then closed, the
        /// block redrawn and the selection cleared.
        /// </summary>
        private void OK_Button_Click(Object sender, EventArgs e)
        {
            Undo_List.Add("3=" + Access_Routine.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].No.ToString()
                        + "-" + Com_Info[Access_Routine, Access_Image_No].Command_Name + "-" + Com_Info[Access_Routine, Access_Image_No].x.ToString()
                        + "-" + Com_Info[Access_Routine, Access_Image_No].y.ToString() + "-" + Com_Info[Access_Routine, Access_Image_No].Before_No
                        + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No + "-" + Com_Info[Access_Routine, Access_Image_No].Next_No2
                        + "-" + Com_Info[Access_Routine, Access_Image_No].Para);
            UndoList_Adjust();
            string p = "";
            string t = Com_Info[Access_Routine, Access_Image_No].Command_Name;
            MyFunction f = new MyFunction();
            // s is the parameter count for this command and kind. It bounds the control loops and
            // decides how many zero fields are padded on.
            int s = f.Get_Para_Count(Get_ComNo(t), Command_Kind_Combo.SelectedIndex);
            p = Command_Kind_Combo.SelectedIndex.ToString();

            // For wait, kinds 0 to 3 read trackbar values and kind 4 reads combo indexes.
            if (t == "wait")
            {
                if (p == "0" || p == "1" || p == "2" || p == "3")
                {
                    for (int i = 0; i < s; i++)
                    {
                        // A missing control is skipped, so Para gets one field fewer.
                        Control[] c = Controls.Find("Para_TrackBar" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((TrackBar)c[0]).Value.ToString();
                        }
                    }
                }
                else if (p == "4")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_ClockCombo" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                        }
                    }
                }
            }
            else if (t == "m_wait_s" || t == "m_wait_r")
            {
                if (p == "0")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_ClockCombo" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                        }
                    }
                }
                else if (p == "1" || p == "2" || p == "3" || p == "4")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_TrackBar" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((TrackBar)c[0]).Value.ToString();
                        }
                    }
                }
            }
            else if (t == "if")
            {
                // For "if", kinds 0 to 4 read trackbars and kinds 5 and 6 read combos.
                if (p == "0" || p == "1" || p == "2" || p == "3" || p == "4")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_TrackBar" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((TrackBar)c[0]).Value.ToString();
                        }
                    }
                }
                else if (p == "5" || p == "6")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_ClockCombo" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                        }
                    }
                }
            }
            else if (t == "m_if_s")
            {
                if (p == "0" || p == "1")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_ClockCombo" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                        }
                    }
                }
                else if (p == "4" || p == "5")
                {
                    // Kinds 4 and 5 read only the first combo, whatever s is.
                    Control[] c = Controls.Find("Para_ClockCombo0", true);
                    if (c.Length != 0)
                    {
                        p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                    }
                }
                else if (p == "6" || p == "7" || p == "8" || p == "9" || p == "10")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_TrackBar" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((TrackBar)c[0]).Value.ToString();
                        }
                    }
                }
            }
            else if (t == "m_if_r")
            {
                if (p == "0" || p == "1")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_ClockCombo" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                        }
                    }
                }
                else if (p == "4" || p == "5")
                {
                    Control[] c = Controls.Find("Para_ClockCombo0", true);
                    if (c.Length != 0)
                    {
                        p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                    }
                }
                else if (p == "6" || p == "7")
                {
                    // The four IP_Edit boxes are joined with dots into a single Para field.
                    string t2 = "";
                    for (int i = 0; i < 4; i++)
                    {
                        Control[] c = Controls.Find("IP_Edit" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            if (i == 0)
                            {
                                t2 += ((TextBox)c[0]).Text.ToString();
                            }
                            else
                            {
                                t2 += "." + ((TextBox)c[0]).Text.ToString();
                            }
                        }
                    }
                    p = p + "," + t2;
                }

            }
            else if (t == "m_loop_s")
            {
                if (p == "0")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_TrackBar" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((TrackBar)c[0]).Value.ToString();
                        }
                    }
                }
            }
            else if (t == "m_message_s")
            {
                if (p == "1")
                {
                    Control[] c = Controls.Find("Para_ClockCombo0", true);
                    if (c.Length != 0)
                    {
                        p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                    }
                }
            }
            else if (t == "m_message_ip_s")
            {
                if (p == "2")
                {
                    string t2 = "";
                    Control[] c = Controls.Find("IP_List", true);
                    if (c.Length != 0)
                    {
                        // List items are joined with "/" and no trailing slash into one field, so
                        // items A, B and C give "A/B/C".
                        for (int i = 0; i < ((ListView)c[0]).Items.Count; i++)
                        {
                            if (i == ((ListView)c[0]).Items.Count - 1)
                            {
                                t2 += ((ListView)c[0]).Items[i].Text;
                            }
                            else
                            {
                                t2 += ((ListView)c[0]).Items[i].Text + "/";
                            }
                        }
                    }
                    p = p + "," + t2;
                    c = Controls.Find("Para_Edit0", true);
                    if (c.Length != 0)
                    {
                        p = p + "," + ((TextBox)c[0]).Text;

                    }
                }
                else
                {
                    string t2 = "";
                    for (int i = 0; i < 4; i++)
                    {
                        Control[] c = Controls.Find("IP_Edit" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            if (i == 0)
                            {
                                t2 += ((TextBox)c[0]).Text;
                            }
                            else
                            {
                                t2 += "." + ((TextBox)c[0]).Text;
                            }
                        }
                    }
                    // Kind 1 adds the dotted address and a combo index. Other kinds other than 2
                    // add only the address.
                    if (p == "1")
                    {
                        Control[] clock = Controls.Find("Para_ClockCombo0", true);
                        if (clock.Length != 0)
                        {
                            p = p + "," + t2 + "," + ((ComboBox)clock[0]).SelectedIndex.ToString();

                        }
                    }
                    else
                    {
                        p = p + "," + t2;
                    }
                }
            }
            else if (t == "m_pass_s" || t == "m_pass_r")
            {
                Control[] c = Controls.Find("Para_Edit0", true);
                if (c.Length != 0)
                {
                    p = p + "," + ((TextBox)c[0]).Text;

                }
            }
            else if (t == "m_sound_r")
            {
                Control[] c = Controls.Find("Para_ClockCombo0", true);
                if (c.Length != 0)
                {
                    p = p + "," + ((ComboBox)c[0]).SelectedIndex.ToString();
                }
            }
            else if (t == "m_font_s" || t == "m_font_r")
            {
                // Font kind 0 reads trackbars. Any other kind adds the value from Get_ColorNo.
                if (p == "0")
                {
                    for (int i = 0; i < s; i++)
                    {
                        Control[] c = Controls.Find("Para_TrackBar" + i.ToString(), true);
                        if (c.Length != 0)
                        {
                            p = p + "," + ((TrackBar)c[0]).Value.ToString();
                        }
                    }
                }
                else
                {
                    p = p + "," + Get_ColorNo();
                }
            }
            else if (t == "prog")
            {
                // Each file field adds its text, and an empty one shows an error box.
                for (int i = 0; i < s; i++)
                {
                    Control[] c = Controls.Find("Para_Edit" + i.ToString(), true);
                    if (c.Length != 0)
                    {
                        if (((TextBox)c[0]).Text == "")
                        {
                            MessageBox.Show("送信するファイルが設定されておりません。", "エラー", MessageBoxButtons.OK);
                        }
                        p = p + "," + ((TextBox)c[0]).Text;
                    }
                }
            }
            else if (t == "prog_ip")
            {
                string t2 = "";
                // Kind 0 builds a dotted address from the IP_Edit array, and other kinds join the
                // IP_List items with "/". That text is repeated before each file field.
                if (p == "0")
                {
                    for (int i = 0; i < 4; i++)
                    {
                        if (IP_Edit[i].Text == "")
                        {
                            MessageBox.Show("IPアドレスが設定されておりません。", "エラー", MessageBoxButtons.OK);
                        }
                        t2 += IP_Edit[i].Text;
                        if (i < 3)
                        {
                            t2 += ".";
                        }
                    }
                }
                else
                {
                    Control[] c = Controls.Find("IP_List", true);
                    if (c.Length != 0)
                    {
                        if (((ListView)c[0]).Items.Count == 0)
                        {
                            MessageBox.Show("グループが設定されておりません。", "エラー", MessageBoxButtons.OK);
                        }
                        for (int i = 0; i < ((ListView)c[0]).Items.Count; i++)
                        {
                            if (i == ((ListView)c[0]).Items.Count - 1)
                            {
                                t2 += ((ListView)c[0]).Items[i].Text;
                            }
                            else
                            {
                                t2 += ((ListView)c[0]).Items[i].Text + "/";
                            }
                        }
                    }
                }
                for (int i = 0; i < s; i++)
                {
                    Control[] c = Controls.Find("Para_Edit" + i.ToString(), true);
                    if (c.Length != 0)
                    {
                        if (((TextBox)c[0]).Text == "")
                        {
                            MessageBox.Show("送信するファイルが設定されておりません。", "エラー", MessageBoxButtons.OK);
                        }
                        p = p + "," + t2 + "," + ((TextBox)c[0]).Text;
                    }
                }
            }
            // Pads with 5 - s zero fields. With s 2 and kind 1, "1,30,45" becomes "1,30,45,0,0,0".
            // The loop adds nothing when s is 5 or more.
            for (int i = 0; i < 5 - s; i++)
            {
                p += ",0";
            }

            // The editor is disposed and Delete_Compornent_No reset before Zukei_Output redraws
            // the block with its new Para.
            Com_Info[Access_Routine, Access_Image_No].Para = p;
            Dispose_Parameter();
            Dispose_Combo();
            Delete_Compornent_No = -1;
            Zukei_Output(Access_Image_No);
            // Font commands color the block control from Para the same way the drop handler does
            // for codes 66 and 96.
            if (t == "m_font_s" || t == "m_font_r")
            {
                string[] q2 = Com_Info[Access_Routine, Access_Image_No].Para.Split(',');
                if ((t == "m_font_s" && q2[0] != "0") || (t == "m_font_r" && q2[0] != "0"))
                {
                    Control[] c = Controls.Find("Drop_Image" + ((Access_Routine) * Max_Command_No + Access_Image_No).ToString(), true);
                    if (c.Length != 0)
                    {
                        c[0].BackColor = MyFunction.Get_ColorName(q2[1]);
                    }
                }
            }
            Click_No.Clear();
            panel1.Focus();
        }
        #endregion

        #region ここから下は対戦ソケット通信接続関係

        /// <summary>
        /// The stamp number is the clicked control's name after its first 13 characters. It selects
        /// a .png under Img/illust in the application folder.
        /// </summary>
        private void Stamp_Picture_Click(object sender, EventArgs e)
        {
            stampNo = ((PictureBox)sender).Name.Remove(0, 13);
            choiceImage.Image = Image.FromFile(Application.StartupPath + "/Img/illust/" + stampNo + ".png");
        }

        private void Cancelbtn_Click(object sender, EventArgs e)
        {
            stamppanel.Visible = false;
        }

        /// <summary>
        /// The listener is restarted only when the port number changes. int.Parse throws if
        /// textBox5 does not hold a number.
        /// </summary>
        private void Portbtn_Click(object sender, EventArgs e)
        {
            if (MYPORT != int.Parse(textBox5.Text))
            {//ポートが更新されていれば再起動
                MYPORT = int.Parse(textBox5.Text);
                server.Listen(MYPORT);
            }
            setupPanel.Visible = false;
        }

        private void 設定toolStripMenuItem_Click(object sender, EventArgs e)
        {
            setupPanel.Visible = true;
        }
        #endregion

        /// <summary>
        /// Calls Save_Picture, then opens Report in Print_Mode 5 only when at least one
        /// Routine{i}.jpg exists in the Report folder under Base_Folder_Name(). Otherwise it shows
        /// an error box.
        /// </summary>
        private void レポート作成ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Save_Picture();
            bool exists = false;
            for (int i = 0; i < Max_Routine; i++)
            {
                string n = MyFunction.Base_Folder_Name() + "Report/Routine" + i + ".jpg";
                if (File.Exists(n))
                {
                    exists = true;
                    break;
                }
            }
            if (exists)
            {
                Report r = new Report();
                r.Print_Mode = 5;
                r.Show();
            }
            else
            {
                MessageBox.Show("プログラムがない為レポート作成出来ません。", "エラー");
            }
        }

        /// <summary>
        /// The menu item reuses the send button's click handler.
        /// </summary>
        private void サーバーに転送toolStripMenuItem8_Click_1(object sender, EventArgs e)
        {
            Sendbutton.PerformClick();
        }

        /// <summary>
        /// Clears any earlier choice and opens the stamp panel so its lower-right corner sits at
        /// the upper-left corner of stamppictureBox.
        /// </summary>
        private void stamppictureBox_Click(object sender, EventArgs e)
        {
            stampNo = "";
            choiceImage.Image = null;
            stamppanel.Left = stamppictureBox.Left - stamppanel.Width;
            stamppanel.Top = stamppictureBox.Top - stamppanel.Height;
            stamppanel.Visible = true;
        }

        /// <summary>
        /// Records where the left button grabbed the picture, for the drag in
        /// pictureBox2_MouseMove.
        /// </summary>
        private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                mousePoint = new Point(e.X, e.Y);
            }
        }

        /// <summary>
        /// Adds the pointer's offset from the grab point to the panel position. The picture moves
        /// with the panel, so the offset stays relative to the grab point.
        /// </summary>
        private void pictureBox2_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                stamppanel.Left += e.X - mousePoint.X;
                stamppanel.Top += e.Y - mousePoint.Y;
            }
        }

        /// <summary>
        /// Lets through only digits and Backspace (0x08). Every other key press is marked handled
        /// and dropped.
        /// </summary>
        private void IPAddTextbox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ((e.KeyChar < '0' || '9' < e.KeyChar) && e.KeyChar != 0x08)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Enter in the message box sends, like clicking Sendbutton.
        /// </summary>
        private void sendTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                Sendbutton.PerformClick();
            }
        }

        /// <summary>
        /// Rebuilds every block control and repaints.
        /// </summary>
        private void アクティビティ図ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Drop_Image_Dispose();
            Drop_Image_Create();
            Re_Paint();
        }

        private void Program_tab_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Client mode 0 allows only the send routine. The tab is forced back to 0, which
            // raises this event again with index 0, and that second call does nothing.
            if (client_mode == 0)
            {
                if (Program_tab.SelectedIndex == 0) return;
                Program_tab.SelectedIndex = 0;
                MessageBox.Show("プログラムモードでは受信プログラムは作成できません。", "エラー", MessageBoxButtons.OK);
            }
            else
            {
                // Closes any open editor, then selects routine 0 for the first tab and routine 1
                // otherwise. The selection and the editor state are reset before repainting.
                if (Delete_Compornent_No != -1)
                {
                    Dispose_Parameter();
                    Dispose_Combo();
                }
                if (Program_tab.SelectedIndex == 0)
                {
                    show_Send();
                    Access_Routine = 0;
                }
                else
                {
                    show_Recieve();
                    Access_Routine = 1;
                }
                Click_No.Clear();
                Delete_Compornent_No = -1;
                Re_Paint();
            }
        }

        /// <summary>
        /// When _peopleCount is "5" or "6", the second tab cannot be selected. Cancelling here
        /// stops the change before SelectedIndexChanged runs.
        /// </summary>
        private void Program_tab_Selecting(object sender, TabControlCancelEventArgs e)
        {
            if (_peopleCount == "5" || _peopleCount == "6")
            {
                if (e.TabPageIndex == 1)
                {
                    e.Cancel = true;
                }
            }
        }

        #region ３人対戦用
        /// <summary>
        /// On a right click, looks for a coordinate_List entry "left,top,right,bottom" that
        /// strictly contains the point. Entry "20,40,200,80" matches a click at 50,60. A match with
        /// a left edge above 10 attaches contextMenuStrip2 and records selectImgNo.
        /// </summary>
        private void MessagepictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                for (int i = 0; i < coordinate_List.Count; i++)
                {
                    if (coordinate_List[i] != null)
                    {
                        string[] p = coordinate_List[i].Split(',');
                        if (e.Y > int.Parse(p[1]) && e.Y < int.Parse(p[3]))
                        {
                            if (e.X > int.Parse(p[0]) && e.X < int.Parse(p[2]))
                            {
                                if (int.Parse(p[0]) > 10)
                                {
                                    MessagepictureBox.ContextMenuStrip = contextMenuStrip2;
                                    selectImgNo = i;
                                    return;
                                }
                            }
                        }
                    }
                }
                // With no qualifying entry, an empty menu is attached, so no menu items appear.
                MessagepictureBox.ContextMenuStrip = new ContextMenuStrip();
            }
        }
        #endregion
        //ヘルプダイアログの表示
        private void ヘルプToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The help PDF depends on peopleCount: "2" and "3" have their own files, and any other
            // value opens the program help.
            if (peopleCount=="2")
            {
                MyFunction.Open_File(Application.StartupPath + @"/Help/Help2人.pdf");
            }
            else if (peopleCount=="3")
            {
                MyFunction.Open_File(Application.StartupPath + @"/Help/Help3人クライアント.pdf");
            }
            else
            {
                MyFunction.Open_File(Application.StartupPath + @"/Help/Helpプログラム.pdf");
            }
        }
    }
}
