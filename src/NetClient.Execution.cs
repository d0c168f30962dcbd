/*
 * Runs two small row-based scripts on the form. Program_Play steps through Command_List on the UI
 * thread for at most 15 seconds, sending text, stamp, picture, delete and server-command messages
 * through Send and branching on clock time, elapsed minutes, label values and flags. Incoming
 * datagrams reach server_ReceivedData, which queues them in Log_process under a lock and starts at
 * most one background LongTask worker. The worker posts DoActionCommand to the UI thread every 100
 * ms, and each call walks Command_RecieveList for the oldest entry. Both scripts store each row as
 * a code, its parameters, then the list index of the next row, and they share fields such as
 * Server_IP, ClientA_IP, MessageSt and StartTime.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Net;

namespace MILANOR
{
    public partial class NetClient : Form
    {
        //プログラム再生
        private void Program_Play()
        {
            // Runs the send script starting from whatever row Banticount already holds, because
            // this method never resets it. The loop ends in one of four ways: the 15-second limit,
            // a cancel, a 401/601 exit row, or a Cancel answer at a 642 row. Each of these goes
            // through the canvas reset after the loop, except cancel, which does its own reset and
            // returns. A 620 row with a bad address returns early. Any exception, such as a failed
            // int.Parse on a row parameter or an index past the end of Command_List, skips the
            // reset and lands in the outer catch.
            try
            {
                string rowCommand = "";
                // disp_color is cleared at the start of each run. The 401/601 exit therefore
                // colours MessagepictureBox only when no 662 row ran earlier in the same run.
                disp_color = "";
                // The start time bounds the whole run to 15 seconds. Commands 694 and 695
                // measure elapsed minutes from StartTime, as the receive side does.
                DateTime stDatetime = DateTime.Now;

                // Each pass runs exactly one row and moves Banticount to the index that row names.
                // A row that leaves Banticount unchanged runs again on the next pass. This covers
                // a one-target condition that is not yet true and a code that matches no branch.
                // Such rows act as waits, bounded only by the 15-second limit checked first.
                while (true)
                {

                    // The elapsed time includes the sleeps after each Send and any time a 642
                    // dialog stays open. For example, if a dialog is answered OK after 20 seconds,
                    // the run ends on the very next pass without running the row it jumped to.
                    if (((DateTime.Now - stDatetime).TotalSeconds) >= 15.0)
                    {
                        break;
                    }



                    // Any exception thrown while pumping messages or checking the cancel flag is
                    // swallowed, so the current row still runs on this pass.
                    try
                    {
                        // Pumping pending UI messages lets a click that sets canceled be seen
                        // here. It also runs any DoActionCommand calls the worker has posted with
                        // BeginInvoke, and those calls overwrite shared fields such as Server_IP
                        // and MessageSt in the middle of a run.
                        Application.DoEvents();

                        if (canceled == true)
                        {
                            // The cancel path does the same cleanup as a normal end: End_Action,
                            // drop the picture slices, clear the selected canvas to the lavender
                            // background, then Paint_Line. It then returns at once instead of
                            // leaving through break.
                            End_Action();

                            if (P_data != null)
                            {
                                P_data = null;
                            }

                            // Access_Routine selects which canvas is cleared: 0 is the send-side
                            // canvas and any other value is the receive-side canvas, and the
                            // panel of that canvas is refreshed.
                            if (Access_Routine == 0)
                            {
                                grfx.Clear(Color.FromArgb(230, 230, 250));
                            }
                            else
                            {
                                grfx_Recieve.Clear(Color.FromArgb(230, 230, 250));
                            }

                            Paint_Line();

                            (Access_Routine == 0 ? DropPanel : DropPanel_Recieve).Refresh();
                            return;
                        }
                    }
                    catch
                    {

                    }
                    // The current row index is passed as text before the row runs, so the call
                    // sees the row that is about to execute.
                    Draw_Com_Line_Jikko(Banticount.ToString());
                    // Command_List is flat, and each row's position is its address. For example,
                    // with ["660","24","2","401"], row 0 sets font_size to "24" and jumps to index
                    // 2, where 401 ends the run. Every target is an absolute index parsed with
                    // int.Parse. A non-numeric target throws into the outer catch.
                    rowCommand = Command_List[Banticount];

                    #region　制御・アクション系

                    if (rowCommand == "400" || rowCommand == "600") // JUMP
                    {
                        // A JUMP has exactly one parameter, the target index. Jumping to the JUMP
                        // row itself spins in place until the 15-second limit.
                        Banticount = int.Parse(Command_List[Banticount + 1]);

                    }
                    else if (rowCommand == "401" || rowCommand == "601") //　EXIT
                    {
                        // The message box is recoloured only when no 662 row set a display colour
                        // during this run.
                        if (disp_color == "")
                        {
                            MessagepictureBox.BackColor = Color.FromArgb(255, 224, 192);

                        }
                        break;
                    }
                    else if (rowCommand == "610" || rowCommand == "611") //　受信者A
                    {
                        // Rows 610 and 611 have different layouts. A 611 row carries a sound
                        // number at +1, so its next index sits at +2. A 610 row has its next index
                        // at +1. sound_No keeps its earlier value for a 610 row.
                        if (rowCommand == "611")
                        {
                            sound_No = Command_List[Banticount + 1];
                        }

                        // A 610 row sends to Server_IP exactly as it stands, unlike 620, which
                        // first rebuilds Server_IP from the address text boxes. Server_IP holds
                        // whatever was last written to it, by a 620 row here or by DoActionCommand
                        // from a received message.
                        IPEndPoint target = new IPEndPoint(IPAddress.Parse(Server_IP), MYPORT);

                        
                        // A picture is recognised the same way as in the 620 branch. Splitting on
                        // "/jpg/" leaves the part before the marker in result[0], which is sent
                        // with every slice, and the encoded data in result[1], which is cut into
                        // slices.
                        if (tempst.IndexOf("jpg/") != -1)
                        {
                            string[] sep1 = { "/jpg/" };
                            string[] result = tempst.Split(sep1, StringSplitOptions.None);


                            // The slices are built only once. A later pass through this row in the
                            // same run, for example inside a REPEAT loop, resends the existing
                            // P_data without re-reading tempst. P_data is nulled at the normal
                            // end, on cancel and in the outer catch.
                            if (P_data == null)
                            {
                                string allData = result[1];

                                int length = allData.Length;

                                // The data is cut into 1024-character slices plus one final slice
                                // of the remainder. For example, 2500 characters gives sliceCnt 3
                                // and lengthAlone 452, so the slices are 1024, 1024 and 452
                                // characters. For 2048 characters, sliceCnt is still 3 but
                                // lengthAlone is 0, so the last slice is an empty string.
                                int sliceCnt = (length / 1024) + 1;

                                int lengthAlone = length % 1024;

                                P_data = new string[sliceCnt];

                                int starti = 0;

                                for (int i = 0; i<sliceCnt;i++)
                                {
                                    if (i == sliceCnt - 1)
                                    {
                                        // By the last slice, starti has reached 1024 × (sliceCnt −
                                        // 1), so this Substring takes exactly the remainder. A
                                        // zero-length Substring at the end of the string is
                                        // allowed and returns "".
                                        P_data[i] = allData.Substring(starti, lengthAlone);

                                    }
                                    else
                                    {
                                        P_data[i] = allData.Substring(starti, 1024);

                                        starti = starti + 1024;
                                    }




                                }

                            }

                            int len = P_data.Length;

                            for (int i = 0; i<len; i++)
                            {
                                // Every slice datagram repeats the same header: importance flag,
                                // repeat count and position, pass_St, sound_No, result[0] and
                                // filesize. Then come the total slice count len and this slice's
                                // index i. For example, with 3 slices the second datagram ends in
                                // "/3/1/message=" followed by its 1024 characters.
                                MessageSt = "画像/" + impo_bool.ToString() + "//" + repeat_kaisu.ToString() + "/" + repeat_count.ToString() + "/" + pass_St + "/" + sound_No + "/" + result[0] + "/" + filesize.ToString() + "/" + len.ToString() + "/" + i.ToString() + "/" + "message=" + P_data[i];

                            // Each slice is preceded by a 100 ms pause, so a three-slice picture
                            // takes at least 300 ms in this row.
                            System.Threading.Thread.Sleep(100);

                                Send(target, "CLIENT_A");


                            }

                        }
                        else if (tempst.IndexOf(".png") != -1)
                        {
                            // A stamp is recognised by ".png" anywhere in tempst and is sent whole
                            // in a single datagram, followed by a 500 ms pause.
                            MessageSt = "スタンプ" + "/" + impo_bool.ToString() + "//" + repeat_kaisu.ToString() + "/" + repeat_count.ToString() + "/" + pass_St + "/" + sound_No + "/" + tempst;

                            Send(target, "CLIENT_A");

                           

                            System.Threading.Thread.Sleep(500);

                        }
                        else if (tempst == "削除")
                        {

                            string[] sep3 = { "," };
                            // The delete message identifies its target by the second
                            // comma-separated field of the selected display_List entry. An entry
                            // with no comma has no result[1], which throws into the outer catch.
                            string[] result = display_List[selectImgNo].Split(sep3, StringSplitOptions.None);


                            // The empty fields keep pass_St at the sixth '/' field, index 5, the
                            // same place it occupies in the text, stamp and picture messages. For
                            // example, "削除/x////p/////" splits into 削除, x, three empty fields,
                            // then p.
                            MessageSt = "削除" + "/" + result[1] + "////" + pass_St + "/////";

                            Send(target, "CLIENT_A");
                          

                            System.Threading.Thread.Sleep(150);

                        }
                        else
                        {
                            // In a text message, split on '/', index 1 is impo_bool, index 2 is
                            // empty, index 3 is repeat_kaisu, index 4 is repeat_count, index 5 is
                            // pass_St and index 6 is sound_No. These are followed by tempst and
                            // the font size, font colour and background colour set by the 660, 661
                            // and 663 rows.
                            MessageSt = "文字" + "/" + impo_bool.ToString() + "//" + repeat_kaisu.ToString() + "/" + repeat_count.ToString() + "/" + pass_St + "/" + sound_No + "/" + tempst + "/" + font_size + "/" + font_color + "/" + back_color;

                            Send(target, "CLIENT_A");

                            System.Threading.Thread.Sleep(150);
                            
                        }




                        // The next index comes from +1 for 610 and from +2 for 611, matching the
                        // sound parameter that only 611 carries.
                        if (rowCommand == "610")
                        {
                            Banticount = int.Parse(Command_List[Banticount + 1]);
                        }
                        else
                        {
                            Banticount = int.Parse(Command_List[Banticount + 2]);
                        }

                    }

                    else if (rowCommand == "620" || rowCommand == "621" || rowCommand == "622")  //相手へ送信
                    {

                        // A 620 row has the address list at +1 and its next index at +2. A 621 row
                        // adds a sound number at +2 and takes its next index from +3. A 622 row
                        // also takes its next index from +3 but leaves sound_No as it was.
                        if (rowCommand == "621")
                        {
                            sound_No = Command_List[Banticount + 2];
                        }

                        // Server_IP is rebuilt from the four address boxes on every 620–622 row.
                        // IPAddress.Parse throws into the outer catch if any box makes the address
                        // invalid.
                        Server_IP = IPAddTextbox1.Text + "." + IPAddTextbox2.Text + "." + IPAddTextbox3.Text + "." + IPAddTextbox4.Text;


                        IPEndPoint target = new IPEndPoint(IPAddress.Parse(Server_IP), MYPORT);

                        ClientB_IP = Command_List[Banticount + 1];

                        // The parameter may list several addresses separated by '/'. Each one is
                        // checked, and the whole list is kept in ClientB_IP.
                        string[] iptemp = ClientB_IP.Split('/');

                       

                        foreach (string ipvar in iptemp)
                        {
                            // The first invalid address stops the run before anything is sent.
                            // End_Action runs and a message box is shown, but the canvas reset
                            // done at the normal end is skipped.
                            if (!CheckIPAddress(ipvar))
                            {
                                End_Action();
                                MessageBox.Show("IPアドレスが正しくないので送信できません。", "エラー", MessageBoxButtons.OK);
                                return;

                            }

                        }


                        // As for 610, a picture is recognised by "jpg/", which the split on "/jpg/"
                        // below needs; a text that only contains "jpg" is sent as text.
                        if (tempst.IndexOf("jpg/") != -1)
                        {

                            string[] sep1 = { "/jpg/" };
                            string[] result = tempst.Split(sep1, StringSplitOptions.None);

                            if (P_data == null)
                            {
                                string allData = result[1];

                                int length = allData.Length;

                                int sliceCnt = (length / 1024) + 1;

                                int lengthAlone = length % 1024;

                                P_data = new string[sliceCnt];

                                int starti = 0;

                                for (int i = 0; i < sliceCnt; i++)
                                {
                                    if (i == sliceCnt - 1)
                                    {
                                        P_data[i] = allData.Substring(starti, lengthAlone);
                                    }
                                    else
                                    {
                                        P_data[i] = allData.Substring(starti, 1024);

                                        starti = starti + 1024;
                                    }




                                }

                            }

                            int len = P_data.Length;

                            for (int i = 0; i < len; i++)
                            {
                                // This builds the same slice datagram as the 610 branch. The pause
                                // before each slice is 150 ms here instead of 100 ms.
                                MessageSt = "画像" + "/" + impo_bool.ToString() + "//" + repeat_kaisu.ToString() + "/" + repeat_count.ToString() + "/" + pass_St + "/" + sound_No + "/" + result[0] + "/" + filesize.ToString() + "/" + len.ToString() + "/" + i.ToString() + "/" + "message=" + P_data[i];

                               

                                System.Threading.Thread.Sleep(150);

                                    Send(target, "CLIENT_A");

                            
                            }

                        }
                        else if (tempst.IndexOf(".png") != -1)
                        {
                            MessageSt = "スタンプ" + "/" + impo_bool.ToString() + "//" + repeat_kaisu.ToString() + "/" + repeat_count.ToString() + "/" + pass_St + "/" + sound_No + "/" + tempst;

                           

                            Send(target, "CLIENT_A");


                            System.Threading.Thread.Sleep(500);

                        }
                        else if (tempst == "削除")
                        {
                            string[] sep3 = { "," };
                            string[] result = display_List[selectImgNo].Split(sep3, StringSplitOptions.None);



                            MessageSt = "削除" + "/" + result[1] + "////" + pass_St + "/////";

                           

                            Send(target, "CLIENT_A");
                          

                            System.Threading.Thread.Sleep(150);

                        }
                        else
                        {
                          
                            MessageSt = "文字" + "/" + impo_bool.ToString() + "//" + repeat_kaisu.ToString() + "/" + repeat_count.ToString() + "/" + pass_St + "/" + sound_No + "/" + tempst + "/" + font_size + "/" + font_color + "/" + back_color;

                            // Only the text branch copies the built message into sendSt.
                            sendSt = MessageSt;

                            Send(target, "CLIENT_A");


                            System.Threading.Thread.Sleep(150);


                        }




                        // A 620 row takes its next index from +2. Rows 621 and 622 take it from
                        // +3.
                        if (rowCommand == "620")
                        {
                            Banticount = int.Parse(Command_List[Banticount + 2]);
                        }
                        else
                        {
                            Banticount = int.Parse(Command_List[Banticount + 3]);
                        }


                    }

                    #endregion

                    #region　IF系

                    else if (rowCommand == "670" || rowCommand == "671" || rowCommand == "672" || rowCommand == "673" || rowCommand == "674" || rowCommand == "675")
                    {


                        // This is a one-target wait on clock time, with the hour at +1, the minute
                        // at +2 and the target at +3. With 9 and 30, at 9:45 or 10:05 the script
                        // jumps. At 9:10 or 8:50 Banticount stays put, so the row repeats until
                        // 9:30 or until the 15-second limit.
                        if (rowCommand == "670")
                        {
                            DateTime dt = DateTime.Now;
                            if (dt.Hour > int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                            else if (dt.Hour == int.Parse(Command_List[Banticount + 1]))
                            {
                                if (dt.Minute >= int.Parse(Command_List[Banticount + 2]))
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 3]);
                                }
                                else
                                {

                                }

                            }
                            else
                            {

                            }

                        }

                        if (rowCommand == "671")
                        {
                            // This waits until label2 shows an integer greater than the parameter.
                            // A label2 text that is not an integer throws and ends the run through
                            // the outer catch.
                            if (int.Parse(Command_List[Banticount + 1]) < int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);


                            }
                            else
                            {

                            }


                        }

                        else if (rowCommand == "672")
                        {
                            // 672 is the mirror of 671: the script jumps while the parameter is at
                            // least the value in label2, and otherwise waits on this row.
                            if (int.Parse(Command_List[Banticount + 1]) >= int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);


                            }
                            else
                            {

                            }
                        }

                        else if (rowCommand == "673")
                        {
                            // label7 is parsed as a float and the integer parameter is widened to
                            // compare with it. For example, a parameter of 20 against "20.5"
                            // jumps, but against "20" it waits.
                            if (int.Parse(Command_List[Banticount + 1]) < float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);


                            }
                            else
                            {

                            }
                        }
                        else if (rowCommand == "674")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) >= float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);


                            }
                            else
                            {

                            }
                        }
                        else if(rowCommand == "675")
                        {
                            // The script jumps only when label17 reads exactly "ON". Any other
                            // text, including "on" or an empty label, keeps the row waiting.
                            if (label17.Text == "ON")
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                            else
                            {

                            }
                        }



                    }

                    #endregion

                    #region　表示系

                    else if (rowCommand == "660")
                    {
                        // Rows 660 to 663 each store one display setting from +1 and take the next
                        // index from +2. font_size, font_color and back_color go into every later
                        // text message. disp_color only affects the message box colour at a
                        // 401/601 exit.
                        font_size = Command_List[Banticount + 1];

                        Banticount = int.Parse(Command_List[Banticount + 2]);

                    }

                    else if (rowCommand == "661")
                    {
                        font_color = Command_List[Banticount + 1];

                        Banticount = int.Parse(Command_List[Banticount + 2]);

                    }

                    else if (rowCommand == "662")
                    {
                        disp_color = Command_List[Banticount + 1];

                        Banticount = int.Parse(Command_List[Banticount + 2]);

                    }

                    else if (rowCommand == "663")
                    {
                        back_color = Command_List[Banticount + 1];

                        Banticount = int.Parse(Command_List[Banticount + 2]);

                    }

                    else if (rowCommand == "641")
                    {

                        // impo_bool is sent as the second '/' field of every later text, stamp and
                        // picture message. It is only ever set to true in this method.
                        impo_bool = true;

                        Banticount = int.Parse(Command_List[Banticount + 1]);

                    }

                    else if (rowCommand=="642")
                    {

                        // The dialog text is the parameter at +1. Cancel leaves the loop through
                        // the normal end path, and OK continues at the index stored at +2.
                        DialogResult result = MessageBox.Show(Command_List[Banticount + 1], "確認", MessageBoxButtons.OKCancel);
                        if (result == DialogResult.Cancel)
                        {

                            break;
                        }

                        Banticount = int.Parse(Command_List[Banticount + 2]);


                    }
                    #endregion

                    #region　IF系

                    else if (rowCommand == "690" || rowCommand == "691" || rowCommand == "692" || rowCommand =="693" || rowCommand == "694"
                        || rowCommand == "695" || rowCommand =="696" || rowCommand =="697"
                        || rowCommand == "698" || rowCommand == "699" || rowCommand == "700"
                        || rowCommand == "701" || rowCommand == "702")
                    {
                        // Rows 690 to 702 are two-target branches: they always move on and never
                        // wait. 690 takes +3 when the clock is before the hour at +1 and minute at
                        // +2, and +4 otherwise. For example, with 9 and 30, at 9:15 the script
                        // goes to +3, and at 9:30 or 11:00 it goes to +4.
                        if (rowCommand == "690")
                        {
                            DateTime dt = DateTime.Now;
                            if (dt.Hour < int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                            else if (dt.Hour == int.Parse(Command_List[Banticount + 1]))
                            {
                                if (dt.Minute < int.Parse(Command_List[Banticount + 2]))
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 3]);
                                }
                                else
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 4]);
                                }
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 4]);
                            }
                        }

                        else if (rowCommand == "691")
                        {
                            // 691 is the reverse test: it takes +3 once the clock is at or past
                            // the given hour and minute. For example, with 9 and 30, at 9:30 the
                            // script goes to +3, and at 9:29 it goes to +4.
                            DateTime dt = DateTime.Now;
                            if (dt.Hour > int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                            else if (dt.Hour == int.Parse(Command_List[Banticount + 1]))
                            {
                                if (dt.Minute >= int.Parse(Command_List[Banticount + 2]))
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 3]);
                                }
                                else
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 4]);
                                }
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 4]);
                            }
                        }

                        else if (rowCommand == "692")
                        {
                            // 692 takes +1 when a 641 row has set impo_bool, and +2 otherwise. 693
                            // uses the same two targets the other way round.
                            if (impo_bool==true)
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }

                        }

                        else if (rowCommand == "693")
                        {
                            if (impo_bool == true)
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                        }

                        else if (rowCommand == "694")
                        {
                            // Elapsed whole or fractional minutes since StartTime are compared
                            // with the integer at +1. For example, 10.2 minutes against 5 takes +2
                            // for 694 and +3 for 695, while 3.9 minutes against 5 does the
                            // opposite.
                            if (((DateTime.Now - StartTime).TotalMinutes) >=
                                int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }


                        }
                        else if (rowCommand == "695")
                        {
                            if (((DateTime.Now - StartTime).TotalMinutes) >=
                                int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }


                        }
                        else if (rowCommand == "696")
                        {
                            // Rows 696 to 700 compare the integer at +1 with a label value. The
                            // target at +2 is taken when the test holds and the target at +3
                            // otherwise. 696 and 697 read label2 as an integer, and 698 to 700
                            // read label7 as a float.
                            if (int.Parse(Command_List[Banticount + 1]) < int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }

                        }

                        else if (rowCommand == "697")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) >= int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }

                        }

                        else if (rowCommand == "698")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) < float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                        }
                        else if(rowCommand == "699")
                        {
                            // 699 is a strict greater-than test. A parameter of 20 against "20"
                            // therefore takes the target at +3.
                            if (int.Parse(Command_List[Banticount + 1]) > float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }

                        }

                        else if (rowCommand == "700")
                        {
                            // This is exact equality after widening the integer to float. "12" and
                            // "12.0" match a parameter of 12, but "12.5" does not.
                            if (int.Parse(Command_List[Banticount + 1]) == float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }

                        }
                        else if(rowCommand == "701")
                        {
                            // 701 takes +1 only when label17 reads exactly "ON". The final branch
                            // handles 702, which takes +1 only when label17 reads exactly "OFF".
                            // Any other text sends both codes to +2.
                            if (label17.Text == "ON")
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                        }
                        else
                        {
                            if (label17.Text == "OFF")
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                        }

                    }


                    #endregion

                    #region　サーバー処理系

                    else if (rowCommand == "410" || rowCommand == "411" || rowCommand == "412" || rowCommand == "413"
                        || rowCommand == "414" || rowCommand == "415" || rowCommand == "416")
                    {
                        // Rows 410 to 416 send their bare code as the whole message to Server_IP
                        // and continue at the index stored at +1.
                        MessageSt = rowCommand;

                        IPEndPoint target = new IPEndPoint(IPAddress.Parse(Server_IP), MYPORT);

                        Send(target, "CLIENT_A");

                        Banticount = int.Parse(Command_List[Banticount + 1]);

                    }

                    else if (rowCommand == "420" || rowCommand == "421" || rowCommand == "422" || rowCommand == "423"
                        || rowCommand == "424" || rowCommand == "425")
                    {
                        // Rows 420 to 425 are one-target waits, like 670 to 675. 424 is not named
                        // in the chain and falls into the final else, where it waits for label17
                        // to read "ON".
                        if (rowCommand == "420")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) < int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {

                            }
                        }

                        else if (rowCommand == "421")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) >= int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {

                            }
                        }

                        else if (rowCommand == "422")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) < float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {

                            }
                        }

                        else if (rowCommand == "423")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) >= float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {

                            }
                        }

                        else if (rowCommand == "425")
                        {
                            DateTime dt = DateTime.Now;
                            // 425 is the same clock wait as 670: it jumps to +3 once the hour at
                            // +1 and minute at +2 have been reached, and otherwise repeats this
                            // row.
                            if (dt.Hour > int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                            else if (dt.Hour == int.Parse(Command_List[Banticount + 1]))
                            {
                                if (dt.Minute >= int.Parse(Command_List[Banticount + 2]))
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 3]);
                                }
                            }
                            else
                            {

                            }
                        }

                        else
                        {
                            if (label17.Text == "ON")
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                            else
                            {

                            }
                        }

                    }

                    else if (rowCommand == "430" || rowCommand == "431" || rowCommand == "432" || rowCommand == "433"
                        || rowCommand == "434" || rowCommand == "435" || rowCommand == "436" || rowCommand == "437"
                        || rowCommand == "438")
                    {
                        // Rows 430 to 438 are two-target branches that mirror 696 to 702 and
                        // 690/691. 437 is the before-time test, and 438 falls into the final else
                        // as the at-or-after-time test.
                        if (rowCommand == "430")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) < int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                        }

                        else if (rowCommand == "431")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) >= int.Parse(label2.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                        }

                        else if (rowCommand == "432")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) < float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                        }

                        else if (rowCommand == "433")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) > float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                        }

                        else if (rowCommand == "434")
                        {
                            if (int.Parse(Command_List[Banticount + 1]) == float.Parse(label7.Text))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                        }

                        else if (rowCommand == "435")
                        {
                            if (label17.Text == "ON")
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                        }

                        else if (rowCommand == "436")
                        {
                            if (label17.Text == "OFF")
                            {
                                Banticount = int.Parse(Command_List[Banticount + 1]);
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 2]);
                            }
                        }

                        else if (rowCommand == "437")
                        {
                            DateTime dt = DateTime.Now;
                            if (dt.Hour < int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                            else if (dt.Hour == int.Parse(Command_List[Banticount + 1]))
                            {
                                if (dt.Minute < int.Parse(Command_List[Banticount + 2]))
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 3]);
                                }
                                else
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 4]);
                                }
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 4]);
                            }
                        }

                        else
                        {
                            DateTime dt = DateTime.Now;
                            if (dt.Hour > int.Parse(Command_List[Banticount + 1]))
                            {
                                Banticount = int.Parse(Command_List[Banticount + 3]);
                            }
                            else if (dt.Hour == int.Parse(Command_List[Banticount + 1]))
                            {
                                if (dt.Minute >= int.Parse(Command_List[Banticount + 2]))
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 3]);
                                }
                                else
                                {
                                    Banticount = int.Parse(Command_List[Banticount + 4]);
                                }
                            }
                            else
                            {
                                Banticount = int.Parse(Command_List[Banticount + 4]);
                            }
                        }

                    }

                    else if (rowCommand == "440")
                    {
                        // The message is "440-" followed by whatever MyFunction.Create_Socket_List
                        // returns for the parameter at +1. The next index is at +2.
                        MessageSt = rowCommand + "-" + MyFunction.Create_Socket_List(Command_List[Banticount + 1]);

                        IPEndPoint target = new IPEndPoint(IPAddress.Parse(Server_IP), MYPORT);

                        Send(target, "CLIENT_A");

                        Banticount = int.Parse(Command_List[Banticount + 2]);

                    }

                    else if (rowCommand == "450" || rowCommand == "451")
                    {
                        // A 450/451 message joins three parts with '-': the code, the raw
                        // parameter at +1, and the Create_Socket_List result for +2. The next
                        // index is at +3.
                        MessageSt = rowCommand + "-" + Command_List[Banticount + 1] + "-" + MyFunction.Create_Socket_List(Command_List[Banticount + 2]);

                        IPEndPoint target = new IPEndPoint(IPAddress.Parse(Server_IP), MYPORT);

                        Send(target, "CLIENT_A");

                        Banticount = int.Parse(Command_List[Banticount + 3]);

                    }

                    #endregion

                    #region　アクション処理系

                    else if (rowCommand == "650") // REPEAT
                    {
                        // Only the first arrival at a REPEAT sets it up: it stores the total
                        // count, its own row as the loop start and repeat_count 1. A 651 row later
                        // jumps back to this same row, where repeat_flag is already set, so setup
                        // is skipped. There is a single set of repeat fields, so a REPEAT reached
                        // while one is already active only jumps on.
                        if (!repeat_flag)
                        {
                            repeat_flag = true;
                            repeat_kaisu = int.Parse(Command_List[Banticount + 1]);
                            repeat_start_banti = Banticount;
                            repeat_count = 1;
                        }

                        Banticount = int.Parse(Command_List[Banticount + 2]);

                        // The pause depends on the last message built. It is 100 ms when "文字"
                        // occurs after the first character of MessageSt, and 500 ms otherwise,
                        // including when MessageSt starts with it.
                        if (MessageSt.IndexOf("文字") > 0)
                        {
                            System.Threading.Thread.Sleep(100);
                        }
                        else
                        {
                            System.Threading.Thread.Sleep(500);
                        }

                    }

                    else if (rowCommand == "651") // REND
                    {
                        // With a count of 3, the body runs with repeat_count 1, then 2, then 3. At
                        // the third 651, repeat_count becomes 4, which exceeds 3, so the flag is
                        // cleared and the script continues at the index stored at +1.
                        repeat_count = repeat_count + 1;

                        if (repeat_kaisu < repeat_count)
                        {
                            repeat_flag = false;
                            Banticount = int.Parse(Command_List[Banticount + 1]);
                        }
                        else
                        {
                            Banticount = repeat_start_banti;
                        }

                    }





                    else if (rowCommand == "640")
                    {
                        // pass_St goes into the sixth '/' field of every message sent afterwards,
                        // delete messages included.
                        pass_St = Command_List[Banticount + 1];
                        Banticount = int.Parse(Command_List[Banticount + 2]);

                    }

                    #endregion

                }


                // After a normal end, the picture slices are dropped so the next run rebuilds them
                // from tempst. Only the canvas chosen by Access_Routine is cleared and redrawn.
                End_Action();

                if (P_data != null)
                {
                    P_data = null;
                }

                if (Access_Routine == 0)
                {
                    grfx.Clear(Color.FromArgb(230, 230, 250));
                    Paint_Line();
                    DropPanel.Refresh();
                }
                else
                {
                    grfx_Recieve.Clear(Color.FromArgb(230, 230, 250));
                    Paint_Line();
                    DropPanel_Recieve.Refresh();
                }
            }

            catch
            {
                // This catch receives parse failures, index errors, bad addresses and failures
                // from Send. It runs End_Action, re-enables Sendbutton and drops P_data, but
                // leaves the canvas as it was.
                Console.Write("debagTimer_Tickで例外");

                End_Action();

                Sendbutton.Enabled = true;

                if (P_data != null)
                {
                    P_data = null;
                }

            }

        }
        //受信処理
        private void server_ReceivedData(string data, EndPoint ep)
        {
            // Called for each datagram. Calls from other threads are re-run on the UI thread with
            // a blocking Invoke, so the queue and the worker flag below are only touched from the
            // UI thread.
            try
            {
                // Datagrams arrive off the UI thread and are marshalled back synchronously. The
                // worker moves pooled entries back, so both threads lock Log_process.
                if (InvokeRequired == true)
                {

                    Invoke(new UDPSocketClient.DataEventHandler(server_ReceivedData), data, ep);
                    return;
                }
            }
            catch
            {
                throw;
            }

            IPEndPoint clientIPAddress = (IPEndPoint)ep;

            // The data is split into at most three parts, and the third keeps any further spaces.
            // For example, "A B C D" gives "A", "B" and "C D". Data with fewer than two spaces has
            // no parts[2], and that line throws before anything is queued.
            string[] parts = data.Split(new char[] { ' ' }, 3);

            lock (Log_process)
            {
            // The three parts are stored joined by '|'. DoActionCommand later splits them back:
            // entry[0] is the first part, entry[1] the sender name and entry[2] the
            // comma-separated payload.
            Log_process.Add(parts[0] + "|" + parts[1] + "|" + parts[2]);
            Log_process_Count = Log_process.Count;

            // Only one worker drains the queue at a time. The worker clears the flag under the
            // same lock when it finds the queue empty, so a new entry always finds a worker.
            if (thread_bool != true)
            {   //LongTaskが起動していないことを確認
                // The flag is set inside the same lock as the enqueue. A second datagram arriving
                // before the worker starts therefore sees it set and only adds its entry.
                thread_bool = true;   //起動フラグを立てる
                System.Threading.Thread th1 = new System.Threading.Thread(new System.Threading.ThreadStart(LongTask));
                th1.IsBackground = true;
                th1.Start();
            }
            }


        }

        /// <summary>
        /// Runs on a background thread and never touches the form except through BeginInvoke, so
        /// closing the application does not wait for it.
        /// </summary>
        private void LongTask()
        {
            // more starts true so that an exception thrown before the first check still clears the
            // flag in finally.
            bool more = true;
            try
            {

                // The worker only schedules processing on the UI thread, one entry per 100 ms.
                // Log_process_Count is updated by DoActionCommand on the UI thread, and this loop reads it
                // under the lock that both threads take on Log_process. Once the form has closed
                // (NetClient_FormClosed empties the queue under that lock) nothing is posted and the loop ends.
                while (more)
                {


                    // BeginInvoke only posts a request and returns at once. If the UI thread falls
                    // behind, several DoActionCommand calls can be queued for the same entry. The
                    // guard at the start of DoActionCommand makes the extra calls return without
                    // doing anything.
                    lock (Log_process) if (Log_process_Count > 0) this.BeginInvoke(new DoActionCommandDelegate(DoActionCommand));

                    System.Threading.Thread.Sleep(100);



                    lock (Log_process)
                    {
                    if (Log_process_Count == 0)
                    {
                        // Held entries return to the queue only once it has drained. For example,
                        // with one entry held at a 970 wait, each pass processes it,
                        // DoActionCommand puts it back in Log_Pool, the count drops to 0, and it
                        // is moved back here. The worker therefore keeps running and re-checks the
                        // wait about every 100 ms.
                        foreach (string pooled in Log_Pool)
                        {
                            Log_process.Add(pooled);
                        }

                        Log_Pool.Clear();
                        Log_process_Count = Log_process.Count;

                    }
                    // The worker stops only when both the queue and the pool are empty. The flag
                    // is cleared in the same locked step, so server_ReceivedData starts a fresh
                    // worker for the next datagram.
                    more = thread_bool = Log_process_Count > 0;
                    }
                }
            }
            finally
            {
                // On a normal end the flag was already cleared under the lock.
                if (more) thread_bool = false;
            }
        }

        /// <summary>
        /// 時刻待ち（970）の受信を、その行と表示設定を添えて Log_Pool に戻す（時刻まで後で処理し直す）
        /// </summary>
        private void Recieve_Hold(int n1, string[] entry)
        {
            // The first part of the entry is replaced by the resume data, and the rest is rebuilt
            // with '|'. For example, row 12 with size "20", colour "Red" and no other settings
            // becomes "12/20/Red//|" followed by the sender and payload. DoActionCommand splits
            // the first part back on '/' to resume at row 12 with those settings.
            lock (Log_process)
            {
                Log_Pool.Add(n1 + "/" + recieve_fontsize + "/" + recieve_fontcolor + "/" + recieve_dispcolor + "/" + recieve_backcolor + "|" + entry[1] + "|" + string.Join("|", entry, 2, entry.Length - 2));
            }
        }

        /// <summary>
        /// 受信ログの先頭1件を受信プログラムに従って処理する
        /// </summary>
        private void DoActionCommand()
        {

            // This guard is needed because the worker can post more calls than there are entries.
            if (Log_process_Count == 0)
            {
                return;
            }

            try
            {
                string[] entry;


                entry = Log_process[0].Split(new char[] { '|' });

                string IMEI_ID = entry[0];
                string sendername = entry[1];
                // The payload is a comma list. Fields 4 to 8 are read below, so an entry with
                // fewer than nine fields is removed and ignored.
                string[] comma = entry[2].Split(new char[] { ',' });

                if (comma.Length < 9)
                {
                    lock (Log_process)
                    {
                    Log_process.RemoveAt(0);
                    Log_process_Count = Log_process.Count;
                    }
                    return;
                }

                savelogSt = entry[2];

                // These fields are the same ones Program_Play reads and writes. Processing a
                // message here changes the Server_IP and MessageSt that a running send script uses
                // next. MessageSt gets the message body in the '/'-separated layout the send
                // branches build.
                ClientA_IP = comma[4];
                Server_IP = comma[5];
                ClientB_IP = comma[6];
                NameSt = comma[7];
                MessageSt = comma[8];


                // While picturemode is on, entries whose sender address differs from picture_IP
                // are moved to Log_Pool unchanged. They return only after the queue drains, and
                // then start again from the state their first part names.
                if (picturemode == true && picture_IP != ClientA_IP)
                {
                    lock (Log_process)
                    {
                    Log_Pool.Add(Log_process[0]);


                    Log_process.RemoveAt(0);
                    Log_process_Count = Log_process.Count;
                    }



                }
                else
                {


                    lock (Log_process)
                    {
                    // The entry leaves the queue before its script runs. An exception while
                    // processing it therefore drops it rather than retrying it.
                    Log_process.RemoveAt(0);
                    Log_process_Count = Log_process.Count;
                    }

                    // Messages from "SIGNAL" or "HOST", and every message when no receive script
                    // is loaded, skip the script and go straight to Message_Process below.
                    if (sendername != "SIGNAL" && sendername != "HOST" && Command_RecieveList.Count!=0)
                    {
                        // Receive display settings are cleared per message, so only values set by
                        // this message's script pass apply. An entry held back at a 970 wait carries
                        // its row and settings in its first part ("row/size/colour/screen/back"),
                        // and goes on from there; a new entry ("MSG") starts at row 0.
                        string[] resume = (IMEI_ID + "////").Split('/');
                        recieve_fontsize = resume[1];
                        recieve_fontcolor = resume[2];
                        recieve_dispcolor = resume[3];
                        recieve_backcolor = resume[4];

                        // comma2[1] is the second '/' field of the message body. The send branches
                        // put impo_bool.ToString() there, so the 992 and 993 rows test "True".
                        string[] comma2 = MessageSt.Split(new char[] { '/' });

                        int n1;
                        // The appended "////" guarantees that indexes 0 to 4 exist. For example,
                        // "MSG////" fails TryParse and starts at row 0 with empty settings.
                        // "12/20/Red//////" resumes at row 12 with font size "20" and font colour
                        // "Red".
                        int.TryParse(resume[0], out n1);
                        string row="";

                        // This loop ends only by return, at a 901 end or a 970 hold, or by an
                        // exception. A scripted entry therefore never reaches the Message_Process
                        // call after the loop. Its message is handled only where the script passes
                        // a 920 row.
                        while (true)
                        {
                            row = Command_RecieveList[n1];

                            if (row == "900") //JUMP
                            {
                                n1 = int.Parse(Command_RecieveList[n1 + 1]);
                            }

                            else if (row == "901")   //End
                            {
                                return;
                            }

                            else if (row == "920") //データ処理
                            {
                                // Each pass through a 920 row hands the whole payload to
                                // Message_Process, so a script that reaches 920 twice processes
                                // the message twice.
                                Message_Process(sendername, entry[2]);

                                n1 = int.Parse(Command_RecieveList[n1 + 1]);

                            }

                            else if (row == "940") //パス番号
                            {
                                pass_r = Command_RecieveList[n1 + 1];

                                n1 = int.Parse(Command_RecieveList[n1 + 2]);

                            }


                            else if (int.Parse(row) >= 950 && int.Parse(row) <= 959) //サウンド再生
                            {
                                // The sound number is the code's last digit. For example, 953
                                // plays sound "3", and the next index is at +1.
                                int n = int.Parse(row) - 950;

                                play_sound(n.ToString());

                                n1 = int.Parse(Command_RecieveList[n1 + 1]);

                            }
                            else if (row == "960" || row == "961" || row == "962" || row == "963") //表示設定
                            {
                                // Rows 960 to 963 store one setting from +1 and continue at +2.
                                // The setting lasts only for this message, or for its resumed
                                // state if a 970 row holds it.
                                if (row == "960")
                                {
                                    recieve_fontsize = Command_RecieveList[n1 + 1];

                                }
                                else if (row == "961")
                                {
                                    recieve_fontcolor = Command_RecieveList[n1 + 1];

                                }
                                else if (row == "962")
                                {
                                    recieve_dispcolor = Command_RecieveList[n1 + 1];

                                }
                                else if (row == "963")
                                {
                                    recieve_backcolor = Command_RecieveList[n1 + 1];

                                }

                                n1 = int.Parse(Command_RecieveList[n1 + 2]);

                            }
                            else if (int.Parse(row) >= 990 && int.Parse(row) <= 999)
                            {

                                // Rows 990 to 999 branch to one of two targets, like the send-side
                                // 690 to 702. 990 takes +3 before the hour at +1 and minute at +2,
                                // and +4 otherwise.
                                if (row == "990")
                                {
                                    DateTime dt = DateTime.Now;
                                    if (dt.Hour < int.Parse(Command_RecieveList[n1 + 1]))
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                    }
                                    else if (dt.Hour == int.Parse(Command_RecieveList[n1 + 1]))
                                    {
                                        if (dt.Minute < int.Parse(Command_RecieveList[n1 + 2]))
                                        {
                                            n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                        }
                                        else
                                        {
                                            n1 = int.Parse(Command_RecieveList[n1 + 4]);
                                        }

                                    }
                                    else
                                    {

                                        n1 = int.Parse(Command_RecieveList[n1 + 4]);


                                    }
                                }
                                else if (row == "991")
                                {
                                    // 991 takes +3 once the clock is at or past the given time,
                                    // and +4 otherwise. For example, with 9 and 30, at 9:30 it
                                    // takes +3 and at 9:29 it takes +4.
                                    DateTime dt = DateTime.Now;
                                    if (dt.Hour > int.Parse(Command_RecieveList[n1 + 1]))
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 3]);

                                    }
                                    else if (dt.Hour == int.Parse(Command_RecieveList[n1 + 1]))
                                    {
                                        if (dt.Minute >= int.Parse(Command_RecieveList[n1 + 2]))
                                        {
                                            n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                        }
                                        else
                                        {
                                            n1 = int.Parse(Command_RecieveList[n1 + 4]);
                                        }

                                    }
                                    else
                                    {

                                        n1 = int.Parse(Command_RecieveList[n1 + 4]);


                                    }
                                }

                                else if (row == "992")
                                {
                                    // 992 takes +1 when the sender marked the message important,
                                    // and +2 otherwise. 993 swaps the two targets.
                                    if (comma2[1] == "True")
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 1]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }

                                }
                                else if (row == "993")
                                {
                                    if (comma2[1] == "True")
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 1]);
                                    }
                                }
                                else if (row == "994")
                                {
                                    // These are minute tests against the same StartTime the send
                                    // side uses. 994 takes +2 once the elapsed minutes reach the
                                    // integer at +1, and +3 before that. 995 swaps the two
                                    // targets.
                                    if (((DateTime.Now - StartTime).TotalMinutes) >=
                                        int.Parse(Command_RecieveList[n1 + 1]))
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                    }


                                }
                                else if (row == "995")
                                {
                                    if (((DateTime.Now - StartTime).TotalMinutes) >=
                                        int.Parse(Command_RecieveList[n1 + 1]))
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }


                                }

                                else if (row == "996")
                                {
                                    // 996 takes +2 when the address at +1 equals the sender
                                    // address read from payload field 4, and +3 otherwise. 997
                                    // swaps the two targets.
                                    if (Command_RecieveList[n1 + 1] == ClientA_IP)
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                    }

                                }

                                else if (row == "997")
                                {
                                    if (Command_RecieveList[n1 + 1] != ClientA_IP)
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                    }

                                }

                                else if (row == "998")
                                {
                                    // 998 takes +1 only for the sender name "ERR". The final
                                    // branch handles 999, which takes +1 for every other sender
                                    // name.
                                    if (sendername == "ERR")
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 1]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }

                                }
                                else
                                {
                                    if (sendername != "ERR")
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 1]);
                                    }
                                    else
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 2]);
                                    }
                                }
                            }
                            else if (row == "970")
                            {
                                // For example, with 18 and 0 at 17:40, the entry is held at this
                                // row and re-checked on each later worker pass. From 18:00 on it
                                // continues at the index stored at +3.
                                DateTime dt = DateTime.Now;
                                // 970 has one target. When the time has not yet been reached, the
                                // entry is held back in Log_Pool with this row and the settings so
                                // far, and the worker brings it back to this row until the time
                                // comes; the form keeps running meanwhile.
                                if (dt.Hour > int.Parse(Command_RecieveList[n1 + 1]))
                                {
                                    n1 = int.Parse(Command_RecieveList[n1 + 3]);

                                }
                                else if (dt.Hour == int.Parse(Command_RecieveList[n1 + 1]))
                                {
                                    if (dt.Minute >= int.Parse(Command_RecieveList[n1 + 2]))
                                    {
                                        n1 = int.Parse(Command_RecieveList[n1 + 3]);
                                    }
                                    else
                                    {
                                        Recieve_Hold(n1, entry);
                                        return;
                                    }

                                }
                                else
                                {
                                    Recieve_Hold(n1, entry);
                                    return;
                                }
                            }
                        }
                    }

                    // This is reached only when the script was skipped, so the payload is handled
                    // once with the receive settings left as they were.
                    Message_Process(sendername, entry[2]);

                }
            }
            catch (Exception ex)
            {

                // Any failure while processing an entry shows this error box over the form. The
                // entry is not retried.
                MessageBox.Show(this, "受信に失敗しました。\n(DoActionCommand " + ex.Message + ")", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);

            }

        }
    }
}
