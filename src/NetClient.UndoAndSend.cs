/*
 * Undo and redo for the command-flow editor, plus the send and receive buttons and the UDP message
 * senders of the NetClient form. Undo and redo move string entries between Undo_List and
 * Repair_List, rewriting slots of the two-dimensional Com_Info table indexed by routine and slot
 * number, then rebuild the drop images and repaint both panels. Each entry reads "select=payload",
 * where select "10" records a routine switch and any other select records slot snapshots. Sending
 * validates the program and inputs, resets per-send state, builds the payload in tempst and calls
 * Program_Play; End_Action restores that state afterwards.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Net;
using System.IO;

namespace MILANOR
{
    #region UDPServerModule
    public partial class NetClient : Form
    {
        /// <summary>
        /// One slot of a command flow, stored in Com_Info[routine, slot]. Undo and redo read and
        /// write every field except Select and Image.
        /// </summary>
        struct Command_Info
        {
            /// <summary>
            /// Slot number when filled; undo and redo set it to the slot index and reset it to 0
            /// when they clear the slot.
            /// </summary>
            public int No;
            public string Command_Name;
            public int x;
            public int y;
            public string Para;
            /// <summary>
            /// Links to neighbouring slots, kept as strings and serialised as-is in undo entries.
            /// </summary>
            public string Before_No;
            public string Next_No;
            public string Next_No2;
            public bool Select;
            public Bitmap Image;
        }

        /// <summary>
        /// Pops the newest Undo_List entry, applies it to Com_Info and pushes the matching redo
        /// entry onto Repair_List. A "20=0" entry marks the bottom of the list and is never
        /// applied.
        /// </summary>
        private void 元に戻すToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Nothing to undo when the list is empty or holds only the bottom marker.
            if (Undo_List.Count == 0 || (Undo_List.Count == 1 && Undo_List[0] == "20=0"))
            { }
            else
            {
                // A marker on top with real entries beneath is discarded, and the entry below it
                // is undone in this same call.
                if (Undo_List[Undo_List.Count - 1] == "20=0") { Undo_List.RemoveAt(Undo_List.Count - 1); }

                string wind = Undo_List[Undo_List.Count - 1];
                // The payload holds commands split by '/', each with '-' separated fields:
                // routine, slot, name, x, y, Before_No, Next_No, Next_No2, Para.
                string[] tugi_wind = wind.Split('=');
                string select = tugi_wind[0];
                string commandid = tugi_wind[1];

                Drop_Image_Dispose();
                Click_No.Clear();
                string Com_Info_Element = "";
                string Com_Info_Sum = "";
                // Select "10" has a routine number as its payload instead of slot data, handled in
                // the else branch.
                if (select != "10")
                {
                    string[] CommandSet = commandid.Split('/');
                    foreach (string Command in CommandSet)
                    {
                        string[] Info = Command.Split('-');
                        // Para may itself contain '-', so any fields past index 8 are rejoined.
                        // For example, "0-3-Msg-10-20-2-4--a-b" splits into 10 parts and Info[8]
                        // becomes "a-b".
                        if (Info.Length > 9)
                        {
                            string tempst = "";
                            for (int i = 8; i < Info.Length; i++)
                            {
                                tempst += Info[i];
                                if (i != Info.Length - 1)
                                {
                                    tempst += "-";
                                }
                            }
                            Info[8] = tempst;
                        }
                        // Access_Routine is overwritten for each command and is not restored
                        // afterwards, so the last command's routine stays current after the undo.
                        Access_Routine = int.Parse(Info[0]);
                        // Snapshot of the slot as it is before being overwritten, in the same
                        // field layout, so the redo entry can put it back. Field 1 comes from the
                        // entry's slot index, not from the stored No.
                        Com_Info_Element = Access_Routine + "-" + Info[1] + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].x.ToString() + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].y.ToString() + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Before_No + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Next_No + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Para;
                        if (Com_Info_Sum == "")
                        {
                            Com_Info_Sum = Com_Info_Element;
                        }
                        else
                        {
                            Com_Info_Sum = Com_Info_Element + "/" + Com_Info_Sum;
                        }
                        //Com_Info
                        if (select == "1" || select == "7")
                        {
                            // Selects 1 and 7 record an added slot, so undoing them empties it.
                            Com_Info[Access_Routine, int.Parse(Info[1])].No = 0;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Command_Name = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].x = 0;
                            Com_Info[Access_Routine, int.Parse(Info[1])].y = 0;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Before_No = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No2 = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Para = null;
                        }
                        else
                        {
                            // Every other select writes back the values recorded in the entry.
                            Com_Info[Access_Routine, int.Parse(Info[1])].No = int.Parse(Info[1]);
                            Com_Info[Access_Routine, int.Parse(Info[1])].Command_Name = Info[2];
                            Com_Info[Access_Routine, int.Parse(Info[1])].x = int.Parse(Info[3]);
                            Com_Info[Access_Routine, int.Parse(Info[1])].y = int.Parse(Info[4]);
                            Com_Info[Access_Routine, int.Parse(Info[1])].Before_No = Info[5];
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No = Info[6];
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No2 = Info[7];
                            Com_Info[Access_Routine, int.Parse(Info[1])].Para = Info[8];
                        }
                    }

                    // For selects 1 and 7 the original entry is enough to replay the edit, so
                    // it is pushed unchanged. For other selects (2 too) the pre-undo snapshot is
                    // pushed so redo can restore it, in reverse order, so that a slot recorded
                    // twice ends at its first snapshot.
                    if (select == "1" || select == "7")
                    {
                        Repair_List.Add(wind);
                    }
                    else
                    {
                        Repair_List.Add(select + "=" + Com_Info_Sum);
                    }
                }
                else
                {
                    // A routine switch is undone by returning to the recorded routine; the current
                    // routine goes onto the redo list. Example: undoing "10=2" while on routine 5
                    // pushes "10=5" and selects routine 2.
                    Repair_List.Add(select + "=" + Access_Routine);
                    Access_Routine = int.Parse(commandid);
                }

                // The entry is removed only after it has been applied and its redo entry pushed.
                Undo_List.RemoveAt(Undo_List.Count - 1);

                // Drop images were disposed before Com_Info changed and are rebuilt from the new
                // table before both panels refresh.
                Drop_Image_Create();
                Re_Paint();
                DropPanel.Refresh();

                DropPanel_Recieve.Refresh();
            }

        }

        /// <summary>
        /// Mirror of the undo handler, taking from Repair_List and pushing onto Undo_List. It has
        /// no bottom marker to skip.
        /// </summary>
        private void やり直すToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Repair_List.Count == 0)
            { }
            else
            {
                string wind = Repair_List[Repair_List.Count - 1];
                string[] tugi_wind = wind.Split('=');
                string select = tugi_wind[0];
                string commandid = tugi_wind[1];

                Drop_Image_Dispose();
                Click_No.Clear();
                string Com_Info_Element = "";
                string Com_Info_Sum = "";
                if (select != "10")
                {
                    // Each command sets Access_Routine while it is parsed, so the routine being
                    // shown is saved here and restored at the end.
                    int tempAccess_Routine = Access_Routine;

                    string[] CommandSet = commandid.Split('/');
                    foreach (string Command in CommandSet)
                    {
                        string[] Info = Command.Split('-');
                        if (Info.Length > 9)
                        {
                            string tempst = "";
                            for (int i = 8; i < Info.Length; i++)
                            {
                                tempst += Info[i];
                                if (i != Info.Length - 1)
                                {
                                    tempst += "-";
                                }
                            }
                            Info[8] = tempst;
                        }
                        Access_Routine = int.Parse(Info[0]);
                        // Unlike undo, field 1 of the snapshot is the stored No, which is 0 for an
                        // empty slot.
                        Com_Info_Element = Access_Routine + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].No.ToString() + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Command_Name + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].x.ToString() + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].y.ToString() + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Before_No + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Next_No + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Next_No2 + "-" + Com_Info[Access_Routine, int.Parse(Info[1])].Para;
                        if (Com_Info_Sum == "")
                        {
                            Com_Info_Sum = Com_Info_Element;
                        }
                        else
                        {
                            Com_Info_Sum = Com_Info_Element + "/" + Com_Info_Sum;
                        }

                        // Slots recorded empty (a delete undone) are emptied again; the others,
                        // the neighbours of a delete too, get their stored values written back here.
                        if (Info[2] == "")
                        {
                            Com_Info[Access_Routine, int.Parse(Info[1])].No = 0;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Command_Name = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].x = 0;
                            Com_Info[Access_Routine, int.Parse(Info[1])].y = 0;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Before_No = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No2 = null;
                            Com_Info[Access_Routine, int.Parse(Info[1])].Para = null;
                        }
                        else
                        {
                            Com_Info[Access_Routine, int.Parse(Info[1])].No = int.Parse(Info[1]);
                            Com_Info[Access_Routine, int.Parse(Info[1])].Command_Name = Info[2];
                            Com_Info[Access_Routine, int.Parse(Info[1])].x = int.Parse(Info[3]);
                            Com_Info[Access_Routine, int.Parse(Info[1])].y = int.Parse(Info[4]);
                            Com_Info[Access_Routine, int.Parse(Info[1])].Before_No = Info[5];
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No = Info[6];
                            Com_Info[Access_Routine, int.Parse(Info[1])].Next_No2 = Info[7];
                            Com_Info[Access_Routine, int.Parse(Info[1])].Para = Info[8];
                        }
                    }

                    // This mirrors undo: selects 1 and 7 go back unchanged, and other selects
                    // push the state they replaced (in reverse order, as undo does).
                    if (select == "1" || select == "7")
                    {
                        Undo_List.Add(wind);
                    }
                    else
                    {
                        Undo_List.Add(select + "=" + Com_Info_Sum);
                    }
                    // Restores the routine that was current before the entry was replayed.
                    Access_Routine = tempAccess_Routine;

                }
                else
                {
                    // The reverse of undo: the current routine is pushed for undo and the recorded
                    // routine is selected.
                    Undo_List.Add(select + "=" + Access_Routine);
                    Access_Routine = int.Parse(commandid);
                }

                // Removed only after it has been applied, as in undo.
                Repair_List.RemoveAt(Repair_List.Count - 1);

                Drop_Image_Create();
                Re_Paint();
                DropPanel.Refresh();
                DropPanel_Recieve.Refresh();
            }
        }

        /// <summary>
        /// Shared handler for text, stamp and picture sends, and for other senders; the kind of
        /// send is chosen from the sender's runtime type and Name.
        /// </summary>
        private void sendButton_Click(object sender, EventArgs e)
        {
            // Program_Check(0) checks the send-side flow and sets BackFlowBool when some path does
            // not reach an end command; the send is refused then.
            Program_Check(0);
            if (BackFlowBool)
            {
                MessageBox.Show(this, "プログラムが終了しない可能性があります。全ての処理が終了命令になるようにプログラムして下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // An empty command list ends the send. Create_Data_List has shown the reason.
            Command_List = Create_Data_List();//コマンドリストを生成 送信側
            if (Command_List.Count == 0)
            {
                return;
            }
            // In aurora mode the clock device must be present and get_old must report true, or the
            // send stops with a message.
            if (MyConst.aurora_Mode)
            {
                if (!device.IsPresent())
                {
                    MessageBox.Show("オーロラクロック２が接続されておりません。", "エラー", MessageBoxButtons.OK);
                    return;
                }
                if (!device.get_old())
                {
                    MessageBox.Show("オーロラクロックが接続されておりません。（旧製品の可能性があります）", "エラー", MessageBoxButtons.OK);
                    return;
                }
            }
            // All four octet boxes must be non-empty; their contents are not otherwise checked
            // here.
            if (IPAddTextbox1.Text == "" || IPAddTextbox2.Text == "" || IPAddTextbox3.Text == "" || IPAddTextbox4.Text == "")
            {
                MessageBox.Show(this, "サーバーのIPアドレスが認識できません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            // In client mode 1 the buttons carry their own content checks: a stamp send needs a
            // chosen image, and a text send needs text and a hidden stamp panel.
            if (client_mode == 1)
            {//ボタンctl
                if (sender.GetType().Equals(typeof(System.Windows.Forms.Button)))
                {
                    if (((Button)sender).Name == "OKbtn_Stamp")
                    {
                        if (choiceImage.Image == null)
                        {
                            MessageBox.Show("スタンプが選択されていません。", "エラー", MessageBoxButtons.OK);
                            return;
                        }
                    }
                    else if (((Button)sender).Name == "Sendbutton")
                    {
                        if (sendTextBox.Text == "")
                        {
                            MessageBox.Show(this, "送信するメッセージがありません。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            return;
                        }
                        if (stamppanel.Visible)
                        {
                            return;
                        }
                    }
                }
            }

            // Per-send counters and text settings are reset before the program runs.
            Banticount = 0;
            repeat_start_banti = 0;
            repeat_count = 0;
            repeat_kaisu = 1;
            pass_St = "";
            font_size = "";
            font_color = "";
            ClientA_IP = IPLabel.Text;
            // The server address is joined from the four octet boxes, and the same string is used
            // as the B-side address.
            Server_IP = IPAddTextbox1.Text + "." + IPAddTextbox2.Text + "." + IPAddTextbox3.Text + "." + IPAddTextbox4.Text;
            ClientB_IP = Server_IP;
            NameSt = "";
            if (client_mode == 1)
            {

                send_Time = Get_Time();
                tempst = "";
                // A PictureBox named picturebtn sends an image. A PictureBox with any other name
                // leaves tempst empty.
                if (sender.GetType().Equals(typeof(System.Windows.Forms.PictureBox)))
                {
                    if (((PictureBox)sender).Name == "picturebtn")
                    {
                        string filenameath = "";
                        openFileDialog1.FileName = "";
                        openFileDialog1.Filter = "jpegファイル(*.jpg;*.jpeg)|*.jpg;*.jpeg";
                        if (openFileDialog1.ShowDialog() == DialogResult.OK)
                        {
                            // filesize is taken from the file as chosen, before it is shrunk.
                            filesize = 0;
                            if (MyConst.product_Mode == 1)
                            {
                                filenameath = openFileDialog1.FileName;
                            }
                            else
                            {
                                filenameath = Application.StartupPath + "/Img/Sample/0.jpg";
                            }
                            FileInfo CFile = new FileInfo(filenameath);
                            filesize = CFile.Length;
                            //縮小
                            String OriginalImg = filenameath;
                            Bitmap seizeBmp = new Bitmap(OriginalImg);
                            int Nwidth = seizeBmp.Width;
                            int Nheight = seizeBmp.Height;
                            // Images wider than 200 pixels are scaled to width 200, keeping the
                            // aspect ratio with rounding. For example, 800x600 gives a height of
                            // floor(200/800*600+0.5) = 150.
                            if (seizeBmp.Width > 200)
                            {
                                Nwidth = 200;
                                Nheight = (int)Math.Floor((200 / (double)seizeBmp.Width) * seizeBmp.Height + 0.5);
                            }
                            Bitmap smallBmp = new Bitmap(seizeBmp, Nwidth, Nheight);
                            // Colons are stripped from the timestamp so it can serve as a file
                            // name in the base folder.
                            if (send_Time.IndexOf(":") > 0)
                            {
                                savePictureName = send_Time.Replace(":", "") + ".jpg";
                            }
                            else
                            {
                                savePictureName = send_Time + ".jpg";
                            }
                            // The shrunk copy is saved and then read back, so the bytes sent are
                            // the re-encoded JPEG rather than the original file.
                            smallBmp.Save(MyFunction.Base_Folder_Name() + savePictureName, System.Drawing.Imaging.ImageFormat.Jpeg);
                            //リソースを解放する
                            smallBmp.Dispose();
                            seizeBmp.Dispose();
                            //バイナリファイルに変換　　縮小した後なので
                            FileStream cFile1 = new FileStream(MyFunction.Base_Folder_Name() + savePictureName, FileMode.Open, FileAccess.Read);
                            Byte[] wBytes = new Byte[cFile1.Length];
                            cFile1.Read(wBytes, 0, (int)cFile1.Length);
                            cFile1.Close();
                            //バイナリ値をテキストに
                            string jsonTextWork = Convert.ToBase64String(wBytes);

                            string pictureNameWork = Path.GetFileName(filenameath);
                            // Payload is the original file name, "/jpg/", then the Base64 of the
                            // shrunk image.
                            tempst = pictureNameWork + "/jpg/" + jsonTextWork;

                        }
                        else
                        {
                            return;
                        }
                    }
                }
                else if (sender.GetType().Equals(typeof(System.Windows.Forms.Button)))
                {
                    if (((Button)sender).Name == "OKbtn_Stamp")
                    {
                        if (MyConst.product_Mode == 1)
                        {
                            tempst = stampNo + ".png";
                        }
                        else
                        {
                            tempst = "0.png";
                        }
                        stamppanel.Visible = false;
                    }
                    else if (((Button)sender).Name == "Sendbutton")
                    {
                        if (MyConst.product_Mode == 1)
                        {
                            tempst = sendTextBox.Text;
                        }
                        else
                        {
                            tempst = "サンプルテキスト";
                        }
                    }
                }
                else
                {
                    // Senders that are neither a Button nor a PictureBox send the delete text.
                    tempst = "削除";
                }
            }
            else
            {
                // In client mode 0 nothing is built in tempst; the message text is cleared and the
                // send is logged instead.
                MessageSt = "";
            }
            if (client_mode == 0)
            {
                logTextBox.AppendText(Get_Time() + "　" + Server_IP + "へコマンド送信" + Environment.NewLine);
            }
            // The send button stays disabled while the program plays; End_Action enables it again.
            Sendbutton.Enabled = false;
            canceled = false;
            Program_Play();//送信
        }

        /// <summary>
        /// Checks the receive-side flow with Program_Check(1), then resets the receive display
        /// settings and builds the receive command list.
        /// </summary>
        private void recieve_btn_Click(object sender, EventArgs e)
        {
            Program_Check(1);
            if (BackFlowBool)
            {
                MessageBox.Show(this, "プログラムが終了しない可能性があります。全ての処理が終了命令になるようにプログラムして下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            this.Recieve_End_Action();
            MessagepictureBox.BackColor = Color.FromArgb(255, 224, 192);
            // An empty list means the receive program could not be built; the time label is
            // updated only on success.
            Command_RecieveList = Create_Data_List_recieve();
            if (Command_RecieveList.Count != 0)
            {
                label22.Text = Get_Time();
            }
            else
            {
                MessageBox.Show(this, "受信プログラムが正しくありません。プログラムを確認して下さい。", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Clears the password and the font and colour settings used when showing a received
        /// message.
        /// </summary>
        private void Recieve_End_Action()
        {
            pass_r = "";
            recieve_fontsize = "";
            recieve_fontcolor = "";
            recieve_dispcolor = "";
            recieve_backcolor = "";
        }

        /// <summary>
        /// Sends one "MSG host payload" line through server to the endpoint's address on MYPORT.
        /// Any exception is shown in a message box, and focus does not return to the text box.
        /// </summary>
        private void Send(System.Net.IPEndPoint client, string client_host)
        {
            try
            {
                // These hosts get a fresh comma-separated record: count, time, send marker, unread
                // marker, A address, server address, B address, name, message.
                if (client_host == "CLIENT_A" || client_host == "SIGNAL")
                {
                    msg_ForServer = _peopleCount + "," + Get_Time() + ",送信,未読," + ClientA_IP + "," + Server_IP + "," + ClientB_IP + "," + NameTextBox.Text + "," + MessageSt;
                }
                else
                {
                    // Other hosts reuse the saved log line, with field index 7 (the name field in
                    // the layout above) set to the current name.
                    msg_ForServer = MyFunction.change_Array_Data(savelogSt, ',', 7, NameTextBox.Text);
                }
                server.Send(client.Address.ToString(), this.MYPORT, "MSG " + client_host + " " + msg_ForServer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "送信に失敗しました。\n(" + ex.Message + ")", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            sendTextBox.Focus();
        }
        /// <summary>
        /// Same record as the CLIENT_A form of Send, except that field 2 takes the given mode text.
        /// </summary>
        private void Send_Delete(System.Net.IPEndPoint client, string client_host, string dateSt, string sendmMdeSt)
        {
            try
            {
                msg_ForServer = _peopleCount + "," + Get_Time() + "," + sendmMdeSt + ",未読," + ClientA_IP + "," + Server_IP + "," + ClientB_IP + "," + NameTextBox.Text + "," + MessageSt;
                server.Send(client.Address.ToString(), this.MYPORT, "MSG " + client_host + " " + msg_ForServer);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "送信に失敗しました。\n(" + ex.Message + ")", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            sendTextBox.Focus();
        }

        /// <summary>
        /// Resets the per-send state set up by the send handler, clears the message box and enables
        /// the send button again.
        /// </summary>
        private void End_Action()
        {
            pass_St = "";
            font_size = "";
            font_color = "";
            back_color = "";
            savelogSt = "";
            impo_bool = false;
            repeat_flag = false;
            repeat_kaisu = 1;
            repeat_count = 0;
            sound_No = "";
            Sendbutton.Enabled = true;
            sendTextBox.Text = "";
        }
    }
    #endregion
}
