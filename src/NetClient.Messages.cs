/*
 * Turns incoming chat and command lines into the on-screen conversation and, for some roles, into
 * bytes sent to a USB device. Message_Process splits each comma-separated line and reads the
 * slash-separated comma field 8. From that it reloads a saved log, marks an entry deleted,
 * reassembles a chunked picture, logs a command or queues a text line. Entries go into
 * display_List through add_display_List, and disp_MessagepictureBox then repaints the whole list
 * from the top onto m_grfx, moving the shared m_zahyouY cursor down and filling coordinate_List
 * with one rectangle per drawn item. The repaint loop sets NameSt, ClientA_IP and ClientB_IP
 * before the header helpers read them, so the order of steps inside it matters.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace MILANOR
{
    public partial class NetClient : Form
    {
        /// <summary>
        /// Dispatches on comands and on the first slash field of comma field 8; comma field 1 is
        /// what the bubbles show as the time and what pictures are saved under, and comma field 2
        /// is the direction. MessageSt, tempst, msg_ForServer and savePictureName are read from
        /// fields rather than from Msg, so callers must set them first. Any exception, such as a
        /// line with fewer than nine comma fields, is swallowed by the catch at the end, and any
        /// state changed before it stays changed.
        /// </summary>
        void Message_Process(string comands, string Msg)
        {
            try
            {

                string[] data_tmp = Msg.Split(',');
                // data_tmp2[0] picks the branch; later slash fields of the payload carry the
                // folder path, chunk counts and font settings read below.
                string[] data_tmp2 = data_tmp[8].Split('/');
                // For a "ログ" payload of 12 slash fields, fields 7 to 11 are joined with '/'. For
                // "信号" the last two fields are left off, so only fields 7 to 9 are joined. The
                // file name is the IPLabel text with its dots removed plus ".sflog".
                if (data_tmp2[0] == "信号" || data_tmp2[0] == "ログ")
                {
                    //ファイルの存在チェック
                    string filename = IPLabel.Text.Replace(".", "") + ".sflog";
                    // 保存先のフォルダ名自体が'/'を含むことがある（信号は後に種類と本文が続く）
                    string path = string.Join("/", data_tmp2, 7, data_tmp2.Length - (data_tmp2[0] == "信号" ? 9 : 7)) + "/" + filename;
                    // サーバーはログをshift_jisで書く
                    System.Text.Encoding sjis = System.Text.Encoding.GetEncoding("shift_jis");
                    // When the log file is missing nothing happens; display_List is replaced only
                    // when the file exists.
                    if (System.IO.File.Exists(path))
                    {
                        string[] readStr_tmp = System.IO.File.ReadAllLines(path, sjis);
                        // The file replaces the in-memory conversation rather than being appended
                        // to it.
                        display_List.Clear();
                        for (int i = 0; i < readStr_tmp.Length; i++)
                        {
                            string[] data_tmptmp = readStr_tmp[i].Split(',');
                            string[] data_tmptmp2 = data_tmptmp[8].Split('/');
                            // Only the final line of the file, and only when it is a received text
                            // entry, gets the local receive font size, font color and back color
                            // in slash fields 8 to 10, and the file is rewritten at once with that
                            // change.
                            if (i == readStr_tmp.Length - 1 && data_tmptmp2[0] == "文字" && data_tmptmp[2] == "受信")
                            {
                                string wk_st = MyFunction.change_Array_Data(data_tmptmp[8], '/', 8, recieve_fontsize);
                                wk_st = MyFunction.change_Array_Data(wk_st, '/', 9, recieve_fontcolor);
                                wk_st = MyFunction.change_Array_Data(wk_st, '/', 10, recieve_backcolor);
                                readStr_tmp[i] = MyFunction.change_Array_Data(readStr_tmp[i], ',', 8, wk_st);
                                System.IO.File.WriteAllLines(path, readStr_tmp, sjis);
                            }
                            display_List.Add(readStr_tmp[i]);
                        }
                        // networkMode 2 makes the repaint use picture paths as stored in the log
                        // instead of prefixing them with Base_Folder_Name.
                        networkMode = 2;
                        disp_MessagepictureBox();

                        // This second write matters because disp_MessagepictureBox turns every
                        // ",未読," into ",既読," in display_List, so writing the list back saves the
                        // read state to the file.
                        string[] writeStr_tmp = display_List.ToArray();
                        System.IO.File.WriteAllLines(path, writeStr_tmp, sjis);

                    }
                }
                else if (data_tmp2[0] == "削除")
                {

                    // Only the first entry whose comma field 1 equals slash field 1 of the payload
                    // is marked. Its slash field 2 becomes "削除", which the repaint draws as a
                    // deleted placeholder, and the loop stops after one redraw.
                    for (int i = 0; i < display_List.Count; i++)
                    {
                        string[] tempstr = display_List[i].Split(',');
                        if (data_tmp2[1] == tempstr[1])
                        {
                            string[] wkst2 = display_List[i].Split(',');
                            string wkst3 = MyFunction.change_Array_Data(wkst2[8], '/', 2, "削除");
                            display_List[i] = MyFunction.change_Array_Data(display_List[i], ',', 8, wkst3);
                            disp_MessagepictureBox();
                            break;
                        }
                    }

                    //メッセージの再送信
                    if (comands == "CLIENT_A")
                    {
                        // 送信先設定
                        System.Net.IPEndPoint remote = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ClientA_IP), MYPORT);

                        // A delete notice from CLIENT_A is answered by handing "HOST" to Send for
                        // ClientA_IP on MYPORT; notices from other sources get no reply.
                        Send(remote, "HOST");

                    }

                }
                else
                {
                    // CLIENT_A lines are handled by _peopleCount: "2" queues pictures and text,
                    // "7" forwards program data to the device, and any other value does nothing.
                    if (comands == "CLIENT_A")
                    {
                        if (_peopleCount == "2")
                        {

                            // Pictures arrive as base64 chunks: slash field 9 is the total chunk
                            // count and field 10 the index of this chunk, starting at 0.
                            if (data_tmp2[0] == "画像")
                            {
                                int u_count = int.Parse(data_tmp2[9]);
                                int c_count = int.Parse(data_tmp2[10]);

                                // The first chunk seen while picturemode is false allocates P_data
                                // for u_count chunks and resets the counter. Later chunks reuse
                                // that buffer, so chunks of two pictures must not interleave.
                                if (picturemode == false)
                                {
                                    P_data = new string[u_count];
                                    P_dataCount = 0;
                                    picturemode = true;
                                    picture_IP = ClientA_IP;
                                }

                                string[] wkstr = { "/message=" };
                                string[] data_tmptmp3 = MessageSt.Split(wkstr, StringSplitOptions.None);
                                // The chunk text comes from MessageSt, not Msg, as everything
                                // after the first "/message="; an index below 0 or of u_count or
                                // more throws and lands in the catch.
                                P_data[c_count] = data_tmptmp3[1];
                                // Completion is decided by how many chunks arrived, not by which
                                // indexes. With u_count 3, the first two calls raise P_dataCount
                                // to 1 and 2 and return, and the third sees 2 + 1 == 3 and
                                // assembles.
                                if (P_dataCount + 1 == u_count)
                                {
                                    picturemode = false;
                                    picture_IP = "";
                                    // MessageSt is cut back to its header followed by
                                    // "/message=jpg" before Send is called.
                                    MessageSt = data_tmptmp3[0] + "/message=jpg";

                                    System.Net.IPEndPoint remote = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ClientA_IP), MYPORT);

                                    Send(remote, "HOST");

                                    //描画
                                    string wkst = "";
                                    // Chunks are joined in index order, so arrival order does not
                                    // matter; P_data is released afterwards.
                                    for (int i = 0; i < u_count; i++)
                                    {
                                        wkst = wkst + P_data[i];
                                    }
                                    P_data = null;
                                    string savename = "";
                                    // The save name comes from comma field 1. When a colon appears
                                    // after its first character, all colons are removed, so
                                    // "12:30:45" becomes "123045". Path.GetFileName then keeps
                                    // only the part after the last directory separator.
                                    if (data_tmp[1].IndexOf(":") > 0)
                                    {
                                        savename = Path.GetFileName(data_tmp[1].Replace(":", ""));
                                    }
                                    else
                                    {
                                        savename = Path.GetFileName(data_tmp[1]);

                                    }

                                    draw_Picture_Binary(wkst, savename + ".jpg");
                                    // The stored line swaps the base64 text inside Msg for the
                                    // file name and replaces every "送信" in the whole line with
                                    // "受信", so the entry is drawn on the received side.
                                    string wk_file = Msg.Replace(data_tmptmp3[1], savename + ".jpg");
                                    wk_file = wk_file.Replace("送信", "受信");

                                    add_display_List(wk_file);
                                }
                                else
                                {
                                    // For any chunk but the last, the count goes up and the method
                                    // returns without touching display_List.
                                    P_dataCount += 1;
                                    return;
                                }
                            }
                            else
                            {
                                // 送信先設定
                                System.Net.IPEndPoint remote = new System.Net.IPEndPoint(System.Net.IPAddress.Parse(ClientA_IP), MYPORT);

                                // Non-picture lines from CLIENT_A are answered with "HOST" before
                                // they are shown.
                                Send(remote, "HOST");

                                // Slash fields 8, 9 and 10 are paired with recieve_fontsize,
                                // recieve_fontcolor and recieve_backcolor, which draw_Fukidashi
                                // reads back as font size, text color and bubble color. Comma
                                // field 2 becomes "受信".
                                string wkst = MyFunction.change_Array_Data(data_tmp[8], '/', 8, recieve_fontsize); ;
                                wkst = MyFunction.change_Array_Data(wkst, '/', 9, recieve_fontcolor);
                                wkst = MyFunction.change_Array_Data(wkst, '/', 10, recieve_backcolor);
                                wkst = MyFunction.change_Array_Data(Msg, ',', 8, wkst);
                                wkst = MyFunction.change_Array_Data(wkst, ',', 2, "受信");
                                add_display_List(wkst);
                            }
                        }
                        else if (_peopleCount == "7")
                        {
                            // Both device checks must pass; otherwise a message box is shown and
                            // nothing is sent.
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

                            // The USB receive timer is stopped and this method leaves it stopped;
                            // the 100 ms pause comes before the first byte.
                            USBRecieveTimer.Enabled = false;
                            System.Threading.Thread.Sleep(100);

                            //バイナリーに変換する
                            string[] data_tmp3 = MessageSt.Split('-');
                            string wk_binarydata = "";

                            // Only payloads whose first '-' part is "440" are sent. The remaining
                            // parts are rejoined with '/', so "440-A-B" becomes "A/B" before
                            // parseText turns it into bytes.
                            if (data_tmp3[0] == "440")
                            {
                                for (int i = 1; i < data_tmp3.Length; i++)
                                {
                                    if (i != 1) wk_binarydata += "/";
                                    wk_binarydata = wk_binarydata + data_tmp3[i];
                                }
                                byte[] data_buf = new byte[100];

                                data_buf = parseText(wk_binarydata);
                                // A null result from parseText ends processing without sending or
                                // logging.
                                if (data_buf == null) return;

                                byte[] buf = new byte[1];
                                // Bytes go out one per Transfer call with a 50 ms pause before
                                // each, so n bytes take at least n × 50 ms.
                                for (int i = 0; i < data_buf.Length; i++)
                                {
                                    System.Threading.Thread.Sleep(50);
                                    buf[0] = data_buf[i];
                                    device.Transfer(buf);
                                }
                                // Jikko_Flag is set only after every byte has been handed to the
                                // device.
                                Jikko_Flag = true;
                                string wkst = ClientA_IP + "からプログラムデータ受信";
                                AddLog(wkst, Color.Blue);
                            }
                        }

                    }
                    else if (comands == "ERR" || comands == "ERR_S")
                    {
                        //文字列のデータ加工
                        string wk_file1 = MyFunction.change_Array_Data(Msg, ',', 2, "受信");
                        // When tempst contains "jpg/", only the error line is added. Otherwise the
                        // line in msg_ForServer, with comma field 7 emptied, is added first, so it
                        // appears just above the error line.
                        if (tempst.IndexOf("jpg/") != -1)
                        {
                            add_display_List(wk_file1);

                        }
                        else
                        {
                            string wk_file2 = MyFunction.change_Array_Data(msg_ForServer, ',', 7, "");
                            add_display_List(wk_file2);
                            add_display_List(wk_file1);

                        }

                    }
                    else if (comands == "HOST" || comands == "HOST_S")
                    {
                        // With _peopleCount "5", a HOST reply is logged and MessageSt is acted on.
                        // "alarm" beeps, any text containing "display" shows its second slash part
                        // in a box, and anything else goes to the device.
                        if (_peopleCount == "5")
                        {
                            string wkst = Server_IP + "へコマンド送信成功";
                            AddLog(wkst, Color.Blue);
                            if (MessageSt == "alarm")
                            {
                                // Five 500 Hz tones of 200 ms each, played one after another.
                                for (int i = 0; i < 5; i++)
                                {
                                    Console.Beep(500, 200);
                                }
                            }
                            else if (MessageSt.IndexOf("display") != -1)
                            {
                                // For "display/text", wkstr[1] is "text"; a MessageSt with no '/'
                                // throws and ends in the catch.
                                string[] wkstr = MessageSt.Split('/');
                                MessageBox.Show(wkstr[1], "警告", MessageBoxButtons.OK);
                            }
                            else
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

                                USBRecieveTimer.Enabled = false;
                                System.Threading.Thread.Sleep(100);

                                byte[] data_buf = new byte[100];
                                data_buf = parseText(MessageSt);
                                if (data_buf == null) return;

                                byte[] buf = new byte[1];
                                for (int i = 0; i < data_buf.Length; i++)
                                {
                                    System.Threading.Thread.Sleep(50);
                                    buf[0] = data_buf[i];
                                    device.Transfer(buf);
                                }
                                Jikko_Flag = true;


                            }
                            // This log line is written in all three MessageSt cases, after the
                            // success line above, unless a device check or parseText returned
                            // early.
                            wkst = Server_IP + "からプログラムデータ受信";
                            AddLog(wkst, Color.Blue);
                        }
                        else if (_peopleCount == "6" || _peopleCount == "7")
                        {
                            // Roles "6" and "7" only log the successful send.
                            string wkst = Server_IP + "へコマンド送信成功";
                            AddLog(wkst, Color.Blue);
                        }
                        else if (_peopleCount == "2" || _peopleCount == "3")
                        {
                            // For pictures, the entry keeps the header of Msg and swaps the base64
                            // part for savePictureName, so display_List holds a file name instead
                            // of image data.
                            if (data_tmp2[0] == "画像")
                            {
                                string[] wkstr = { "/message=" };
                                string[] data_tmptmp3 = Msg.Split(wkstr, StringSplitOptions.None);
                                add_display_List(data_tmptmp3[0] + "/message=" + savePictureName);
                            }
                            else
                            {
                                add_display_List(Msg);
                            }
                        }
                    }
                    else if (comands != "SIGNAL")
                    {
                        // Every command except "SIGNAL" that reaches here is handled by role. Role
                        // "6" acts on MessageSt like role "5" above. Role "3" handles pictures and
                        // text like the CLIENT_A branch but sends no reply.
                        if (_peopleCount == "6")
                        {
                            string wkst;
                            if (MessageSt == "alarm")
                            {
                                for (int i = 0; i < 5; i++)
                                {
                                    Console.Beep(500, 200);
                                }
                            }
                            else if (MessageSt.IndexOf("display") != -1)
                            {
                                string[] wkstr = MessageSt.Split('/');
                                MessageBox.Show(wkstr[1], "警告", MessageBoxButtons.OK);
                            }
                            else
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


                                USBRecieveTimer.Enabled = false;
                                System.Threading.Thread.Sleep(100);
                                byte[] data_buf = new byte[100];
                                data_buf = parseText(MessageSt);
                                if (data_buf == null) return;

                                byte[] buf = new byte[1];
                                for (int i = 0; i < data_buf.Length; i++)
                                {
                                    System.Threading.Thread.Sleep(50);
                                    buf[0] = data_buf[i];
                                    device.Transfer(buf);
                                }
                                Jikko_Flag = true;
                            }
                            // The log names the sender only when NameSt is not empty; NameSt holds
                            // whatever the last repaint left in it.
                            if (NameSt != "")
                            {
                                wkst = NameSt + "(" + Server_IP + ")からプログラムデータ受信";
                            }
                            else
                            {
                                wkst = Server_IP + "からプログラムデータ受信";
                            }
                            AddLog(wkst, Color.Blue);

                        }
                        else if (_peopleCount == "3")
                        {
                            // This is the same chunk reassembly as the CLIENT_A branch, and
                            // picture_IP is again set to ClientA_IP.
                            if (data_tmp2[0] == "画像")
                            {
                                int u_count = int.Parse(data_tmp2[9]);
                                int c_count = int.Parse(data_tmp2[10]);

                                if (picturemode == false)
                                {
                                    P_data = new string[u_count];
                                    P_dataCount = 0;
                                    picturemode = true;
                                    picture_IP = ClientA_IP;
                                }

                                string[] wkstr = { "/message=" };
                                string[] data_tmptmp3 = MessageSt.Split(wkstr, StringSplitOptions.None);
                                P_data[c_count] = data_tmptmp3[1];
                                if (P_dataCount + 1 == u_count)
                                {
                                    picturemode = false;
                                    picture_IP = "";

                                    //描画
                                    string wkst = "";
                                    for (int i = 0; i < u_count; i++)
                                    {
                                        wkst = wkst + P_data[i];
                                    }
                                    P_data = null;
                                    string savename = "";
                                    if (data_tmp[1].IndexOf(":") > 0)
                                    {
                                        savename = Path.GetFileName(data_tmp[1].Replace(":", ""));
                                    }
                                    else
                                    {
                                        savename = Path.GetFileName(data_tmp[1]);

                                    }
                                    draw_Picture_Binary(wkst, savename + ".jpg");
                                    string wk_file = Msg.Replace(data_tmptmp3[1], savename + ".jpg");
                                    // Here only comma field 2 is set to "受信", rather than
                                    // replacing every "送信" in the line as the CLIENT_A branch
                                    // does.
                                    wk_file = MyFunction.change_Array_Data(wk_file, ',', 2, "受信");

                                    add_display_List(wk_file);
                                }
                                else
                                {
                                    P_dataCount += 1;
                                    return;
                                }
                            }
                            else
                            {

                                // Text lines get the local receive font settings in slash fields 8
                                // to 10 and are marked "受信" in comma field 2.
                                string wk_file = MyFunction.change_Array_Data(data_tmp[8], '/', 8, recieve_fontsize);
                                wk_file = MyFunction.change_Array_Data(wk_file, '/', 9, recieve_fontcolor);
                                wk_file = MyFunction.change_Array_Data(wk_file, '/', 10, recieve_backcolor);
                                wk_file = MyFunction.change_Array_Data(Msg, ',', 8, wk_file);
                                wk_file = MyFunction.change_Array_Data(wk_file, ',', 2, "受信");

                                add_display_List(wk_file);
                            }

                        }
                    }
                }
            }
            catch
            {
                // Every failure inside the method ends here with only a console note. A
                // half-received picture keeps picturemode and P_data as they were.
                Console.Write("Message_Processで例外");
            }
        }

        /// <summary>
        /// Sets networkMode 1, so picture entries are looked up under Base_Folder_Name during the
        /// repaint, and then repaints the whole list.
        /// </summary>
        private void add_display_List(string add_St)
        {

            display_List.Add(add_St);
            networkMode = 1;
            disp_MessagepictureBox();
        }

        /// <summary>
        /// Redraws all of display_List from the top. Every call clears the surface and rebuilds
        /// coordinate_List, so entries are never drawn one at a time.
        /// </summary>
        private void disp_MessagepictureBox()
        {
            // The background color follows the newest entry: "送信" uses disp_color and anything
            // else uses recieve_dispcolor. An empty setting or an empty list falls back to RGB
            // 255, 224, 192.
            if (display_List.Count == 0)
            {
                m_grfx.Clear(Color.FromArgb(255, 224, 192));
            }
            else
            {
                string[] tempst = display_List[display_List.Count - 1].Split(',');
                if (tempst[2] == "送信")
                {
                    if (disp_color != "")
                    {
                        m_grfx.Clear(MyFunction.Get_ColorName(disp_color));
                    }
                    else
                    {
                        m_grfx.Clear(Color.FromArgb(255, 224, 192));
                    }
                }
                else
                {
                    if (recieve_dispcolor != "")
                    {
                        m_grfx.Clear(MyFunction.Get_ColorName(recieve_dispcolor));
                    }
                    else
                    {
                        m_grfx.Clear(Color.FromArgb(255, 224, 192));
                    }

                }
            }


            coordinate_List.Clear();
            m_zahyouY = 0;
            // m_zahyouY is the running y position, and each drawing step below advances it by the
            // height it used.
            for (int i = 0; i < display_List.Count; i++)
            {
                string[] data_tmp1 = display_List[i].Split(',');
                string[] data_tmp2 = data_tmp1[8].Split('/');
                if (data_tmp1[2] == "送信")
                {
                    //送信先のIPアドレスチェック
                    string[] tempstr = data_tmp1[6].Split('/');
                    // Comma field 6 holds the recipient. A single address is kept whole, while a
                    // '/'-separated list is cut down to the last dotted part of each, so
                    // "a.b.c.5/a.b.c.12" becomes "5 12".
                    if (tempstr.Length == 1)
                    {
                        ClientB_IP = data_tmp1[6];
                    }
                    else
                    {
                        ClientB_IP = "";
                        for (int ii = 0; ii < tempstr.Length; ii++)
                        {
                            string[] tempstr2 = tempstr[ii].Split('.');
                            ClientB_IP += tempstr2[3];
                            if (ii != tempstr.Length - 1) ClientB_IP += " ";
                        }
                    }
                    //文字列の吹き出し部分
                    if (data_tmp2[2] == "削除")
                    {
                        // Deletion is checked before the entry's type, so a deleted picture or
                        // stamp is drawn as a text placeholder. The placeholder splits into 11
                        // slash fields, with its text at index 7 and empty fields 8 to 10, so
                        // default font settings apply.
                        NameSt = data_tmp1[7];
                        draw_Fukidashi1(data_tmp1[1], "///////削除されました///", m_zahyouY);
                        m_zahyouY += Fukidashi_H + 5;

                    }
                    else if (data_tmp2[0] == "画像")
                    {
                        NameSt = data_tmp1[7];
                        string[] wkstr = { "/message=" };
                        string[] data_tmptmp3 = data_tmp1[8].Split(wkstr, StringSplitOptions.None);
                        // Sent pictures sit at the right: the file size at Width − 250 and the
                        // image at Width − 200. draw_Picture advances m_zahyouY by 15 + height +
                        // 5, so the time drawn at m_zahyouY − 20 lands 15 px above the image's
                        // lower edge.
                        draw_filesize(int.Parse(data_tmp2[8]), MessagepictureBox.Width - 250, m_zahyouY);
                        // With networkMode 1 the stored name is relative to Base_Folder_Name;
                        // after a log reload (mode 2) it is used as stored.
                        if (networkMode == 1)
                        {
                            draw_Picture(MyFunction.Base_Folder_Name() + data_tmptmp3[1], MessagepictureBox.Width - 200, m_zahyouY);
                        }
                        else
                        {
                            draw_Picture(data_tmptmp3[1], MessagepictureBox.Width - 200, m_zahyouY);
                        }
                        draw_Time(data_tmp1[1], MessagepictureBox.Width - 250, m_zahyouY - 20);
                    }
                    else if (data_tmp2[0] == "スタンプ")
                    {
                        NameSt = data_tmp1[7];
                        // Stamps are images from the Img/illust folder under the start-up path,
                        // named by slash field 7.
                        stamp_url = Application.StartupPath + "/Img/illust/" + data_tmp2[7];
                        draw_Stamp(stamp_url, MessagepictureBox.Width - 55, m_zahyouY);
                        // draw_Stamp has already moved m_zahyouY past its 15 px header, so the
                        // time at +40 sits beside the stamp's lower part, and the extra 55 clears
                        // the 50 px stamp.
                        draw_Time(data_tmp1[1], MessagepictureBox.Width - 105, m_zahyouY + 40);
                        m_zahyouY += 55;
                    }
                    else if (data_tmp2[0] == "文字")
                    {
                        NameSt = data_tmp1[7];
                        if (data_tmp1[6].IndexOf("/") == -1)
                        {
                            ClientB_IP = data_tmp1[6];
                        }
                        else
                        {
                            ClientB_IP = "";
                            tempstr = data_tmp1[6].Split('/');
                            for (int ii = 0; ii < tempstr.Length; ii++)
                            {
                                string[] tempstr2 = tempstr[ii].Split('.');
                                ClientB_IP += tempstr2[3];
                                if (ii != tempstr.Length - 1) ClientB_IP += " ";
                            }
                        }
                        draw_Fukidashi1(data_tmp1[1], data_tmp1[8], m_zahyouY);
                        m_zahyouY += Fukidashi_H + 5;
                    }
                }
                else if (data_tmp1[2] == "受信" || data_tmp1[2] == "")
                {
                    //文字列の吹き出し部分
                    if (data_tmp2[2] == "削除")
                    {
                        NameSt = data_tmp1[7];
                        draw_Fukidashi(data_tmp1[1], "///////削除されました///", m_zahyouY);
                        m_zahyouY += Fukidashi_H + 5;
                    }
                    else if (data_tmp2[0] == "画像")
                    {
                        NameSt = data_tmp1[7];
                        string[] wkstr = { "/message=" };
                        string[] data_tmptmp3 = data_tmp1[8].Split(wkstr, StringSplitOptions.None);
                        // Received pictures sit at the left, with the size text at x 200 and the
                        // time 20 px above the new m_zahyouY.
                        draw_filesize(int.Parse(data_tmp2[8]), 200, m_zahyouY);
                        if (networkMode == 1)
                        {
                            draw_Picture_recieve(MyFunction.Base_Folder_Name() + data_tmptmp3[1], 0, m_zahyouY);
                        }
                        else
                        {
                            draw_Picture_recieve(data_tmptmp3[1], 0, m_zahyouY);
                        }
                        draw_Time(data_tmp1[1], 200, m_zahyouY - 20);
                        if (data_tmp2[6] != "" && i == display_List.Count - 1)   // 音は最新のメッセージのみ
                        {
                            play_sound(data_tmp2[6]);
                        }
                    }
                    else if (data_tmp2[0] == "スタンプ")
                    {
                        NameSt = data_tmp1[7];
                        stamp_url = Application.StartupPath + "/Img/illust/" + data_tmp2[7];
                        draw_Stamp(stamp_url, 5, m_zahyouY);
                        draw_Time(data_tmp1[1], 55, m_zahyouY + 40);
                        if (data_tmp2[6] != "" && i == display_List.Count - 1)   // 音は最新のメッセージのみ
                        {
                            play_sound(data_tmp2[6]);
                        }
                        m_zahyouY += 55;

                    }
                    else if (data_tmp2[0] == "文字" || data_tmp2[0] == "エラー")
                    {
                        // Text entries take the sender from comma field 4; error entries are
                        // labelled "サーバー" and take the last '/' part of comma field 5.
                        if (data_tmp2[0] == "文字")
                        {
                            NameSt = data_tmp1[7];
                            ClientA_IP = data_tmp1[4];
                        }
                        else
                        {
                            NameSt = "サーバー";
                            string[] wk_str = data_tmp1[5].Split('/');
                            if (wk_str.Length != 0)
                            {
                                ClientA_IP = wk_str[wk_str.Length - 1];
                            }
                            else
                            {
                                ClientA_IP = Server_IP;
                            }
                        }
                        draw_Fukidashi(data_tmp1[1], data_tmp1[8], m_zahyouY);
                        if (data_tmp2[6] != "" && i == display_List.Count - 1)   // 音は最新のメッセージのみ
                        {
                            play_sound(data_tmp2[6]);
                        }
                        m_zahyouY += Fukidashi_H + 5;


                    }

                }
                // Once the content passes 1000 px, the picture box grows to the content height
                // plus 50; it is never shrunk here.
                if (m_zahyouY > 1000)
                {
                    MessagepictureBox.Height = m_zahyouY + 50;
                }
                //未読から既読へ変更
                display_List[i] = display_List[i].Replace(",未読,", ",既読,");
            }
            // Refresh shows the redrawn surface, and then the scroll position is set from the
            // final m_zahyouY.
            MessagepictureBox.Refresh();
            Set_logMessageBox_Position();
        }


        /// <summary>
        /// Delegate matching AddLog, so the call can be marshalled through Invoke.
        /// </summary>
        private delegate void PrintStringInvoker(string str, System.Drawing.Color col);

        /// <summary>
        /// Callers on another thread go through Invoke, which waits while the UI thread runs
        /// PrivateAddLog.
        /// </summary>
        private void AddLog(string str, System.Drawing.Color col)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new PrintStringInvoker(PrivateAddLog), str, col);
            }
            else
            {
                PrivateAddLog(str, col);
            }
        }


        private void PrivateAddLog(string str, System.Drawing.Color col)
        {
            string line = System.DateTime.Now.ToLongTimeString() + " : " + str + "\n";
            // When the new line would push the box past MaxLength, whole lines are cut from the
            // front. With MaxLength 100, 95 characters present and a 20-character line, the
            // overflow is 15, and text up to and including the first newline at or after position
            // 15 is removed. With no such newline, IndexOf gives −1 and nothing is removed.
            if (logTextBox.TextLength + line.Length > logTextBox.MaxLength)
            {
                int index = logTextBox.TextLength + line.Length - logTextBox.MaxLength;
                index = logTextBox.Text.IndexOf('\n', index) + 1;
                logTextBox.Select(0, index);
                logTextBox.SelectedText = "";
            }
            // The size check uses the ToLongTimeString line, but text is appended only when
            // client_mode is 0, with Get_Time as its prefix.
            if (client_mode == 0)
            {
                logTextBox.AppendText(Get_Time() + "　" + str + System.Environment.NewLine);
            }

            // Focus returns to sendTextBox after every log call, including calls that appended
            // nothing.
            sendTextBox.Focus();
        }

        private void Set_logMessageBox_Position()
        {
            // When the content is taller than the view, it scrolls so the last drawn position sits
            // two thirds down the view. With a height of 300 and m_zahyouY 900, the offset is 900
            // − 200 = 700.
            if (m_zahyouY > logMessageBox.Height)
            {
                //データが溢れた場合
                logMessageBox.AutoScrollPosition = new System.Drawing.Point(0, m_zahyouY - (int)Math.Floor(logMessageBox.Height * 2 / 3 + 0.5));
            }
            else
            {
                //溢れていない場合
                logMessageBox.AutoScrollPosition = new System.Drawing.Point(0, 0);
            }


        }
        /// <summary>
        /// Draws a left-side header line at x 5 in 9 pt MS UI Gothic without moving m_zahyouY.
        /// </summary>
        private void draw_IPText(string St, int y1)
        {
            Font fnt = new Font("MS UI Gothic", 9);
            StringFormat sf = new StringFormat();
            m_grfx.DrawString(St, fnt, System.Drawing.Brushes.Black, 5, y1, sf);
            fnt.Dispose(); sf.Dispose();
        }
        /// <summary>
        /// Draws a received bubble at the left: header, rounded body, tail, text and time. The body
        /// top is m_zahyouY after the 15 px header, and the caller adds Fukidashi_H afterwards.
        /// </summary>
        private void draw_Fukidashi(string disptime, string St, int y1)
        {
            if (NameSt != "")
            {
                draw_IPText(NameSt + "(" + ClientA_IP + ")から", m_zahyouY);
            }
            else
            {
                draw_IPText(ClientA_IP + "から", m_zahyouY);
            }

            m_zahyouY += 15;
            y1 = m_zahyouY;

            //吹き出しの文字列
            string[] wkstr = St.Split('/');
            string fontsize = "";
            string fontcol = "";
            // St is a slash payload: field 7 is the text, 8 the font size (default 9), 9 the text
            // color (default "7") and 10 the bubble color (default WhiteSmoke). A payload with
            // fewer than 11 fields throws.
            if (wkstr[8] == "")
            {
                fontsize = "9";
            }
            else
            {
                fontsize = wkstr[8];
            }
            if (wkstr[9] == "")
            {
                fontcol = "7";
            }
            else
            {
                fontcol = wkstr[9];
            }

            System.Drawing.Brush wk_fukidashiCol;
            if (wkstr[10] == "")
            {
                wk_fukidashiCol = System.Drawing.Brushes.WhiteSmoke;
            }
            else
            {
                wk_fukidashiCol = Get_Font_Color(wkstr[10]);
            }

            // A non-numeric size in field 8 makes int.Parse throw.
            Font fnt = new Font("MS UI Gothic", int.Parse(fontsize), FontStyle.Bold);
            StringFormat sf = new StringFormat();

            int fonthabaMax = 170; //170
            int fonthaba = 0;
            int fontkousa = 0;
            int fonttaku = 5;
            int taku_w = 0;
            int taku_sankaku = 4;

            // The text is measured wrapped at 170 px and compared with the height of one character
            // to tell one line from several.
            SizeF measure_fontsize = m_grfx.MeasureString(wkstr[7], fnt, fonthabaMax, sf);
            SizeF measure_1font = m_grfx.MeasureString("あ", fnt, fonthabaMax, sf);
            int honbun_H = (int)System.Math.Ceiling((double)measure_fontsize.Height + 0.5);
            int honbun_W = (int)System.Math.Ceiling((double)measure_fontsize.Width + 0.5); ;

            //入力文字列の行数
            int switch_1row = 0;
            // Exact height equality means one line. Otherwise the count is the height ratio plus
            // 1, for example 36 / 12 + 1 = 4, and below only whether it equals 1 matters.
            if (measure_fontsize.Height == measure_1font.Height)
            {
                switch_1row = 1;
            }
            else
            {
                double wk_row = System.Math.Floor((double)measure_fontsize.Height + 0.5) / System.Math.Floor((double)measure_1font.Height + 0.5) + 1;
                switch_1row = (int)wk_row;
            }


            // For one line, the body is as wide as the text and taku_w is half the bubble height,
            // so the ends are half circles. With a text height of 15, taku_w is (15 + 10) / 2 = 12
            // and the bubble is text width + 24 wide.
            if (switch_1row == 1)
            {
                //入力文字列が一行の場合
                fonthaba = honbun_W;
                taku_w = (honbun_H + fonttaku * 2) / 2;
            }
            else
            {
                //入力文字列が複数行の場合
                fonthaba = fonthabaMax;
                // Several lines use the full 170 px width with a 10 px corner radius.
                taku_w = 10;
            }

            fontkousa = honbun_H;

            int fukidashi_w = fonthaba + taku_w * 2;
            int fukidashi_h = honbun_H + fonttaku * 2;
            //吹き出しの微調整
            int fukidashi_zurashi = 5;


            Fukidashi_H = fukidashi_h + 5;
            // The tail is a 4 px triangle on the top edge near the left end, pointing up to y1;
            // the body starts 4 px lower.
            System.Drawing.Point[] points = new System.Drawing.Point[3] {
                new System.Drawing.Point(fukidashi_zurashi + taku_w , y1 +taku_sankaku),
                new System.Drawing.Point(fukidashi_zurashi + taku_w + taku_sankaku,y1),
                new System.Drawing.Point(fukidashi_zurashi + taku_w + taku_sankaku*2,y1+taku_sankaku)
            };
            //吹き出しのリボン表示
            if (switch_1row == 1)
            {
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi + taku_w, y1 + taku_sankaku, fonthaba, fukidashi_h);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi + fonthaba, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
            }
            else
            {
                // Builds a rounded rectangle from four corner circles, two side strips and a
                // centre block.
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku + fukidashi_h - taku_w * 2, taku_w * 2, taku_w * 2);
                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku + taku_w, taku_w, fukidashi_h - taku_w * 2);

                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi + taku_w, y1 + taku_sankaku, fonthaba, fukidashi_h);

                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi + fukidashi_w - taku_w, y1 + taku_sankaku + taku_w, taku_w, fukidashi_h - taku_w * 2);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi + fonthaba, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi + fonthaba, y1 + taku_sankaku + fukidashi_h - taku_w * 2, taku_w * 2, taku_w * 2);
            }
            m_grfx.FillPolygon(wk_fukidashiCol, points);

            // Text is drawn in a box inset by taku_w from the left and 5 px below the body top,
            // sized to the measured text.
            RectangleF hyouji_range = new RectangleF(fukidashi_zurashi + taku_w, y1 + taku_sankaku + fonttaku, fonthaba, fontkousa);

            m_grfx.DrawString(wkstr[7], fnt, Get_Font_Color(fontcol), hyouji_range);

            //日時表示
            Font fnt3 = new Font("MS UI Gothic", 9);
            // The time sits 10 px right of the bubble, near its lower edge.
            int h3 = y1 + fukidashi_h - 10;
            int j3 = fukidashi_w + fukidashi_zurashi + 10;
            m_grfx.DrawString(disptime, fnt3, System.Drawing.Brushes.Black, j3, h3, sf);
            fnt.Dispose(); fnt3.Dispose(); sf.Dispose();

            // coordinate_List gets "left,top,right,bottom" for the bubble, spanning y1 to y1 +
            // fukidashi_h.
            coordinate_List.Add(fukidashi_zurashi + "," + y1 + "," + (fukidashi_zurashi + fukidashi_w) + "," + (y1 + fukidashi_h));
        }
        /// <summary>
        /// Draws a 50 × 50 stamp. An x under 30 means the received side, with a "から" header from
        /// ClientA_IP; otherwise a right-aligned "へ" header to ClientB_IP is drawn.
        /// </summary>
        private void draw_Stamp(string stamp_path, int x, int y)
        {
            if (x < 30)
            {
                if (NameSt != "")
                {
                    draw_IPText(NameSt + "(" + ClientA_IP + ")から", m_zahyouY);
                }
                else
                {
                    draw_IPText(ClientA_IP + "から", m_zahyouY);
                }
            }
            else
            {
                if (NameSt != "")
                {
                    draw_IPText1(NameSt + "(" + ClientB_IP + ")へ", m_zahyouY);
                }
                else
                {
                    draw_IPText1(ClientB_IP + "へ", m_zahyouY);
                }
            }
            m_zahyouY += 15;

            y = m_zahyouY;

            //スタンプの画像(50*50）
            Bitmap stampImg = new Bitmap(stamp_path);
            // White pixels become transparent so the background shows through. The bitmap is
            // disposed right after drawing, which releases the file it was loaded from.
            stampImg.MakeTransparent(Color.White);
            m_grfx.DrawImage(stampImg, x, y, 50, 50);
            stampImg.Dispose();
            coordinate_List.Add(x + "," + y + "," + (x + 50) + "," + (y + 50));
        }

        /// <summary>
        /// Draws a time label at the given point without moving m_zahyouY.
        /// </summary>
        private void draw_Time(string disptime, int x, int y)
        {
            Font fnt = new Font("MS UI Gothic", 9);
            StringFormat sf = new StringFormat();
            m_grfx.DrawString(disptime, fnt, System.Drawing.Brushes.Black, x, y, sf);
            fnt.Dispose(); sf.Dispose();

        }
        /// <summary>
        /// Draws the text on m_grfx1 at x 5 and on m_grfx right-aligned 10 px from the box edge;
        /// with a 400 px box and 120 px of text, it starts at 270.
        /// </summary>
        private void draw_IPText1(string St, int y1)
        {
            Font fnt = new Font("MS UI Gothic", 9);
            StringFormat sf = new StringFormat();
            m_grfx1.DrawString(St, fnt, System.Drawing.Brushes.Black, 5, y1, sf);
            System.Drawing.SizeF measuretext = m_grfx1.MeasureString(St, fnt, 1000, sf);
            m_grfx.DrawString(St, fnt, System.Drawing.Brushes.Black, MessagepictureBox.Width - measuretext.Width - 10, y1, sf);
            fnt.Dispose(); sf.Dispose();
        }


        /// <summary>
        /// Mirrors draw_Fukidashi for sent messages: the bubble sits against the right edge, the
        /// bubble color defaults to YellowGreen, and the tail is near the right end. Default size
        /// and color are written back into the split array.
        /// </summary>
        private void draw_Fukidashi1(string disptime, string St, int y1)
        {
            if (NameSt != "")
            {
                draw_IPText1(NameSt + "(" + ClientB_IP + ")へ", m_zahyouY);
            }
            else
            {
                draw_IPText1(ClientB_IP + "へ", m_zahyouY);
            }

            m_zahyouY += 15;
            y1 = m_zahyouY;

            //吹き出しの文字列
            string[] wkstr = St.Split('/');
            if (wkstr[8] == "")
            {
                wkstr[8] = "9";
            }
            if (wkstr[9] == "")
            {
                wkstr[9] = "7";
            }

            System.Drawing.Brush wk_fukidashiCol;
            if (wkstr[10] == "")
            {
                wk_fukidashiCol = System.Drawing.Brushes.YellowGreen;
            }
            else
            {
                wk_fukidashiCol = Get_Font_Color(wkstr[10]);
            }

            Font fnt = new Font("MS UI Gothic", int.Parse(wkstr[8]), FontStyle.Bold);
            StringFormat sf = new StringFormat();

            int fonthabaMax = 170; //170
            int fonthaba = 0;
            int fontkousa = 0;
            int fonttaku = 5;
            int taku_w = 0;
            int taku_sankaku = 4;

            SizeF measure_fontsize = m_grfx.MeasureString(wkstr[7], fnt, fonthabaMax, sf);
            SizeF measure_1font = m_grfx.MeasureString("あ", fnt, fonthabaMax, sf);
            int honbun_H = (int)Math.Ceiling((double)measure_fontsize.Height + 0.5);
            int honbun_W = (int)Math.Ceiling((double)measure_fontsize.Width + 0.5);

            //入力文字列の行数
            int switch_1row = 0;
            if (measure_fontsize.Height == measure_1font.Height)
            {
                switch_1row = 1;
            }
            else
            {
                double wk_row = Math.Floor((double)measure_fontsize.Height + 0.5) / Math.Floor((double)measure_1font.Height + 0.5) + 1;
                switch_1row = (int)wk_row;
            }


            if (switch_1row == 1)
            {
                //入力文字列が一行の場合
                fonthaba = honbun_W;
                taku_w = (honbun_H + fonttaku * 2) / 2;
            }
            else
            {
                //入力文字列が複数行の場合
                fonthaba = fonthabaMax;
                taku_w = 10;
            }

            fontkousa = honbun_H;

            int fukidashi_w = fonthaba + taku_w * 2;
            int fukidashi_h = honbun_H + fonttaku * 2;
            //描画位置
            int fukidashi_zurashi = MessagepictureBox.Width - fukidashi_w - 10;

            // The bubble ends 10 px before the right edge of the box, so a Width of 400 and a
            // bubble width of 150 give a left edge of 240.
            Fukidashi_H = fukidashi_h + 5;
            System.Drawing.Point[] points = new System.Drawing.Point[3] {
                new System.Drawing.Point(fukidashi_zurashi + fukidashi_w -taku_w-taku_sankaku*2, y1 +taku_sankaku),
                new System.Drawing.Point(fukidashi_zurashi + fukidashi_w -taku_w-taku_sankaku,y1),
                new System.Drawing.Point(fukidashi_zurashi + fukidashi_w -taku_w,y1+taku_sankaku)
            };
            //吹き出しのリボン表示
            if (switch_1row == 1)
            {
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi + taku_w, y1 + taku_sankaku, fonthaba, fukidashi_h);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi + fonthaba, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
            }
            else
            {
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku + fukidashi_h - taku_w * 2, taku_w * 2, taku_w * 2);
                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi, y1 + taku_sankaku + taku_w, taku_w, fukidashi_h - taku_w * 2);

                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi + taku_w, y1 + taku_sankaku, fonthaba, fukidashi_h);

                m_grfx.FillRectangle(wk_fukidashiCol, fukidashi_zurashi + fukidashi_w - taku_w, y1 + taku_sankaku + taku_w, taku_w, fukidashi_h - taku_w * 2);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi + fonthaba, y1 + taku_sankaku, taku_w * 2, taku_w * 2);
                m_grfx.FillEllipse(wk_fukidashiCol, fukidashi_zurashi + fonthaba, y1 + taku_sankaku + fukidashi_h - taku_w * 2, taku_w * 2, taku_w * 2);
            }
            m_grfx.FillPolygon(wk_fukidashiCol, points);

            RectangleF hyouji_range = new RectangleF(fukidashi_zurashi + taku_w, y1 + taku_sankaku + fonttaku, fonthaba, fontkousa);

            m_grfx.DrawString(wkstr[7], fnt, Get_Font_Color(wkstr[9]), hyouji_range);

            //日時表示
            Font fnt3 = new Font("MS UI Gothic", 9);
            int h3 = y1 + fukidashi_h - 10;
            // The time is drawn 50 px left of the bubble.
            int j3 = fukidashi_zurashi - 50;
            m_grfx.DrawString(disptime, fnt3, System.Drawing.Brushes.Black, j3, h3, sf);
            fnt.Dispose(); fnt3.Dispose(); sf.Dispose();

            coordinate_List.Add(fukidashi_zurashi + "," + y1 + "," + (fukidashi_zurashi + fukidashi_w) + "," + (y1 + fukidashi_h));
        }
        /// <summary>
        /// Draws the fixed file message.jpg from Base_Folder_Name under a sent header; m_zahyouY
        /// moves by 15 plus the image height plus 5.
        /// </summary>
        private void draw_Picture(int x, int y)
        {
            if (NameSt != "")
            {
                draw_IPText1(NameSt + "(" + ClientB_IP + ")へ", m_zahyouY);
            }
            else
            {
                draw_IPText1(ClientB_IP + "へ", m_zahyouY);
            }

            m_zahyouY += 15;
            y = m_zahyouY;
            string path = MyFunction.Base_Folder_Name() + "message.jpg";
            Bitmap bmp = new Bitmap(path);
            m_grfx.DrawImage(bmp, x, y);
            m_zahyouY += bmp.Height + 5;
            coordinate_List.Add(x + "," + y + "," + (x + bmp.Width) + "," + (y + bmp.Height));
            bmp.Dispose();
        }

        /// <summary>
        /// Same layout as the overload above, but for a given path, which is not prefixed here;
        /// disp_MessagepictureBox adds Base_Folder_Name when networkMode is 1.
        /// </summary>
        private void draw_Picture(string path, int x, int y)
        {
            if (NameSt != "")
            {
                draw_IPText1(NameSt + "(" + ClientB_IP + ")へ", m_zahyouY);
            }
            else
            {
                draw_IPText1(ClientB_IP + "へ", m_zahyouY);
            }

            m_zahyouY += 15;
            y = m_zahyouY;

            // A missing or unreadable file makes this throw, and the exception passes to the
            // caller.
            Bitmap bmp = new Bitmap(path);
            m_grfx.DrawImage(bmp, x, y);
            m_zahyouY += bmp.Height + 5;
            coordinate_List.Add(x + "," + y + "," + (x + bmp.Width) + "," + (y + bmp.Height));
            bmp.Dispose();
        }
        /// <summary>
        /// Decodes base64 text into an image and saves it as message_recieve.jpg in
        /// Base_Folder_Name; invalid base64 throws FormatException.
        /// </summary>
        private void draw_Picture_Binary(string St)
        {
            byte[] bytes = System.Convert.FromBase64String(St);
            MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length);
            // The stream stays open until after Save, because an Image created by FromStream reads
            // from its stream while it is in use.
            Image image = Image.FromStream(ms, true);

            image.Save(MyFunction.Base_Folder_Name() + "message_recieve.jpg");
            ms.Dispose();
            image.Dispose();
        }

        /// <summary>
        /// Same decoding as above with a caller-chosen file name; Message_Process passes the save
        /// name plus ".jpg".
        /// </summary>
        private void draw_Picture_Binary(string St, string fileName)
        {
            byte[] bytes = System.Convert.FromBase64String(St);
            MemoryStream ms = new MemoryStream(bytes, 0, bytes.Length);
            Image image = Image.FromStream(ms, true);

            image.Save(MyFunction.Base_Folder_Name() + fileName);
            ms.Dispose();
            image.Dispose();
        }

    }
}
