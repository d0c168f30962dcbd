/*
 * Edits blocks of the current routine in the flow editor and queues received network messages for
 * a background worker. Blocks live in Com_Info[routine, slot], and the selection Click_No and the
 * copy list Copy_List hold slot numbers as strings. Every edit pushes a text record "type=payload"
 * onto Undo_List, where the payload is blocks joined by "/", each as
 * "No-Command_Name-x-y-Before_No-Next_No-Next_No2-Para". Undo pops a record, applies it and pushes
 * the state it replaced onto Repair_List; redo does the reverse. A received message is queued
 * under a lock on Log_process, and LongTask posts DoActionCommand back to the UI thread while
 * entries remain.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;//Listを使用時必要
using HidSharp;//USB HIDを使用時必要
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MILANOR
{
    public partial class NetServer : Form
    {
        //////////////////////////////////////////////////////////左揃えクリック
        private void 左揃えToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            // old_data holds one block in the record format; new_dat joins the blocks with "/"
            // into the undo payload.
            string old_data = "", new_dat = "";
            // With nothing selected there is nothing to align, and no empty record is left for
            // undo.
            if (Click_No.Count == 0) return;
            for (int k = 0; k < Click_No.Count; k++)
            {
                int no = int.Parse(Click_No[k]);
                old_data = Com_Info[Access_Routine, no].No + "-" + Com_Info[Access_Routine, no].Command_Name + "-" + Com_Info[Access_Routine, no].x + "-" + Com_Info[Access_Routine, no].y + "-" + Com_Info[Access_Routine, no].Before_No + "-" + Com_Info[Access_Routine, no].Next_No + "-" + Com_Info[Access_Routine, no].Next_No2 + "-" + Com_Info[Access_Routine, no].Para;

                if (new_dat == "")
                {
                    new_dat = old_data;
                }
                else
                {
                    new_dat = new_dat + "/" + old_data;
                }
            }
            // The type 6 record holds the blocks as they were before the move; undo writes all
            // their fields back, x and y included.
            Undo_List.Add("6=" + new_dat);
            UndoList_Adjust();
            // Drop_Image_Dispose here and Drop_Image_Create at the end bracket the change, as
            // every edit in this file does.
            Drop_Image_Dispose();

            // The bounds are taken over block centres, not left or top edges, so blocks of
            // different sizes line up by their middles.
            int min_x = 0, max_x = 0, min_y = 0, max_y = 0;
            for (int k = 0; k < Click_No.Count; k++)
            {
                int no = int.Parse(Click_No[k]);
                graphic_width = Get_graphic_Width(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                graphic_height = Get_graphic_Height(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                // The centre is the left edge plus half the drawn width, rounded; e.g. x 40 and
                // width 60 give 40 + floor(30 + 0.5) = 70.
                int center_x = Com_Info[Access_Routine, no].x + (int)Math.Floor(graphic_width / 2 + 0.5);
                int center_y = Com_Info[Access_Routine, no].y + (int)Math.Floor(graphic_height / 2 + 0.5);

                // The bounds start from the first block, so a 0 start value never acts as a false
                // minimum.
                if (k == 0)
                {
                    min_x = center_x;
                    max_x = center_x;
                    min_y = center_y;
                    max_y = center_y;
                }
                else
                {
                    if (center_x < min_x)
                    {
                        min_x = center_x;
                    }
                    if (center_x > max_x)
                    {
                        max_x = center_x;
                    }
                    if (center_y < min_y)
                    {
                        min_y = center_y;
                    }
                    if (center_y > max_y)
                    {
                        max_y = center_y;
                    }
                }
            }

            // One handler serves all the align menu items and the sender's Name picks the mode;
            // any name not tested below falls to the last branch, vertical equal spacing.
            string name = (sender as ToolStripMenuItem).Name;

            if (name == "左揃えToolStripMenuItem" || name == "中央揃えToolStripMenuItem" || name == "右揃えToolStripMenuItem")
            {
                int target_x;
                if (name == "左揃えToolStripMenuItem")
                {
                    target_x = min_x;
                }
                else if (name == "中央揃えToolStripMenuItem")
                {
                    // The target is the midpoint of the centre range; e.g. centres 40 and 200 give
                    // 40 + floor(80 + 0.5) = 120.
                    target_x = min_x + (int)Math.Floor((max_x - min_x) / 2 + 0.5);
                }
                else
                {
                    target_x = max_x;
                }

                for (int k = 0; k < Click_No.Count; k++)
                {
                    int no = int.Parse(Click_No[k]);
                    graphic_width = Get_graphic_Width(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                    // Each block shifts so that its own centre sits on target_x; a result below 0
                    // is clamped to 0, and that block's centre then lies off the line.
                    int new_x = target_x - (int)Math.Floor(graphic_width / 2 + 0.5);
                    Com_Info[Access_Routine, no].x = new_x < 0 ? 0 : new_x;
                }
            }
            else if (name == "均等揃えToolStripMenuItem1")
            {
                // Spacing needs at least three blocks; with two or fewer nothing moves, and the
                // type 6 record pushed above restores the same positions.
                if (Click_No.Count > 2)
                {
                    // This is the gap between consecutive centres; e.g. centres 10, 50 and 200
                    // give (200 - 10) / 2 = 95, so they become 10, 105 and 200. When the division
                    // rounds, the last block may end a little off max_x.
                    int step_x = (int)Math.Floor((max_x - min_x) / (Click_No.Count - 1) + 0.5);
                    List<string> sorted = new List<string>();
                    for (int k = 0; k < Click_No.Count; k++)
                    {
                        int no = int.Parse(Click_No[k]);
                        graphic_width = Get_graphic_Width(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                        // Centres are padded to four digits so that the string sort below gives
                        // numeric order, e.g. "0050" before "0200", while they stay within 0 to
                        // 9999.
                        sorted.Add((Com_Info[Access_Routine, no].x + (int)Math.Floor(graphic_width / 2 + 0.5)).ToString("D4"));
                    }
                    sorted.Sort();

                    // For each sorted rank m, the first selected block whose current centre
                    // matches that string moves to rank m; break stops one rank from moving two
                    // blocks.
                    for (int m = 0; m < sorted.Count; m++)
                    {
                        for (int k = 0; k < Click_No.Count; k++)
                        {
                            int no = int.Parse(Click_No[k]);
                            graphic_width = Get_graphic_Width(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                            if (sorted[m] == (Com_Info[Access_Routine, no].x + (int)Math.Floor(graphic_width / 2 + 0.5)).ToString("D4"))
                            {
                                // Unlike the plain alignments, this position is not clamped at 0.
                                Com_Info[Access_Routine, no].x = min_x - (int)Math.Floor(graphic_width / 2 + 0.5) + step_x * m;
                                break;
                            }
                        }
                    }
                }
            }
            else if (name == "上揃えToolStripMenuItem" || name == "中央揃えToolStripMenuItem1" || name == "下揃えToolStripMenuItem")
            {
                int target_y;
                if (name == "上揃えToolStripMenuItem")
                {
                    target_y = min_y;
                }
                else if (name == "中央揃えToolStripMenuItem1")
                {
                    target_y = min_y + (int)Math.Floor((max_y - min_y) / 2 + 0.5);
                }
                else
                {
                    target_y = max_y;
                }

                for (int k = 0; k < Click_No.Count; k++)
                {
                    int no = int.Parse(Click_No[k]);
                    graphic_height = Get_graphic_Height(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                    // Same as the horizontal case: the own centre goes onto target_y, clamped at
                    // 0.
                    int new_y = target_y - (int)Math.Floor(graphic_height / 2 + 0.5);
                    Com_Info[Access_Routine, no].y = new_y < 0 ? 0 : new_y;
                }
            }
            else
            {
                // Vertical equal spacing mirrors the horizontal branch, using y and heights, again
                // only for more than two blocks.
                if (Click_No.Count > 2)
                {
                    int step_y = (int)Math.Floor((max_y - min_y) / (Click_No.Count - 1) + 0.5);
                    List<string> sorted = new List<string>();
                    for (int k = 0; k < Click_No.Count; k++)
                    {
                        int no = int.Parse(Click_No[k]);
                        graphic_height = Get_graphic_Height(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                        sorted.Add((Com_Info[Access_Routine, no].y + (int)Math.Floor(graphic_height / 2 + 0.5)).ToString("D4"));
                    }
                    sorted.Sort();

                    for (int m = 0; m < sorted.Count; m++)
                    {
                        for (int k = 0; k < Click_No.Count; k++)
                        {
                            int no = int.Parse(Click_No[k]);
                            graphic_height = Get_graphic_Height(Com_Info[Access_Routine, no].Command_Name, Com_Info[Access_Routine, no].Para);
                            if (sorted[m] == (Com_Info[Access_Routine, no].y + (int)Math.Floor(graphic_height / 2 + 0.5)).ToString("D4"))
                            {
                                Com_Info[Access_Routine, no].y = min_y - (int)Math.Floor(graphic_height / 2 + 0.5) + step_y * m;
                                break;
                            }
                        }
                    }
                }
            }

            // Access_Image_No is a shared field that paste also sets; when it is not -1 the
            // selection is dropped after the move, otherwise the blocks stay selected.
            if (Access_Image_No != -1)
            {
                Click_No.Clear();
            }
            // The images are rebuilt and the form repainted so the blocks show at their new
            // places.
            Drop_Image_Create();
            Re_Paint();
        }

        //////////////////////////////////////////////////////////コピー
        private void コピーToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            // Copy stores only slot numbers, not block data.
            if (Click_No.Count == 0)
            {
                MessageBox.Show("コピーする命令がありません。", "警告", MessageBoxButtons.OK);
            }
            else
            {
                // Blocks are read from Com_Info at paste time, so the source routine must still
                // hold them, and any edits made to them after copying show in what is pasted.
                Copy_SubRoutine_No = Access_Routine;
                // A separate list is made so that later changes to Click_No leave the copy
                // untouched.
                Copy_List = new List<string>(Click_No);
            }
        }

        //////////////////////////////////////////////////////////貼り付け
        private void 貼り付けToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            if (Copy_List.Count == 0)
            {
                MessageBox.Show("貼り付けする命令がありません。", "警告", MessageBoxButtons.OK);
            }
            else
            {
                // The whole paste is refused before any slot is taken if a copied block is a start
                // or m_start command.
                foreach (string src_no in Copy_List)
                {
                    string command_name = Com_Info[Copy_SubRoutine_No, int.Parse(src_no)].Command_Name;
                    if (command_name == "start" || command_name == "m_start")
                    {
                        MessageBox.Show("開始命令が含まれている為コピー出来ません。", "警告", MessageBoxButtons.OK);
                        return;
                    }
                }

                List<string> pasted_No = new List<string>();
                for (int k = 0; k < Copy_List.Count; k++)
                {
                    // Get_Image_No gives the slot number for the new block, or -1 once
                    // Max_Command_No is reached; the result stays in the shared Access_Image_No
                    // field.
                    Access_Image_No = Get_Image_No();
                    if (Access_Image_No == -1)
                    {
                        // Blocks already placed in this loop are taken away again when the limit
                        // is reached, so nothing is pasted (they would have no undo record).
                        foreach (string placed in pasted_No) Com_Info[Access_Routine, int.Parse(placed)] = new Command_Info();
                        MessageBox.Show("配置できる命令数は" + Max_Command_No + "個までです。これ以上命令を追加できません。", "警告", MessageBoxButtons.OK);
                        return;
                    }
                    int src = int.Parse(Copy_List[k]);
                    Com_Info[Access_Routine, Access_Image_No].No = Access_Image_No;
                    Com_Info[Access_Routine, Access_Image_No].Command_Name = Com_Info[Copy_SubRoutine_No, src].Command_Name;
                    // Each copy lands 100 right and 50 down from its source, so it is not placed
                    // exactly on the original. Links are not copied here; only links within the
                    // copied set are rebuilt below.
                    Com_Info[Access_Routine, Access_Image_No].x = Com_Info[Copy_SubRoutine_No, src].x + 100;
                    Com_Info[Access_Routine, Access_Image_No].y = Com_Info[Copy_SubRoutine_No, src].y + 50;
                    Com_Info[Access_Routine, Access_Image_No].Para = Com_Info[Copy_SubRoutine_No, src].Para;
                    // pasted_No[k] is the new slot for Copy_List[k]; the relinking below depends
                    // on the two lists sharing indices.
                    pasted_No.Add(Access_Image_No.ToString());
                }

                string old_data = "", new_dat = "";
                for (int k = 0; k < Copy_List.Count; k++)
                {
                    int src = int.Parse(Copy_List[k]);
                    int dst = int.Parse(pasted_No[k]);

                    // A link is translated through the shared index; e.g. Copy_List ["3","5"],
                    // pasted_No ["12","13"] and block 3 with Next_No "5": Get_Next_No gives 1, so
                    // slot 12 gets Next_No "13" and slot 13 gets Before_No "12". A link to a block
                    // outside the copied set gives -1 and stays unset.
                    if (!string.IsNullOrEmpty(Com_Info[Copy_SubRoutine_No, src].Next_No))
                    {
                        int next = Get_Next_No(Com_Info[Copy_SubRoutine_No, src].Next_No);
                        if (next != -1)
                        {
                            Com_Info[Access_Routine, dst].Next_No = pasted_No[next];
                            Com_Info[Access_Routine, int.Parse(pasted_No[next])].Before_No = pasted_No[k];
                        }
                    }
                    if (!string.IsNullOrEmpty(Com_Info[Copy_SubRoutine_No, src].Next_No2))
                    {
                        // The second branch is relinked the same way, but no Before_No is written
                        // for its target.
                        int next2 = Get_Next_No(Com_Info[Copy_SubRoutine_No, src].Next_No2);
                        if (next2 != -1)
                        {
                            Com_Info[Access_Routine, dst].Next_No2 = pasted_No[next2];
                        }
                    }

                    // The record is taken after this block's own links are set; as the type 7
                    // payload it lets undo empty these slots and redo fill them again.
                    old_data = Com_Info[Access_Routine, dst].No + "-" + Com_Info[Access_Routine, dst].Command_Name + "-" + Com_Info[Access_Routine, dst].x + "-" + Com_Info[Access_Routine, dst].y + "-" + Com_Info[Access_Routine, dst].Before_No + "-" + Com_Info[Access_Routine, dst].Next_No + "-" + Com_Info[Access_Routine, dst].Next_No2 + "-" + Com_Info[Access_Routine, dst].Para;

                    if (new_dat == "")
                    {
                        new_dat = old_data;
                    }
                    else
                    {
                        new_dat = new_dat + "/" + old_data;
                    }
                }
                Undo_List.Add("7=" + new_dat);
                UndoList_Adjust();
                // The pasted blocks are not left selected.
                Click_No.Clear();
                Drop_Image_Dispose();
                Drop_Image_Create();
                Re_Paint();
            }
        }
        //////////////////////////////////////////////////////////リスト内検索
        /// <summary>
        /// リスト内検索
        /// </summary>
        private int Get_Next_No(string No)
        {
            // A linear search by exact string match, so "5" and "05" differ; the result is the
            // position in Copy_List, which is also the position in pasted_No, or -1 when the
            // number is absent.
            for (int i = 0; i < Copy_List.Count; i++)
            {
                if (No == Copy_List[i])
                {
                    return i;
                }
            }

            return -1;
        }
        //////////////////////////////////////////////////////////元に戻す
        private void 元に戻すToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            // Nothing happens when the list is empty or holds only the "20=0" entry. That entry is
            // never undone itself; when it is on top it is dropped first, so the record beneath it
            // is undone.
            if (Undo_List.Count == 0 || (Undo_List.Count == 1 && Undo_List[0] == "20=0"))
            {

            }
            else
            {
                if (Undo_List[Undo_List.Count - 1] == "20=0")
                {
                    Undo_List.RemoveAt(Undo_List.Count - 1);
                }

                string Str = Undo_List[Undo_List.Count - 1];

                // The record format is "type=payload". Type 10 carries a routine number instead of
                // block data. Only the first "=" splits, because Para may itself hold "=".
                string[] Str_Word = Str.Split(new char[] { '=' }, 2);
                string st = Str_Word[0];
                string Str_Word1 = Str_Word[1];
                Drop_Image_Dispose();
                // The selection is cleared because the slots it names may be emptied or changed.
                Click_No.Clear();
                string old_data = "", new_dat = "";

                {

                    // Every other type carries a list of blocks, separated by "/", with eight "-"
                    // fields each. Only a "/" that starts the next block ("No-Name-x-y-") splits,
                    // because Para may itself hold "/" (a group of addresses, a file path).
                    if (st != "10")
                    {
                        // The split happens only before a block start; e.g.
                        // "4-move-10-20-3-5--a/b/6-end-0-0-4---" splits only before "6-", so Para
                        // keeps "a/b".
                        string[] Str_Word2 = System.Text.RegularExpressions.Regex.Split(Str_Word1, "/(?=[0-9]+-[^-/]*-[0-9]+-[0-9]+-)");

                        foreach (string str_word2 in Str_Word2)
                        {
                            string[] Str_Word3 = str_word2.Split('-');
                            // A Para that contains "-" splits into extra pieces, so pieces 7
                            // onward are joined again; e.g. "...-5--a-b" gives nine pieces and
                            // Para "a-b".
                            if (Str_Word3.Length > 8)
                            {
                                string para = "";
                                for (int j = 7; j < Str_Word3.Length; j++)
                                {
                                    para = para + Str_Word3[j];
                                    if (j != Str_Word3.Length - 1)
                                    {
                                        para = para + "-";
                                    }
                                }
                                Str_Word3[7] = para;
                            }
                            // The current state is saved before it is overwritten, and it uses the
                            // slot number from the record instead of the No field, so an emptied
                            // slot (No 0) still names its own slot in the redo record.
                            old_data = Str_Word3[0] + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].x + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].y + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Before_No + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Para;

                            if (new_dat == "")
                            {
                                new_dat = old_data;
                            }
                            else
                            {
                                new_dat = old_data + "/" + new_dat;
                            }

                            // Types 1 and 7 name blocks to remove: the slot is reset to No 0 with
                            // all its fields null.
                            if (st == "1" || st == "7" )
                            {
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].No = 0;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Command_Name = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].x = 0;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].y = 0;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Before_No = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No2 = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Para = null;
                            }
                            else
                            {
                                // Any other type puts the recorded values back, links and Para
                                // included.
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].No = int.Parse(Str_Word3[0]);
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Command_Name = Str_Word3[1];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].x = int.Parse(Str_Word3[2]);
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].y = int.Parse(Str_Word3[3]);
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Before_No = Str_Word3[4];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No = Str_Word3[5];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No2 = Str_Word3[6];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Para = Str_Word3[7];
                            }

                        }

                        // For 1 and 7 the original record is reused for redo, because it
                        // already holds the block data that redo needs. Other types (2 too) store the
                        // state that was just replaced, in reverse order, so that a slot recorded
                        // twice ends at its first state.
                        if (st == "1" || st == "7")
                        {
                            Repair_List.Add(Str);
                        }
                        else
                        {
                            Repair_List.Add(st + "=" + new_dat);
                        }
                        
                    }
                    else
                    {
                        // Undoing a routine switch saves the routine being left, so that redo can
                        // return to it, and then shows the recorded routine.
                        Repair_List.Add(st + "=" + Access_Routine);
                        Access_Routine = int.Parse(Str_Word1);
                    }

               
                }
                // The record is removed only after it has been applied and its redo record pushed.
                Undo_List.RemoveAt(Undo_List.Count - 1);
                Drop_Image_Create();
                Re_Paint();
            }
        }

        //////////////////////////////////////////////////////////やり直す
        private void やり直すToolStripMenuItem_Click(System.Object sender, System.EventArgs e)
        {
            // An empty redo list does nothing.
            if (Repair_List.Count == 0)
            {

            }
            else
            {
                string Str = Repair_List[Repair_List.Count - 1];
                // Redo uses the same record format and splitting as undo.
                string[] Str_Word = Str.Split(new char[] { '=' }, 2);
                string st = Str_Word[0];
                string Str_Word1 = Str_Word[1];
                Drop_Image_Dispose();
                Click_No.Clear();
                string old_data = "", new_dat = "";

                {

                    if (st != "10")
                    {
                        string[] Str_Word2 = System.Text.RegularExpressions.Regex.Split(Str_Word1, "/(?=[0-9]+-[^-/]*-[0-9]+-[0-9]+-)");

                        foreach (string str_word2 in Str_Word2)
                        {
                            string[] Str_Word3 = str_word2.Split('-');
                            if (Str_Word3.Length > 8)
                            {
                                string para = "";
                                for (int j = 7; j < Str_Word3.Length; j++)
                                {
                                    para = para + Str_Word3[j];
                                    if (j != Str_Word3.Length - 1)
                                    {
                                        para = para + "-";
                                    }
                                }
                                Str_Word3[7] = para;
                            }
                            // The state about to be replaced is saved, newest first, for the undo
                            // record.
                            old_data = Com_Info[Access_Routine, int.Parse(Str_Word3[0])].No + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].x + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].y + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Before_No + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Para;

                            if (new_dat == "")
                            {
                                new_dat = old_data;
                            }
                            else
                            {
                                new_dat = old_data + "/" + new_dat;
                            }

                            // Slots recorded empty (a delete undone) are emptied again; the others,
                            // the neighbours of a delete too, are rewritten from the record.
                            if (Str_Word3[1] == "")
                            {
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].No = 0;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Command_Name = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].x = 0;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].y = 0;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Before_No = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No2 = null;
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Para = null;
                            }
                            else
                            {
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].No = int.Parse(Str_Word3[0]);
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Command_Name = Str_Word3[1];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].x = int.Parse(Str_Word3[2]);
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].y = int.Parse(Str_Word3[3]);
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Before_No = Str_Word3[4];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No = Str_Word3[5];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Next_No2 = Str_Word3[6];
                                Com_Info[Access_Routine, int.Parse(Str_Word3[0])].Para = Str_Word3[7];
                            }

                        }

                        // For 1 and 7 the same record goes back onto the undo list, keeping
                        // undo and redo symmetric; other types push the state they replaced
                        // (in reverse order, as undo does).
                        if (st == "1" || st == "7")
                        {
                            Undo_List.Add(Str);
                        }
                        else
                        {
                            Undo_List.Add(st + "=" + new_dat);
                        }

                    }
                    else
                    {
                        // Redoing a routine switch saves the routine being left, then moves to the
                        // recorded one, as undo does.
                        Undo_List.Add(st + "=" + Access_Routine);
                        Access_Routine = int.Parse(Str_Word1);
                    }


                }
                // The used entry is removed, so the next redo takes the next older one.
                Repair_List.RemoveAt(Repair_List.Count - 1);
                Drop_Image_Create();
                Re_Paint();
            }
        }

        /// <summary>
        /// Each received message comes through here. A call from another thread is re-run on the UI
        /// thread with Invoke, which waits for that run to finish, so the rest of the method always
        /// runs on the UI thread.
        /// </summary>
        private void server_ReceivedData(string data, EndPoint ep)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new UDPSocketClient.DataEventHandler(server_ReceivedData), new object[] { data, ep });
                return;
            }

            IPEndPoint ipep = (IPEndPoint)ep;
            // A null message is ignored.
            if (data == null)
            {
                return;
            }
            // A message splits at its first two spaces into three fields, and the third keeps any
            // further spaces; e.g. "A B C D" gives "A", "B" and "C D". A message with fewer than
            // three fields is dropped.
            string[] Str_Word = data.Split(new char[] { ' ' }, 3);
            if (Str_Word.Length < 3)
            {
                return;
            }

            // 待ち行列と処理中の印は、処理スレッド（LongTask）と同じロックの中で扱う
            lock (Log_process)
            {
                // The fields are joined again with "|" for the queue, e.g. "A|B|C D".
                Log_process.Add(Str_Word[0] + "|" + Str_Word[1] + "|" + Str_Word[2]);
                // Log_process_Count is the worker's signal that there is queued work to hand off.
                Log_process_Count = Log_process.Count;
                // Only one worker runs at a time. LongTask clears thread_bool under this lock when
                // it finds nothing left, so the next message starts a new worker.
                if(thread_bool == false)
                {
                    thread_bool = true;
                    System.Threading.Thread newThread = new System.Threading.Thread(new System.Threading.ThreadStart(LongTask));
                    // A background thread does not keep the process alive once the foreground
                    // threads have ended.
                    newThread.IsBackground = true;
                    newThread.Start();
                }
            }
        }
        /// <summary>
        /// Resets the transfer fields to empty, zero or false, shows the idle status text and
        /// enables button1 again. It sets control properties, so it must run on the UI thread.
        /// </summary>
        private void End_Action()
        {
            
            HostPassSt = "";
            PictureDataSize = 0;
            picturemode = false;
            picture_IP = "";
            savefilepath = "";
            savelogSt = "";
            canceled = false;
            Statuslabel.Text = "待機中";
            button1.Enabled = true;
        }
        /// <summary>
        /// Worker thread started by server_ReceivedData; thread_bool is true while it runs.
        /// </summary>
        private void LongTask()
        {

            //処理

            try
            {
                // Loops while queued entries remain. It exits as soon as Log_process_Count is 0 and
                // Log_Pool had nothing to add; that is decided under the receive lock.
                while (true)
                {
                    // BeginInvoke posts DoActionCommand to the UI thread without waiting. A new
                    // call is posted about every 100 ms while work remains; once the form has closed
                    // (NetServer_FormClosed empties the queue under this lock) nothing is posted and the loop ends.
                    lock (Log_process) if (Log_process_Count > 0) this.BeginInvoke(new DoActionCommandDelegate(DoActionCommand));
                    // The inner loop makes one pass per outer pass: a 100 ms pause, then the
                    // empty-queue check.
                    for (int i = 0; i < 1; ++i)
                    {
                        System.Threading.Thread.Sleep(100);

                        // When the count reaches 0, entries held in Log_Pool are moved into
                        // Log_process and the count is refreshed. If the pool was empty, the
                        // worker ends.
                        if (Log_process_Count == 0)
                        {
                            // 受信（UIスレッド）と同じロックの中で移し、何も無ければ印を下ろして終わる
                            lock (Log_process)
                            {
                                // Log_Pool is emptied completely under the lock, so each held
                                // entry moves into Log_process once.
                                foreach (string str in Log_Pool)
                                {
                                    Log_process.Add(str);
                                }
                                Log_Pool.Clear();
                                Log_process_Count = Log_process.Count;
                                if (Log_process_Count == 0)
                                {
                                    thread_bool = false;
                                    return;
                                }
                            }
                            i = 1;
                        }

                    }
                }
            }
            catch
            {
                // An exception also clears the flag, so a later message can still start a new
                // worker.
                thread_bool = false;
                // throw; rethrows the same exception, with its stack trace, after the flag is
                // cleared.
                throw;
            }


        }
    }
}
