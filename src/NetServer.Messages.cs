/*
 * Builds comma-separated records and sends them to client addresses on MYPORT as "MSG <kind>
 * <record>". It also keeps two word lists and an address book in list views, and writes
 * per-address log files and images into a chosen folder. Sending works through shared fields: a
 * caller sets ClientA_IP, Server_IP, ClientB_IP, MessageSt and savelogSt, then calls Send, which
 * reads them. Recipients come from listView2, which is a copy of listView1 taken when the message
 * panel opens, or from four address boxes. Ticking the server checkbox restores or asks for the
 * log folder that the writers below use.
 */
#pragma warning disable CS1591
#pragma warning disable CS0219

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;

namespace MILANOR
{
    public partial class NetServer : Form
    {
        /// <summary>
        /// Sends one record to the client's address on MYPORT. The record is read from the shared
        /// fields, so callers must set those fields before calling.
        /// </summary>
        private void Send(System.Net.IPEndPoint client, string client_host, string name)
        {
            try {
                string sendData = "";
                // A "SIGNAL" call, or client_mode 0, builds a fresh record: [0] _peopleCount, [1]
                // time, [2] and [3] empty, [4] ClientA_IP, [5] Server_IP, [6] ClientB_IP, [7]
                // name, [8] MessageSt. Otherwise the record is made from savelogSt, with field 7
                // handed to change_Array_Data together with name.
                if (client_host == "SIGNAL" || client_mode == 0) {
                    sendData = _peopleCount + "," + Get_Time1() + ",,," + ClientA_IP + "," + Server_IP + "," + ClientB_IP + "," + name + "," + MessageSt;
                } else {
                    ////送信者のユーザー情報を変更する
                    sendData = MyFunction.change_Array_Data(savelogSt, ',', 7, name);
                }

                // The kind word ("HOST", "CLIENT_B", "SIGNAL") goes between "MSG " and the record,
                // so the receiver can tell them apart before reading any commas.
                server.Send(client.Address.ToString(), MYPORT, "MSG " + client_host + " " + sendData);
            } catch (Exception ex) {
                // Any failure is reported in a modal box per recipient. A loop over many addresses
                // can therefore show several boxes, and it carries on after each one.
                MessageBox.Show(this, "送信に失敗しました。\n(" + ex.Message + ")", "エラー",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Adds the typed word to listView_kinsi, with its match mode taken from
        /// checkBox_kinsiMatch. Empty input is ignored.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (Bantextbox.Text != "")
            {
                string s_Text = "";
                // The second column stores the mode as text: 完全一致 when the box is ticked, 部分一致
                // otherwise.
                if (checkBox_kinsiMatch.Checked){
                    s_Text = "完全一致";
                }
                else{
                    s_Text = "部分一致";
                }
                string[] itemString = { Bantextbox.Text, s_Text };
                this.listView_kinsi.Items.Add(new ListViewItem(itemString));
                // Clearing the box and refocusing it lets several words be entered in a row, using
                // Enter through Bantextbox_KeyDown.
                Bantextbox.Text = "";
                Bantextbox.Focus();
            }
        }
        private void Bantextbox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Enter reuses the add button's handler, so both paths keep the same empty check.
                button3.PerformClick();
            }
        }
        /// <summary>
        /// Removes every selected row from listView_kinsi.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView_kinsi.Items)
            {
                if (item.Selected)
                {
                    listView_kinsi.Items.Remove(item);
                }
            }
        }
        /// <summary>
        /// Same flow as button3_Click, but for listView_toroku and checkBox_torokuMatch.
        /// </summary>
        private void button10_Click(object sender, EventArgs e)
        {
            if (RegisttextBox.Text != "" )
            {
                string s_Text = "";
                if (checkBox_torokuMatch.Checked){
                    s_Text = "完全一致";
                }
                else{
                    s_Text = "部分一致";
                }
                string[] itemString = { RegisttextBox.Text , s_Text};
                this.listView_toroku.Items.Add(new ListViewItem(itemString));
                RegisttextBox.Text = "";
                RegisttextBox.Focus();
            }
        }
        /// <summary>
        /// Removes every selected row from listView_toroku.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView_toroku.Items)
            {
                if (item.Selected)
                {
                    listView_toroku.Items.Remove(item);
                }
            }
        }
        private void RegisttextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                button10.PerformClick();
            }
        }
        /// <summary>
        /// Adds a name and address row to listView1. The only check is that none of the four parts
        /// is empty; numeric range is not checked here.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            if (IPAddTextbox5.Text == "" || IPAddTextbox6.Text == "" || IPAddTextbox7.Text == "" || IPAddTextbox8.Text == "")
            {
                MessageBox.Show(this, "IPアドレスが正しく設定されていません。", "エラー",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                string IPSt = IPAddTextbox5.Text + "." + IPAddTextbox6.Text + "." + IPAddTextbox7.Text + "." + IPAddTextbox8.Text;
                string[] itemString = { NametextBox.Text, IPSt };
                this.listView1.Items.Add(new ListViewItem(itemString));
                // Only the last part and the name are cleared, so the next computer on the same
                // network needs just its final number typed.
                IPAddTextbox8.Text = "";
                NametextBox.Text = "";
            }
        }
        /// <summary>
        /// Removes every selected row from the listView1 address book.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in listView1.Items)
            {
                if (item.Selected)
                {
                    listView1.Items.Remove(item);
                }
            }
        }
        /// <summary>
        /// Opens the message panel after refreshing listView2 from listView1. Rows added to
        /// listView1 afterwards do not appear until the panel is opened again.
        /// </summary>
        private void メッセージ送信ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //リストビューの中身を反映させる
            listView2.Items.Clear();
            foreach (ListViewItem item in listView1.Items)
            {
                string[] itemString = { item.SubItems[0].Text, item.SubItems[1].Text };
                this.listView2.Items.Add(new ListViewItem(itemString));
            }

            // Math.Floor(x + 0.5) rounds halves up. For example, a form width of 801 and a panel
            // width of 300 give 250.5, which becomes 251. panel1.Left is then subtracted to shift
            // the position by panel1's offset.
            messagePanel.Left = (int)(Math.Floor(((double)(this.Width - messagePanel.Width) / 2) + 0.5)) - panel1.Left;
            messagePanel.Top = (int)(Math.Floor(((double)(this.Height - messagePanel.Height) / 2) + 0.5)) - panel1.Top;
            messagePanel.Visible = true;
        }

        /// <summary>
        /// Sends a log-folder notice to the chosen clients. It does nothing unless the server
        /// checkbox is ticked.
        /// </summary>
        private void logbtn_Click(object sender, EventArgs e)
        {
            if (servercheckBox.Checked == false)
            {
                return;
            }
            //ログフォルダパスを生成
            ClientA_IP = label13.Text;
            Server_IP = label13.Text;
            ClientB_IP = label13.Text;
            string logpath_st = logpathtextBox.Text;
            MessageSt = "ログ///////" + logpath_st;
            // Eight commas put MessageSt at field 8, the same position Send uses for the message
            // in a fresh record.
            savelogSt = ",,,,,,,," + MessageSt;
            List<string> IPAddList = new List<string>();
            // Target choice, shared with button6_Click: list mode with nothing selected asks to
            // send to every row, list mode with a selection asks to send to the selected rows, and
            // otherwise the typed address is used. Answering No returns before anything is sent.
            if (radioButton1.Checked == true)
            {
                int count = listView2.SelectedItems.Count;
                if (count == 0)
                {
                    DialogResult result = MessageBox.Show("登録されたリスト全員に送信します。よろしいですか？" + Environment.NewLine + "個別に送信する場合は送信先を選択して送信して下さい。",
                        "確認",
                        MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                    else
                    {
                        foreach (ListViewItem item in listView2.Items)
                        {
                            IPAddList.Add(item.SubItems[1].Text);
                        }
                    }
                }
                else
                {
                    DialogResult result = MessageBox.Show("選択したアドレスに送信します。よろしいですか？" + Environment.NewLine + "個別に送信する場合は送信先を選択して送信して下さい。",
                        "確認",
                        MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                    else
                    {
                        foreach (ListViewItem item in listView2.Items)
                        {
                            if (item.Selected)
                            {
                                IPAddList.Add(item.SubItems[1].Text);
                            }
                        }
                    }
                }
            }
            else
            {
                // Only emptiness is checked here; the TryParse in the send loop catches addresses
                // that still cannot be read.
                if (IPAddTextbox10.Text == "" || IPAddTextbox11.Text == "" || IPAddTextbox12.Text == "" || IPAddTextbox13.Text == "")
                {
                    MessageBox.Show(this, "IPアドレスが正しく設定されていません。", "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                DialogResult result = MessageBox.Show("指定したアドレスに送信します。よろしいですか？" + Environment.NewLine + "個別に送信する場合は送信先を選択して送信して下さい。",
                    "確認",
                    MessageBoxButtons.YesNo);
                if (result == DialogResult.No)
                {
                    return;
                }
                IPAddList.Add(IPAddTextbox10.Text + "." + IPAddTextbox11.Text + "." + IPAddTextbox12.Text + "." + IPAddTextbox13.Text);
            }
            // The shared fields were set once above the loop, so every recipient gets the same
            // record.
            foreach (string IPSt in IPAddList)
            {
                string IP = IPSt;
                // アドレスとして読めない宛先（打ち間違えた番号など）には送らない
                if (!IPAddress.TryParse(IP, out _))
                {
                    MessageBox.Show(this, "IPアドレスが正しく設定されていません。", "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }
                IPEndPoint RIP = new IPEndPoint(IPAddress.Parse(IP), MYPORT);
                // With "HOST" the record comes from savelogSt unless client_mode is 0.
                Send(RIP, "HOST", "サーバー");
            }
        }
        /// <summary>
        /// Sends the text in textBox7 to the chosen clients, logs each send, and then closes the
        /// panel. The targets are chosen the same way as in logbtn_Click.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            List<string> IPAddList = new List<string>();
            if (radioButton1.Checked == true)
            {
                int count = listView2.SelectedItems.Count;
                if (count == 0)
                {
                    DialogResult result = MessageBox.Show("登録されたリスト全員に送信します。よろしいですか？" + Environment.NewLine + "個別に送信する場合は送信先を選択して送信して下さい。",
                        "確認",
                        MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                    else
                    {
                        foreach (ListViewItem item in listView2.Items)
                        {
                            IPAddList.Add(item.SubItems[1].Text);
                        }
                    }
                }
                else
                {
                    DialogResult result = MessageBox.Show("選択したアドレスに送信します。よろしいですか？" + Environment.NewLine + "個別に送信する場合は送信先を選択して送信して下さい。",
                        "確認",
                        MessageBoxButtons.YesNo);
                    if (result == DialogResult.No)
                    {
                        return;
                    }
                    else
                    {
                        foreach (ListViewItem item in listView2.Items)
                        {
                            if (item.Selected)
                            {
                                IPAddList.Add(item.SubItems[1].Text);
                            }
                        }
                    }
                }
            }
            else
            {
                if (IPAddTextbox10.Text == "" || IPAddTextbox11.Text == "" || IPAddTextbox12.Text == "" || IPAddTextbox13.Text == "")
                {
                    MessageBox.Show(this, "IPアドレスが正しく設定されていません。", "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                DialogResult result = MessageBox.Show("指定したアドレスに送信します。よろしいですか？" + Environment.NewLine + "個別に送信する場合は送信先を選択して送信して下さい。",
                    "確認",
                    MessageBoxButtons.YesNo);
                if (result == DialogResult.No)
                {
                    return;
                }
                IPAddList.Add(IPAddTextbox10.Text + "." + IPAddTextbox11.Text + "." + IPAddTextbox12.Text + "." + IPAddTextbox13.Text);
            }
            // The shared fields are rebuilt for each recipient because ClientB_IP differs per
            // target and Send reads them at call time.
            foreach (string IPSt in IPAddList)
            {
                string IP = IPSt;
                // アドレスとして読めない宛先（打ち間違えた番号など）には送らない
                if (!IPAddress.TryParse(IP, out _))
                {
                    MessageBox.Show(this, "IPアドレスが正しく設定されていません。", "エラー",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    continue;
                }
                ClientA_IP = label13.Text;
                Server_IP = label13.Text;
                ClientB_IP = IP;
                MessageSt = "文字/False//1/0///" + textBox7.Text + "///";
                // Fields: [0] 3, [1] time, [2] 送信, [3] 未読, [4]-[6] the three addresses, [7] サーバー,
                // [8] MessageSt. A comma typed in textBox7 adds extra fields after index 8.
                savelogSt = "3," + MyFunction.Get_Time() + ",送信,未読," + ClientA_IP + "," + Server_IP + "," + ClientB_IP + ",サーバー," + MessageSt;
                IPEndPoint RIP = new IPEndPoint(IPAddress.Parse(IP), MYPORT);
                // "CLIENT_B" means that, unless client_mode is 0, the sent record is savelogSt
                // with field 7 passed through change_Array_Data.
                Send(RIP, "CLIENT_B", "サーバー");
                string Text = IPSt + " へメッセージ送信：" + textBox7.Text;
                Log_Add(Text);
                Log_Add("----------------");
            }
            // The panel is closed and the text cleared even when some recipients were skipped as
            // unreadable.
            messagePanel.Visible = false;
            textBox7.Text = "";
        }

        /// <summary>
        /// Lists the selected names in label19, each followed by "さん、". For example, selecting A
        /// and B gives "Aさん、Bさん、".
        /// </summary>
        private void listView2_Click(object sender, EventArgs e)
        {
            label19.Text = "";
            foreach (ListViewItem item in listView2.Items)
            {
                if (item.Selected)
                {
                    label19.Text += item.SubItems[0].Text + "さん、";
                }
            }
        }
        private void button7_Click(object sender, EventArgs e)
        {
            messagePanel.Visible = false;
        }

        /// <summary>
        /// Decided by the sender's Name, so one handler can serve both radio buttons. radioButton1
        /// enables panel5 and disables panel4, and any other sender does the reverse.
        /// </summary>
        private void radioButton2_Click(object sender, EventArgs e)
        {
            if ((sender as RadioButton).Name == "radioButton1")
            {
                panel4.Enabled = false;
                panel5.Enabled = true;
            }
            else
            {
                panel4.Enabled = true;
                panel5.Enabled = false;
            }
        }

        /// <summary>
        /// peopleCount is compared as the string "3" to pick the three-person help file; any other
        /// value opens the general one.
        /// </summary>
        private void ヘルプToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (peopleCount == "3")
            {
                MyFunction.Open_File(Application.StartupPath + @"/Help/Help3人サーバー.pdf");
            }
            else
            {
                MyFunction.Open_File(Application.StartupPath + @"/Help/Helpプログラム.pdf");
            }
        }
        /// <summary>
        /// Calls Save_Picture, then opens the report only if Server.jpg exists in the Report
        /// folder.
        /// </summary>
        private void レポート作成ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Save_Picture();
            bool Flag_Pic = false;
            // Each of the five passes checks the same path; the loop stops at the first pass that
            // finds the file.
            for (int i = 0; i < 5; i++)
            {
                string ReportPath = MyFunction.Base_Folder_Name() + "Report/" + "Server" + ".jpg";
                if (File.Exists(ReportPath))
                {
                    Flag_Pic = true;
                    break;
                }
            }
            if (Flag_Pic == true)
            {
                Report frm_Report = new Report();
                // The report window is opened with Print_Mode set to 6.
                frm_Report.Print_Mode = 6;
                frm_Report.Show();
            }
            else
            {
                MessageBox.Show("プログラムがない為レポート作成出来ません。", "エラー");
            }
        }

        /// <summary>
        /// Ticking sends one signal at once, then lets the timer repeat it; unticking only stops
        /// the timer.
        /// </summary>
        private void signalcheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (signalcheckBox.Checked == true)
            {
                send_signal();
                signalspantimer.Enabled = true;
            }
            else
            {
                signalspantimer.Enabled = false;
            }
        }
        private void signalspantimer_Tick(object sender, EventArgs e)
        {
            send_signal();
        }
        /// <summary>
        /// Sends a "SIGNAL" record to each address in listView1. An empty list sends nothing.
        /// </summary>
        private void send_signal()
        {
            if (listView1.Items.Count == 0)
            {
                return;
            }
            else
            {
                // Every computer in listView1 gets a signal, whether or not it is selected, and
                // the shared message fields are overwritten each time. A computer whose address
                // cannot be read is skipped.
                foreach (ListViewItem item in listView1.Items)
                {
                    // Column 1 holds the address that button5_Click wrote as "a.b.c.d".
                    string IP = item.SubItems[1].Text;
                    // アドレスとして読めない端末には送らない（定期的に送るので画面は出さない）
                    if (!IPAddress.TryParse(IP, out _)) continue;
                    ClientA_IP = label13.Text;
                    Server_IP = label13.Text;
                    ClientB_IP = label13.Text;
                    MessageSt = "定期信号//";
                    savelogSt = ",,,,,,,," + MessageSt;
                    IPEndPoint RIP = new IPEndPoint(IPAddress.Parse(IP), MYPORT);
                    // "SIGNAL" always takes Send's fresh-record branch, whatever client_mode is.
                    Send(RIP, "SIGNAL", "サーバー");
                }
            }
        }

        /// <summary>
        /// Lets the user pick a log folder and records it in setup.ini together with the current
        /// hour. Any failure, including one while writing the file, shows a single error box.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            try
            {
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                {
                    DateTime n_hiduke = DateTime.Now;
                    logpathtextBox.Text = folderBrowserDialog1.SelectedPath;
                    log_path_St = folderBrowserDialog1.SelectedPath;
                    string folder_path = MyFunction.Base_Folder_Name() + "setup.ini";
                    // The line has the form yyyy/MM/dd/HH/ログの保存先=<path>. servercheckBox_Click
                    // splits it on '/' and '=' to read it back.
                    string FileText = n_hiduke.ToString("yyyy") + "/" + n_hiduke.ToString("MM") + "/" + n_hiduke.ToString("dd") + "/" + n_hiduke.ToString("HH") + "/ログの保存先=" + log_path_St;

                    // Passing false overwrites setup.ini, so it only ever holds the latest choice.
                    System.IO.StreamWriter wFile = new System.IO.StreamWriter(folder_path, false);
                    wFile.Write(FileText);
                    wFile.Close();

                    // The folder is created if it does not exist, so the log writers can open
                    // files in it.
                    if (!Directory.Exists(log_path_St))
                    {
                        Directory.CreateDirectory(log_path_St);
                    }
                }
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("ファイルの書き込みに失敗しました。", "エラー");
            }
        }
        /// <summary>
        /// Turning the server on reuses the saved log folder only if setup.ini was written in the
        /// current year, month, day and hour. Otherwise it asks for a folder through button8.
        /// </summary>
        private void servercheckBox_Click(object sender, EventArgs e)
        {
            if (servercheckBox.Checked == true)
            {
                panel6.Enabled = true;
                //登録済みのパス情報確認
                string folder_path = MyFunction.Base_Folder_Name() + "setup.ini";
                if (File.Exists(folder_path))
                {
                    DateTime n_hiduke = DateTime.Now;
                    string[] Lines = System.IO.File.ReadAllLines(folder_path);
                    for (int i = 0; i < Lines.Length; ++i)
                    {
                        if (Lines[i] != "")
                        {
                            // Fields 0 to 3 are the date and hour written by button8_Click.
                            string[] eArray = Lines[i].Split('/');
                            if (eArray[0] == n_hiduke.ToString("yyyy") &&
                                eArray[1] == n_hiduke.ToString("MM") &&
                                eArray[2] == n_hiduke.ToString("dd") &&
                                eArray[3] == n_hiduke.ToString("HH"))
                            {
                                // Only the text after the first '=' is kept as the path, so a path
                                // containing '=' would be cut short.
                                string[] eArray2 = Lines[i].Split('=');
                                log_path_St = eArray2[1];
                                logpathtextBox.Text = eArray2[1];
                            }
                            else
                            {
                                // Each non-empty line that is not from this hour opens the folder
                                // dialog again.
                                button8.PerformClick();
                            }
                        }
                    }
                }
                else
                {
                    button8.PerformClick();
                }
                // server_Flag is set even if the folder dialog was cancelled.
                server_Flag = true;
            }
            else
            {
                panel6.Enabled = false;
                // Turning the server off clears the folder, so later log writes go to paths under
                // "/".
                log_path_St = "";
                logpathtextBox.Text = "";
                server_Flag = false;
            }
        }

        private void put_Logfile(string ipadd, string logSt, string s_mode)
        {
            try {
                Console.WriteLine(logSt);
                // Field 2 and s_mode are passed to change_Array_Data. In button6's record, field 2
                // holds 送信.
                string logLine = MyFunction.change_Array_Data(logSt, ',', 2, s_mode);
                string logfileName;
                logfileName = ipadd.Replace(".", "") + ".sflog";
                string logfilePath = log_path_St + "/" + logfileName;
                System.IO.StreamWriter wFile = new System.IO.StreamWriter(logfilePath, true, System.Text.Encoding.GetEncoding("shift_jis"));
                wFile.WriteLine(logLine);
                wFile.Close();
            } catch {
            }
        }
        /// <summary>
        /// Drops the final line of the address's .sflog file; the line comment inside explains why.
        /// For an empty file, Take(-1) yields nothing and the file is rewritten empty. Any error is
        /// ignored.
        /// </summary>
        private void DeleteLastLine_Logfile(string ipadd)
        {
            try {
                //最後に時刻情報を入れているので、最終行を一つ消す
                string logfileName;
                logfileName = ipadd.Replace(".", "") + ".sflog";
                string serchlogfilePath = log_path_St + "/" + logfileName;

                string[] arrayline1;
                arrayline1 = System.IO.File.ReadAllLines(serchlogfilePath);

                arrayline1 = arrayline1.Take(arrayline1.Length - 1).ToArray();
                File.WriteAllLines(serchlogfilePath, arrayline1);
            } catch {
            }
        }
        /// <summary>
        /// Writes to .logt files in TeacherLog_folderpath in the same way put_Logfile does. An
        /// empty path turns this into a no-op.
        /// </summary>
        private void put_TeacherLogfile(string ipadd, string logSt, string s_mode)
        {
            if (TeacherLog_folderpath == "") return;

            if (!Directory.Exists(TeacherLog_folderpath))
            {
                // A missing folder clears the path, so every later call returns at the first check
                // until the path is set again.
                TeacherLog_folderpath = "";
                return;
            }

            try
            {
                string logLine = MyFunction.change_Array_Data(logSt, ',', 2, s_mode);
                string logfileName;
                logfileName = ipadd.Replace(".", "") + ".logt";
                string logfilePath = TeacherLog_folderpath + "/" + logfileName;
                System.IO.StreamWriter wFile = new System.IO.StreamWriter(logfilePath, true, System.Text.Encoding.GetEncoding("shift_jis"));
                wFile.WriteLine(logLine);
                wFile.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Decodes Base64 image data and saves it in the log folder, named with the current time
        /// down to the second (14 digits plus ".jpg").
        /// </summary>
        private void draw_Picture_Binary(string St)
        {
            DateTime n_hiduke = DateTime.Now;
            string Datechg = n_hiduke.ToString("yyyyMMddHHmmss");
            string savefilename = Datechg + ".jpg";

            //文字列を元に戻してByte配列にし、MemoryStreamを作成
            //Base64形式の文字列からByte配列に変換する

            byte[] bmpBytes = System.Convert.FromBase64String(St);

            System.IO.MemoryStream ms = new System.IO.MemoryStream(bmpBytes,
                0, bmpBytes.Length);

            //MemoryStreamから抽出
            Image retImage = Image.FromStream(ms, true);

            // savefilepath is a shared field, so it keeps this path even if the save below fails.
            savefilepath = log_path_St + "/" + savefilename;
            //Bitmapの保存（保存に失敗しても後始末はする）
            try
            {
                retImage.Save(savefilepath);
            }
            finally
            {
                //後始末
                ms.Dispose();
                retImage.Dispose();
            }

        }

        /// <summary>
        /// The typed folder path is only taken up when the mouse leaves the box, not on each
        /// keystroke.
        /// </summary>
        private void logpathtextBox_MouseLeave(object sender, EventArgs e)
        {
            log_path_St = logpathtextBox.Text;
        }

        /// <summary>
        /// Disposes the designer's components container along with the form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
