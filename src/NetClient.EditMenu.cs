/*
 * Menu handlers that edit the command flowchart of the current routine, plus a loader that
 * rebuilds routine 0 from text lines. Each command lives in Com_Info[routine, slot] and links to
 * other slots through slot numbers kept as strings: Next_No and Next_No2 point outward, and a
 * comma list in Before_No points back. Click_No holds the selected slots. Delete, arrow removal
 * and align push an undo record, tagged with a numeric code, onto Undo_List before changing
 * anything; paste pushes its record afterwards. Each edit ends with Drop_Image_Create and Re_Paint
 * so the view is redrawn from the new data.
 */
using HidSharp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace MILANOR
{
    public partial class NetClient : Form
    {
        /*****    命令の削除    *****/
        private void 命令の削除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Undo_Data holds one command record and Undo_Command joins the records with '/'.
            // Before_List collects the slot numbers of every neighbour of the selection, so that
            // unselected neighbours can be recorded as well.
            string Undo_Data = "";
            string Undo_Command = "";
            List<string> Before_List = new List<string>();

            for (int i = 0; i < Click_No.Count; i++)
            {
                // A record is routine-No-Name-x-y-Before_No-Next_No-Next_No2-Para joined by '-'. A
                // null link field concatenates as empty text, so a command with no links produces
                // runs such as '--'.
                Undo_Data = Access_Routine.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].No.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].x.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].y.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Para;

                // The first record starts the string and each later one is prefixed with '/'.
                // Three selected commands therefore give three records and two separators.
                if (Undo_Command == "")
                {
                    Undo_Command = Undo_Data;
                }
                else
                {
                    Undo_Command = Undo_Command + "/" + Undo_Data;
                }

                // Before_No may list several predecessors, such as '3,7', and each one is queued
                // separately. Next_No and Next_No2 add at most one successor each.
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No))
                {
                    string[] Before = Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No.Split(',');
                    foreach (string a in Before)
                    {
                        Before_List.Add(a);
                    }
                }
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No))
                {
                    Before_List.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No);
                }
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2))
                {
                    Before_List.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2);
                }
            }

            // Only neighbours outside the selection need their own record, because deletion
            // rewrites their link fields. A neighbour is recorded when the inner loop reaches the
            // last selected slot without a match. A neighbour shared by two selected commands
            // appears twice in Before_List and is recorded twice.
            for (int i = 0; i < Before_List.Count; i++)
            {
                for (int j = 0; j < Click_No.Count; j++)
                {
                    if (Before_List[i] == Click_No[j])
                    {
                        break;
                    }
                    else
                    {
                        if (j == Click_No.Count - 1)
                        {
                            // An empty entry, which Split returns for a trailing comma, is skipped
                            // before int.Parse.
                            if (!string.IsNullOrEmpty(Before_List[i]))
                            {
                                Undo_Data = Access_Routine.ToString() + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].No.ToString() + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].Command_Name + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].x.ToString() + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].y.ToString() + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].Before_No + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].Next_No + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].Next_No2 + "-" +
                                            Com_Info[Access_Routine, int.Parse(Before_List[i])].Para;

                                Undo_Command = Undo_Command + "/" + Undo_Data;
                            }
                        }
                    }
                }
            }

            // Code 2 marks the set as a deletion. It is pushed before any field changes, so it
            // holds the state from before the delete.
            Undo_List.Add("2=" + Undo_Command);
            UndoList_Adjust();

            // The drop images are released before the data changes and rebuilt by
            // Drop_Image_Create at the end, so they reflect the state after the delete.
            Drop_Image_Dispose();

            for (int i = 0; i < Click_No.Count; i++)
            {
                // The slot is blanked with a null Command_Name, which the scan below treats as an
                // empty slot. Because this happens first, the deleted command itself is skipped
                // during the scan.
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].No = 0;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].x = 0;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].y = 0;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Para = null;

                // Every occupied slot in the routine is checked for links to the deleted one. This
                // makes arrows from unselected commands disappear too.
                for (int j = 0; j < Max_Command_No; j++)
                {
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, j].Command_Name))
                    {
                        if (!string.IsNullOrEmpty(Com_Info[Access_Routine, j].Next_No))
                        {
                            // This is an exact string compare, so a Next_No of '12' is not cleared
                            // when slot '2' is deleted.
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
                            string Combo_List_Befor = Com_Info[Access_Routine, j].Before_No;
                            // IndexOf is only a substring pre-check; the split below compares
                            // whole entries. Deleting '1' from '3,13' passes the check, but no
                            // entry equals '1', so the list is rebuilt unchanged. Deleting '3'
                            // from the same list leaves '13'.
                            if (Combo_List_Befor.IndexOf(Click_No[i]) != -1)
                            {
                                string No_Data = "";
                                string[] ComboList_Data = Combo_List_Befor.Split(',');

                                foreach (string Data in ComboList_Data)
                                {
                                    if (Data != Click_No[i])
                                    {
                                        if (No_Data != "")
                                        {
                                            No_Data += ",";
                                        }
                                        No_Data += Data;
                                    }
                                }

                                // A list with every entry removed becomes an empty string rather
                                // than null, and IsNullOrEmpty treats it as having no
                                // predecessors.
                                Com_Info[Access_Routine, j].Before_No = No_Data;
                            }
                        }
                    }
                }
            }

            // Dispose_Combo and Dispose_Parameter run, Delete_Compornent_No is reset to -1 and the
            // selection is emptied, because the selected slots are now blank.
            Dispose_Combo();
            Dispose_Parameter();
            Delete_Compornent_No = -1;
            Click_No.Clear();
            Drop_Image_Create();
            Re_Paint();
        }
        /// <summary>
        /// Removes the outgoing arrows of every selected command but keeps the commands and their
        /// positions. The undo snapshot is built exactly as for deletion, under code 5. Each
        /// selected slot is then removed from the Before_No list of its former successors, and its
        /// Next_No and Next_No2 are cleared. Arrows that point into the selection from unselected
        /// commands remain, since they are stored in those commands' own Next fields.
        /// </summary>
        private void 矢印を消すToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string Undo_Data = "";
            string Undo_Command = "";
            List<string> Before_List = new List<string>();

            for (int i = 0; i < Click_No.Count; i++)
            {
                Undo_Data = Access_Routine.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].No.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].x.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].y.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Para;

                if (Undo_Command == "")
                {
                    Undo_Command = Undo_Data;
                }
                else
                {
                    Undo_Command = Undo_Command + "/" + Undo_Data;
                }

                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No))
                {
                    string[] Before = Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No.Split(',');
                    foreach (string a in Before)
                    {
                        Before_List.Add(a);
                    }
                }
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No))
                {
                    Before_List.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No);
                }
                if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2))
                {
                    Before_List.Add(Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2);
                }
            }

            // Unselected neighbours are recorded because the loop below may rewrite their
            // Before_No lists.
            for (int i = 0; i < Before_List.Count; i++)
            {
                for (int j = 0; j < Click_No.Count; j++)
                {
                    if (Before_List[i] == Click_No[j])
                    {
                        break;
                    }
                    else
                    {
                        if (j == Click_No.Count - 1)
                        {
                            Undo_Data = Access_Routine.ToString() + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].No.ToString() + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].Command_Name + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].x.ToString() + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].y.ToString() + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].Before_No + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].Next_No + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].Next_No2 + "-" +
                                        Com_Info[Access_Routine, int.Parse(Before_List[i])].Para;

                            Undo_Command = Undo_Command + "/" + Undo_Data;
                        }
                    }
                }
            }

            // Code 5 marks the set as an arrow removal.
            Undo_List.Add("5=" + Undo_Command);
            UndoList_Adjust();

            Drop_Image_Dispose();

            for (int i = 0; i < Click_No.Count; i++)
            {
                // Next_No is the first outgoing arrow, and its target's Before_No is rebuilt
                // without this slot. For example, a target Before_No of '2,5' with selected slot
                // '5' becomes '2'.
                string NextNo = Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No;
                if (!string.IsNullOrEmpty(NextNo))
                {
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(NextNo)].Before_No))
                    {
                        string BeforeList = "";
                        string[] Before = Com_Info[Access_Routine, int.Parse(NextNo)].Before_No.Split(',');
                        foreach (string Before_Data in Before)
                        {
                            if (Before_Data != Click_No[i])
                            {
                                if (BeforeList != "")
                                {
                                    BeforeList += "," + Before_Data;
                                }
                                else
                                {
                                    BeforeList = Before_Data;
                                }
                            }
                        }
                        Com_Info[Access_Routine, int.Parse(NextNo)].Before_No = BeforeList;
                    }
                }
                // The same rebuild is applied to the target of the second outgoing arrow,
                // Next_No2.
                NextNo = Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2;
                if (!string.IsNullOrEmpty(NextNo))
                {
                    if (!string.IsNullOrEmpty(Com_Info[Access_Routine, int.Parse(NextNo)].Before_No))
                    {
                        string BeforeList = "";
                        string[] Before = Com_Info[Access_Routine, int.Parse(NextNo)].Before_No.Split(',');
                        foreach (string Before_Data in Before)
                        {
                            if (Before_Data != Click_No[i])
                            {
                                if (BeforeList != "")
                                {
                                    BeforeList += "," + Before_Data;
                                }
                                else
                                {
                                    BeforeList = Before_Data;
                                }
                            }
                        }
                        Com_Info[Access_Routine, int.Parse(NextNo)].Before_No = BeforeList;
                    }
                }

                // The outgoing links are cleared only after both targets are updated, because the
                // target slot numbers are read from these fields.
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No = null;
                Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 = null;
            }

            Drop_Image_Create();
            Re_Paint();
        }
        /// <summary>
        /// Copy stores slot numbers, not command data. The routine goes to Copy_SubRoutine_No, and
        /// a separate list of the selected slots goes to Copy_List, so clearing Click_No later does
        /// not empty it. Paste reads the source slots as they are at paste time.
        /// </summary>
        private void コピーToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Click_No.Count == 0)
            {
                MessageBox.Show("コピーする命令がありません。", "警告", MessageBoxButtons.OK);
            }
            else
            {
                Copy_SubRoutine_No = Access_Routine;
                Copy_List = new List<string>(Click_No);
            }
        }
        /// <summary>
        /// One handler serves every align and distribute menu item, and the action is chosen by the
        /// sender's Name. Every action works on the centre of each selected command: its top-left x
        /// or y plus half of the graphic size that Get_graphic_Width or Get_graphic_Height returns
        /// for its name and parameters. The undo set, code 6, records only the selected commands,
        /// because only their x or y changes.
        /// </summary>
        private void 左揃えToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string Undo_Data = "";
            string Undo_Command = "";

            for (int i = 0; i < Click_No.Count; i++)
            {
                Undo_Data = Access_Routine.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].No.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].x.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].y.ToString() + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Before_No + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Next_No2 + "-" +
                            Com_Info[Access_Routine, int.Parse(Click_No[i])].Para;

                if (Undo_Command == "")
                {
                    Undo_Command = Undo_Data;
                }
                else
                {
                    Undo_Command = Undo_Command + "/" + Undo_Data;
                }
            }

            Undo_List.Add("6=" + Undo_Command);
            UndoList_Adjust();

            Drop_Image_Dispose();

            // x1/x2 and y1/y2 end up as the smallest and largest centre coordinates of the
            // selection. With an empty selection they stay 0.
            int x1 = 0;
            int x2 = 0;
            int y1 = 0;
            int y2 = 0;
            int x = 0;
            int y = 0;

            for (int i = 0; i < Click_No.Count; i++)
            {
                graphic_width = Get_graphic_Width(Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[i])].Para);
                graphic_height = Get_graphic_Height(Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[i])].Para);

                // The centre is the left edge plus floor(width / 2 + 0.5). A command at x 100 with
                // width 60 has its centre at 130.
                x = Com_Info[Access_Routine, int.Parse(Click_No[i])].x + (int)Math.Floor(graphic_width / 2 + 0.5);
                y = Com_Info[Access_Routine, int.Parse(Click_No[i])].y + (int)Math.Floor(graphic_height / 2 + 0.5);

                // The first command seeds all four bounds, so the bounds come only from selected
                // commands.
                if (i == 0)
                {
                    x1 = x;
                    x2 = x;
                    y1 = y;
                    y2 = y;
                }
                else
                {
                    if (x < x1)
                    {
                        x1 = x;
                    }
                    if (x >= x2)
                    {
                        x2 = x;
                    }
                    if (y < y1)
                    {
                        y1 = y;
                    }
                    if (y >= y2)
                    {
                        y2 = y;
                    }
                }
            }

            if ((sender as ToolStripMenuItem).Name == "左揃えToolStripMenuItem" ||
                (sender as ToolStripMenuItem).Name == "中央揃えToolStripMenuItem" ||
                (sender as ToolStripMenuItem).Name == "右揃えToolStripMenuItem")
            {
                // Port is the target line for the centres: the left bound, the right bound or the
                // middle. For the middle, (x2 - x1) / 2 is integer division before 0.5 is added,
                // so x1 100 and x2 205 give 100 + 52 = 152.
                int Port = 0;
                if ((sender as ToolStripMenuItem).Name == "左揃えToolStripMenuItem")
                {
                    Port = x1;
                }
                else if ((sender as ToolStripMenuItem).Name == "中央揃えToolStripMenuItem")
                {
                    Port = x1 + (int)Math.Floor((double)((x2 - x1) / 2 + 0.5));
                }
                else
                {
                    Port = x2;
                }

                for (int i = 0; i < Click_No.Count; i++)
                {
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[i])].Para);

                    // Each new x puts the command's centre on Port. A negative result is clamped
                    // to 0, so a wide command near the left edge keeps its centre off the line.
                    int px = Port - (int)Math.Floor(graphic_width / 2 + 0.5);
                    if (px < 0)
                    {
                        Com_Info[Access_Routine, int.Parse(Click_No[i])].x = 0;
                    }
                    else
                    {
                        Com_Info[Access_Routine, int.Parse(Click_No[i])].x = px;
                    }
                }
            }
            else if ((sender as ToolStripMenuItem).Name == "均等揃えToolStripMenuItem1")
            {
                // Distribute: x3 is the gap between centres, x2 - x1 over n - 1 gaps, with integer
                // division first. Centres 100, 180 and 400 give 300 / 2 = 150, so the targets are
                // 100, 250 and 400. With two or fewer commands nothing moves.
                int x3 = Click_No.Count > 1 ? (int)Math.Floor((double)((x2 - x1) / (Click_No.Count - 1) + 0.5)) : 0;
                if (Click_No.Count > 2)
                {
                    List<string> Data = new List<string>();
                    for (int i = 0; i < Click_No.Count; i++)
                    {
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[i])].Para);
                        // Centres are stored as zero-padded four-digit strings so that the string
                        // sort orders them like numbers for values from 0 to 9999.
                        Data.Add((Com_Info[Access_Routine, int.Parse(Click_No[i])].x + (int)Math.Floor((double)(graphic_width / 2 + 0.5))).ToString("D4"));
                    }
                    Data.Sort();

                    // For the i-th smallest centre, the first selected command whose current
                    // centre string matches is moved so its centre lands on x1 + x3 * i. The match
                    // uses the live x, and this branch does not clamp at 0.
                    for (int i = 0; i < Data.Count; i++)
                    {
                        for (int j = 0; j < Click_No.Count; j++)
                        {
                            graphic_width = Get_graphic_Width(Com_Info[Access_Routine, int.Parse(Click_No[j])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[j])].Para);
                            if (Data[i] == (Com_Info[Access_Routine, int.Parse(Click_No[j])].x + (int)Math.Floor((double)(graphic_width / 2 + 0.5))).ToString("D4"))
                            {
                                Com_Info[Access_Routine, int.Parse(Click_No[j])].x = x1 - (int)Math.Floor((double)(graphic_width / 2 + 0.5)) + x3 * i;
                                break;
                            }
                        }
                    }
                }
            }
            else if ((sender as ToolStripMenuItem).Name == "上揃えToolStripMenuItem" ||
                (sender as ToolStripMenuItem).Name == "中央揃えToolStripMenuItem1" ||
                (sender as ToolStripMenuItem).Name == "下揃えToolStripMenuItem")
            {
                // This is the vertical counterpart of the horizontal alignment. It uses the top,
                // middle or bottom of the centre bounds, applies the same integer rounding for the
                // middle, and clamps y at 0.
                int Port = 0;
                if ((sender as ToolStripMenuItem).Name == "上揃えToolStripMenuItem")
                {
                    Port = y1;
                }
                else if ((sender as ToolStripMenuItem).Name == "中央揃えToolStripMenuItem1")
                {
                    Port = y1 + (int)Math.Floor((double)((y2 - y1) / 2 + 0.5));
                }
                else
                {
                    Port = y2;
                }

                for (int i = 0; i < Click_No.Count; i++)
                {
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[i])].Para);

                    int py = Port - (int)Math.Floor(graphic_height / 2 + 0.5);
                    if (py < 0)
                    {
                        Com_Info[Access_Routine, int.Parse(Click_No[i])].y = 0;
                    }
                    else
                    {
                        Com_Info[Access_Routine, int.Parse(Click_No[i])].y = py;
                    }
                }
            }
            else
            {
                // Any other sender falls through to here and distributes vertically, using the
                // same steps on y and y1. For example, centres 40, 200 and 130 sort to 40, 130 and
                // 200, and with y3 = 80 they move to 40, 120 and 200.
                int y3 = Click_No.Count > 1 ? (int)Math.Floor((double)((y2 - y1) / (Click_No.Count - 1) + 0.5)) : 0;
                if (Click_No.Count > 2)
                {
                    List<string> Data = new List<string>();
                    for (int i = 0; i < Click_No.Count; i++)
                    {
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, int.Parse(Click_No[i])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[i])].Para);
                        Data.Add((Com_Info[Access_Routine, int.Parse(Click_No[i])].y + (int)Math.Floor(graphic_height / 2 + 0.5)).ToString("D4"));
                    }
                    Data.Sort();

                    for (int i = 0; i < Data.Count; i++)
                    {
                        for (int j = 0; j < Click_No.Count; j++)
                        {
                            graphic_height = Get_graphic_Height(Com_Info[Access_Routine, int.Parse(Click_No[j])].Command_Name, Com_Info[Access_Routine, int.Parse(Click_No[j])].Para);
                            if (Data[i] == (Com_Info[Access_Routine, int.Parse(Click_No[j])].y + (int)Math.Floor(graphic_height / 2 + 0.5)).ToString("D4"))
                            {
                                Com_Info[Access_Routine, int.Parse(Click_No[j])].y = y1 - (int)Math.Floor(graphic_height / 2 + 0.5) + y3 * i;
                                break;
                            }
                        }
                    }
                }
            }

            // Paste also writes Access_Image_No, setting it to the last slot it filled. The
            // selection is cleared only when this value is not -1.
            if (Access_Image_No != -1)
            {
                Click_No.Clear();
            }

            Drop_Image_Create();
            Re_Paint();
        }

        /// <summary>
        /// Paste duplicates the copied commands from Copy_SubRoutine_No into the current routine,
        /// shifted 100 to the right and 50 down. It recreates only the links whose two ends were
        /// both copied.
        /// </summary>
        private void 貼り付けToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Copy_List.Count == 0)
            {
                MessageBox.Show("貼り付けする命令がありません。", "警告", MessageBoxButtons.OK);
            }
            else
            {
                foreach (string i in Copy_List)
                {
                    // A copy that contains a start command is refused as a whole, before any slot
                    // is taken.
                    if (Com_Info[Copy_SubRoutine_No, int.Parse(i)].Command_Name == "start" ||
                        Com_Info[Copy_SubRoutine_No, int.Parse(i)].Command_Name == "m_start_s" ||
                        Com_Info[Copy_SubRoutine_No, int.Parse(i)].Command_Name == "m_start_r")
                    {
                        MessageBox.Show("開始命令が含まれている為コピー出来ません。", "警告", MessageBoxButtons.OK);
                        return;
                    }
                }

                // No_List runs parallel to Copy_List: No_List[i] is the new slot of the command in
                // Copy_List[i]. This lets links be translated by index.
                List<string> No_List = new List<string>();

                for (int i = 0; i < Copy_List.Count; i++)
                {
                    // Get_Image_No returns a free slot or -1. A full routine stops the paste with
                    // a message naming Max_Command_No. Links and the undo record are built only
                    // after every copied command has a slot.
                    Access_Image_No = Get_Image_No();

                    if (Access_Image_No == -1)
                    {
                        MessageBox.Show("配置できる命令数は" + Max_Command_No.ToString() + "個までです。これ以上命令を追加できません。", "警告", MessageBoxButtons.OK);
                        return;
                    }

                    // Links are left out here because their targets may not have slots yet.
                    Com_Info[Access_Routine, Access_Image_No].No = Access_Image_No;
                    Com_Info[Access_Routine, Access_Image_No].Command_Name = Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].Command_Name;
                    Com_Info[Access_Routine, Access_Image_No].x = Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].x + 100;
                    Com_Info[Access_Routine, Access_Image_No].y = Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].y + 50;
                    Com_Info[Access_Routine, Access_Image_No].Para = Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].Para;

                    No_List.Add(Access_Image_No.ToString());
                }

                string Max_Data = "";
                string MaxList = "";

                for (int i = 0; i < Copy_List.Count; i++)
                {
                    // Get_Next_No turns a source slot into its index in Copy_List; a target
                    // outside the copy returns -1, and that link is dropped. For example, copying
                    // slots 4 and 9 where 4 points to 9 into new slots 20 and 21 sets 20's Next_No
                    // to '21'.
                    if (!string.IsNullOrEmpty(Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].Next_No))
                    {
                        int Next = Get_Next_No(Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].Next_No);
                        if (Next != -1)
                        {
                            Com_Info[Access_Routine, int.Parse(No_List[i])].Next_No = No_List[Next];
                            // This sets the target's Before_No to the single new predecessor,
                            // replacing any earlier value. The Next_No2 link below does not write
                            // Before_No.
                            Com_Info[Access_Routine, int.Parse(No_List[Next])].Before_No = No_List[i];
                        }
                    }
                    if (!string.IsNullOrEmpty(Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].Next_No2))
                    {
                        int Next = Get_Next_No(Com_Info[Copy_SubRoutine_No, int.Parse(Copy_List[i])].Next_No2);
                        if (Next != -1)
                        {
                            Com_Info[Access_Routine, int.Parse(No_List[i])].Next_No2 = No_List[Next];
                        }
                    }

                    // Each new command's undo record is taken after its own outgoing links are
                    // set.
                    Max_Data = Access_Routine.ToString() + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].No.ToString() + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].Command_Name + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].x.ToString() + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].y.ToString() + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].Before_No + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].Next_No + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].Next_No2 + "-" +
                                Com_Info[Access_Routine, int.Parse(No_List[i])].Para;

                    if (MaxList == "")
                    {
                        MaxList = Max_Data;
                    }
                    else
                    {
                        MaxList = MaxList + "/" + Max_Data;
                    }
                }

                // Code 7 marks a paste, and the set lists only the newly created commands.
                Undo_List.Add("7=" + MaxList);
                UndoList_Adjust();

                // The selection is emptied after pasting; the new commands are not selected.
                Click_No.Clear();

                Drop_Image_Dispose();
                Drop_Image_Create();
                Re_Paint();
            }
        }
        /// <summary>
        /// Rebuilds routine 0 from text lines in Data. Each line between a START line and an END
        /// line holds a numeric code followed by six comma-separated values. Commands are placed in
        /// slots from 0 upward, then laid out and linked according to the if/else/endif markers.
        /// Next_No carries the main or then path and Next_No2 the else path.
        /// </summary>
        private void Read_OKFile(string[] Data)
        {
            List<string> LIST1 = new List<string>();
            List<string> LIST2 = new List<string>();
            List<string> LIST3 = new List<string>();
            List<string> WILL = new List<string>();
            List<string> FIN = new List<string>();
            int BeginPort = 0;
            int EndPort = 0;
            int CP;
            int Will1;
            int Will2;
            int ON;
            int OUTPUT;

            // Finds the block to read. BeginPort is the last START seen before the first END, and
            // the scan stops at END. If no END appears among the first Max_Command_No lines,
            // EndPort stays 0.
            for (int LinePTR = 0; LinePTR < Max_Command_No; LinePTR++)
            {
                if (Data[LinePTR] == "START")
                {
                    BeginPort = LinePTR;
                }
                if (Data[LinePTR] == "END")
                {
                    EndPort = LinePTR;
                    break;
                }
            }

            CP = 0;

            for (int LinePTR = BeginPort; LinePTR <= EndPort; LinePTR++)
            {
                if (Data[LinePTR] == "")
                {
                    continue;
                }

                // START and END get their own slots. client_mode 0 selects start/end and any other
                // mode selects m_start/m_end, each with six zero parameters.
                if (Data[LinePTR] == "START")
                {
                    Com_Info[0, CP].No = CP;
                    if (client_mode == 0)
                    {
                        Com_Info[0, CP].Command_Name = "start";
                    }
                    else
                    {
                        Com_Info[0, CP].Command_Name = "m_start";
                    }
                    Com_Info[0, CP].Para = "0,0,0,0,0,0";
                    CP += 1;
                    continue;
                }

                if (Data[LinePTR] == "END")
                {
                    Com_Info[0, CP].No = CP;
                    if (client_mode == 0)
                    {
                        Com_Info[0, CP].Command_Name = "end";
                    }
                    else
                    {
                        Com_Info[0, CP].Command_Name = "m_end";
                    }
                    Com_Info[0, CP].Para = "0,0,0,0,0,0";
                    CP += 1;
                    continue;
                }

                string[] SplitText = Data[LinePTR].Split(',');

                // Codes 88, 89, 68 and 69 take no slot. The second pass skips the same lines, so
                // its running number matches CP for every command.
                if (SplitText[0] == "88" || SplitText[0] == "89" || SplitText[0] == "68" || SplitText[0] == "69")
                {
                    continue;
                }

                Com_Info[0, CP].No = CP;
                Com_Info[0, CP].Command_Name = Get_ComName(SplitText[0]);
                // Para keeps the six values that follow the code, rejoined with commas.
                Com_Info[0, CP].Para = SplitText[1] + "," + SplitText[2] + "," + SplitText[3] + "," + SplitText[4] + "," + SplitText[5] + "," + SplitText[6];
                CP += 1;
            }

            // Second pass: builds LIST1 as a token stream. A plain command becomes its slot
            // number, codes 84 and 64 become "if,<slot>", and 88 and 89 become "else" and "endif".
            // 68 and 69 get no slot, as in the first pass. Every later layout step reads only
            // these tokens.
            ON = 0;

            // START and END lines count as plain commands in this pass, so they also consume a
            // slot number.
            for (int LinePTR = BeginPort; LinePTR <= EndPort; LinePTR++)
            {
                string[] SplitText = Data[LinePTR].Split(',');
                if (SplitText[0] == "" || SplitText[0] == "68" || SplitText[0] == "69")
                {
                    continue;
                }

                if (SplitText[0] == "88")
                {
                    LIST1.Add("else");
                    continue;
                }

                if (SplitText[0] == "89")
                {
                    LIST1.Add("endif");
                    continue;
                }

                if (SplitText[0] != "84" && SplitText[0] != "64")
                {
                    LIST1.Add(ON.ToString());
                    ON += 1;
                    continue;
                }

                LIST1.Add("if" + "," + ON.ToString());
                ON += 1;
            }

            // Column layout: x starts at 50, each else moves the column 150 to the right, and each
            // endif moves it back. The then branch sits at 50, the else branch at 200, and code
            // after the endif returns to 50. Each nested else branch adds another 150.
            OUTPUT = 50;
            Will1 = 0;

            for (int LinePTR = 0; LinePTR < LIST1.Count; LinePTR++)
            {
                if (LIST1[LinePTR] == "else")
                {
                    OUTPUT += 150;
                    continue;
                }

                if (LIST1[LinePTR] == "endif")
                {
                    OUTPUT -= 150;
                    continue;
                }

                if (LIST1[LinePTR].IndexOf("if" + ",") != -1)
                {
                    string[] SplitText = LIST1[LinePTR].Split(',');
                    Will1 = int.Parse(SplitText[1]);
                }
                else
                {
                    Will1 = int.Parse(LIST1[LinePTR]);
                }
                Com_Info[0, Will1].x = OUTPUT;
            }

            // Row layout: y starts at 10, and each command is placed 80 below the previous one.
            // LIST2 collects the if slots read so far.
            ON = 10;
            Will2 = 0;

            for (int LinePTR = 0; LinePTR < LIST1.Count; LinePTR++)
            {
                // The else branch starts on the row just under the most recently read if, level
                // with the then branch. An if at y 90 whose then rows are 170 and 250 gives else
                // rows starting at 170.
                if (LIST1[LinePTR] == "else")
                {
                    ON = Com_Info[0, int.Parse(LIST2[LIST2.Count - 1])].y + 80;
                    continue;
                }

                if (LIST1[LinePTR] == "endif")
                {
                    // After an endif, layout resumes 80 below the lowest row among slots 0 up to
                    // the last placed slot, with Will2 kept as a running maximum. In the example
                    // above the rows reach 250, so the next command goes to 330.
                    for (int LinePTR2 = 0; LinePTR2 <= Will1; LinePTR2++)
                    {
                        if (Com_Info[0, LinePTR2].y > Will2)
                        {
                            Will2 = Com_Info[0, LinePTR2].y;
                        }
                    }
                    ON = Will2 + 80;
                    continue;
                }

                if (LIST1[LinePTR].IndexOf("if" + ",") != -1)
                {
                    string[] SplitText = LIST1[LinePTR].Split(',');
                    LIST2.Add(SplitText[1]);
                    Will1 = int.Parse(SplitText[1]);
                }
                else
                {
                    Will1 = int.Parse(LIST1[LinePTR]);
                }
                Com_Info[0, Will1].y = ON;
                ON += 80;
            }

            // Linking works level by level. Each pass walks LIST1 while CP2 counts open else
            // branches. Tokens at depth 0 go to WILL, the chain linked at the end of the pass.
            // Else-branch tokens and their closing endif are deferred to LIST3, which becomes
            // LIST1 for the next pass. The loop stops when a pass defers nothing.
            LIST2.Clear();

            while (true)
            {
                if (LIST1.Count == 0)
                {
                    break;
                }

                int CP2 = 0;
                int CP3 = 1;

                for (int i = 0; i < LIST1.Count; i++)
                {
                    if (LIST1[i].IndexOf("if" + ",") != -1)
                    {
                        // A depth-0 if joins the chain, and its slot is pushed onto LIST2 so that
                        // the matching else can give it a Next_No2.
                        if (CP2 == 0)
                        {
                            WILL.Add(LIST1[i]);
                            string[] SplitText = LIST1[i].Split(',');
                            LIST2.Add(SplitText[1]);
                        }
                        else
                        {
                            LIST3.Add(LIST1[i]);
                        }
                        continue;
                    }
                    if (LIST1[i] == "else")
                    {
                        // At depth 0, an else ends the then branch. The if popped from LIST2 gets
                        // its Next_No2 set to the first command after the else, and that command's
                        // Before_No is set to the if.
                        if (CP2 == 0)
                        {
                            string finIF = "";
                            int fins = LIST2.Count - 1;

                            if (LIST1[i + 1].IndexOf("if" + ",") != -1)
                            {
                                string[] SplitText = LIST1[i + 1].Split(',');
                                finIF = SplitText[1];
                            }
                            else
                            {
                                finIF = LIST1[i + 1];
                            }

                            // When the else branch is empty, the if's second arrow skips to the
                            // next command after the endif, or to FIN[0] when another endif
                            // follows. That target keeps its earlier predecessors, and the if is
                            // appended after a comma.
                            if (finIF == "endif")
                            {
                                string fin = "";
                                for (int i2 = i + 2; i2 < LIST1.Count; i2++)
                                {
                                    if (LIST1[i2] != "else" && LIST1[i2] != "endif")
                                    {
                                        if (LIST1[i2].IndexOf("if" + ",") != -1)
                                        {
                                            string[] SplitText = LIST1[i2].Split(',');
                                            fin = SplitText[1];
                                            break;
                                        }
                                        fin = LIST1[i2];
                                        break;
                                    }
                                    if (LIST1[i2] == "endif")
                                    {
                                        fin = FIN[0];
                                        break;
                                    }
                                }
                                if (fin != "")
                                {
                                    if (!string.IsNullOrEmpty(Com_Info[0, int.Parse(fin)].Before_No))
                                    {
                                        Com_Info[0, int.Parse(fin)].Before_No = Com_Info[0, int.Parse(fin)].Before_No + "," + LIST2[fins];
                                    }
                                    else
                                    {
                                        Com_Info[0, int.Parse(fin)].Before_No = LIST2[fins];
                                    }
                                }
                                Com_Info[0, int.Parse(LIST2[fins])].Next_No2 = fin;
                            }
                            else
                            {
                                Com_Info[0, int.Parse(finIF)].Before_No = LIST2[fins];
                                Com_Info[0, int.Parse(LIST2[fins])].Next_No2 = finIF;
                            }

                            LIST2.RemoveAt(fins);
                        }
                        else
                        {
                            LIST3.Add(LIST1[i]);
                        }
                        // CP2 rises for every else, so every token up to the matching endif is
                        // deferred.
                        CP2 += 1;
                        continue;
                    }
                    if (LIST1[i] == "endif")
                    {
                        if (CP2 == 0)
                        {
                            string finData = "";
                            // In a later pass, a depth-0 endif closes a deferred else branch. The
                            // last chained token gets its Next_No set to FIN[0], the join point,
                            // and is appended to that slot's Before_No. The endif is then added to
                            // WILL so the chain does not continue across it. This is skipped when
                            // the token before the endif is an else or nothing is chained yet.
                            if (WILL.Count != 0 && LIST1[i - 1] != "else")
                            {
                                if (WILL[WILL.Count - 1].IndexOf("if" + ",") != -1)
                                {
                                    string[] SplitText = WILL[WILL.Count - 1].Split(',');
                                    finData = SplitText[1];
                                }
                                else
                                {
                                    finData = WILL[WILL.Count - 1];
                                }
                                Com_Info[0, int.Parse(FIN[0])].Before_No += "," + finData;
                                Com_Info[0, int.Parse(finData)].Next_No = FIN[0];
                                WILL.Add(LIST1[i]);
                                FIN.RemoveAt(0);
                            }
                        }
                        else
                        {
                            // Returning to depth 0 records the join point in FIN: either the
                            // command after the endif, or FIN[0] again when another endif follows.
                            // When an else follows instead, nothing is recorded but CP3 grows, and
                            // the next plain join point is then added CP3 times.
                            LIST3.Add(LIST1[i]);
                            CP2 -= 1;
                            if (CP2 == 0)
                            {
                                if (LIST1[i + 1].IndexOf("if" + ",") != -1)
                                {
                                    string[] SplitText = LIST1[i + 1].Split(',');
                                    FIN.Add(SplitText[1]);
                                }
                                else
                                {
                                    if (LIST1[i + 1] == "endif")
                                    {
                                        FIN.Add(FIN[0]);
                                    }
                                    else if (LIST1[i + 1] == "else")
                                    {
                                        CP3 += 1;
                                    }
                                    else
                                    {
                                        for (int j = 0; j < CP3; j++)
                                        {
                                            FIN.Add(LIST1[i + 1]);
                                        }
                                    }
                                }
                            }
                        }
                        continue;
                    }
                    if (CP2 == 0)
                    {
                        WILL.Add(LIST1[i]);
                    }
                    else
                    {
                        LIST3.Add(LIST1[i]);
                    }
                }

                string will3 = "";
                string will4 = "";

                // Consecutive WILL entries are linked through Next_No and Before_No, and an endif
                // entry on either side breaks the pair. For example, WILL '2','if,3','4','5','9'
                // links 2→3, 3→4, 4→5 and 5→9, so the then branch falls through to 9 on Next_No.
                // Before_No is assigned here, not appended; for a non-empty else branch, the join
                // point's second predecessor is appended in the next pass.
                for (int LINE = 0; LINE < WILL.Count - 1; LINE++)
                {
                    if (WILL[LINE].IndexOf("if" + ",") != -1)
                    {
                        string[] SplitText = WILL[LINE].Split(',');
                        will3 = SplitText[1];
                    }
                    else
                    {
                        if (WILL[LINE] == "endif")
                        {
                            will3 = "";
                        }
                        else
                        {
                            will3 = WILL[LINE];
                        }
                    }
                    if (WILL[LINE + 1].IndexOf("if" + ",") != -1)
                    {
                        string[] SplitText = WILL[LINE + 1].Split(',');
                        will4 = SplitText[1];
                    }
                    else
                    {
                        if (WILL[LINE + 1] == "endif")
                        {
                            will4 = "";
                        }
                        else
                        {
                            will4 = WILL[LINE + 1];
                        }
                    }
                    if (will3 != "" && will4 != "")
                    {
                        Com_Info[0, int.Parse(will3)].Next_No = will4;
                        Com_Info[0, int.Parse(will4)].Before_No = will3;
                    }
                }

                // The deferred tokens become the next pass's input. WILL starts empty on each
                // pass, while LIST2 and FIN carry over.
                LIST1.Clear();
                WILL.Clear();

                for (int w = 0; w < LIST3.Count; w++)
                {
                    LIST1.Add(LIST3[w]);
                }
                LIST3.Clear();
            }

            // After loading, the view scrolls back to the top-left, the drop images are rebuilt
            // and the selection is cleared before repainting.
            panel1.AutoScrollPosition = new System.Drawing.Point(0, 0);
            Drop_Image_Create();
            Click_No.Clear();
            Re_Paint();
        }

        /// <summary>
        /// Returns the position of a slot number in Copy_List, or -1 if that slot was not copied.
        /// Paste uses the result as an index into No_List, and the first match wins.
        /// </summary>
        private int Get_Next_No(string No)
        {
            for (int i = 0; i < Copy_List.Count; i++)
            {
                if (No == Copy_List[i])
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
