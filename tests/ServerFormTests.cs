/*
 * Exercises the server form through its own handlers, menu items and controls, reaching private
 * members by name through TestUtil. Open shows the form in a mode, waits for its first log entry,
 * points MYPORT at a per-process test port, and listens there. Every message the form sends is
 * collected in got, which Wait polls by prefix. A 50 ms timer answers each message box and file
 * dialog with the answer and fileAnswer fields, and records box texts in boxes for assertions. The
 * helpers Drop, Link, SetPara and Chain build block programs the way dragging and clicking would,
 * and Com and Blocks read the stored blocks back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MILANOR.Tests
{
    /// <summary>
    /// サーバー画面の部品を利用者と同じように操作する: モードごとの画面、端末・禁止ワード・登録ワードのリスト、
    /// メッセージ送信、ログ、定期信号、閉じてメニューへ。送信先のポートはテスト用の受信口(Port)に向ける。
    /// </summary>
    public class ServerFormTests : IDisposable
    {
        /// <summary>
        /// Spreads parallel test processes over 500 ports, for example process id 1234 gives 25450
        /// + 234 = 25684.
        /// </summary>
        static readonly int Port = 25450 + System.Diagnostics.Process.GetCurrentProcess().Id % 500;
        NetServer form;
        UDPSocketClient client;
        /// <summary>
        /// Filled from the listener's callback and read by Wait, so every access takes a lock on
        /// the list.
        /// </summary>
        readonly List<string> got = new List<string>();

        T C<T>(string name) { return TestUtil.Get<T>(form, name); }

        /// <summary>
        /// The redirect to Port and the listener are set up only after the first log entry appears,
        /// once Show has finished its own setup.
        /// </summary>
        void Open(string mode)
        {
            form = new NetServer();
            form.peopleCount = mode;
            form.Show();
            Assert.True(TestUtil.WaitFor(() => C<List<string>>("Log_List_CSV").Count > 0));
            TestUtil.Set(form, "MYPORT", Port);
            client = new UDPSocketClient();
            client.ReceivedData += (d, ep) => { lock (got) got.Add(d); };
            client.Listen(Port);
        }

        /// <summary>
        /// The dialog timer is stopped first so it cannot act on a form being disposed.
        /// </summary>
        public void Dispose()
        {
            // The form's own socket is closed before disposal, and any Report windows the test
            // opened are removed as well.
            closer.Dispose();
            if (client != null) client.Close();
            if (form != null && !form.IsDisposed)
            {
                C<UDPSocketClient>("server").Close();
                form.Dispose();
            }
            foreach (Report r in Application.OpenForms.OfType<Report>().ToList()) r.Dispose();
        }

        static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        // 確認とファイルの画面に、利用者の代わりに答える（fileがあればその名前を入れる）
        DialogResult answer = DialogResult.Yes;
        /// <summary>
        /// When set, this file name is typed into the next file dialog. Otherwise the dialog gets
        /// only the answer result.
        /// </summary>
        string fileAnswer;
        readonly List<string> boxes = new List<string>();
        /// <summary>
        /// Ticks on the UI thread, so dialogs opened by a synchronous click are answered while that
        /// click is still waiting.
        /// </summary>
        readonly Timer closer = new Timer { Interval = 50 };

        public ServerFormTests()
        {
            closer.Tick += (s, e) => TestUtil.AnswerDialogs(form, boxes, answer, ref fileAnswer);
            closer.Start();
        }

        void Answer(DialogResult result, string file = null) { answer = result; fileAnswer = file; }

        /// <summary>
        /// Null event args become EventArgs.Empty, so handlers that read their argument still get
        /// an object.
        /// </summary>
        object Do(string handler, object sender, EventArgs e = null) { return TestUtil.Call(form, handler, sender, e ?? EventArgs.Empty); }

        void Click(string item) { C<ToolStripMenuItem>(item).PerformClick(); }

        /// <summary>
        /// Reads one field of block i from row 0 of Com_Info as a string. An unset field gives an
        /// empty string.
        /// </summary>
        string Com(int i, string field)
        {
            object c = C<Array>("Com_Info").GetValue(0, i);
            return Convert.ToString(c.GetType().GetField(field).GetValue(c));
        }

        // パレットの命令を (x,y) にドロップし、置かれたブロックを返す
        PictureBox Drop(string no, int x, int y)
        {
            PictureBox icon = C<PictureBox>("DragImage" + no), panel = C<PictureBox>("DropPanel");
            Do("DragImage0_MouseDown", icon, new MouseEventArgs(MouseButtons.None, 1, 0, 0, 0));
            System.Drawing.Point p = panel.PointToScreen(new System.Drawing.Point(x, y));
            Do("DropPanel_DragDrop", panel, new DragEventArgs(new DataObject(DataFormats.Bitmap, icon.Image), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.Copy));
            return C<PictureBox[]>("Drop_Image")[C<int>("Access_Image_No")];
        }

        void Mouse(PictureBox b, string what, int x, int y) { Do("Drop_Image" + what, b, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0)); }

        // a の下端中央（second なら右端中央の分岐）から b へ矢印を引く
        void Link(PictureBox a, PictureBox b, bool second = false)
        {
            Mouse(a, "MouseDown", second ? a.Width - 10 : a.Width / 2, second ? a.Height / 2 : a.Height - 5);
            Mouse(a, "MouseMove", b.Left - a.Left + 30, b.Top - a.Top + 20);
            Mouse(a, "MouseUp", b.Left - a.Left + 30, b.Top - a.Top + 20);
        }

        // ブロックをクリックして横のパネルで種類（と入力欄）を選び、OKを押す
        void SetPara(PictureBox b, int kind, string text = null)
        {
            Mouse(b, "MouseDown", 10, 10);
            Mouse(b, "MouseUp", 10, 10);
            Do("Drop_Image_Click", b);
            C<ComboBox>("Command_Kind_Combo").SelectedIndex = kind;
            if (text != null) C<TextBox[]>("Para_Edit")[0].Text = text;
            Do("OK_Button_Click", C<Button>("OK_Button"));
        }

        /// <summary>
        /// Blocks land at y = 20, 120, 220 and so on in one column, and each block is linked to the
        /// next.
        /// </summary>
        PictureBox[] Chain(params string[] nos)
        {
            PictureBox[] b = nos.Select((n, i) => Drop(n, 20, 20 + i * 100)).ToArray();
            for (int i = 1; i < b.Length; i++) Link(b[i - 1], b[i]);
            return b;
        }

        /// <summary>
        /// Returns the first collected message starting with prefix, or null if none arrives before
        /// WaitFor gives up.
        /// </summary>
        string Wait(string prefix)
        {
            string found = null;
            TestUtil.WaitFor(() => { lock (got) found = got.FirstOrDefault(g => g.StartsWith(prefix)); return found != null; });
            return found;
        }

        [Theory]
        [InlineData("3", "DragImage50 DragImage51 DragImage52 DragImage53 DragImage54", "禁止ワード")]
        [InlineData("5", "DragImage70 DragImage71 DragImage72 DragImage74", "")]
        [InlineData("6", "DragImage70 DragImage71 DragImage74 DragImage76 DragImage77", "")]
        public void EachMode_ShowsItsPaletteAndTabs(string mode, string palette, string wordTab)
        {
            Open(mode);
            // Visible palette names are sorted, so the expected strings list them in order.
            Assert.Equal(palette, string.Join(" ", All(form).Where(c => c.Name.StartsWith("DragImage") && c.Visible).Select(c => c.Name).OrderBy(n => n)));
            TabControl lists = C<TabControl>("tabControl1");
            Assert.Equal(wordTab, lists.TabPages[1].Text);
            Assert.Equal(mode == "3", C<ToolStripMenuItem>("メッセージ送信ToolStripMenuItem").Available);
            // 禁止ワードのタブと通信方式のタブは、メッセージのモードでだけ開ける
            lists.SelectedIndex = 1;
            C<TabControl>("tabControl2").SelectedIndex = 1;
            Assert.Equal(mode == "3" ? 1 : 0, lists.SelectedIndex);
            Assert.Equal(mode == "3" ? 1 : 0, C<TabControl>("tabControl2").SelectedIndex);
        }

        [Fact]
        public void DropLinkAndParameters_BuildTheRelayProgram()
        {
            Open("3");
            PictureBox[] b = { Drop("50", 20, 20), Drop("54", 20, 120), Drop("52", 20, 220), Drop("52", 220, 220), Drop("51", 20, 320) };
            Link(b[0], b[1]);
            Link(b[1], b[2]);
            Link(b[1], b[3], true);   // 条件に合わない時の分岐
            Link(b[2], b[4]);
            Link(b[3], b[4]);
            // Both branches end at block 4, so its Before_No lists blocks 2 and 3.
            Assert.Equal("2,3", Com(4, "Before_No"));
            Mouse(b[1], "MouseDown", 10, 10);
            Mouse(b[1], "MouseUp", 10, 10);
            Do("Drop_Image_Click", b[1]);
            C<ComboBox>("Command_Kind_Combo").SelectedIndex = 4;   // 設定時刻より前なら 9時30分
            C<ComboBox[]>("Para_ClockCombo")[0].SelectedIndex = 9;
            C<ComboBox[]>("Para_ClockCombo")[1].SelectedIndex = 30;
            Do("OK_Button_Click", C<Button>("OK_Button"));
            // Reopening the panel and pressing OK again must keep the saved 9:30 in Para rather
            // than reset it.
            SetPara(b[1], 4);          // 開き直してそのままOKしても、保存した時刻のまま
            Assert.Equal("4,9,30,0,0,0", Com(1, "Para"));
            SetPara(b[1], 2);          // 登録ワードを含む？
            SetPara(b[3], 1, "だめ");  // 禁止ワードエラーを返す
            Assert.Equal("1,だめ,0,0,0,0", Com(3, "Para"));
            // ProcessDialogKey returns false for Enter once the OK button is hidden, so Enter
            // presses nothing.
            Assert.False((bool)TestUtil.Call(form, "ProcessDialogKey", Keys.Enter));   // 消えたOKボタンをEnterで押さない
            // The latest undo entry records block 3 before its parameter change, still with the
            // all-zero Para.
            Assert.StartsWith("3=3-m_message-220-220-1-4--0,0,0,0,0,0", C<List<string>>("Undo_List").Last());
            Click("セットtoolStripMenuItem8");
            // Setting the program turns the blocks into the flat Command_List, including the
            // forbidden word.
            Assert.Equal(new[] { "500", "2", "542", "5", "7", "520", "10", "521", "だめ", "10", "501" }, C<List<string>>("Command_List"));
        }

        [Fact]
        public void ContextMenuUndoRedoAndActivityView_EditTheProgram()
        {
            Open("3");
            PictureBox[] b = Chain("50", "54", "52", "51");
            Link(b[1], b[3], true);
            Mouse(b[2], "MouseDown", 10, 10);
            Click("コピーToolStripMenuItem");
            Click("貼り付けToolStripMenuItem");
            Assert.Equal("m_message", Com(4, "Command_Name"));
            // The pasted copy is expected at (120,270), offset from the copied block.
            Assert.Equal("120,270", Com(4, "x") + "," + Com(4, "y"));
            // Click_No holds the selected block numbers. Adding 1 and 4 selects both for the
            // alignment.
            C<List<string>>("Click_No").AddRange(new[] { "1", "4" });
            Click("右揃えToolStripMenuItem");
            Assert.Equal("120", Com(1, "x"));
            C<List<string>>("Click_No").Clear();
            foreach (string item in new[] { "左揃えToolStripMenuItem", "矢印を消すToolStripMenuItem", "命令の削除ToolStripMenuItem" }) Click(item);
            // The three actions run with nothing selected, so they leave no undo entries and one
            // undo reverts the right alignment.
            Click("元に戻すToolStripMenuItem");   // 何も選ばずにした操作は記録に残らず、右揃えが元に戻る
            Assert.Equal("20", Com(1, "x"));
            Mouse(b[1], "MouseDown", 10, 10);
            Click("命令の削除ToolStripMenuItem");
            Assert.Equal("", Com(1, "Command_Name"));
            Assert.Equal("", Com(0, "Next_No"));
            Assert.Equal("2", Com(3, "Before_No"));
            Click("元に戻すToolStripMenuItem");
            Assert.Equal("2-3", Com(1, "Next_No") + "-" + Com(1, "Next_No2"));
            Assert.Equal("2,1", Com(3, "Before_No"));
            Click("やり直すToolStripMenuItem");   // 消すのは選んだ命令だけで、つながっていた命令は残る
            // Block 1 is checked first, so the leading empty name shows it was deleted while 0, 2
            // and 3 remain.
            Assert.Equal(",m_start,m_message,m_end", string.Join(",", new[] { 1, 0, 2, 3 }.Select(i => Com(i, "Command_Name"))));
            Assert.Equal("2", Com(3, "Before_No"));
            Click("元に戻すToolStripMenuItem");
            ToolStripMenuItem view = C<ToolStripMenuItem>("アクティビティ図ToolStripMenuItem");
            view.PerformClick();
            Assert.True(view.Checked);
            // In the activity view, the image of the if block is as wide as
            // MyFunction.Graphic_Width reports for its Para.
            Assert.Equal(MyFunction.Graphic_Width("m_if", Com(1, "Para")), C<PictureBox[]>("Drop_Image")[1].Image.Width);
        }

        // 全ブロックの名前・位置・つながり・パラメータ
        string Blocks() { return string.Join("|", Enumerable.Range(0, 6).Select(i => string.Join(";", new[] { "Command_Name", "x", "y", "Before_No", "Next_No", "Next_No2", "Para" }.Select(f => Com(i, f))))); }

        [Fact]
        public void UndoRelink_RestoresTheOldAndNewTargets()
        {
            Open("3");
            PictureBox[] b = Chain("50", "52");
            PictureBox m = Drop("52", 220, 120);
            // The text with = and / must survive the undo round trip unchanged.
            SetPara(m, 6, "a=b/c");   // 返すメッセージに「=」と「/」
            string before = Blocks();
            // Relinking block 0 to m changes the Before_No of both the old target and m. A single
            // undo must restore both.
            Link(b[0], m);   // つなぎ替えで、前の接続先と新しい接続先の Before_No が変わる
            Click("元に戻すToolStripMenuItem");
            Assert.Equal(before, Blocks());
        }

        [Fact]
        public void UndoRedoUndo_DeleteOfTwoBlocksWithOneNeighbour()
        {
            Open("3");
            PictureBox[] b = { Drop("50", 20, 20), Drop("52", 20, 120), Drop("52", 220, 120), Drop("51", 20, 320) };
            Link(b[0], b[1]);
            Link(b[1], b[3]);
            Link(b[2], b[3]);
            string before = Blocks();
            List<string> sel = C<List<string>>("Click_No");
            sel.Clear();
            // Both selected blocks link to the end block, so the delete records that block twice.
            sel.AddRange(new[] { "1", "2" });   // どちらも終わりにつながる（終わりは記録に2度入る）
            Click("命令の削除ToolStripMenuItem");
            string after = Blocks();
            Click("元に戻すToolStripMenuItem");
            Click("やり直すToolStripMenuItem");
            // Redo must rebuild exactly the state the delete produced, and a second undo the state
            // before it.
            Assert.Equal(after, Blocks());
            Click("元に戻すToolStripMenuItem");
            Assert.Equal(before, Blocks());
        }

        [Fact]
        public void ServerMode_WritesTheLogFilesAndSendsTheLogFolder()
        {
            // Both folders carry the port in their names so parallel runs do not share them. Old
            // contents are removed first.
            string dir = Path.Combine(Path.GetTempPath(), "milanor_srvlog" + Port), teacher = dir + "_t", ini = Application.StartupPath + "/log.ini";
            foreach (string d in new[] { dir, teacher }) if (Directory.Exists(d)) Directory.Delete(d, true);
            Directory.CreateDirectory(dir);
            // The setup.ini line carries the current hour and the log folder, which the server
            // check box then shows.
            File.WriteAllText(MyFunction.Base_Folder_Name() + "setup.ini", DateTime.Now.ToString("yyyy/MM/dd/HH") + "/ログの保存先=" + dir);
            File.WriteAllText(ini, "shareAddress=" + teacher);
            // log.ini is needed only while the form opens, so it is removed even if Open fails.
            try { Open("3"); } finally { File.Delete(ini); }
            Chain("50", "52", "51");
            Click("セットtoolStripMenuItem8");
            C<TabControl>("tabControl2").SelectedIndex = 1;
            CheckBox server = C<CheckBox>("servercheckBox");
            server.Checked = true;
            Do("servercheckBox_Click", server);
            Assert.Equal(dir, C<TextBox>("logpathtextBox").Text);
            C<ListView>("listView1").Items.Add(new ListViewItem(new[] { "花子", "127.0.0.2" }));
            // A client message is sent to port 2345, and the server must relay it as CLIENT_B with
            // the log folder inserted.
            new UDPSocketClient().Send("127.0.0.1", 2345, "MSG CLIENT_A 3,12:00:00,送信,未読,127.0.0.1,127.0.0.1,127.0.0.2,太郎,文字/False//1/0///こんにちは/9/7/6");
            Assert.EndsWith(",太郎,信号/False//1/0///" + dir + "/文字/こんにちは", Wait("MSG CLIENT_B "));
            System.Text.Encoding sjis = System.Text.Encoding.GetEncoding("shift_jis");
            // Field 2 of each Shift_JIS log line is the direction column compared below.
            string[] Lines(string file) => File.ReadAllLines(file, sjis).Select(l => l.Split(',')[2]).ToArray();
            Assert.Equal(new[] { "送信" }, Lines(dir + "/127001.sflog"));
            Assert.Equal("花子", File.ReadAllLines(dir + "/127001.sflog", sjis)[0].Split(',')[7]);   // 送信元のログには送信先の名前
            Assert.Equal(new[] { "受信" }, Lines(dir + "/127002.sflog"));
            // The teacher copy of the sender's log also holds the server's own entry after the
            // send.
            Assert.Equal(new[] { "送信", "サーバー" }, Lines(teacher + "/127001.logt"));
            Assert.Equal(new[] { "受信" }, Lines(teacher + "/127002.logt"));
            lock (got) got.Clear();
            Click("メッセージ送信ToolStripMenuItem");
            // Index 1 is the sender's address, which was added to the terminal list after the
            // manually added row.
            C<ListView>("listView2").Items[1].Selected = true;   // 端末リストに登録された送信元（花子の次）
            C<Button>("logbtn").PerformClick();
            Assert.Equal("MSG HOST ,,,,,,,サーバー,ログ///////" + dir, Wait("MSG HOST "));
            C<RadioButton>("radioButton2").Checked = true;   // 打ち込んだアドレスの番号が大きすぎる
            C<TextBox>("IPAddTextbox13").Text = "300";
            C<Button>("logbtn").PerformClick();
            // With 300 in the last address box, the send is refused with a message box instead of
            // a network send.
            Assert.Equal("IPアドレスが正しく設定されていません。", boxes.Last());
            Click("設定toolStripMenuItem");
            C<TextBox>("textBox5").Text = "abc";   // ポート番号の打ち間違いは受け付けず、設定の画面は開いたまま
            C<Button>("Portbtn").PerformClick();
            Assert.Equal("ポート番号が正しく設定されていません。", boxes.Last());
            // The bad port leaves the settings panel open for correction.
            Assert.True(C<Panel>("setupPanel").Visible);
        }

        [Fact]
        public void ReadLog_BringsASavedLogBackIntoTheView()
        {
            Open("5");
            TestUtil.Call(form, "Log_Add", "プログラムセット");
            foreach (bool encrypted in new[] { false, true })
            {
                // The flag is part of the file name, so the plain and encrypted saves use separate
                // files.
                string csv = Path.Combine(Path.GetTempPath(), "milanor_serverlog" + Port + encrypted + ".csv");
                File.Delete(csv);
                C<CheckBox>("enc_checkBox").Checked = encrypted;
                Answer(DialogResult.OK, csv);
                C<Button>("LogSave_btn").PerformClick();
                Answer(DialogResult.Yes, csv);   // 今のログを破棄して読み込む
                Click("ログの読み込みToolStripMenuItem");
                // Loading replaces the current log, so the entry appears once and the CSV list
                // holds the header plus one line.
                Assert.Equal(1, C<TextBox>("logTextBox").Lines.Count(l => l.EndsWith("　プログラムセット")));
                Assert.Equal(2, C<List<string>>("Log_List_CSV").Count);
                Assert.EndsWith(",プログラムセット", C<List<string>>("Log_List_CSV")[1]);
            }
            // Each load asks once before discarding, so two loads give exactly two identical
            // prompts.
            Assert.Equal(new[] { "ログを破棄して読み込みします。よろしいですか？", "ログを破棄して読み込みします。よろしいですか？" }, boxes);
        }

        [Fact]
        public void Report_SavesTheProgramPictureAndOpensTheReport()
        {
            Open("3");
            string pic = MyFunction.Base_Folder_Name() + "Report/Server.jpg";
            Click("レポート作成ToolStripMenuItem");
            // With no blocks, the report is refused and only this one box appears.
            Assert.Equal("プログラムがない為レポート作成出来ません。", boxes.Single());
            Chain("50", "52", "51");
            Click("レポート作成ToolStripMenuItem");
            Assert.True(File.Exists(pic));
            Assert.Equal(6, Application.OpenForms.OfType<Report>().Single().Print_Mode);
            // The pixel at (10,10) of the saved picture should match block 0's image, since that
            // block sits at the top left.
            using (System.Drawing.Bitmap saved = new System.Drawing.Bitmap(pic))   // 図の左上はブロック0
                Assert.True(TestUtil.Near(saved.GetPixel(10, 10), ((System.Drawing.Bitmap)C<PictureBox[]>("Drop_Image")[0].Image).GetPixel(10, 10)));
        }

        [Fact]
        public void SaveAsThenSave_AndDeleteAll()
        {
            Open("3");
            Chain("50", "52", "51");
            // The save adds a suffix before the extension. For example, milanor_srvsave25684.sfnet
            // becomes milanor_srvsave25684(ネット).sfnet.
            string path = Path.Combine(Path.GetTempPath(), "milanor_srvsave" + Port + ".sfnet"), saved = path.Replace(".sfnet", "(ネット).sfnet");
            File.Delete(saved);
            Answer(DialogResult.OK, path);
            Click("名前を付けて保存ToolStripMenuItem");
            Assert.EndsWith(saved, form.Text);
            Assert.Equal("20=0", C<List<string>>("Undo_List").Last());
            C<TabControl>("tabControl1").SelectedIndex = 1;
            C<TextBox>("Bantextbox").Text = "ばか";
            C<Button>("button3").PerformClick();
            Click("上書き保存ToolStripMenuItem");   // 同じファイルへ、ダイアログなしで
            // The file starts with the mode header, then the forbidden-word section with the word
            // added after the first save.
            Assert.Equal(new[] { "SERVER3", "BAN", "ばか,部分一致", "BAN_END" }, File.ReadAllLines(saved, System.Text.Encoding.Default).Take(4));
            string other = Path.Combine(Path.GetTempPath(), "milanor_srvsave" + Port + "_5.sfnet");
            File.WriteAllLines(other, new[] { "SERVER5" });
            Answer(DialogResult.OK, other);
            // A file whose header names another mode is rejected, and the title keeps the earlier
            // save path.
            Click("保存ファイルの読み込みToolStripMenuItem");   // 別のモードのファイルは開かず、題名も保存先も変えない
            Assert.Equal("このファイルはプログラム通信２人で保存されたファイルです。", boxes.Last());
            Assert.EndsWith(saved, form.Text);
            Answer(DialogResult.No);
            Click("プログラム全削除ToolStripMenuItem");
            // Answering No keeps all three blocks. Yes clears the blocks, the drop panel and the
            // forbidden-word list.
            Assert.Equal(3, TestUtil.Call(form, "Get_Com_Count"));
            Answer(DialogResult.Yes);
            Click("プログラム全削除ToolStripMenuItem");
            Assert.Equal(0, TestUtil.Call(form, "Get_Com_Count"));
            Assert.Empty(C<PictureBox>("DropPanel").Controls);
            Assert.Empty(C<ListView>("listView_kinsi").Items);
            Assert.Equal(2, boxes.Count(x => x == "プログラムを全て消去します。よろしいですか？"));
            Click("上書き保存ToolStripMenuItem");
            Click("元に戻すToolStripMenuItem");   // 保存の印しか無い時は何もしない
            // After the save, the undo list holds only the save marker, which undo leaves in
            // place.
            Assert.Equal(new[] { "20=0" }, C<List<string>>("Undo_List"));
        }

        [Fact]
        public void TerminalAndWordLists_AddAndDeleteRows()
        {
            Open("3");
            TabControl tabs = C<TabControl>("tabControl1");
            C<TextBox>("NametextBox").Text = "太郎";
            C<TextBox>("IPAddTextbox8").Text = "20";
            C<Button>("button5").PerformClick();
            // The first three address parts come from the form's own boxes, so only the last part,
            // 20, is set by the test.
            string ip = C<TextBox>("IPAddTextbox5").Text + "." + C<TextBox>("IPAddTextbox6").Text + "." + C<TextBox>("IPAddTextbox7").Text + ".20";
            tabs.SelectedIndex = 1;
            C<TextBox>("Bantextbox").Text = "ばか";
            C<CheckBox>("checkBox_kinsiMatch").Checked = true;
            C<Button>("button3").PerformClick();
            tabs.SelectedIndex = 2;
            C<TextBox>("RegisttextBox").Text = "宿題";
            // Pressing Return in the word box adds the word just as the add button does.
            TestUtil.Call(form, "RegisttextBox_KeyDown", null, new KeyEventArgs(Keys.Return));   // Enterキーでも追加
            string[] Rows(string name) => C<ListView>(name).Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "," + i.SubItems[1].Text).ToArray();
            Assert.Equal(new[] { "太郎," + ip }, Rows("listView1"));
            Assert.Equal(new[] { "ばか,完全一致" }, Rows("listView_kinsi"));
            Assert.Equal(new[] { "宿題,部分一致" }, Rows("listView_toroku"));
            // Each tab is selected before its delete button is pressed, and each list must be
            // empty afterwards.
            foreach (var page in new[] { new { Tab = 0, List = "listView1", Delete = "button4" }, new { Tab = 1, List = "listView_kinsi", Delete = "button2" },
                new { Tab = 2, List = "listView_toroku", Delete = "button9" } })
            {
                tabs.SelectedIndex = page.Tab;
                C<ListView>(page.List).Items[0].Selected = true;
                C<Button>(page.Delete).PerformClick();
                Assert.Empty(Rows(page.List));
            }
        }

        [Fact]
        public void MessageSend_GoesOnlyToTheChosenTerminal()
        {
            Open("3");
            C<ListView>("listView1").Items.AddRange(new[] { new ListViewItem(new[] { "太郎", "127.0.0.1" }), new ListViewItem(new[] { "花子", "127.0.0.2" }) });
            C<ToolStripMenuItem>("メッセージ送信ToolStripMenuItem").PerformClick();
            Assert.True(C<Panel>("messagePanel").Visible);
            ListView to = C<ListView>("listView2");
            Assert.Equal(2, to.Items.Count);
            to.Items[1].Selected = true;
            TestUtil.Call(form, "listView2_Click", to, EventArgs.Empty);
            Assert.Equal("花子さん、", C<Label>("label19").Text);
            C<TextBox>("textBox7").Text = "こんにちは";
            Answer(DialogResult.Yes);
            C<Button>("button6").PerformClick();
            string sent = Wait("MSG CLIENT_B ");
            Assert.EndsWith(",127.0.0.2,サーバー,文字/False//1/0///こんにちは///", sent);
            // Only the selected terminal gets the message, so got holds exactly one entry.
            Assert.Single(got);
            Assert.False(C<Panel>("messagePanel").Visible);
            Assert.Contains("127.0.0.2 へメッセージ送信：こんにちは", C<TextBox>("logTextBox").Text);
            // The address with 300 must be refused with a box, and nothing reaches the log.
            C<ListView>("listView1").Items.Add(new ListViewItem(new[] { "次郎", "127.0.0.300" }));   // 打ち間違えたアドレス
            C<ToolStripMenuItem>("メッセージ送信ToolStripMenuItem").PerformClick();
            to.Items[2].Selected = true;
            C<TextBox>("textBox7").Text = "やあ";
            C<Button>("button6").PerformClick();
            Assert.Equal("IPアドレスが正しく設定されていません。", boxes.Last());
            Assert.DoesNotContain("へメッセージ送信：やあ", C<TextBox>("logTextBox").Text);
        }

        [Fact]
        public void Log_ShowsPlainOrEncrypted_SavesCsv_AndClears()
        {
            Open("5");
            TestUtil.Call(form, "Log_Add", "プログラムセット");
            TextBox plain = C<TextBox>("logTextBox"), enc = C<TextBox>("logTextBox_enc");
            Assert.Contains("プログラムセット", plain.Text);
            Assert.False(enc.Visible);
            C<CheckBox>("enc_checkBox").Checked = true;   // 暗号化: 暗号化したログを表示する
            Assert.True(enc.Visible);
            // The encrypted view must differ from the plain text and must not be blank.
            Assert.DoesNotContain("プログラムセット", enc.Text);
            Assert.NotEmpty(enc.Text.Trim());
            C<CheckBox>("enc_checkBox").Checked = false;
            string csv = Path.Combine(Path.GetTempPath(), "milanor_serverlog" + Port + ".csv");
            File.Delete(csv);
            Answer(DialogResult.OK, csv);
            C<Button>("LogSave_btn").PerformClick();
            string[] lines = File.ReadAllLines(csv, System.Text.Encoding.Default);
            Assert.Equal("日付,時間,送信元IP,サーバーIP,送信先IP,内容", lines[0]);
            Assert.EndsWith(",プログラムセット", lines[1]);
            C<Button>("LogClear_btn").PerformClick();
            Assert.Equal("", plain.Text);
            // Clearing empties the text box but keeps the CSV list's header line.
            Assert.Single(C<List<string>>("Log_List_CSV"));
        }

        [Fact]
        public void PeriodicSignal_GoesToEveryTerminalUntilUnchecked()
        {
            Open("3");
            C<ListView>("listView1").Items.Add(new ListViewItem(new[] { "太郎", "127.0.0.1" }));
            // The bad address is skipped, while the valid one still gets the signal.
            C<ListView>("listView1").Items.Add(new ListViewItem(new[] { "次郎", "127.0.0.300" }));   // 打ち間違えたアドレスは飛ばす
            Timer timer = C<Timer>("signalspantimer");
            C<CheckBox>("signalcheckBox").Checked = true;
            Assert.Contains(",定期信号//", Wait("MSG SIGNAL 3,"));
            Assert.True(timer.Enabled);
            // The signal repeats every 60000 ms until the box is unchecked, which stops the timer.
            Assert.Equal(60000, timer.Interval);
            C<CheckBox>("signalcheckBox").Checked = false;
            Assert.False(timer.Enabled);
        }

        [Fact]
        public void Closing_ShowsTheMenuAgain()
        {
            Open("6");
            form.Close();
            Assert.True(form.IsDisposed);
            // Closing the server disposes it and shows the single menu form again.
            Menu menu = Application.OpenForms.OfType<Menu>().Single();
            Assert.True(menu.Visible);
            menu.Dispose();
        }
    }
}
