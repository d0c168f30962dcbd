/*
 * Drives the server form end to end: each test opens the form in a mode, points its outgoing port
 * at a local listener, loads a program file by a simulated drop and runs the set command, then
 * sends UDP records to the server and waits for what it relays. Sfnet writes the program files,
 * Open and Dispose own the form and both sockets, and Wait reads the shared list of received
 * strings. Open must run before any helper that touches form. Dispose frees the server's receive
 * port so the next test can listen on it again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace MILANOR.Tests
{
    /// <summary>
    /// サーバー画面: プログラムのセット・保存と読み込み、受信したメッセージの中継。
    /// サーバーはポート2345で受信し、送信先のポートだけテスト用の受信口(Port)に向ける。
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>
        /// Derived from the process id, so it lands in 24450 to 24949; for example, id 1234 gives
        /// 1234 % 500 = 234 and port 24684.
        /// </summary>
        static readonly int Port = 24450 + System.Diagnostics.Process.GetCurrentProcess().Id % 500;
        NetServer form;
        UDPSocketClient client;
        /// <summary>
        /// Every datagram the test listener receives, in arrival order; it is locked wherever it is
        /// read or written.
        /// </summary>
        readonly List<string> got = new List<string>();

        // 禁止ワードなら禁止ワードエラーを返し、それ以外は送信先へ中継する
        static readonly string[] RelayProgram = {
            "0-m_start-40-20--1--0,0,0,0,0,0",
            "1-m_if-40-100-0-2-3-0,0,0,0,0,0",
            "2-m_message-40-180-1-4--1,禁止ワードエラー,0,0,0,0",
            "3-m_message-200-180-1-4--0,0,0,0,0,0",
            "4-m_end-40-260-2,3---0,0,0,0,0,0" };

        /// <summary>
        /// Shows the form in the given mode, then redirects its send port to Port and starts the
        /// listener there.
        /// </summary>
        NetServer Open(string mode)
        {
            form = new NetServer();
            form.peopleCount = mode;
            form.Show();
            // Waits, pumping messages, until the form has written its first log entry, and fails
            // after five seconds; MYPORT is overwritten only after that, so the form's own
            // start-up runs first.
            Assert.True(TestUtil.WaitFor(() => TestUtil.Get<List<string>>(form, "Log_List_CSV").Count > 0));
            TestUtil.Set(form, "MYPORT", Port);
            client = new UDPSocketClient();
            client.ReceivedData += (d, ep) => { lock (got) got.Add(d); };
            client.Listen(Port);
            return form;
        }

        /// <summary>
        /// Closes the listener, then the form's own socket so the server port is free again, since
        /// a second Listen on a taken port throws; Delete_Program runs before the form is disposed.
        /// </summary>
        public void Dispose()
        {
            if (client != null) client.Close();
            if (form != null)
            {
                TestUtil.Get<UDPSocketClient>(form, "server").Close();
                TestUtil.Call(form, "Delete_Program");
                form.Dispose();
            }
        }

        /// <summary>
        /// Writes the SERVER header for the mode, the given list sections, a COMMAND line and
        /// exactly 200 program rows, padding with empty rows; RelayProgram's 5 rows get 195 pads,
        /// for 202 lines in all. The path depends only on mode, so a later call for the same mode
        /// overwrites the file.
        /// </summary>
        static string Sfnet(string mode, string[] lists, string[] program)
        {
            string path = Path.Combine(Path.GetTempPath(), "milanor_server" + mode + ".sfnet");
            List<string> lines = new List<string> { "SERVER" + mode };
            lines.AddRange(lists);
            lines.Add("COMMAND");
            for (int i = 0; i < 200; i++) lines.Add(i < program.Length ? program[i] : "0--0-0----");
            File.WriteAllLines(path, lines, Encoding.Default);
            return path;
        }

        // ファイルを画面にドロップして開く
        void Drop(string path)
        {
            // Calls the drop handler directly with a file-drop payload of one path, as if the user
            // had dragged the file onto the panel.
            IDataObject data = new DataObject(DataFormats.FileDrop, new[] { path });
            TestUtil.Call(form, "DropPanel_DragDrop", null, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        void DropAndSet(string path)
        {
            Drop(path);
            TestUtil.Call(form, "セットtoolStripMenuItem8_Click", null, EventArgs.Empty);
        }

        static void Send(string record)
        {
            // Each call uses a fresh client and sends to the server's own receive port, wrapping
            // the record as if it came from a client.
            new UDPSocketClient().Send("127.0.0.1", 2345, "MSG CLIENT_A " + record);
        }

        string Wait(string prefix)
        {
            string found = null;
            // Returns the first received string with the prefix, or null after five seconds;
            // because earlier matches win, tests clear got before a second phase.
            TestUtil.WaitFor(() => { lock (got) found = got.FirstOrDefault(g => g.StartsWith(prefix)); return found != null; });
            return found;
        }

        string Log { get { return TestUtil.Get<TextBox>(form, "logTextBox").Text; } }

        [Fact]
        public void Set_GivesCodesWithJumpsToListIndexes()
        {
            Open("3");
            DropAndSet(Sfnet("3", new string[0], RelayProgram));
            // Set turns the five-row program into this flat list, in which the forbidden-word
            // error text is an entry of its own.
            Assert.Equal(new[] { "500", "2", "540", "5", "8", "521", "禁止ワードエラー", "10", "520", "10", "501" },
                TestUtil.Get<List<string>>(form, "Command_List"));
            Assert.Contains("プログラムセット", Log);
        }

        [Fact]
        public void ProgramCheck_FindsMissingStartLooseEndsAndBackFlow()
        {
            Open("5");
            // Row 0 is an empty slot, so the program has no start and the check gives -2.
            Drop(Sfnet("5", new string[0], new[] { "0--0-0----", "1-client-40-100--2--1,0,0,0,0,0", "2-end-40-180-1---0,0,0,0,0,0" }));
            Assert.Equal("-2", TestUtil.Call(form, "Program_Check", 0));
            // Start leads to a row with no next link, a loose end, which gives -1.
            Drop(Sfnet("5", new string[0], new[] { "0-start-40-20--1--0,0,0,0,0,0", "1-client-40-100-0---1,0,0,0,0,0" }));
            Assert.Equal("-1", TestUtil.Call(form, "Program_Check", 0));
            // Row 2 links back to the condition in row 1, so the check passes with 0 but records a
            // back flow.
            Drop(Sfnet("5", new string[0], new[] { "0-start-40-20--1--0,0,0,0,0,0", "1-if-40-100-0,2-2-3-0,0,0,0,0,0",
                "2-client-40-180-1-1--1,0,0,0,0,0", "3-end-200-180-1---0,0,0,0,0,0" }));
            Assert.Equal("0", TestUtil.Call(form, "Program_Check", 0));
            Assert.True(TestUtil.Get<bool>(form, "BackFlowBool"));
        }

        [Fact]
        public void SaveAndReopen_KeepsProgramAndLists()
        {
            string[] lists = { "BAN", "ばか,部分一致", "BAN_END", "REGIST", "宿題,完全一致", "REGIST_END", "NAME", "太郎,192.168.1.20", "NAME_END" };
            string path = Sfnet("3", lists, RelayProgram);
            string[] saved = File.ReadAllLines(path, Encoding.Default);
            Open("3");
            Drop(path);
            Drop(path);   // 開き直してもリストは重ならない
            // One list item after two drops shows that reopening replaces the forbidden list
            // rather than appending to it.
            Assert.Equal(1, TestUtil.Get<ListView>(form, "listView_kinsi").Items.Count);
            // Deleting the file first proves that the overwrite save writes it anew, line for line
            // equal to what Sfnet wrote.
            File.Delete(path);
            TestUtil.Call(form, "上書き保存ToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(saved, File.ReadAllLines(path, Encoding.Default));
            // The save list rebuilt from the form must pass the form's own save-file check.
            TestUtil.Call(form, "Create_Save_List");
            Assert.True((bool)TestUtil.Call(form, "Check_SaveFile", TestUtil.Get<List<string>>(form, "Save_List")));
        }

        [Fact]
        public void LogEncryption_RoundTrips()
        {
            Open("3");
            // Log_Add appends to both the plain and the encrypted log lists, so their last entries
            // describe the same line.
            TestUtil.Call(form, "Log_Add", "テスト");
            List<string> csv = TestUtil.Get<List<string>>(form, "Log_List_CSV"), enc = TestUtil.Get<List<string>>(form, "Log_List_CSV_enc");
            Assert.EndsWith(",テスト", csv.Last());
            Assert.Equal(csv.Last(), TestUtil.Call(form, "Back_encryption", enc.Last()));
        }

        [Fact]
        public void Relay_PassesACleanMessage_AndBlocksAForbiddenWord()
        {
            Open("3");
            DropAndSet(Sfnet("3", new string[0], RelayProgram));
            // Adds the forbidden word through the text box and its button, the way a user would.
            TestUtil.Get<TextBox>(form, "Bantextbox").Text = "ばか";
            TestUtil.Call(form, "button3_Click", null, EventArgs.Empty);

            Send("3,12:00:00,送信,未読,127.0.0.1,127.0.0.1,127.0.0.1,太郎,文字/False//1/0///こんにちは/9/7/6");
            Assert.EndsWith(",太郎,文字/False//1/0///こんにちは/9/7/6", Wait("MSG CLIENT_B "));
            Assert.NotNull(Wait("MSG HOST "));
            Assert.Equal("太郎", TestUtil.Call(form, "Check_IP_Entry", "127.0.0.1"));   // 端末リストへ登録

            // Cleared so that Wait below cannot match replies to the first message.
            lock (got) got.Clear();
            Send("3,12:00:01,送信,未読,127.0.0.1,127.0.0.1,127.0.0.1,太郎,文字/False//1/0///このばかもの/9/7/6");
            Assert.Contains(",エラー/False//1/0///禁止ワードエラー/9/7/", Wait("MSG ERR "));
            // The blocked message must never reach the receiver; only the error reply comes back.
            lock (got) Assert.DoesNotContain(got, g => g.StartsWith("MSG CLIENT_B "));
            Assert.Contains("エラーメッセージ（禁止ワード）", Log);
        }

        // パスワード1234を設定してから条件を調べ、合えば送信先へ中継し、合わなければ「不可」のエラーを返す
        [Theory]
        [InlineData("2,0,0,0,0,0", "太郎", "", "宿題です", "MSG CLIENT_B ")]        // 登録ワードを含む
        [InlineData("6,0,0,0,0,0", "太郎", "9999", "こんにちは", "MSG ERR ")]     // パスワードが一致しない
        [InlineData("5,0,0,0,0,0", "太郎", "", "こんにちは", "MSG CLIENT_B ")]      // 0時0分より後
        [InlineData("14,127.0.0.9,0,0,0,0", "太郎", "", "こんにちは", "MSG ERR ")]  // 設定したアドレスではない
        [InlineData("20,0,0,0,0,0", "", "", "こんにちは", "MSG ERR ")]            // 名前を登録していない
        public void Relay_FollowsTheConditionOfTheSetProgram(string ifPara, string name, string password, string text, string answer)
        {
            Open("3");
            // The program runs start, a password check against 1234, the condition under test,
            // then either a pass-through message or an error message with its own text, and end;
            // the REGIST list supplies the word the first case looks for.
            DropAndSet(Sfnet("3", new[] { "REGIST", "宿題,部分一致", "REGIST_END" }, new[] {
                "0-m_start-40-20--1--0,0,0,0,0,0", "1-m_pass-40-60-0-2--0,1234,0,0,0,0", "2-m_if-40-100-1-3-4-" + ifPara,
                "3-m_message-40-180-2-5--0,0,0,0,0,0", "4-m_message-200-180-2-5--6,不可,0,0,0,0", "5-m_end-40-260-3,4---0,0,0,0,0,0" }));
            Send("3,12:00:00,送信,未読,127.0.0.1,127.0.0.1,127.0.0.1," + name + ",文字/False//1/0/" + password + "//" + text + "/9/7/6");
            string sent = Wait(answer);
            // Error replies carry the error kind and the program's text in place of the sender's
            // words, keeping the password field; relayed replies keep the sender's record
            // unchanged from the name field on.
            Assert.EndsWith(answer == "MSG ERR " ? ",エラー/False//1/0/" + password + "//不可/9/7/" : "," + name + ",文字/False//1/0/" + password + "//" + text + "/9/7/6", sent);
        }

        [Fact]
        public void Relay_ForwardsToAnotherServer_AndPassesItsAnswerBack()
        {
            Open("3");
            // Message parameter 7 with an address sends to another server instead of to a
            // terminal.
            DropAndSet(Sfnet("3", new string[0], new[] { "0-m_start-40-20--1--0,0,0,0,0,0",
                "1-m_message-40-100-0-2--7,127.0.0.1,0,0,0,0", "2-m_end-40-180-1---0,0,0,0,0,0" }));
            Send("3,12:00:00,送信,未読,127.0.0.1,127.0.0.3,127.0.0.2,太郎,文字/False//1/0///こんにちは/9/7/6");
            string forwarded = Wait("MSG CLIENT_S ");   // 経由したサーバーを5番目の項目に足して送る
            // The forwarding server is appended with a slash to the sixth comma field; the rest of
            // the record is unchanged.
            Assert.Equal("MSG CLIENT_S 3,12:00:00,送信,未読,127.0.0.1,127.0.0.3/127.0.0.1,127.0.0.2,太郎,文字/False//1/0///こんにちは/9/7/6", forwarded);
            Assert.Contains("サーバー(127.0.0.1)へ送信：こんにちは", Log);
            lock (got) got.Clear();
            // Answers as the other server would, by resending the forwarded record under the
            // HOST_S prefix.
            new UDPSocketClient().Send("127.0.0.1", 2345, forwarded.Replace("MSG CLIENT_S ", "MSG HOST_S "));
            // The reply to the host has the route field back as it was first sent and an empty
            // name field.
            Assert.Equal("MSG HOST 3,12:00:00,送信,未読,127.0.0.1,127.0.0.3,127.0.0.2,,文字/False//1/0///こんにちは/9/7/6", Wait("MSG HOST"));
        }

        [Fact]
        public void Relay_AnswersAWrongModeOnlyInTheLog()
        {
            Open("3");
            DropAndSet(Sfnet("3", new string[0], RelayProgram));
            // A mode 5 record reaching a mode 3 server is only logged.
            Send("5,12:00:00,送信,未読,127.0.0.1,127.0.0.1,127.0.0.1,太郎,410");
            Assert.True(TestUtil.WaitFor(() => Log.Contains("データを受信しましたがモードが異なる為処理できませんでした。")));
            // Got stays empty, so no reply of any kind went out.
            lock (got) Assert.Empty(got);
        }

        [Fact]
        public void ProgramMode5_AnswersSignalOneWithADisplay()
        {
            Open("5");
            DropAndSet(Sfnet("5", new string[0], new[] { "0-start-40-20--1--0,0,0,0,0,0", "1-if-40-100-0-2-3-0,0,0,0,0,0",
                "2-client-40-180-1-3--2,気をつけて,0,0,0,0", "3-end-200-260-1,2---0,0,0,0,0,0" }));
            Assert.Equal(new[] { "300", "2", "330", "5", "8", "312", "気をつけて", "8", "301" }, TestUtil.Get<List<string>>(form, "Command_List"));
            // The record carries 410 in place of message text, and the answer to the host ends
            // with the display text from the client row.
            Send("5,12:00:00,送信,未読,127.0.0.1,127.0.0.1,,花子,410");
            Assert.EndsWith(",display/気をつけて", Wait("MSG HOST "));
        }

        [Fact]
        public void ProgramMode6_RelaysAProgramToTheChosenTerminal()
        {
            string sf16 = Path.Combine(Path.GetTempPath(), "milanor_server.sf16");
            // Only the SEND section of this file is sent; its lines arrive joined by slashes.
            File.WriteAllLines(sf16, new[] { "PROGRAM", "SEND", "251", "65" }, Encoding.Default);
            Open("6");
            DropAndSet(Sfnet("6", new string[0], new[] { "0-start-40-20--1--0,0,0,0,0,0",
                "1-client_ip-40-100-0-2--0,127.0.0.1," + sf16 + ",0,0,0", "2-end-40-180-1---0,0,0,0,0,0" }));
            // Signal 411 asks for the program named in the client_ip row, which holds the address
            // and the file written above.
            Send("6,12:00:00,送信,未読,127.0.0.1,127.0.0.1,,花子,411");
            Assert.EndsWith(",花子,251/65", Wait("MSG CLIENT_B "));
            Assert.Contains("花子(127.0.0.1)にプログラム送信", Log);
        }
    }
}
