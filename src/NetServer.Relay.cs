/*
 * Takes the first queued entry from Log_process, parses its comma fields, and either buffers it as
 * one chunk of a multi-part image or runs the loaded command program in Command_List against it.
 * The program is a flat list of strings read as a small jump-table interpreter: an opcode sits at
 * index syokicnt, its operands and jump targets sit in the following slots, and most steps set
 * syokicnt to a target parsed from one of those slots. The result decides whether the message is
 * forwarded to terminals, relayed to another server, or answered with an error. State is shared
 * with the rest of the form through fields: savelogSt and MessageSt are rewritten before Send
 * calls, image chunks build up in P_data across calls, and HostPassSt, MessagePassSt and
 * PictureDataSize are read by later steps. server_Flag and client_mode choose which interpreter
 * runs, and replies of kind HOST_S or ERR_S are passed back one hop along the '/'-separated chain
 * in Server_IP.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using System.Drawing.Imaging;

using HidSharp;

namespace MILANOR
{
    public partial class NetServer : Form
    {
        //
        //  簡易コマンドで画像送信の場合でモードが変わってしまった場合の処置
        //
        private void DoActionCommand()
        {
            // The whole body runs inside one try, so a malformed field (an int.Parse on
            // non-numeric text, an index past the end of a split array, IPAddress.Parse on a bad
            // address) falls through to the catch at the end instead of escaping to the caller.
            // Sends and log writes made before the failure stay done.
            try
            {
                // Log_process_Count is the cached length of Log_process; zero means there is
                // nothing to handle, and every path below that removes an entry refreshes it from
                // Log_process.Count.
                if (Log_process_Count == 0) return;

                // A queued entry has the shape time|kind|payload. Only the first three '|' parts
                // are read, so anything after a further '|' in the payload is dropped. The kind in
                // sp1[1] (CLIENT_A, CLIENT_S, HOST_S, ERR_S) drives all routing below.
                string[] sp1 = Log_process[0].Split('|');
                string timeSt = sp1[0];
                string ipSt = sp1[1];
                // savelogSt starts as the raw comma-separated payload. Later steps replace single
                // comma fields of it with MyFunction.change_Array_Data, which is used here with
                // the separator, a field index and a new value: field 5 for the server chain, 7
                // for a name and 8 for the message.
                savelogSt = sp1[2];

                string[] sp = sp1[2].Split(',');
                // Indices 0 through 8 are read below, so an entry with fewer than nine comma
                // fields is removed under the lock and discarded without any log line.
                if (sp.Length < 9) //受信する一行の条件数が満たされていない場合は処理しない。
                {
                    lock (Log_process) Log_process.RemoveAt(0);
                    Log_process_Count = Log_process.Count;
                    return;
                }

                // Field layout used throughout: 0 is compared with _peopleCount, 1 is reused when
                // an error line is rebuilt, 4 is the sending client, 5 the server chain, 6 the
                // recipient list, 7 a name and 8 the message. A message containing commas is cut
                // at the first one in MessageSt, while savelogSt keeps the whole line.
                ClientA_IP = sp[4];
                Server_IP = sp[5];
                ClientB_IP = sp[6];
                string NameSt = sp[7];
                MessageSt = sp[8];

                //--------------------------------------------------
                // 画像送信後すぐにテキストメッセージを送る場合があるので
                // 連続した画像送信ではない場合は待機させる。

                if (picturemode)
                {
                    // While an image is being collected, entries from any sender other than
                    // picture_IP are moved to Log_Pool instead of being handled, so chunks of one
                    // image are not interleaved with other traffic. Entries from the collecting
                    // sender continue below.
                    if (picture_IP != ClientA_IP)
                    {
                        lock (Log_process)   // 処理スレッドが Log_Pool を移している間は待つ
                        {
                            // The add and the removal happen inside one lock on Log_process, so
                            // any other code that locks Log_process sees the entry in exactly one
                            // of the two lists.
                            Log_Pool.Add(Log_process[0]);
                            Log_process.RemoveAt(0);
                        }
                        Log_process_Count = Log_process.Count;
                        return;
                    }
                }

                //--------------------------------------------------

                lock (Log_process) Log_process.RemoveAt(0);
                // From here on the entry is consumed: every early return below leaves it removed
                // from Log_process, so a rejected message is not retried.
                Log_process_Count = Log_process.Count;

                if (ClientA_IP != "")
                {
                    // Check_IP_add runs before the mode and message checks, so it is called for
                    // the sender even when the message is rejected just below.
                    Check_IP_add(ClientA_IP, NameSt);     // 端末番号に登録されていない場合は登録する。
                }

                //-----------------------------------------------------
                //  ①授業データを受信
                //  mode=0なのに授業データが来た場合
                //  クライアントの文字列がお互いに来た場合
                //-----------------------------------------------------
                if (_peopleCount != sp[0])
                {
                    // Field 0 must equal _peopleCount; on a mismatch the message is logged as
                    // received in a different mode and the already-removed entry is dropped.
                    string MessageSt1 = "データを受信しましたがモードが異なる為処理できませんでした。";
                    Log_Add(MessageSt1);
                    return;
                }

                //-----------------------------------------------------
                //  ②同じモードが連続する ため escape処理
                //  信号、文章のもの
                //-----------------------------------------------------
                if (MessageSt == "")
                {
                    // An empty message field cannot be split into a command, so it is logged as
                    // unprocessable and dropped.
                    string MessageSt1 = "データを受信しましたが処理できませんでした。";
                    Log_Add(MessageSt1);
                    return;
                }

                //-------------------------------------------------------
                //　待機中のモードから作業中に切り替え
                //　呼び出し用のプログラムを探知
                //-------------------------------------------------------

                string[] mesco = MessageSt.Split('/');

                //　クライアントに呼び出しプログラムを送る
                //　ただし、ExCell(エクセル)の場合コマンドがない為、実行しない
                if (ipSt == "CLIENT_A" || ipSt == "CLIENT_S")
                {
                    // mesco is MessageSt split on '/': slot 0 names the kind (画像, 文字, スタンプ, 削除 and
                    // エラー are tested below), slot 7 carries the text, stamp file or image name,
                    // and for images slot 8 holds the byte size and slot 9 the number of chunks.
                    // Image chunks from CLIENT_A, or from CLIENT_S when not a server, are buffered
                    // here before any program step runs.
                    if (mesco[0] == "画像")
                    {
                        // On a server, image chunks arriving from another server (CLIENT_S) skip
                        // buffering and go straight on to the program below; all other image
                        // chunks are collected.
                        if (server_Flag == true && ipSt == "CLIENT_S") { } else
                        {
                            // PictureMax is the announced chunk total from slot 9; a missing slot
                            // or non-numeric value throws and ends in the catch.
                            int PictureMax = int.Parse(mesco[9]);
                            int PictureMode = int.Parse(mesco[10]);

                            // A zero or negative chunk count ends any collection in progress and
                            // drops this entry.
                            if (PictureMax <= 0)
                            {
                                picturemode = false;
                                picture_IP = "";
                                return;
                            }

                            //------------------------------------------------
                            // 1回目の処理の場合 => 配列を初期化する。
                            //------------------------------------------------
                            if (picturemode == false)
                            {
                                // The first chunk of a transfer starts a fresh one-slot buffer and
                                // ties picturemode to this sender's address, which is what makes
                                // the Log_Pool diversion above apply to everyone else until the
                                // transfer ends.
                                P_data = new string[1];
                                P_dataCount = 0;
                                picturemode = true;
                                picture_IP = ClientA_IP;
                            }

                            // A chunk arriving after PictureMax chunks have been stored ends
                            // collection without being stored, which also keeps the store below
                            // inside the buffer.
                            if (P_dataCount >= PictureMax)
                            {
                                picturemode = false;
                                picture_IP = "";
                                return;
                            }

                            if (P_data == null || P_dataCount >= P_data.Length)
                            {
                                // The buffer grows by doubling, capped at PictureMax, with long
                                // arithmetic so curLen * 2 cannot overflow int. Example with
                                // PictureMax 5: lengths go 1, then min(5, max(2, 2)) = 2, then
                                // min(5, max(3, 4)) = 4, then min(5, max(5, 8)) = 5, so five
                                // chunks take three resizes.
                                int curLen = (P_data == null) ? 0 : P_data.Length;
                                int newLen = (int)Math.Min(PictureMax, Math.Max((long)P_dataCount + 1, (long)curLen * 2));
                                Array.Resize(ref P_data, newLen);
                            }

                            // The whole raw payload is stored for each chunk, not just the image
                            // text; the part after '/message=' is split out later, either when the
                            // image is rebuilt or when the chunks are resent one by one.
                            P_data[P_dataCount] = savelogSt;

                            //------------------------------------------------
                            // 最終回の付加データが見つかった処理後 =>終了する
                            //------------------------------------------------
                            if (P_dataCount + 1 == PictureMax)
                            {
                                // On the last chunk the buffer is set to exactly PictureMax
                                // entries so later loops over P_data.Length see only stored
                                // chunks. Collection ends, picture_IP is cleared so Log_Pool
                                // diversion stops, and slot 8 is kept in PictureDataSize for the
                                // 548/549 size tests.
                                if (P_data.Length != PictureMax)
                                {
                                    Array.Resize(ref P_data, PictureMax);
                                }
                                picturemode = false;
                                picture_IP = "";
                                // After this the final chunk's entry falls through to the program
                                // below, so the program runs once per image rather than once per
                                // chunk.
                                PictureDataSize = int.Parse(mesco[8]);  //ファイルのバイナリーサイズ
                                //------------------------------------------------

                                //------------------------------------------------
                                // 途中の処理
                                //------------------------------------------------
                            } else
                            {

                                // An intermediate chunk only advances the counter and returns;
                                // nothing is sent or logged until the last chunk arrives.
                                P_dataCount += 1;
                                return;
                            }
                        }
                    }
                }

                //-------------------------------------------------

                string ipname = "";
                // list1name ends up naming this server's own place in the relay chain, and
                // fromcmnd the address the message came from and replies go back to; both are
                // derived from the kind and from Server_IP.
                string list2name = "";
                string fromcmnd = "";
                string list1name;

                if (ipSt == "CLIENT_A")
                {
                    // A message straight from a client: the client is the sender and Server_IP, as
                    // the client wrote it, is this server.
                    fromcmnd = ClientA_IP;
                    list1name = Server_IP;
                } else
                {
                    string[] stIP = Server_IP.Split('/');
                    if (stIP.Length > 1)
                    {
                        if (ipSt == "CLIENT_S")
                        {
                            list1name = stIP[stIP.Length - 1];
                            fromcmnd = stIP[stIP.Length - 2];
                        } else
                        {
                            list1name = stIP[stIP.Length - 2];
                            fromcmnd = stIP[stIP.Length - 1];
                        }
                    } else
                    {
                        // With a one-entry chain the sender is Server_IP itself and this server's
                        // own name is taken from label13.
                        fromcmnd = Server_IP;
                        list1name = label13.Text;
                    }
                }

                // server_Flag selects the server interpreter (opcodes 500 to 561) together with
                // the HOST_S/ERR_S relay; the else branch far below holds the client_mode
                // variants.
                if (server_Flag == true)
                {
                    //-------------------------------------------------
                    //　従来のクライアントからデータを受信したが呼び出し記述が
                    //　行われていない場合のチェック
                    //-------------------------------------------------

                    if (ipSt == "CLIENT_A" || ipSt == "CLIENT_S")
                    {
                        // Without a loaded program nothing can decide the message's route, so the
                        // sender is named in the log and the message is dropped.
                        if (Command_List.Count == 0)
                        {
                            if (NameSt != "")
                            {
                                list2name = NameSt + "(" + ClientA_IP + " )からデータを受信しましたが、プログラム未確定の為処理されませんでした";
                            } else
                            {
                                list2name = ClientA_IP + "からデータを受信しましたが、プログラム未確定の為処理されませんでした";
                            }
                            Log_Add(list2name);
                            return;
                        }

                        // syokicnt is the program counter: an index into Command_List where an
                        // opcode string sits, with its operands and jump targets in the following
                        // slots. Each run starts at index 0.
                        int syokicnt = 0;

                        //-------------------------
                        // 画像の逆変換
                        //-------------------------
                        if (mesco[0] == "画像")
                        {
                            // Only a direct client upload is decoded. Each stored chunk is split
                            // on '/message=' and its second piece overwrites the chunk in P_data,
                            // so after this loop P_data holds only image text.
                            if (ipSt == "CLIENT_A")
                            {
                                string[] patarn1 = new string[] { "/message=" };

                                for (int i = 0; i < P_data.Length; i++)
                                {
                                    string[] sp2 = P_data[i].Split(patarn1, StringSplitOptions.None);
                                    P_data[i] = sp2[1];
                                }

                                // The pieces are joined in arrival order, chunk 0 first, which is
                                // the order they were stored in P_data.
                                string Lines = "";
                                for (int i = 0; i < P_data.Length; i++)
                                {
                                    Lines = Lines + P_data[i];
                                }
                                // draw_Picture_Binary receives the joined text of every chunk;
                                // savelogSt, which still holds the final chunk, is then cut at its
                                // first '/message=' and given savefilepath as the message, so
                                // later log writes record that path instead of image text.
                                draw_Picture_Binary(Lines);
                                string[] sp3 = savelogSt.Split(patarn1, StringSplitOptions.None);
                                savelogSt = sp3[0] + "/message=" + savefilepath;
                            }
                        }

                        // rcnt and Timemax hold the operand of the 550/551 and 558/559 steps while
                        // it is compared.
                        int rcnt = 1;
                        int Timemax = 15;
                        // Timecnt counts executed steps, not time: after 100 steps the run stops
                        // with a timeout log line, which also ends a program whose jumps form a
                        // loop.
                        int Timecnt = 0;
                        for (; ; )
                        {
                            Timecnt += 1;
                            if (Timecnt > 100)
                            {
                                Log_Add("一定時間経過したためタイムアウトになりました。");
                                Log_Add("----------------");
                                break;
                            }

                            try
                            {
                                // DoEvents lets pending window messages run between steps, and
                                // canceled is checked right after; any exception from this block
                                // is swallowed so the step still runs.
                                Application.DoEvents();
                                if (canceled == true)
                                {
                                    // A cancel calls End_Action, clears the drawing surface,
                                    // redraws with Paint_Line and refreshes DropPanel, the same
                                    // cleanup as opcode 501, then returns.
                                    End_Action();
                                    grfx.Clear(Color.FromArgb(230, 230, 250));
                                    Paint_Line();
                                    DropPanel.Refresh();
                                    return;
                                }
                            }
                            catch
                            {

                            }

                            // Draw_Com_Line_Jikko is handed the current index as text once per
                            // step, before that step runs.
                            Draw_Com_Line_Jikko(syokicnt.ToString());

                            //-----------------------
                            // 実行
                            //-----------------------
                            if (Command_List[syokicnt] == "500")
                            {
                                // 500 is the start step: it shows 処理中 in the status label,
                                // disables button1 and jumps to the index in slot +1.
                                Statuslabel.Text = "処理中";
                                button1.Enabled = false;
                                syokicnt = int.Parse(Command_List[syokicnt + 1]);

                                //-----------------------
                                // 終了
                                //-----------------------
                            } else if (Command_List[syokicnt] == "501")
                            {
                                // 501 ends the run with the same cleanup as a cancel. Apart from a
                                // cancel, an exception and the 100-step limit, this is the only
                                // way out of the server loop.
                                End_Action();
                                grfx.Clear(Color.FromArgb(230, 230, 250));
                                Paint_Line();
                                DropPanel.Refresh();
                                return;

                                //-----------------------------
                                // 端末へのデータ送信処理
                                //-----------------------------
                            } else if (Command_List[syokicnt] == "520") {
                                string namek = "";
                                string[] lista = ClientB_IP.Split('/');

                                // Direct from a client: this server writes the sender's and the
                                // recipients' log files itself. The else branch, for messages
                                // relayed in by another server, writes only teacher logs.
                                if (ipSt == "CLIENT_A")
                                {
                                    System.Threading.Thread.Sleep(100);
                                    // namek is the recipient label for the sender's copy: グループ
                                    // when several addresses were given, otherwise whatever
                                    // Check_IP_Entry returns for the single address.
                                    namek = lista.Length > 1 ? "グループ" : Check_IP_Entry(lista[0]);   // 送信元のログに書く送信先の名前

                                    // For 削除, change_File_Data is called for the sender's address
                                    // with slot 1 and 削除 instead of appending; any other kind
                                    // appends savelogSt with field 7 set to namek, so the sender's
                                    // copy names the recipient while recipients' copies keep the
                                    // sender's name.
                                    if (mesco[0] == "削除") {
                                        change_File_Data(fromcmnd, mesco[1], 2, "削除");
                                    } else {
                                        string MessageSt2 = MyFunction.change_Array_Data(savelogSt, ',', 7, namek);
                                        put_Logfile(fromcmnd, MessageSt2, "送信");
                                    }

                                    // Teacher logs get the unmodified line twice: under the
                                    // sender's address with 送信 and under list1name with サーバー.
                                    put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                    put_TeacherLogfile(list1name, savelogSt, "サーバー");
                                    System.Console.WriteLine(fromcmnd);

                                    // Each recipient gets the same delete-or-append treatment with
                                    // 受信 plus its own teacher log entry; the same loop produces
                                    // the screen log lines.
                                    for (int i = 0; i < lista.Length; i++)
                                    {
                                        if (mesco[0] == "削除") {
                                            change_File_Data(lista[i], mesco[1], 2, "削除");
                                        } else {
                                            put_Logfile(lista[i], savelogSt, "受信");
                                        }
                                        put_TeacherLogfile(lista[i], savelogSt, "受信");
                                        // namek is recomputed per recipient so each send line can
                                        // name its terminal; with several addresses it stays グループ.
                                        if (lista.Length > 1)
                                        {
                                            namek = "グループ";
                                        } else
                                        {
                                            namek = Check_IP_Entry(lista[i]);
                                        }
                                        // The receive line is logged once, on the first recipient,
                                        // so a group message shows one receive line followed by
                                        // one send line per terminal.
                                        if (i == 0)
                                        {
                                            // The receive line's wording depends on the kind: 文字
                                            // shows slot 7, スタンプ shows slot 7 up to its first '.',
                                            // 画像 shows slot 7 as the image name, and any other
                                            // kind is worded as a deletion of the entry in slot 1.
                                            if (mesco[0] == "文字")
                                            {
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "")
                                                    {
                                                        list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                                    } else
                                                    {
                                                        list2name = fromcmnd + " から受信：" + mesco[7];
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から受信：" + mesco[7];
                                                }
                                            } else if (mesco[0] == "スタンプ")
                                            {
                                                // Only the part before the first '.' is logged as
                                                // the stamp number; example: a stamp value 12.png is
                                                // logged as スタンプ番号12.
                                                string[] st = mesco[7].Split('.');
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "")
                                                    {
                                                        list2name = NameSt + "(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                                    } else
                                                    {
                                                        list2name = fromcmnd + "から受信：スタンプ番号" + st[0];
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                                }
                                            } else if (mesco[0] == "画像")
                                            {
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "")
                                                    {
                                                        list2name = NameSt + "(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                                    } else
                                                    {
                                                        list2name = fromcmnd + "から画像データ" + mesco[7] + "を受信";
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                                }
                                            } else
                                            {
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "") {
                                                        list2name = NameSt + "(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                                    } else {
                                                        list2name = fromcmnd + "から" + mesco[1] + "のメッセージ削除を受信";
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                                }
                                            }

                                            Log_Add(list2name);
                                        }

                                        // The send line mirrors the receive line but names the
                                        // recipient address, with namek in front when it is not
                                        // empty.
                                        if (mesco[0] == "文字")
                                        {
                                            if (namek != "")
                                            {
                                                ipname = namek + "(" + lista[i] + ")へ送信：" + mesco[7];
                                            } else
                                            {
                                                ipname = lista[i] + "へ送信：" + mesco[7];
                                            }
                                        } else if (mesco[0] == "スタンプ")
                                        {
                                            string[] st = mesco[7].Split('.');
                                            if (namek != "")
                                            {
                                                ipname = namek + "(" + lista[i] + ")へ送信：スタンプ番号" + st[0];
                                            } else
                                            {
                                                ipname = lista[i] + "へ送信：スタンプ番号" + st[0];
                                            }
                                        } else if (mesco[0] == "画像")
                                        {
                                            if (namek != "")
                                            {
                                                ipname = namek + "(" + lista[i] + ")へ画像データ" + mesco[7] + "を送信";
                                            } else
                                            {
                                                ipname = lista[i] + "へ画像データ" + mesco[7] + "を送信";
                                            }
                                        } else
                                        {
                                            if (namek != "") {
                                                ipname = namek + "(" + lista[i] + ")へ" + mesco[1] + "のメッセージ削除を送信";
                                            } else
                                            {
                                                ipname = lista[i] + "へ" + mesco[1] + "のメッセージ削除を送信";
                                            }
                                        }
                                        Log_Add(ipname);
                                        // A separator line closes the block after the last
                                        // recipient.
                                        if (i == lista.Length - 1)
                                        {
                                            Log_Add("----------------");
                                        }
                                    } //for

                                    // The message is rewrapped as 信号 with slots 1 to 6, then
                                    // log_path_St, then the original kind, then slot 7. Example:
                                    // 文字/a/b/c/d/e/f/hello becomes
                                    // 信号/a/b/c/d/e/f/<log_path_St>/文字/hello.
                                    string MessageSt1 = "信号/" + mesco[1] + "/" + mesco[2] + "/" + mesco[3] + "/" + mesco[4] + "/" + mesco[5]
                                        + "/" + mesco[6] + "/" + log_path_St + "/" + mesco[0] + "/" + mesco[7];

                                    // Field 8 of savelogSt is the message field, so this swaps the
                                    // original message for the 信号 form while keeping the
                                    // addressing fields; the Send calls below come after this
                                    // rewrite.
                                    savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 8, MessageSt1);

                                    // The sender is answered with kind HOST and the recipient
                                    // label, then each recipient gets CLIENT_B with the sender's
                                    // name. IPAddress.Parse throws on a malformed address, which
                                    // lands in the catch after any earlier sends have gone out.
                                    IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                    Send(ipHost, "HOST", namek);
                                    for (int i = 0; i < lista.Length; i++)
                                    {
                                        IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(lista[i]), MYPORT);
                                        Send(ipHost1, "CLIENT_B", NameSt);
                                    }
                                }
                                else // AがCLIENT_Bの場合 => CLIENT_AからServer_IP_Bを求める
                                {
                                    //----------------
                                    // 教師機用データ送信
                                    //----------------
                                    put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                    // Relayed in from another server: the sender's and recipients'
                                    // own log files are not written here, only teacher logs for
                                    // this server and each recipient.
                                    for (int i = 0; i < lista.Length; i++)
                                    {
                                        put_TeacherLogfile(lista[i], savelogSt, "受信");
                                    }

                                    // The same 信号 rewrap as on the client path is applied before
                                    // anything is sent.
                                    string MessageSt1 = "信号/" + mesco[1] + "/" + mesco[2] + "/" + mesco[3] + "/" + mesco[4] + "/" + mesco[5]
                                        + "/" + mesco[6] + "/" + log_path_St + "/" + mesco[0] + "/" + mesco[7];

                                    savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 8, MessageSt1);

                                    IPEndPoint ipHost2 = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                    // The answer goes to fromcmnd, the previous hop, as HOST_S so
                                    // that server can pass it back along its chain; sp[7] is the
                                    // same field NameSt was read from.
                                    Send(ipHost2, "HOST_S", sp[7]);

                                    // On this path each recipient is sent to inside the loop,
                                    // before its log lines, rather than after all logging as on
                                    // the client path.
                                    for (int i = 0; i < lista.Length; i++)
                                    {
                                        IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(lista[i]), MYPORT);
                                        Send(ipHost1, "CLIENT_B", NameSt);
                                        // Here namek is only used for the screen log lines.
                                        if (lista.Length > 1)
                                        {
                                            namek = "グループ";
                                        } else
                                        {
                                            namek = Check_IP_Entry(lista[i]);
                                        }
                                        if (i == 0)
                                        {
                                            if (mesco[0] == "文字")
                                            {
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "")
                                                    {
                                                        list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                                    } else
                                                    {
                                                        list2name = fromcmnd + " から受信：" + mesco[7];
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から受信：" + mesco[7];
                                                }
                                            } else if (mesco[0] == "スタンプ")
                                            {
                                                string[] st = mesco[7].Split('.');
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "")
                                                    {
                                                        list2name = NameSt + "(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                                    } else
                                                    {
                                                        list2name = fromcmnd + "から受信：スタンプ番号" + st[0];
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                                }
                                            } else if (mesco[0] == "画像")
                                            {
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "")
                                                    {
                                                        list2name = NameSt + "(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                                    } else
                                                    {
                                                        list2name = fromcmnd + "から画像データ" + mesco[7] + "を受信";
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                                }
                                            } else
                                            {
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "") {
                                                        list2name = NameSt + "(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                                    } else
                                                    {
                                                        list2name = fromcmnd + "から" + mesco[1] + "のメッセージ削除を受信";
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                                }
                                            }

                                            Log_Add(list2name);
                                        }

                                        if (mesco[0] == "文字")
                                        {
                                            if (namek != "")
                                            {
                                                ipname = namek + "(" + lista[i] + ")へ送信：" + mesco[7];
                                            } else
                                            {
                                                ipname = lista[i] + "へ送信：" + mesco[7];
                                            }
                                        } else if (mesco[0] == "スタンプ")
                                        {
                                            string[] st = mesco[7].Split('.');
                                            if (namek != "")
                                            {
                                                ipname = namek + "(" + lista[i] + ")へ送信：スタンプ番号" + st[0];
                                            } else
                                            {
                                                ipname = lista[i] + "へ送信：スタンプ番号" + st[0];
                                            }
                                        } else if (mesco[0] == "画像")
                                        {
                                            if (namek != "")
                                            {
                                                ipname = namek + "(" + lista[i] + ")へ画像データ" + mesco[7] + "を送信";
                                            } else
                                            {
                                                ipname = lista[i] + "へ画像データ" + mesco[7] + "を送信";
                                            }
                                        } else
                                        {
                                            if (namek != "") {
                                                ipname = namek + "(" + lista[i] + ")へ" + mesco[1] + "のメッセージ削除を送信";
                                            } else
                                            {
                                                ipname = lista[i] + "へ" + mesco[1] + "のメッセージ削除を送信";
                                            }
                                        }
                                        Log_Add(ipname);
                                        if (i == lista.Length - 1)
                                        {
                                            Log_Add("----------------");
                                        }
                                    } // for
                                }
                                // 520 uses one slot, so its next step is read from slot +1.
                                syokicnt = int.Parse(Command_List[syokicnt + 1]);

                                //-----------------------------
                                // エーロラ端末へのデータ送信処理
                                //-----------------------------
                            } else if (Command_List[syokicnt] == "527")
                            {
                                string ip_master = Command_List[syokicnt + 1];

                                //-----------------------
                                // 中継用記述を初期化
                                //-----------------------
                                Server_IP = Server_IP + "/" + ip_master;
                                // Field 5 of savelogSt carries the chain, so the relayed line
                                // holds the extended chain.
                                savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 5, Server_IP);

                                // lista is the final recipients as given by the client; they are
                                // only logged here, since the message itself goes to ip_master.
                                string namek = "";
                                string[] lista = ClientB_IP.Split('/');
                                if (ipSt == "CLIENT_A")
                                {
                                    // A fixed 100 ms pause on this thread precedes the log writes
                                    // and the send, as on the 520 client path.
                                    System.Threading.Thread.Sleep(100);
                                    if (mesco[0] == "削除") {
                                        change_File_Data(fromcmnd, mesco[1], 2, "削除");
                                    } else {
                                        // The sender's own copy gets an empty recipient name,
                                        // unlike 520 where it names the recipient.
                                        string MessageSt2 = MyFunction.change_Array_Data(savelogSt, ',', 7, "");
                                        put_Logfile(fromcmnd, MessageSt2, "送信");
                                    }

                                    // Recipients' log files on this server are written, or deleted
                                    // from for 削除, even though the message itself travels on to
                                    // the other server.
                                    for (int i = 0; i < lista.Length; i++)
                                    {
                                        if (mesco[0] == "削除") {
                                            change_File_Data(lista[i], mesco[1], 2, "削除");
                                        } else {
                                            put_Logfile(lista[i], savelogSt, "受信");
                                        }
                                        if (lista.Length > 1)
                                        {
                                            namek = "グループ";
                                        } else
                                        {
                                            namek = Check_IP_Entry(lista[i]);
                                        }
                                    }

                                    //
                                    // 教師機用データ送信
                                    //
                                    put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                    // The teacher logs are written with the line that already
                                    // holds the extended chain.
                                    put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                    //
                                    // Server送信
                                    //
                                    IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(ip_master), MYPORT);
                                    // Only one send happens: to ip_master with kind CLIENT_S and
                                    // the sender's name. The sender receives nothing here; a
                                    // HOST_S reply coming back along the chain is handled by the
                                    // relay branch further down.
                                    Send(ipHost, "CLIENT_S", NameSt);

                                    if (mesco[0] == "文字")
                                    {
                                        // On this path the receive line includes NameSt only when
                                        // fromcmnd is the client itself; otherwise it shows the
                                        // bare address.
                                        if (NameSt != "" && fromcmnd == ClientA_IP)
                                        {
                                            list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                        } else
                                        {
                                            list2name = fromcmnd + "から受信：" + mesco[7];
                                        }
                                    } else if (mesco[0] == "スタンプ")
                                    {
                                        string[] st = mesco[7].Split('.');
                                        if (NameSt != "" && fromcmnd == ClientA_IP)
                                        {
                                            list2name = NameSt + "(" + fromcmnd + ")から受信： スタンプ番号" + st[0];
                                        } else
                                        {
                                            list2name = fromcmnd + "から受信： スタンプ番号" + st[0];
                                        }
                                    } else if (mesco[0] == "画像")
                                    {
                                        if (NameSt != "" && fromcmnd == ClientA_IP)
                                        {
                                            list2name = NameSt + "(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                        } else
                                        {
                                            list2name = fromcmnd + "から画像データ" + mesco[7] + "を受信";
                                        }
                                    } else
                                    {
                                        if (NameSt != "" && fromcmnd == ClientA_IP)
                                        {
                                            list2name = NameSt + "(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                        } else
                                        {
                                            list2name = fromcmnd + "から" + mesco[1] + "のメッセージ削除を受信";
                                        }
                                    }

                                    Log_Add(list2name);

                                    // The send line names the other server by ip_master rather
                                    // than the final recipients.
                                    if (mesco[0] == "文字")
                                    {
                                        ipname = "サーバー(" + ip_master + ")へ送信：" + mesco[7];
                                    } else if (mesco[0] == "スタンプ")
                                    {
                                        string[] st = mesco[7].Split('.');
                                        ipname = "サーバー(" + ip_master + ")へ送信：スタンプ番号" + st[0];
                                    } else if (mesco[0] == "画像")
                                    {
                                        ipname = "サーバー(" + ip_master + ")へ画像データ" + mesco[7] + "を送信";
                                    } else
                                    {
                                        ipname = "サーバー(" + ip_master + ")へ" + mesco[1] + "のメッセージ削除を送信";
                                    }

                                    Log_Add(ipname);
                                    Log_Add("----------------");
                                }
                                else // AがCLIENT_Bの場合 => CLIENT_AからServer_IP_Bを求める
                                {
                                    // Relayed in and relayed on: the label for the send line is
                                    // field 7 when it is not empty, otherwise グループ for several
                                    // recipients or the name Check_IP_Entry returns for
                                    // ClientB_IP.
                                    if (sp[7] == "")
                                    {
                                        //デバイス端末であるかIPアドレスから確認
                                        if (lista.Length > 1)
                                        {
                                            namek = "グループ";
                                        } else
                                        {
                                            namek = Check_IP_Entry(ClientB_IP);
                                        }
                                    } else
                                    {
                                        namek = sp[7];
                                    }

                                    //----------------
                                    // サーバー送信
                                    //----------------
                                    IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(ip_master), MYPORT);
                                    // The message goes on to ip_master as CLIENT_S; only the
                                    // server's teacher log is written, after the screen log.
                                    Send(ipHost1, "CLIENT_S", NameSt);

                                    if (mesco[0] == "文字")
                                    {
                                        if (fromcmnd == ClientA_IP)
                                        {
                                            if (NameSt != "")
                                            {
                                                list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                            } else
                                            {
                                                list2name = fromcmnd + " から受信：" + mesco[7];
                                            }
                                        } else
                                        {
                                            list2name = "サーバー(" + fromcmnd + ")から受信：" + mesco[7];
                                        }
                                    } else if (mesco[0] == "スタンプ")
                                    {
                                        string[] st = mesco[7].Split('.');
                                        if (fromcmnd == ClientA_IP)
                                        {
                                            if (NameSt != "")
                                            {
                                                list2name = NameSt + "(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                            } else
                                            {
                                                list2name = fromcmnd + "から受信：スタンプ番号" + st[0];
                                            }
                                        } else
                                        {
                                            list2name = "サーバー(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                        }
                                    } else if (mesco[0] == "画像")
                                    {
                                        if (fromcmnd == ClientA_IP)
                                        {
                                            if (NameSt != "")
                                            {
                                                list2name = NameSt + "(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                            } else
                                            {
                                                list2name = fromcmnd + "から画像データ" + mesco[7] + "を受信";
                                            }
                                        } else
                                        {
                                            list2name = "サーバー(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                        }
                                    } else
                                    {
                                        if (fromcmnd == ClientA_IP)
                                        {
                                            if (NameSt != "") {
                                                list2name = NameSt + "(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                            } else
                                            {
                                                list2name = fromcmnd + "から" + mesco[1] + "のメッセージ削除を受信";
                                            }
                                        } else
                                        {
                                            list2name = "サーバー(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                        }
                                    }
                                    Log_Add(list2name);

                                    if (mesco[0] == "文字")
                                    {
                                        if (namek != "")
                                        {
                                            ipname = namek + "(" + ip_master + ")へ送信：" + mesco[7];
                                        } else
                                        {
                                            ipname = ip_master + "へ送信：" + mesco[7];
                                        }
                                    } else if (mesco[0] == "スタンプ")
                                    {
                                        string[] st = mesco[7].Split('.');
                                        if (namek != "")
                                        {
                                            ipname = namek + "(" + ip_master + ")へ送信：スタンプ番号" + st[0];
                                        } else
                                        {
                                            ipname = ip_master + "へ送信：スタンプ番号" + st[0];
                                        }
                                    } else if (mesco[0] == "画像")
                                    {
                                        if (namek != "")
                                        {
                                            ipname = namek + "(" + ip_master + ")へ画像データ" + mesco[7] + "を送信";
                                        } else
                                        {
                                            ipname = ip_master + "へ画像データ" + mesco[7] + "を送信";
                                        }
                                    } else
                                    {
                                        if (namek != "") {
                                            ipname = namek + "(" + ip_master + ")へ" + mesco[1] + "のメッセージ削除を送信";
                                        } else
                                        {
                                            ipname = ip_master + "へ" + mesco[1] + "のメッセージ削除を送信";
                                        }
                                    }

                                    Log_Add(ipname);
                                    Log_Add("----------------");
                                    //----------------
                                    // 教師機用データ送信
                                    //----------------
                                    put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                }

                                // 527 uses two slots, the relay address and the jump target, so
                                // its next step is read from slot +2.
                                syokicnt = int.Parse(Command_List[syokicnt + 2]);

                                //-----------------
                                // エラーメッセージ送信
                                //-----------------
                            } else if (Command_List[syokicnt] == "521" || Command_List[syokicnt] == "522"
                                    || Command_List[syokicnt] == "523" || Command_List[syokicnt] == "524"
                                    || Command_List[syokicnt] == "525" || Command_List[syokicnt] == "526")
                            {
                                // 521 to 526 reject the message: the sender gets an error reply,
                                // the teacher logs record both the rejected line and the reply,
                                // and the run continues at slot +2. The opcode only chooses the
                                // reason label written to the screen log.
                                string[] lista = ClientB_IP.Split('/');

                                //
                                // 教師機用データ送信
                                //
                                put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                // For a client's own message the rejected line is appended to the
                                // sender's log file with 送信; for a relayed one
                                // DeleteLastLine_Logfile is called for each recipient address
                                // instead.
                                if (ipSt == "CLIENT_A") {
                                    put_Logfile(fromcmnd, savelogSt, "送信");
                                } else
                                {
                                    for (int i = 0; i < lista.Length; i++)
                                    {
                                        DeleteLastLine_Logfile(lista[i]);
                                    }
                                }

                                //----------
                                // 再送信
                                //----------
                                MessageSt = "エラー/" + mesco[1] + "/" + mesco[2] + "/" + mesco[3] + "/" + mesco[4] + "/" + mesco[5]
                                    + "/" + mesco[6] + "/" + Command_List[syokicnt + 1]
                                    + "/9/7/";

                                // The error reply is rebuilt from scratch: MessageSt becomes エラー
                                // followed by slots 1 to 6, the slot +1 operand and the fixed tail
                                // 9/7/, and savelogSt becomes a fresh nine-field line of
                                // _peopleCount, the original field 1, 受信, 未読, the three addresses,
                                // an empty name and that message.
                                savelogSt = _peopleCount + "," + sp[1] + ",受信,未読,"
                                    + ClientA_IP + "," + Server_IP + "," + ClientB_IP + ",,"
                                    + MessageSt;

                                // The rebuilt error line is appended to the original client's log
                                // file as received.
                                put_Logfile(ClientA_IP, savelogSt, "受信");

                                //----------
                                // ログ
                                //----------
                                if (NameSt != "" && fromcmnd == ClientA_IP)
                                {
                                    list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                } else
                                {
                                    list2name = fromcmnd + " から受信：" + mesco[7];
                                }

                                Log_Add(list2name);

                                // achi is the reason label for the opcode; any opcode reaching the
                                // last else here is 526.
                                string achi = "";
                                if (Command_List[syokicnt] == "521")
                                {
                                    achi = "エラーメッセージ（禁止ワード）";
                                } else if (Command_List[syokicnt] == "522")
                                {
                                    achi = "エラーメッセージ（設定時刻）";
                                } else if (Command_List[syokicnt] == "523")
                                {
                                    achi = "エラーメッセージ（パスワード）";
                                } else if (Command_List[syokicnt] == "524")
                                {
                                    achi = "エラーメッセージ（ファイルサイズ）";
                                } else if (Command_List[syokicnt] == "525")
                                {
                                    achi = "エラーメッセージ（繰り返し）";
                                } else
                                {
                                    achi = "エラーメッセージ（その他）";
                                }

                                Log_Add(fromcmnd + "==> " + achi);
                                Log_Add("----------------");
                                // The jump target is read before MessageSt is rebuilt;
                                // Command_List is not read again in this step.
                                syokicnt = int.Parse(Command_List[syokicnt + 2]);

                                // The message is rewrapped as 信号 like on the 520 path, but its
                                // last slot is the reason label instead of the text; field 8 of
                                // the fresh savelogSt receives it before the reply is sent.
                                MessageSt = "信号/" + mesco[1] + "/" + mesco[2] + "/" + mesco[3] + "/" + mesco[4] + "/" + mesco[5]
                                    + "/" + mesco[6] + "/" + log_path_St + "/" + mesco[0] + "/" + achi;

                                savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 8, MessageSt);

                                //--------
                                // 送信部
                                //--------
                                if (ipSt == "CLIENT_A")
                                {
                                    // A direct client gets ERR, a relaying server ERR_S so it can
                                    // pass the error back along its chain.
                                    IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                    Send(ipHost1, "ERR", "");
                                } else
                                {
                                    IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                    Send(ipHost1, "ERR_S", "");
                                }

                                // Only a direct client gets a teacher log of the reply under its
                                // own address; the server's own teacher copy is written in both
                                // cases.
                                if (ipSt == "CLIENT_A")
                                {
                                    put_TeacherLogfile(fromcmnd, savelogSt, "受信");
                                }
                                put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                //-------------------
                                // 一時停止値取得
                                //-------------------
                            } else if (Command_List[syokicnt] == "530") {
                                // 530 stores slot 5 of the message in MessagePassSt and the slot
                                // +1 operand in HostPassSt, then continues at slot +2. Both are
                                // form fields that the 546/547 steps compare.
                                MessagePassSt = mesco[5];
                                HostPassSt = Command_List[syokicnt + 1];
                                syokicnt = int.Parse(Command_List[syokicnt + 2]);

                                //-------------------
                                // ＭＡＴＣH命令分岐
                                //-------------------
                            } else if (Command_List[syokicnt] == "540" || Command_List[syokicnt] == "541") {

                                // 540/541 test the text in slot 7 against every row of
                                // listView_kinsi; only 文字 messages are tested, every other kind
                                // counts as no match. A row whose second column is 完全一致 needs an
                                // exact match, any other row matches as a substring, and IndexOf
                                // with an empty word matches any text.
                                bool kinsi = false;
                                if (mesco[0] == "文字") {
                                    foreach (ListViewItem ck in listView_kinsi.Items)
                                    {
                                        if (ck.SubItems[1].Text == "完全一致") {
                                            if (ck.SubItems[0].Text == mesco[7])
                                            {
                                                kinsi = true;
                                                break;
                                            }
                                        } else {
                                            if (mesco[7].IndexOf(ck.SubItems[0].Text) >= 0)
                                            {
                                                kinsi = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // 540 jumps to slot +1 on a match and slot +2 otherwise; 541 is
                                // the same test with the two targets swapped.
                                if (Command_List[syokicnt] == "540") {
                                    if (kinsi) {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                } else {
                                    if (kinsi) {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    }
                                }

                            } else if (Command_List[syokicnt] == "542" || Command_List[syokicnt] == "543") {

                                // 542/543 are the same test against listView_toroku: on a match
                                // 542 goes to slot +1 and 543 to slot +2, otherwise the reverse.
                                bool toroku = false;

                                if (mesco[0] == "文字")
                                {
                                    foreach (ListViewItem cn in listView_toroku.Items)
                                    {
                                        if (cn.SubItems[1].Text == "完全一致")
                                        {
                                            if (cn.SubItems[0].Text == mesco[7])
                                            {
                                                toroku = true;
                                                break;
                                            }
                                        }
                                        else
                                        {
                                            if (mesco[7].IndexOf(cn.SubItems[0].Text) >= 0)
                                            {
                                                toroku = true;
                                                break;
                                            }
                                        }
                                    }
                                }

                                if (Command_List[syokicnt] == "542") {
                                    if (toroku) {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                } else {
                                    if (toroku) {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                    else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    }
                                }

                            } else if (Command_List[syokicnt] == "544" || Command_List[syokicnt] == "545")
                            {
                                //------------------
                                // 時計判定
                                //------------------
                                DateTime dNow = DateTime.Now;

                                // 544/545 compare the current local time with the hour and minute
                                // in slots +1 and +2. 544 goes to slot +3 before HH:MM and slot +4
                                // at or after it; 545 goes to +3 at or after and +4 before.
                                // Example with 12 and 30 at 12:15: 544 takes +3 and 545 takes +4.
                                if (Command_List[syokicnt] == "544") {
                                    if (dNow.Hour < int.Parse(Command_List[syokicnt + 1]))
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    } else if (dNow.Hour == int.Parse(Command_List[syokicnt + 1]))
                                    {
                                        if (dNow.Minute < int.Parse(Command_List[syokicnt + 2]))
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                        }
                                    } else
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                    }
                                } else {
                                    // For 545 a later hour goes straight to slot +3 without
                                    // looking at minutes, and an earlier hour to slot +4.
                                    if (dNow.Hour > int.Parse(Command_List[syokicnt + 1]))
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    } else if (dNow.Hour == int.Parse(Command_List[syokicnt + 1]))
                                    {
                                        if (dNow.Minute < int.Parse(Command_List[syokicnt + 2]))
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        }
                                    }
                                    else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                    }
                                }
                            } else if (Command_List[syokicnt] == "546" || Command_List[syokicnt] == "547") {
                                // 546/547 compare MessagePassSt with HostPassSt as last stored by
                                // a 530 step. 546 goes to slot +1 only when HostPassSt is not
                                // empty and equals MessagePassSt, otherwise +2; 547 goes to +2 in
                                // that case and +1 otherwise, including when HostPassSt is empty.
                                if (Command_List[syokicnt] == "546")
                                {
                                    if (HostPassSt == "")
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else
                                    {
                                        if (MessagePassSt == HostPassSt)
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    }
                                } else {
                                    if (HostPassSt == "") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    } else {
                                        if (MessagePassSt == HostPassSt) {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        }
                                    }
                                }
                            } else if (Command_List[syokicnt] == "548" || Command_List[syokicnt] == "549")
                            {
                                //----------------------
                                // ファイルサイズ判定
                                //----------------------

                                if (PictureDataSize != 0)
                                {
                                    // 548/549 compare PictureDataSize in bytes with the slot +1
                                    // operand in millions of bytes. Example: operand 2 gives
                                    // 2,000,000; a 2,500,000-byte image sends 548 to slot +2 and
                                    // 549 to slot +3.
                                    if (Command_List[syokicnt] == "548") {
                                        if (PictureDataSize > int.Parse(Command_List[syokicnt + 1]) * 1000000) {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        }
                                    } else {
                                        if (PictureDataSize < int.Parse(Command_List[syokicnt + 1]) * 1000000) {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                        else {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        }
                                    }
                                } else
                                {
                                    // With a size of zero, 548 takes its not-larger target (+3)
                                    // and 549 its smaller target (+2).
                                    if (Command_List[syokicnt] == "548") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    }
                                    else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                }
                                //-----------------------
                                // クリア回数判定
                                //-----------------------
                            } else if (Command_List[syokicnt] == "550" || Command_List[syokicnt] == "551")
                            {
                                // 550/551 compare the slot +1 operand with slot 4 of the message
                                // parsed as an integer. When the operand is smaller, 550 goes to
                                // slot +2 and 551 to +3, otherwise the reverse. Example: operand 3
                                // and slot value 5 send 550 to +2.
                                rcnt = int.Parse(Command_List[syokicnt + 1]);
                                if (rcnt < int.Parse(mesco[4]))
                                {
                                    if (Command_List[syokicnt] == "550") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                    else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    }
                                } else
                                {
                                    if (Command_List[syokicnt] == "550") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    }
                                    else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                }
                            } else if (Command_List[syokicnt] == "552" || Command_List[syokicnt] == "553")
                            {
                                //-----------------------------
                                // チェックボックス有無の判定
                                //------------------------------
                                if (mesco[1] == "True")
                                {
                                    // 552/553 test slot 1 of the message for the exact text True:
                                    // 552 goes to slot +1 when it matches and +2 otherwise, 553
                                    // the reverse.
                                    if (Command_List[syokicnt] == "552") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                } else
                                {
                                    if (Command_List[syokicnt] == "552") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    }
                                }

                            } else if (Command_List[syokicnt] == "554" || Command_List[syokicnt] == "555")
                            {
                                //------------------------
                                // 送られたクライアントIPの判定
                                //------------------------
                                if (Command_List[syokicnt + 1] == fromcmnd)
                                {
                                    // 554/555 compare the address in slot +1 with fromcmnd: on
                                    // equality 554 goes to slot +2 and 555 to +3, otherwise the
                                    // reverse.
                                    if (Command_List[syokicnt] == "554") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    }
                                } else
                                {
                                    if (Command_List[syokicnt] == "554") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                }

                            } else if (Command_List[syokicnt] == "556" || Command_List[syokicnt] == "557")
                            {
                                //-----------------------
                                // 送られたクライアントの種別判定
                                //-----------------------
                                if (ipSt == "CLIENT_A")
                                {
                                    // 556/557 branch on whether the message came straight from a
                                    // client (CLIENT_A) or from another server: 556 goes to slot
                                    // +1 for a client and +2 otherwise, 557 the reverse.
                                    if (Command_List[syokicnt] == "556") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                } else
                                {
                                    if (Command_List[syokicnt] == "556") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    }
                                }

                            } else if (Command_List[syokicnt] == "558" || Command_List[syokicnt] == "559")
                            {
                                // 558/559 compare the length of slot 7 with the slot +1 operand.
                                // When the text is longer, 558 goes to slot +2 and 559 to +3.
                                // Example: operand 10 and a 12-character text send 558 to +2;
                                // exactly 10 characters send it to +3.
                                Timemax = int.Parse(Command_List[syokicnt + 1]);
                                if (Timemax < mesco[7].Length)
                                {
                                    if (Command_List[syokicnt] == "558") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    }
                                } else
                                {
                                    if (Command_List[syokicnt] == "558") {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    }
                                    else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                }
                            } else // 560 / 561
                            {
                                //-----------------------
                                // チェックボックス有無の判定
                                //-----------------------
                                bool check = false;

                                // Any opcode not matched above lands here. check is true when some
                                // listView1 row has ClientA_IP in its second column and a
                                // non-empty first column; 560 goes to slot +1 when it is and +2
                                // otherwise, and every other opcode takes the 561 targets, +2 when
                                // true and +1 otherwise.
                                foreach (ListViewItem item in listView1.Items)
                                {
                                    if (ClientA_IP == item.SubItems[1].Text && item.SubItems[0].Text != "")
                                    {
                                        check = true;
                                    }
                                }

                                if (Command_List[syokicnt] == "560") {
                                    if (check) {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    } else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                } else {
                                    if (check) {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                    else {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    }
                                }
                            }
                        } //for(;;)

                        //============================
                        // サーバー中継部分
                        //============================
                    } else if (ipSt == "HOST_S" || ipSt == "ERR_S")
                    {
                        // HOST_S and ERR_S are replies travelling back along the hop chain in
                        // Server_IP. This server finds its own entry list1name scanning from the
                        // end, passes the reply one hop back and drops the last chain entry.
                        // Example: chain A/B/C at B sends HOST_S to A with chain A/B; at A,
                        // list1name is A at index 0, so the reply goes to ClientA_IP as plain
                        // HOST.
                        string ip1 = "";
                        string[] lista = Server_IP.Split('/');
                        // With a one-entry chain there is nothing to pass back; only the log lines
                        // below run, with ip1 left empty.
                        if (lista.Length > 1)
                        {
                            string pg = "";

                            for (int i = lista.Length - 1; i >= 0; i--)
                            {
                                if (lista[i] == list1name)
                                {
                                    // The entry after this server's own is the hop the reply came
                                    // from, and is shown as the sender in the log lines.
                                    fromcmnd = lista[i + 1];
                                    // At index 0 the reply leaves the server chain and goes to the
                                    // original client as HOST or ERR; further along it goes to the
                                    // previous server as HOST_S or ERR_S.
                                    if (i == 0)
                                    {
                                        ip1 = ClientA_IP;
                                        if (ipSt == "HOST_S") {
                                            pg = "HOST";
                                        } else {
                                            pg = "ERR";
                                        }
                                    } else
                                    {
                                        ip1 = lista[i - 1];
                                        if (ipSt == "HOST_S") {
                                            pg = "HOST_S";
                                        } else {
                                            pg = "ERR_S";
                                        }
                                    }
                                    break;
                                }
                            }

                            string star = "";

                            // star is the chain without its last entry, rejoined with '/'; it
                            // replaces field 5 so the next hop finds itself second-to-last, which
                            // is where its own list1name is taken from.
                            for (int i = 0; i < lista.Length; i++)
                            {
                                if (i != lista.Length - 1)
                                {
                                    if (i != 0)
                                    {
                                        star = star + "/";
                                    }
                                    star = star + lista[i];
                                }
                            }
                            savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 5, star);

                            // If list1name is not in the chain, ip1 stays empty and
                            // IPAddress.Parse throws, which ends in the catch.
                            IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(ip1), MYPORT);
                            Send(ipHost, pg, "");
                        }

                        // For 文字, エラー and スタンプ replies only ERR_S is logged, 画像 replies are logged
                        // for both kinds, and any other kind logs slot 9 as the signal for ERR_S
                        // only.
                        if (mesco[0] == "文字" || mesco[0] == "エラー")
                        {
                            if (ipSt == "ERR_S") {
                                list2name = fromcmnd + " から受信：" + mesco[7];
                                ipname = ip1 + "へ送信：" + mesco[7];

                                Log_Add(list2name);
                                Log_Add(ipname);
                                Log_Add("----------------");
                            }
                        } else if (mesco[0] == "スタンプ")
                        {
                            if (ipSt == "ERR_S") {
                                string[] stamp = mesco[7].Split('.');
                                list2name = fromcmnd + " から受信： スタンプ番号" + stamp[0];
                                ipname = ip1 + "へ送信：スタンプ番号" + stamp[0];
                                Log_Add(list2name);
                                Log_Add(ipname);
                                Log_Add("----------------");
                            }
                        } else if (mesco[0] == "画像")
                        {
                            list2name = fromcmnd + " から画像データ" + mesco[7] + "を受信";
                            ipname = ip1 + " へ画像データ" + mesco[7] + "を送信";
                            Log_Add(list2name);
                            Log_Add(ipname);
                            Log_Add("----------------");
                        } else
                        {
                            if (ipSt == "ERR_S") {
                                list2name = fromcmnd + " から信号を受信：" + mesco[9];
                                ipname = ip1 + "へ信号を送信：" + mesco[9];
                                Log_Add(list2name);
                                Log_Add(ipname);
                                Log_Add("----------------");
                            }
                        }
                    }

                    //-----------------------------
                    // 従来の動作
                    //-----------------------------

                } else
                {
                    // Without server_Flag the same program check applies, and client_mode chooses
                    // between the loop below (mode 1, the same 500-series opcodes but sending
                    // without the 信号 rewrap) and the 300-series program further down.
                    if (ipSt == "CLIENT_A" || ipSt == "CLIENT_S")
                    {
                        if (Command_List.Count == 0)
                        {
                            if (NameSt != "")
                            {
                                list2name = NameSt + "(" + ClientA_IP + " )からデータを受信しましたが、プログラム未確定の為処理されませんでした";
                            } else
                            {
                                list2name = ClientA_IP + "からデータを受信しましたが、プログラム未確定の為処理されませんでした";
                            }
                            Log_Add(list2name);
                            return;
                        }

                        // As in the server loop, each run starts at index 0.
                        int syokicnt = 0;

                        //------------------
                        // 従来型の処理
                        //------------------
                        if (client_mode == 1)
                        {
                            int r1 = 1;
                            int Timemax = 15;
                            int Timecnt = 0;

                            // Same loop shape as the server interpreter: at most 100 steps,
                            // pending window messages and canceled checked before each step, and
                            // the current step drawn with Draw_Com_Line_Jikko.
                            for (; ; )
                            {
                                Timecnt += 1;
                                if (Timecnt > 100)
                                {
                                    Log_Add("一定時間経過したためタイムアウトになりました。");
                                    Log_Add("----------------");
                                    break;
                                }

                                try
                                {
                                    Application.DoEvents();
                                    if (canceled == true)
                                    {
                                        End_Action();
                                        grfx.Clear(Color.FromArgb(230, 230, 250));
                                        Paint_Line();
                                        DropPanel.Refresh();
                                        return;
                                    }
                                }
                                catch
                                {

                                }

                                //---------------------
                                // リスト表示
                                //---------------------
                                Draw_Com_Line_Jikko(syokicnt.ToString());

                                //-----------------------
                                // 実行
                                //-----------------------
                                if (Command_List[syokicnt] == "500")
                                {
                                    // 500 marks the form busy and jumps to slot +1, as in the
                                    // server loop.
                                    Statuslabel.Text = "処理中";
                                    button1.Enabled = false;
                                    syokicnt = int.Parse(Command_List[syokicnt + 1]);

                                    //-----------------------
                                    // 終了
                                    //-----------------------
                                } else if (Command_List[syokicnt] == "501")
                                {
                                    // 501 ends the run with the same cleanup as a cancel and
                                    // returns.
                                    End_Action();
                                    grfx.Clear(Color.FromArgb(230, 230, 250));
                                    Paint_Line();
                                    DropPanel.Refresh();
                                    return;

                                    //-----------------------------
                                    // 端末へのデータ送信処理
                                    //-----------------------------
                                } else if (Command_List[syokicnt] == "520")
                                {
                                    // In this mode 520 sends to the recipients directly: text,
                                    // stamps and deletions go out as CLIENT_B with savelogSt
                                    // unchanged, one send per address, and the sender is answered
                                    // afterwards. Unlike the server path there is no 信号 rewrap and
                                    // no per-terminal log files are written, only teacher logs.
                                    string namek = "";
                                    string[] lista = ClientB_IP.Split('/');

                                    if (mesco[0] == "文字" || mesco[0] == "スタンプ" || mesco[0] == "削除")
                                    {
                                        for (int i = 0; i < lista.Length; i++)
                                        {
                                            // namek is the looked-up name for each address even in
                                            // a group; it switches to グループ only after the loop,
                                            // for the answer to the sender.
                                            namek = Check_IP_Entry(lista[i]);

                                            IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(lista[i]), MYPORT);
                                            Send(ipHost1, "CLIENT_B", NameSt);
                                            // Each recipient's teacher log is written right after
                                            // its send.
                                            put_TeacherLogfile(lista[i], savelogSt, "受信");

                                            //
                                            // ログ
                                            //
                                            if (i == 0)
                                            {
                                                if (mesco[0] == "文字")
                                                {
                                                    if (fromcmnd == ClientA_IP)
                                                    {
                                                        if (NameSt != "")
                                                        {
                                                            list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                                        } else
                                                        {
                                                            list2name = fromcmnd + " から受信：" + mesco[7];
                                                        }
                                                    } else
                                                    {
                                                        list2name = "サーバー(" + fromcmnd + ")から受信：" + mesco[7];
                                                    }
                                                } else if (mesco[0] == "スタンプ")
                                                {
                                                    string[] st = mesco[7].Split('.');
                                                    if (fromcmnd == ClientA_IP)
                                                    {
                                                        if (NameSt != "")
                                                        {
                                                            list2name = NameSt + "(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                                        } else
                                                        {
                                                            list2name = fromcmnd + "から受信：スタンプ番号" + st[0];
                                                        }
                                                    } else
                                                    {
                                                        list2name = "サーバー(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                                    }
                                                } else
                                                {
                                                    if (fromcmnd == ClientA_IP)
                                                    {
                                                        if (NameSt != "") {
                                                            list2name = NameSt + "(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                                        } else {
                                                            list2name = fromcmnd + "から" + mesco[1] + "のメッセージ削除を受信";
                                                        }
                                                    } else
                                                    {
                                                        list2name = "サーバー(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                                    }
                                                }
                                                Log_Add(list2name);
                                            }

                                            if (mesco[0] == "文字")
                                            {
                                                if (namek != "")
                                                {
                                                    ipname = namek + "(" + lista[i] + ")へ送信：" + mesco[7];
                                                } else
                                                {
                                                    ipname = lista[i] + "へ送信：" + mesco[7];
                                                }
                                            } else if (mesco[0] == "スタンプ")
                                            {
                                                string[] st = mesco[7].Split('.');
                                                if (namek != "")
                                                {
                                                    ipname = namek + "(" + lista[i] + ")へ送信：スタンプ番号" + st[0];
                                                } else
                                                {
                                                    ipname = lista[i] + "へ送信：スタンプ番号" + st[0];
                                                }
                                            } else
                                            {
                                                if (namek != "") {
                                                    ipname = namek + "(" + lista[i] + ")へ" + mesco[1] + "のメッセージ削除を送信";
                                                } else {
                                                    ipname = lista[i] + "へ" + mesco[1] + "のメッセージ削除を送信";
                                                }
                                            }

                                            Log_Add(ipname);

                                            if (i == lista.Length - 1)
                                            {
                                                Log_Add("----------------");
                                            }
                                        } //for
                                        if (lista.Length > 1)
                                        {
                                            namek = "グループ";
                                        }
                                        // A direct client is answered with HOST and the recipient
                                        // label, a relaying server with HOST_S so the answer can
                                        // travel back along its chain.
                                        if (ipSt == "CLIENT_A") {
                                            put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                            IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                            Send(ipHost, "HOST", namek);
                                            System.Console.WriteLine(savelogSt);
                                        } else {
                                            IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                            Send(ipHost, "HOST_S", namek);
                                        }
                                        // The server's own teacher copy is written last, with the
                                        // same unchanged line.
                                        put_TeacherLogfile(list1name, savelogSt, "サーバー");
                                    }
                                    else if (mesco[0] == "画像")
                                    {
                                        //-------------------
                                        // 画像メッセージ
                                        //-------------------
                                        for (int i = 0; i < lista.Length; i++)
                                        {
                                            // Images are resent chunk by chunk: savelogSt is set
                                            // to each stored payload in turn before Send, with a
                                            // 150 ms pause between chunks, and the whole set is
                                            // repeated for every recipient. P_data still holds the
                                            // raw payloads here, since the decoding loop runs only
                                            // with server_Flag.
                                            namek = Check_IP_Entry(lista[i]);
                                            for (int r = 0; r < P_data.Length; r++)
                                            {
                                                savelogSt = P_data[r];

                                                IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(lista[i]), MYPORT);
                                                Send(ipHost1, "CLIENT_B", NameSt);
                                                // The 150 ms pause runs on this thread after every
                                                // chunk, so an image of n chunks to m recipients
                                                // blocks for about n × m × 150 ms.
                                                System.Threading.Thread.Sleep(150);
                                            }
                                            // The recipient's teacher log records savelogSt as it
                                            // stands after the loop, the last chunk.
                                            put_TeacherLogfile(lista[i], savelogSt, "受信");

                                            //
                                            // ログ
                                            //
                                            if (i == 0)
                                            {
                                                if (fromcmnd == ClientA_IP)
                                                {
                                                    if (NameSt != "") {
                                                        list2name = NameSt + "(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                                    } else
                                                    {
                                                        list2name = fromcmnd + "から画像データ" + mesco[7] + "を受信";
                                                    }
                                                } else
                                                {
                                                    list2name = "サーバー(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                                }
                                                Log_Add(list2name);
                                            }

                                            //
                                            // ログ
                                            //
                                            if (namek != "")
                                            {
                                                ipname = namek + "(" + lista[i] + ")へ画像データ" + mesco[7] + "を送信";
                                            } else
                                            {
                                                ipname = lista[i] + " へ画像データ" + mesco[7] + "を送信";
                                            }
                                            Log_Add(ipname);
                                            if (i == lista.Length - 1)
                                            {
                                                Log_Add("----------------");
                                            }
                                        } //for              

                                        //-------------------------
                                        // ログの文言を画像付けちゃう
                                        //-------------------------
                                        string[] patarn2 = new string[] { "/message=" };
                                        // For the logs the message part of the last chunk after
                                        // '/message=' is replaced with jpg, so image text is not
                                        // written to the teacher logs.
                                        string[] sp2 = savelogSt.Split(patarn2, StringSplitOptions.None);
                                        savelogSt = sp2[0] + "/message=jpg";

                                        if (lista.Length > 1)
                                        {
                                            namek = "グループ";
                                        }
                                        // The answer to the sender uses namek, which is グループ for
                                        // several addresses and otherwise the last looked-up name.
                                        if (ipSt == "CLIENT_A") {
                                            put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                            IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                            Send(ipHost, "HOST", namek);
                                        } else
                                        {
                                            IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                            Send(ipHost, "HOST_S", namek);
                                        }
                                        put_TeacherLogfile(list1name, savelogSt, "サーバー");
                                    }

                                    // Every 520 step continues at slot +1; a kind that is neither
                                    // text, stamp, deletion nor image sends nothing before the
                                    // jump.
                                    syokicnt = int.Parse(Command_List[syokicnt + 1]);

                                    //-----------------------------
                                    // エーロラ端末へのデータ送信処理
                                    //-----------------------------
                                } else if (Command_List[syokicnt] == "527")
                                {
                                    // 527 in this mode relays to ip_master in slot +1 with the
                                    // extended chain and continues at slot +2; text, stamps and
                                    // deletions go as one CLIENT_S send, images as one send per
                                    // stored chunk.
                                    string ip_master = Command_List[syokicnt + 1];

                                    //-----------------------
                                    // 中継用記述を初期化
                                    //-----------------------
                                    Server_IP = Server_IP + "/" + ip_master;

                                    if (mesco[0] == "文字" || mesco[0] == "スタンプ" || mesco[0] == "削除")
                                    {
                                        // The chain is written into savelogSt before the sender's
                                        // teacher log, so that log already shows the extra hop.
                                        savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 5, Server_IP);
                                        if (ipSt == "CLIENT_A")
                                        {
                                            put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                        }
                                        IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(ip_master), MYPORT);
                                        // The relayed message carries the sender's name as the
                                        // name argument of Send.
                                        Send(ipHost1, "CLIENT_S", NameSt);

                                        put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                        if (mesco[0] == "文字")
                                        {
                                            if (fromcmnd == ClientA_IP)
                                            {
                                                if (NameSt != "")
                                                {
                                                    list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                                } else
                                                {
                                                    list2name = fromcmnd + " から受信：" + mesco[7];
                                                }
                                            } else
                                            {
                                                list2name = "サーバー(" + fromcmnd + ")から受信：" + mesco[7];
                                            }
                                            ipname = "サーバー(" + ip_master + ")へ送信：" + mesco[7];
                                        } else if (mesco[0] == "スタンプ")
                                        {
                                            string[] st = mesco[7].Split('.');
                                            if (fromcmnd == ClientA_IP)
                                            {
                                                if (NameSt != "")
                                                {
                                                    list2name = NameSt + "(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                                } else
                                                {
                                                    list2name = fromcmnd + "から受信：スタンプ番号" + st[0];
                                                }
                                            } else
                                            {
                                                list2name = "サーバー(" + fromcmnd + ")から受信：スタンプ番号" + st[0];
                                            }
                                            ipname = "サーバー(" + ip_master + ")へ送信：" + st[0];
                                        } else
                                        {
                                            if (fromcmnd == ClientA_IP)
                                            {
                                                if (NameSt != "") {
                                                    list2name = NameSt + "(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                                } else {
                                                    list2name = fromcmnd + "から" + mesco[1] + "のメッセージ削除を受信";
                                                }
                                            } else
                                            {
                                                list2name = "サーバー(" + fromcmnd + ")から" + mesco[1] + "のメッセージ削除を受信";
                                            }
                                            ipname = "サーバー(" + ip_master + ")へ" + mesco[1] + "のメッセージ削除を送信";
                                        }
                                        Log_Add(list2name);
                                        Log_Add(ipname);
                                        Log_Add("----------------");
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);

                                    } else if (mesco[0] == "画像")
                                    {
                                        // For images the screen log is written first and the
                                        // chunks are sent afterwards.
                                        if (fromcmnd == ClientA_IP)
                                        {
                                            if (NameSt != "")
                                            {
                                                list2name = NameSt + "(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                            } else
                                            {
                                                list2name = fromcmnd + "から画像データ" + mesco[7] + "を受信";
                                            }
                                        } else
                                        {
                                            list2name = "サーバー(" + fromcmnd + ")から画像データ" + mesco[7] + "を受信";
                                        }
                                        ipname = "サーバー(" + ip_master + ")へ送信：画像データ" + mesco[7];
                                        Log_Add(list2name);
                                        Log_Add(ipname);
                                        Log_Add("----------------");

                                        // The sender's teacher log here gets savelogSt as it
                                        // stands before the chunk loop.
                                        if (ipSt == "CLIENT_A")
                                        {
                                            put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                        }

                                        // Each stored payload gets the extended chain in field 5
                                        // before its send, since the stored chunks still carry the
                                        // chain as received.
                                        for (int i = 0; i < P_data.Length; i++)
                                        {
                                            savelogSt = P_data[i];

                                            savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 5, Server_IP);

                                            IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(ip_master), MYPORT);
                                            Send(ipHost1, "CLIENT_S", NameSt);

                                            // A 150 ms pause separates chunks, as on the 520 image
                                            // path.
                                            System.Threading.Thread.Sleep(150);
                                        }
                                        // savelogSt is left holding the last chunk; its message
                                        // part is replaced with jpg for the server's teacher log.
                                        string[] patarn3 = new string[] { "/message=" };
                                        string[] sp3 = savelogSt.Split(patarn3, StringSplitOptions.None);
                                        savelogSt = sp3[0] + "/message=jpg";
                                        put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                        // Image relays continue at slot +2, like text relays.
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }

                                } else if (Command_List[syokicnt] == "521" || Command_List[syokicnt] == "522"
                                        || Command_List[syokicnt] == "523" || Command_List[syokicnt] == "524"
                                        || Command_List[syokicnt] == "525" || Command_List[syokicnt] == "526")
                                {
                                    //
                                    // 教師機用データ送信
                                    //
                                    if (ipSt == "CLIENT_A")
                                    {
                                        // In this mode a rejection keeps the original line: only
                                        // field 8 of savelogSt is replaced with the エラー message
                                        // before the reply, and no log files other than teacher
                                        // logs are written.
                                        put_TeacherLogfile(fromcmnd, savelogSt, "送信");
                                    }

                                    //
                                    // 再送信
                                    //
                                    MessageSt = "エラー/" + mesco[1] + "/" + mesco[2] + "/" + mesco[3] + "/" + mesco[4] + "/" + mesco[5]
                                        + "/" + mesco[6] + "/" + Command_List[syokicnt + 1]
                                        + "/9/7/";

                                    // The error message is エラー, slots 1 to 6, the slot +1 operand
                                    // and the fixed tail 9/7/, written into field 8.
                                    savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 8, MessageSt);

                                    // One endpoint serves both reply kinds: ERR for a direct
                                    // client, ERR_S for a relaying server.
                                    IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(fromcmnd), MYPORT);
                                    if (ipSt == "CLIENT_A")
                                    {
                                        Send(ipHost1, "ERR", "");
                                    } else
                                    {
                                        Send(ipHost1, "ERR_S", "");
                                    }

                                    if (ipSt == "CLIENT_A")
                                    {
                                        put_TeacherLogfile(fromcmnd, savelogSt, "受信");
                                    }
                                    // The server's own teacher copy records the line with the
                                    // error message in field 8.
                                    put_TeacherLogfile(list1name, savelogSt, "サーバー");

                                    //
                                    // ログ
                                    //
                                    if (NameSt != "")
                                    {
                                        list2name = NameSt + "(" + fromcmnd + ")から受信：" + mesco[7];
                                    } else
                                    {
                                        list2name = fromcmnd + " から受信：" + mesco[7];
                                    }

                                    // The receive line pairs NameSt with fromcmnd whenever a name
                                    // was sent, followed by one reason line for the opcode.
                                    Log_Add(list2name);
                                    if (Command_List[syokicnt] == "521")
                                    {
                                        Log_Add(fromcmnd + "==> " + "エラーメッセージ（禁止ワード）");
                                    } else if (Command_List[syokicnt] == "522")
                                    {
                                        Log_Add(fromcmnd + "==> " + "エラーメッセージ（設定時刻）");
                                    } else if (Command_List[syokicnt] == "523")
                                    {
                                        Log_Add(fromcmnd + "==> " + "エラーメッセージ（パスワード）");
                                    } else if (Command_List[syokicnt] == "524")
                                    {
                                        Log_Add(fromcmnd + "==> " + "エラーメッセージ（ファイルサイズ）");
                                    } else if (Command_List[syokicnt] == "525")
                                    {
                                        Log_Add(fromcmnd + "==> " + "エラーメッセージ（繰り返し）");
                                    } else
                                    {
                                        Log_Add(fromcmnd + "==> " + "エラーメッセージ（その他）");
                                    }
                                    Log_Add("----------------");
                                    // Rejection steps continue at slot +2.
                                    syokicnt = int.Parse(Command_List[syokicnt + 2]);

                                    //-------------------
                                    // 一時停止値取得
                                    //-------------------
                                } else if (Command_List[syokicnt] == "530")
                                {
                                    // Same as the server 530: slot 5 of the message and the slot
                                    // +1 operand are stored for later 546/547 tests, then the run
                                    // continues at slot +2.
                                    MessagePassSt = mesco[5];
                                    HostPassSt = Command_List[syokicnt + 1];
                                    syokicnt = int.Parse(Command_List[syokicnt + 2]);

                                    //-------------------
                                    // マッチ命令分岐
                                    //-------------------
                                } else if (Command_List[syokicnt] == "540" || Command_List[syokicnt] == "541")
                                {
                                    // Same word-list test and targets as the server 540/541, over
                                    // listView_kinsi and only for 文字 messages.
                                    bool kinsi = false;
                                    if (mesco[0] == "文字")
                                    {
                                        foreach (ListViewItem ck in listView_kinsi.Items)
                                        {
                                            if (ck.SubItems[1].Text == "完全一致")
                                            {
                                                if (ck.SubItems[0].Text == mesco[7])
                                                {
                                                    kinsi = true;
                                                    break;
                                                }
                                            } else
                                            {
                                                if (mesco[7].IndexOf(ck.SubItems[0].Text) >= 0)
                                                {
                                                    kinsi = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (Command_List[syokicnt] == "540")
                                    {
                                        if (kinsi)
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    } else
                                    {
                                        if (kinsi)
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "542" || Command_List[syokicnt] == "543")
                                {
                                    // Same test as the server 542/543, over listView_toroku.
                                    bool toroku = false;

                                    if (mesco[0] == "文字")
                                    {
                                        foreach (ListViewItem cn in listView_toroku.Items)
                                        {
                                            if (cn.SubItems[1].Text == "完全一致")
                                            {
                                                if (cn.SubItems[0].Text == mesco[7])
                                                {
                                                    toroku = true;
                                                    break;
                                                }
                                            } else
                                            {
                                                if (mesco[7].IndexOf(cn.SubItems[0].Text) >= 0)
                                                {
                                                    toroku = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    if (Command_List[syokicnt] == "542")
                                    {
                                        if (toroku)
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    } else
                                    {
                                        if (toroku)
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "544" || Command_List[syokicnt] == "545")
                                {
                                    //------------------
                                    // 時計判定
                                    //------------------
                                    DateTime dNow = DateTime.Now;

                                    // Same clock test as the server 544/545: 544 takes slot +3
                                    // before HH:MM, 545 takes it at or after.
                                    if (Command_List[syokicnt] == "544")
                                    {
                                        if (dNow.Hour < int.Parse(Command_List[syokicnt + 1]))
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        } else if (dNow.Hour == int.Parse(Command_List[syokicnt + 1]))
                                        {
                                            if (dNow.Minute < int.Parse(Command_List[syokicnt + 2]))
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                            } else
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                            }
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                        }
                                    } else
                                    {
                                        if (dNow.Hour > int.Parse(Command_List[syokicnt + 1]))
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        } else if (dNow.Hour == int.Parse(Command_List[syokicnt + 1]))
                                        {
                                            if (dNow.Minute < int.Parse(Command_List[syokicnt + 2]))
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                            } else
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                            }
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 4]);
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "546" || Command_List[syokicnt] == "547") {
                                    // Same password test as the server 546/547, using the values
                                    // stored by the last 530 step.
                                    if (Command_List[syokicnt] == "546")
                                    {
                                        if (HostPassSt == "")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            if (MessagePassSt == HostPassSt)
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                            } else
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                            }
                                        }
                                    } else {
                                        if (HostPassSt == "") {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else {
                                            if (MessagePassSt == HostPassSt) {
                                                syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                            }
                                            else {
                                                syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                            }
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "548" || Command_List[syokicnt] == "549")
                                {
                                    //----------------------
                                    // ファイルサイズ判定
                                    //----------------------
                                    if (PictureDataSize != 0)
                                    {
                                        // Same size test as the server 548/549, with the operand
                                        // in millions of bytes and a zero size taking the fixed
                                        // targets below.
                                        if (Command_List[syokicnt] == "548")
                                        {
                                            if (PictureDataSize > int.Parse(Command_List[syokicnt + 1]) * 1000000)
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                            } else
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                            }
                                        } else
                                        {
                                            if (PictureDataSize < int.Parse(Command_List[syokicnt + 1]) * 1000000)
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                            } else
                                            {
                                                syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                            }
                                        }
                                    } else
                                    {
                                        if (Command_List[syokicnt] == "548")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    }

                                    //-----------------------
                                    // クリア回数判定
                                    //-----------------------
                                } else if (Command_List[syokicnt] == "550" || Command_List[syokicnt] == "551")
                                {
                                    // Same count test as the server 550/551, with r1 holding the
                                    // operand.
                                    r1 = int.Parse(Command_List[syokicnt + 1]);
                                    if (r1 < int.Parse(mesco[4]))
                                    {
                                        if (Command_List[syokicnt] == "550")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        }
                                    } else
                                    {
                                        if (Command_List[syokicnt] == "550")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "552" || Command_List[syokicnt] == "553")
                                {
                                    //-----------------------------
                                    // チェックボックス有無の判定
                                    //------------------------------
                                    if (mesco[1] == "True")
                                    {
                                        // Same test of slot 1 for the text True as the server
                                        // 552/553.
                                        if (Command_List[syokicnt] == "552")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    } else
                                    {
                                        if (Command_List[syokicnt] == "552")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "554" || Command_List[syokicnt] == "555")
                                {
                                    //------------------------
                                    // 送られたクライアントIPの判定
                                    //------------------------
                                    if (Command_List[syokicnt + 1] == fromcmnd)
                                    {
                                        // Same sender-address test as the server 554/555.
                                        if (Command_List[syokicnt] == "554")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        }
                                    } else
                                    {
                                        if (Command_List[syokicnt] == "554")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "556" || Command_List[syokicnt] == "557")
                                {
                                    //-----------------------
                                    // 送られたクライアントの種別判定
                                    //-----------------------
                                    if (ipSt == "CLIENT_A")
                                    {
                                        // Same client-or-server test as the server 556/557.
                                        if (Command_List[syokicnt] == "556")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    } else
                                    {
                                        if (Command_List[syokicnt] == "556")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        }
                                    }

                                } else if (Command_List[syokicnt] == "558" || Command_List[syokicnt] == "559")
                                {
                                    // Same text-length test as the server 558/559, with Timemax
                                    // holding the length limit.
                                    Timemax = int.Parse(Command_List[syokicnt + 1]);
                                    if (Timemax < mesco[7].Length)
                                    {
                                        if (Command_List[syokicnt] == "558")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        }
                                    } else
                                    {
                                        if (Command_List[syokicnt] == "558")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    }
                                } else // 560 / 561
                                {
                                    //-----------------------
                                    // チェックボックス有無の判定
                                    //-----------------------
                                    bool check = false;

                                    // Same fallback as the server loop: 560 and every other
                                    // unmatched opcode are decided by the listView1 row check.
                                    foreach (ListViewItem item in listView1.Items)
                                    {
                                        if (ClientA_IP == item.SubItems[1].Text && item.SubItems[0].Text != "")
                                        {
                                            check = true;
                                        }
                                    }

                                    if (Command_List[syokicnt] == "560")
                                    {
                                        if (check)
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    } else
                                    {
                                        if (check)
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        }
                                    }
                                }
                            } // for(;;)

                            //--------------------
                            // 拡張
                            //--------------------
                        } else
                        {
                            // The 300-series program uses the same layout of opcode, operands and
                            // jump slots and the same 100-step limit, but this loop does not pump
                            // window messages, check canceled or draw the current step.
                            int Timecnt = 0;

                            for (; ; )
                            {
                                Timecnt += 1;
                                if (Timecnt > 100)
                                {
                                    Log_Add("一定時間経過したためタイムアウトになりました。");
                                    Log_Add("----------------");
                                    break;
                                }
                                //-----------------------
                                // マッチ判定
                                //-----------------------
                                if (Command_List[syokicnt] == "300")
                                {
                                    //------------------------
                                    // 独自に処理実行（変更しない）
                                    //------------------------
                                    Statuslabel.Text = "処理中";
                                    // 300 starts the run, like 500: busy label, button1 disabled,
                                    // jump to slot +1.
                                    button1.Enabled = false;
                                    syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                } else if (Command_List[syokicnt] == "301")
                                {
                                    //-----------------
                                    // 終了
                                    //-----------------
                                    Statuslabel.Text = "待機中";
                                    // 301 ends the run by restoring the status label to 待機中 and
                                    // enabling button1 directly, without End_Action.
                                    button1.Enabled = true;
                                    return;

                                    //-----------------
                                    // ＯＫ部
                                    //-----------------
                                } else if (Command_List[syokicnt] == "310" || Command_List[syokicnt] == "311" || Command_List[syokicnt] == "312")
                                {
                                    //-----------------------
                                    // 送信先の空判定
                                    //-----------------------
                                    string IPAddress = Command_List[syokicnt + 1];
                                    // 310 to 312 send a program back to the sending client. Slot
                                    // +1 is the operand; an empty value or 0 shows an error box
                                    // and returns without End_Action.
                                    if (IPAddress == "" || IPAddress == "0")
                                    {
                                        MessageBox.Show("送信先が指定されておりません。#1",
                                            "エラー", MessageBoxButtons.OK);
                                        return;
                                    }

                                    //-----------------------
                                    // 送信フラグを立てる
                                    //-----------------------

                                    string prochar = "";
                                    // prochar is the payload: 310 builds it with
                                    // MyFunction.Create_Socket_List from the slot +1 operand, 311
                                    // uses alarm, and 312 uses display/ followed by the operand.
                                    if (Command_List[syokicnt] == "310") {
                                        prochar = MyFunction.Create_Socket_List(IPAddress);
                                    } else if (Command_List[syokicnt] == "311") {
                                        prochar = "alarm";
                                    } else {
                                        prochar = "display/" + Command_List[syokicnt + 1];
                                    }
                                    // An empty payload from Create_Socket_List means nothing
                                    // transferable was found, so the run ends with an error box
                                    // and End_Action.
                                    if (prochar == "")
                                    {
                                        MessageBox.Show("ファイルはオーロラクロックに転送できるデータを含んでおりません。ファイルを確認して下さい。",
                                            "エラー", MessageBoxButtons.OK);
                                        End_Action();
                                        return;
                                    }

                                    // 信号（410～416）でなければプログラムを受信した
                                    int signal;
                                    // When the received message is a whole number the log shows it
                                    // minus 409 inside 「」, otherwise it says a program was
                                    // received. Example: 412 is logged as 「3」.
                                    string received = int.TryParse(MessageSt, out signal) ? "「" + (signal - 409).ToString() + "」" : "プログラム";
                                    if (NameSt == "")
                                    {
                                        list2name = ClientA_IP + "から" + received + "を受信";
                                    } else
                                    {
                                        list2name = NameSt + "(" + ClientA_IP + ")から" + received + "を受信";
                                    }
                                    Log_Add(list2name);
                                    // MessageSt is overwritten with the payload before Send, and
                                    // the send goes to ClientA_IP as HOST.
                                    MessageSt = prochar;

                                    IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(ClientA_IP), MYPORT);
                                    Send(ipHost, "HOST", "");

                                    if (NameSt != "")
                                    {
                                        Log_Add(NameSt + "(" + ClientA_IP + ")にプログラム送信");
                                    } else
                                    {
                                        Log_Add(ClientA_IP + "にプログラム送信");
                                    }
                                    // 310 and 312 continue at slot +2; 311 continues at slot +1.
                                    if (Command_List[syokicnt] == "310" || Command_List[syokicnt] == "312")
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    }
                                    //-----------------
                                    // 端末 => 端末部
                                    //-----------------
                                } else if (Command_List[syokicnt] == "360" || Command_List[syokicnt] == "361" || Command_List[syokicnt] == "362")
                                {
                                    //-----------------------
                                    // 送信先の空判定
                                    //-----------------------
                                    string IPAddress = Command_List[syokicnt + 1];
                                    // 360 to 362 forward a program from the sending client to
                                    // another terminal. Slot +1 must pass CheckIPAddress and slot
                                    // +2 names the file, or the display text for 362; either check
                                    // failing ends the run with an error box and End_Action.
                                    if (!CheckIPAddress(IPAddress))
                                    {
                                        MessageBox.Show("IPアドレスが正しくないので送信できません。",
                                            "エラー", MessageBoxButtons.OK);
                                        End_Action();
                                        return;
                                    }

                                    //-----------------
                                    // ファイル正当性判断
                                    //-----------------
                                    string filename = Command_List[syokicnt + 2];
                                    if (filename == "" || filename == "0")
                                    {
                                        MessageBox.Show("送信ファイルが指定されておりません。#1",
                                            "エラー", MessageBoxButtons.OK);
                                        End_Action();
                                        return;
                                    }

                                    string prochar = "";
                                    // The payload rules match 310 to 312, but the file operand
                                    // comes from slot +2 instead of slot +1.
                                    if (Command_List[syokicnt] == "360")
                                    {
                                        prochar = MyFunction.Create_Socket_List(filename);
                                    } else if (Command_List[syokicnt] == "361")
                                    {
                                        prochar = "alarm";
                                    } else
                                    {
                                        prochar = "display/" + Command_List[syokicnt + 2];
                                    }

                                    if (prochar == "")
                                    {
                                        MessageBox.Show("転送するデータはver4以降で作成したファイルを選択して下さい。",
                                            "エラー", MessageBoxButtons.OK);
                                        End_Action();
                                        return;
                                    }

                                    //-----------------------
                                    // 送信先種別分岐
                                    //-----------------------
                                    MessageSt = prochar;
                                    // The sender receives HOST with the payload first, before the
                                    // target terminal is sent anything.
                                    IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(ClientA_IP), MYPORT);
                                    Send(ipHost, "HOST", "");
                                    // sp[8] is tested because MessageSt was just overwritten with
                                    // the payload. Values 410 to 416 are logged as sp[8] minus 409
                                    // (410 as 「1」, 416 as 「7」); anything else is logged as a
                                    // received program.
                                    if (sp[8] == "410" || sp[8] == "411" || sp[8] == "412" || sp[8] == "413" || sp[8] == "414" || sp[8] == "415" || sp[8] == "416")
                                    {
                                        if (NameSt == "")
                                        {
                                            list2name = ClientA_IP + "から「" + (int.Parse(sp[8]) - 409).ToString() + "」を受信";
                                        } else
                                        {
                                            list2name = NameSt + "(" + ClientA_IP + ")から「" + (int.Parse(sp[8]) - 409).ToString() + "」を受信";
                                        }
                                    } else
                                    {
                                        if (NameSt == "")
                                        {
                                            list2name = ClientA_IP + "からプログラムを受信";
                                        } else
                                        {
                                            list2name = NameSt + "(" + ClientA_IP + ")からプログラムを受信";
                                        }
                                    }

                                    Log_Add(list2name);

                                    // ClientB_IP is replaced by the target address and field 8 of
                                    // savelogSt by the payload before the CLIENT_B send.
                                    ClientB_IP = IPAddress;

                                    //*************************************
                                    //情報ファイルの内容を変更する
                                    savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 8, prochar);
                                    //*************************************

                                    IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(ClientB_IP), MYPORT);
                                    Send(ipHost1, "CLIENT_B", NameSt);

                                    // The send line shows the target's name when Check_IP_Entry
                                    // returns one, otherwise just the address.
                                    string namek = Check_IP_Entry(ClientB_IP);

                                    if (namek == "")
                                    {
                                        Log_Add(ClientB_IP + "にプログラム送信");
                                        Log_Add("----------------");
                                    } else
                                    {
                                        Log_Add(namek + "(" + ClientB_IP + ")にプログラム送信");
                                        Log_Add("----------------");
                                    }

                                    // 360 and 362 continue at slot +3, 361 at slot +2.
                                    if (Command_List[syokicnt] == "360" || Command_List[syokicnt] == "362")
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    } else
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                    //------------------
                                    // 独自解析プログラム
                                    //------------------
                                } else if (Command_List[syokicnt] == "363")
                                {
                                    string[] msgSp;
                                    msgSp = MessageSt.Split('-');
                                    if (msgSp.Length < 3)   // 送信先と内容が揃っていない
                                    {
                                        Log_Add(ClientA_IP + "から信号受信");
                                        Log_Add(ClientB_IP + "に信号は送信できません");
                                        Log_Add("----------------");
                                        return;
                                    }

                                    string ipfile = msgSp[1];
                                    // MessageSt and field 8 of savelogSt both become the content
                                    // before any send.
                                    MessageSt = msgSp[2];

                                    //*************************************
                                    //情報ファイルの内容を変更する
                                    savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 8, MessageSt);
                                    //*************************************

                                    string[] lista = ipfile.Split('/');
                                    // Each address is stored in ClientB_IP before its send, so
                                    // ClientB_IP ends as the last address. IPAddress.Parse throws
                                    // on an invalid entry, after earlier addresses have already
                                    // been sent to.
                                    foreach (string filename in lista)
                                    {
                                        ClientB_IP = filename;
                                        IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(ClientB_IP), MYPORT);
                                        Send(ipHost, "CLIENT_B", NameSt);
                                        string namek = Check_IP_Entry(ClientB_IP);

                                        // When Check_IP_Entry returns no name for the recipient,
                                        // both log lines omit names, including NameSt.
                                        if (namek == "")
                                        {
                                            Log_Add(ClientA_IP + "からプログラム受信");
                                            Log_Add(ClientB_IP + "にプログラム送信");
                                            Log_Add("----------------");
                                        } else
                                        {
                                            Log_Add(NameSt + "(" + ClientA_IP + ")からプログラム受信");
                                            Log_Add(namek + "(" + ClientB_IP + ")にプログラム送信");
                                            Log_Add("----------------");
                                        }
                                    }
                                    // 363 continues at slot +1.
                                    syokicnt = int.Parse(Command_List[syokicnt + 1]);

                                    //-----------------
                                    // サーバー => 端末部
                                    //-----------------
                                } else if (Command_List[syokicnt] == "350" || Command_List[syokicnt] == "351" || Command_List[syokicnt] == "352")
                                {
                                    //-----------------------
                                    // 送信先の空判定
                                    //-----------------------
                                    string IPAddress = Command_List[syokicnt + 1];

                                    //-----------------
                                    // ファイル正当性判断
                                    //-----------------
                                    string filename = Command_List[syokicnt + 2];
                                    // 350 to 352 send a program from the server to one or more
                                    // terminals listed in slot +1 with '/', with the same payload
                                    // rules as 360 to 362; the sender also receives HOST with the
                                    // payload first.
                                    if (filename == "" || filename == "0")
                                    {
                                        MessageBox.Show("送信ファイルが指定されておりません。#1",
                                            "エラー", MessageBoxButtons.OK);
                                        End_Action();
                                        return;
                                    }

                                    string prochar = "";
                                    if (Command_List[syokicnt] == "350")
                                    {
                                        prochar = MyFunction.Create_Socket_List(filename);
                                    } else if (Command_List[syokicnt] == "351")
                                    {
                                        prochar = "alarm";
                                    } else
                                    {
                                        prochar = "display/" + Command_List[syokicnt + 2];
                                    }

                                    if (prochar == "")
                                    {
                                        MessageBox.Show("転送するデータはver4以降で作成したファイルを選択して下さい。",
                                            "エラー", MessageBoxButtons.OK);
                                        End_Action();
                                        return;
                                    }

                                    MessageSt = prochar;
                                    IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(ClientA_IP), MYPORT);
                                    Send(ipHost, "HOST", "");
                                    // As with 360 to 362, sp[8] decides between the numbered
                                    // receive line and the program line, since MessageSt now holds
                                    // the payload.
                                    if (sp[8] == "410" || sp[8] == "411" || sp[8] == "412" || sp[8] == "413" || sp[8] == "414" || sp[8] == "415" || sp[8] == "416")
                                    {
                                        if (NameSt == "") {
                                            list2name = ClientA_IP + "から「" + (int.Parse(sp[8]) - 409).ToString() + "」を受信";
                                        } else {
                                            list2name = NameSt + "(" + ClientA_IP + ")から「" + (int.Parse(sp[8]) - 409).ToString() + "」を受信";
                                        }
                                    } else {
                                        if (NameSt == "")
                                        {
                                            list2name = ClientA_IP + "からプログラムを受信";
                                        } else
                                        {
                                            list2name = NameSt + "(" + ClientA_IP + ")からプログラムを受信";
                                        }
                                    }

                                    Log_Add(list2name);

                                    //*************************************
                                    //情報ファイルの内容を変更する
                                    savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 8, prochar);
                                    //*************************************

                                    string[] lista = IPAddress.Split('/');
                                    // Addresses are checked one at a time inside the loop, so when
                                    // a later address fails CheckIPAddress the earlier ones have
                                    // already been sent to before the run ends.
                                    for (int i = 0; i < lista.Length; i++)
                                    {

                                        if (!CheckIPAddress(lista[i])) {
                                            MessageBox.Show("IPアドレスが正しくないので送信できません。",
                                                "エラー", MessageBoxButtons.OK);
                                            End_Action();
                                            return;
                                        }

                                        IPEndPoint ipHost1 = new IPEndPoint(System.Net.IPAddress.Parse(lista[i]), MYPORT);
                                        Send(ipHost1, "CLIENT_B", NameSt);
                                        string namek = Check_IP_Entry(lista[i]);

                                        if (namek == "")
                                        {
                                            Log_Add(lista[i] + "にプログラム送信");
                                            Log_Add("----------------");
                                        } else
                                        {
                                            Log_Add(namek + "(" + lista[i] + ")にプログラム送信");
                                            Log_Add("----------------");
                                        }
                                    }
                                    // 350 and 352 continue at slot +3, 351 at slot +2.
                                    if (Command_List[syokicnt] == "350" || Command_List[syokicnt] == "352")
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 3]);
                                    } else
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                    //-----------------
                                    // エラーメッセージ部
                                    //-----------------
                                } else if (Command_List[syokicnt] == "330" || Command_List[syokicnt] == "331"
                                    || Command_List[syokicnt] == "332" || Command_List[syokicnt] == "333"
                                    || Command_List[syokicnt] == "334" || Command_List[syokicnt] == "335" || Command_List[syokicnt] == "336")
                                {
                                    // 330 to 336 each test sp[8] for one value, the opcode plus 80
                                    // (330 with 410 up to 336 with 416): a match goes to slot +1,
                                    // anything else to slot +2.
                                    if ((Command_List[syokicnt] == "330" && sp[8] == "410")
                                        || (Command_List[syokicnt] == "331" && sp[8] == "411")
                                        || (Command_List[syokicnt] == "332" && sp[8] == "412")
                                        || (Command_List[syokicnt] == "333" && sp[8] == "413")
                                        || (Command_List[syokicnt] == "334" && sp[8] == "414")
                                        || (Command_List[syokicnt] == "335" && sp[8] == "415")
                                        || (Command_List[syokicnt] == "336" && sp[8] == "416"))
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                    } else
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    }
                                } else if (Command_List[syokicnt] == "337")
                                {
                                    //-----------------
                                    // accessエラーのサンプル
                                    //-----------------
                                    string[] msgSp = MessageSt.Split('-');
                                    // 337 splits the current MessageSt on '-' and goes to slot +1
                                    // when its first part is 450 or 451, otherwise to slot +2.
                                    if (msgSp.Length == 0)
                                    {
                                        syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                    } else
                                    {
                                        if (msgSp[0] == "450" || msgSp[0] == "451")
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 1]);
                                        } else
                                        {
                                            syokicnt = int.Parse(Command_List[syokicnt + 2]);
                                        }
                                    }
                                }
                            } //for(;;)
                        }// if (client_mode==1)

                    } else if (ipSt == "HOST_S" || ipSt == "ERR_S")
                    {
                        // Same reply relay as in the server branch: list1name is looked up in the
                        // chain from the end, the reply goes one hop back as HOST/ERR or
                        // HOST_S/ERR_S, and the last chain entry is dropped from field 5.
                        string ip1 = "";
                        string[] lista = Server_IP.Split('/');
                        if (lista.Length > 1)
                        {
                            string pg = "";

                            for (int i = lista.Length - 1; i >= 0; i--)
                            {
                                if (lista[i] == list1name)
                                {
                                    // Example: chain A/B with list1name A, found at index 0, makes
                                    // B the logged sender and sends the reply to ClientA_IP as
                                    // HOST or ERR.
                                    fromcmnd = lista[i + 1];
                                    if (i == 0)
                                    {
                                        ip1 = ClientA_IP;
                                        if (ipSt == "HOST_S") {
                                            pg = "HOST";
                                        } else {
                                            pg = "ERR";
                                        }
                                    } else
                                    {
                                        ip1 = lista[i - 1];
                                        if (ipSt == "HOST_S") {
                                            pg = "HOST_S";
                                        } else {
                                            pg = "ERR_S";
                                        }
                                    }
                                    break;
                                }
                            }

                            // star rebuilds the chain without its last entry, as in the server
                            // branch.
                            string star = "";

                            for (int i = 0; i < lista.Length; i++)
                            {
                                if (i != lista.Length - 1)
                                {
                                    if (i != 0)
                                    {
                                        star = star + "/";
                                    }
                                    star = star + lista[i];
                                }
                            }
                            savelogSt = MyFunction.change_Array_Data(savelogSt, ',', 5, star);

                            IPEndPoint ipHost = new IPEndPoint(System.Net.IPAddress.Parse(ip1), MYPORT);
                            Send(ipHost, pg, "");
                        }

                        // Only ERR_S replies are logged for text, errors and stamps, image replies
                        // for both kinds; other kinds are not logged in this mode.
                        if (mesco[0] == "文字" || mesco[0] == "エラー")
                        {
                            if (ipSt == "ERR_S") {
                                list2name = fromcmnd + " から受信：" + mesco[7];
                                ipname = ip1 + "へ送信：" + mesco[7];

                                Log_Add(list2name);
                                Log_Add(ipname);
                                Log_Add("----------------");
                            }
                        } else if (mesco[0] == "スタンプ")
                        {
                            if (ipSt == "ERR_S") {
                                string[] stamp = mesco[7].Split('.');
                                list2name = fromcmnd + " から受信： スタンプ番号" + stamp[0];
                                ipname = ip1 + "へ送信：スタンプ番号" + stamp[0];
                                Log_Add(list2name);
                                Log_Add(ipname);
                                Log_Add("----------------");
                            }
                        } else if (mesco[0] == "画像")
                        {
                            list2name = fromcmnd + " から画像データ" + mesco[7] + "を受信";
                            ipname = ip1 + " へ画像データ" + mesco[7] + "を送信";
                            Log_Add(list2name);
                            Log_Add(ipname);
                            Log_Add("----------------");
                        }

                    }
                }
            }

            catch
            {
                // 処理できなかったことをログに残し、待機中に戻す
                Log_Add("データを受信しましたが処理できませんでした。");
                // Any exception ends here: one generic line is logged and End_Action is called,
                // whatever step failed; sends and log writes made earlier in this call are not
                // undone.
                End_Action();
            }
        }
    }
}
