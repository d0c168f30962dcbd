/*
 * Drives a NetClient form through TestUtil reflection helpers, calling its private handlers and
 * reading its private fields by name, as clicks, drags and menu choices would. A 50 ms timer
 * answers modal message boxes and file dialogs from answer and fileAnswer, and records box texts
 * in boxes. Each test opens a form on a port derived from the process id. It builds a program by
 * dropping and linking palette blocks, or by writing Com_Info entries directly. It then checks the
 * form's state, saved files, or datagrams sent by the form, which Capture or Echoes route to a
 * test listener.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace MILANOR.Tests
{
    /// <summary>
    /// NetClient の各作業を、利用者の操作と同じハンドラを呼んで確かめる（Xvfb 上でフォームを開く）。
    /// </summary>
    public class ClientTests : IDisposable
    {
        /// <summary>
        /// Spreads ports over 24600 to 24999 by process id so that parallel test runs rarely
        /// collide. For example, pid 1234 gives 24600 + 1234 % 400 = 24634.
        /// </summary>
        static readonly int Port = 24600 + System.Diagnostics.Process.GetCurrentProcess().Id % 400;
        NetClient f;
        readonly List<string> boxes = new List<string>();   // 答えたメッセージボックスの文
        DialogResult answer = DialogResult.Yes;
        string fileAnswer;                                 // ファイルダイアログに入力する名前
        /// <summary>
        /// A Windows Forms timer ticks on the UI thread, so it also fires inside a modal dialog's
        /// message loop and can answer that dialog.
        /// </summary>
        readonly Timer closer = new Timer { Interval = 50 };
        readonly List<string> got = new List<string>();     // 受け取ったデータグラム
        UDPSocketClient listener;

        public ClientTests()
        {
            closer.Tick += (s, e) => Answer();
            closer.Start();
        }

        // モーダルのメッセージボックスとファイルダイアログに利用者の代わりに答える
        void Answer() { TestUtil.AnswerDialogs(f, boxes, answer, ref fileAnswer); }

        public void Dispose()
        {
            // The test listener closes first and answer resets to Yes, so an unsaved-program
            // prompt on close is accepted. DoEvents then lets the close finish before the form's
            // socket and every leftover form are disposed.
            if (listener != null) listener.Close();
            answer = DialogResult.Yes;
            if (f != null && !f.IsDisposed) f.Close();
            Application.DoEvents();
            if (f != null) Get<UDPSocketClient>("server").Close();
            foreach (Form d in Application.OpenForms.Cast<Form>().ToList())
            {
                d.Hide();
                d.Dispose();
            }
            closer.Dispose();
        }

        NetClient Open(string mode)
        {
            f = new NetClient();
            // peopleCount and MYPORT are set before Show, so the form's load code already sees the
            // mode and the port. The wait on label27 then holds until loading has filled it.
            f.peopleCount = mode;
            TestUtil.Set(f, "MYPORT", Port);
            f.Show();
            Assert.True(TestUtil.WaitFor(() => Get<Label>("label27").Text != ""));
            string[] ip = { "127", "0", "0", "1" };
            for (int i = 0; i < 4; i++) Get<TextBox>("IPAddTextbox" + (i + 1)).Text = ip[i];
            return f;
        }

        T Get<T>(string name) { return TestUtil.Get<T>(f, name); }

        object Do(string handler, object sender = null, EventArgs e = null)
        {
            // Defaults the sender to the form and the arguments to EventArgs.Empty when a test
            // passes none.
            return TestUtil.Call(f, handler, sender ?? f, e ?? EventArgs.Empty);
        }

        // メニュー項目を利用者がクリックしたように押す（デザイナーの結び付けを通る）
        void Click(string item) { Get<ToolStripMenuItem>(item).PerformClick(); }

        // Com_Info[r,i] の項目
        string Com(int i, string field, int r = 0)
        {
            // r picks the routine and i the block slot. The field is read by reflection and turned
            // into a string, so numbers and empty fields compare as text.
            object c = Get<Array>("Com_Info").GetValue(r, i);
            return Convert.ToString(c.GetType().GetField(field).GetValue(c));
        }

        void SetCom(int i, string name, string next, string next2, string para, int r = 0)
        {
            Array a = Get<Array>("Com_Info");
            object c = a.GetValue(r, i);
            foreach (var p in new[] { new[] { "Command_Name", name }, new[] { "Next_No", next }, new[] { "Next_No2", next2 }, new[] { "Para", para } })
                c.GetType().GetField(p[0]).SetValue(c, p[1]);
            c.GetType().GetField("No").SetValue(c, i);
            // The element is stored back with SetValue; if Com_Info holds a struct, GetValue
            // returned a boxed copy and the edits would otherwise be lost.
            a.SetValue(c, r, i);
        }

        // パレットの命令を (x,y) にドロップし、置かれたブロックを返す
        PictureBox Drop(string no, int x, int y)
        {
            PictureBox icon = Get<PictureBox>("DragImage" + no);
            // MouseDown on the palette icon selects the command to drop. The drag data is the
            // icon's image, or a blank 65x35 bitmap if the icon has none.
            Do("DragImage0_MouseDown", icon, new MouseEventArgs(MouseButtons.None, 1, 0, 0, 0));
            // Access_Routine 0 drops onto DropPanel; any other value drops onto DropPanel_Recieve.
            PictureBox p = Get<PictureBox>(Get<int>("Access_Routine") == 0 ? "DropPanel" : "DropPanel_Recieve");
            // DragEventArgs carries screen coordinates, so the panel point is converted with
            // PointToScreen.
            Point s = p.PointToScreen(new Point(x, y));
            Do("DropPanel_DragDrop", p, new DragEventArgs(new DataObject(DataFormats.Bitmap, icon.Image ?? new Bitmap(65, 35)), 0, s.X, s.Y, DragDropEffects.All, DragDropEffects.Copy));
            // Drop_Image holds 40 slots per routine, so routine 1, block 3 is index 1 * 40 + 3 =
            // 43.
            return Get<PictureBox[]>("Drop_Image")[Get<int>("Access_Routine") * 40 + Get<int>("Access_Image_No")];
        }

        void Mouse(PictureBox b, string what, int x, int y)
        {
            Do("Drop_Image" + what, b, new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        // ブロック a の下端中央から b へ矢印を引く
        void Link(PictureBox a, PictureBox b)
        {
            Mouse(a, "MouseDown", 50, 45);
            // The drag starts at (50,45) inside block a and ends at b's point (50,25), measured
            // from a. For example, with a at (20,20) and b at (20,120), the release is at
            // (50,125).
            Mouse(a, "MouseMove", b.Left - a.Left + 50, b.Top - a.Top + 25);
            Mouse(a, "MouseUp", b.Left - a.Left + 50, b.Top - a.Top + 25);
        }

        PictureBox[] Chain(params string[] nos)
        {
            // Blocks go at x 20 and y 20, 120, 220 and so on, 100 pixels apart, and each
            // neighbouring pair is linked in order. The tests rely on slot numbers following drop
            // order, so Chain("80","82","81") gives blocks 0, 1 and 2.
            PictureBox[] b = nos.Select((n, i) => Drop(n, 20, 20 + i * 100)).ToArray();
            for (int i = 1; i < b.Length; i++) Link(b[i - 1], b[i]);
            return b;
        }

        // フォームの送信を試験側で受け取る（フォームの受信ソケットを閉じて同じポートで待つ）
        void Capture()
        {
            // The form's own receive socket is closed and replaced with an unopened client. The
            // test listener can then bind Port exclusively and collect what the form sends there.
            Get<UDPSocketClient>("server").Close();
            TestUtil.Set(f, "server", new UDPSocketClient());
            listener = new UDPSocketClient();
            listener.ReceivedData += (d, ep) => { lock (got) got.Add(d); };
            listener.Listen(Port);
        }

        string Received(int n = 1)
        {
            // n counts from 1, so Received(2) returns the second datagram. got is filled on the
            // listener thread, so every read takes the same lock.
            Assert.True(TestUtil.WaitFor(() => { lock (got) return got.Count >= n; }));
            lock (got) return got[n - 1];
        }

        [Theory]
        [InlineData("2", "Comm_panel2", "DragImage62", "logMessageBox")]
        [InlineData("3", "Comm_panel2", "DragImage63", "logMessageBox")]
        [InlineData("5", "Comm_panel1", "DragImage82", "logTextBox")]
        [InlineData("6", "Comm_panel1", "DragImage86", "logTextBox")]
        [InlineData("7", "Comm_panel1", "DragImage85", "logTextBox")]
        public void EachMode_ShowsItsPaletteAndLog(string mode, string palette, string icon, string log)
        {
            Open(mode);
            Assert.True(Get<Panel>(palette).Visible);
            Assert.True(Get<PictureBox>(icon).Visible);
            Assert.True(Get<Control>(log).Visible);
            string[] others = { "DragImage62", "DragImage63", "DragImage82", "DragImage85", "DragImage86" };
            // Counts the listed icons that are visible on the chosen palette: two are expected in
            // mode 6 and one in every other mode.
            Assert.Equal(mode == "6" ? 2 : 1, others.Count(n => Get<PictureBox>(n).Visible && Get<PictureBox>(n).Parent == Get<Panel>(palette)));
        }

        [Fact]
        public void DropLinkMoveAndSelect_BuildTheProgram()
        {
            Open("5");
            // After the chain, block 0 points to 1, block 1 points to 2, and block 2 records 1 as
            // its predecessor, so Program_Check returns "0".
            PictureBox[] b = Chain("80", "82", "81");
            Assert.Equal("1", Com(0, "Next_No"));
            Assert.Equal("2", Com(1, "Next_No"));
            Assert.Equal("1", Com(2, "Before_No"));
            Assert.Equal("0", TestUtil.Call(f, "Program_Check", 0));
            Mouse(b[1], "MouseDown", 10, 10);
            Mouse(b[1], "MouseMove", 40, 10);
            Mouse(b[1], "MouseUp", 40, 10);
            // A 30-pixel drag to the right moves block 1 from x 20 to 50. The last undo entry
            // starts with its old place, 20,120.
            Assert.Equal("50", Com(1, "x"));
            Assert.StartsWith("9=0-1-server-20-120", Get<List<string>>("Undo_List").Last());
            PictureBox panel = Get<PictureBox>("DropPanel");
            // A rubber-band drag from (5,5) to (300,400) covers all three blocks, so each block
            // number ends up in Click_No.
            Do("DropPanel_MouseDown", panel, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Do("DropPanel_MouseMove", panel, new MouseEventArgs(MouseButtons.Left, 1, 300, 400, 0));
            Do("DropPanel_MouseUp", panel, new MouseEventArgs(MouseButtons.Left, 1, 300, 400, 0));
            Assert.Equal(new[] { "0", "1", "2" }, Get<List<string>>("Click_No").OrderBy(s => s));
        }

        [Fact]
        public void SidePanel_EditsTheParametersOfTheClickedBlock()
        {
            Open("5");
            PictureBox b = Drop("83", 30, 30);
            // The first drop lands in slot 1, with Para "0,50,0,0,0,0".
            Assert.Equal("0,50,0,0,0,0", Com(1, "Para"));
            Mouse(b, "MouseDown", 10, 10);
            Mouse(b, "MouseUp", 10, 10);
            Do("Drop_Image_Click", b);
            ComboBox kind = Get<ComboBox>("Command_Kind_Combo");
            Assert.Same(Get<PictureBox>("Command_Panel"), kind.Parent);
            kind.SelectedIndex = 4;   // 時刻まで待つ
            Get<ComboBox[]>("Para_ClockCombo")[0].SelectedIndex = 9;
            Get<ComboBox[]>("Para_ClockCombo")[1].SelectedIndex = 30;
            // Kind 4 with clock combos 9 and 30 is written back as Para "4,9,30,0,0,0", and an
            // edit entry starting "3=" goes on the undo list.
            Do("OK_Button_Click", Get<Button>("OK_Button"));
            Assert.Equal("4,9,30,0,0,0", Com(1, "Para"));
            Assert.StartsWith("3=", Get<List<string>>("Undo_List").Last());
            Assert.False((bool)TestUtil.Call(f, "ProcessDialogKey", Keys.Enter));   // 消えたOKボタンをEnterで押さない
        }

        [Fact]
        public void ContextMenu_DeletesUnlinksCopiesPastesAndAligns()
        {
            Open("5");
            PictureBox[] b = Chain("80", "82", "83", "81");
            Mouse(b[1], "MouseDown", 10, 10);
            // Unlinking block 1 clears both ends of its arrow: its own Next_No and block 2's
            // Before_No.
            Click("矢印を消すToolStripMenuItem");
            Assert.Equal("", Com(1, "Next_No"));
            Assert.Equal("", Com(2, "Before_No"));
            Click("コピーToolStripMenuItem");
            // The pasted copy of block 1 goes to slot 4, the first slot after the four chained
            // blocks, at y 170.
            Click("貼り付けToolStripMenuItem");
            Assert.Equal("server", Com(4, "Command_Name"));
            Assert.Equal("170", Com(4, "y"));
            Get<List<string>>("Click_No").Clear();
            Get<List<string>>("Click_No").AddRange(new[] { "1", "4" });
            Click("右揃えToolStripMenuItem");
            Assert.Equal("120", Com(1, "x"));
            Get<List<string>>("Click_No").Clear();
            Mouse(b[2], "MouseDown", 10, 10);
            // Deleting block 2 empties its slot and clears block 3's Before_No, which pointed back
            // to it.
            Click("命令の削除ToolStripMenuItem");
            Assert.Equal("", Com(2, "Command_Name"));
            Assert.Equal("", Com(3, "Before_No"));
        }

        [Fact]
        public void UndoAndRedo_StepThroughTheEdits()
        {
            Open("5");
            Drop("80", 20, 20);
            Drop("82", 20, 120);
            // One undo removes only the last drop and empties slot 1. Redo restores both the
            // Com_Info entry and its PictureBox.
            Click("元に戻すToolStripMenuItem");
            Assert.Equal("", Com(1, "Command_Name"));
            Click("やり直すToolStripMenuItem");
            Assert.Equal("server", Com(1, "Command_Name"));
            Assert.NotNull(Get<PictureBox[]>("Drop_Image")[1]);
        }

        // 開始→ブロック→ブロック→終了の真ん中を消す：やり直しで消えるのはそのブロックだけ
        [Fact]
        public void RedoOfADelete_EmptiesOnlyTheDeletedBlock()
        {
            Open("5");
            Mouse(Chain("80", "82", "83", "81")[2], "MouseDown", 10, 10);
            Click("命令の削除ToolStripMenuItem");
            Click("元に戻すToolStripMenuItem");
            Assert.Equal("2", Com(1, "Next_No"));
            Click("やり直すToolStripMenuItem");
            Assert.Equal(new[] { "start", "server", "", "end" }, Enumerable.Range(0, 4).Select(i => Com(i, "Command_Name")));
            // After redo, the arrows into and out of the deleted block are gone, so both strings
            // are empty and their concatenation is "".
            Assert.Equal("", Com(1, "Next_No") + Com(3, "Before_No"));
        }

        // 1 と 3 の矢印を消す：共通の隣 2 は記録に二度入るが、やり直しと元に戻すで正しい状態になる
        [Fact]
        public void UndoAndRedo_OfAnUnlinkOfTwoBlocksWithACommonNeighbour()
        {
            Open("5");
            Chain("80", "82", "83", "82", "81");
            Get<List<string>>("Click_No").AddRange(new[] { "1", "3" });
            Click("矢印を消すToolStripMenuItem");
            Click("元に戻すToolStripMenuItem");
            Click("やり直すToolStripMenuItem");
            Assert.Equal("", Com(2, "Before_No"));
            Click("元に戻すToolStripMenuItem");
            Assert.Equal("1", Com(2, "Before_No"));
        }

        // 開始の矢印を 1 から 2 へ付け替えて元に戻す：両方の行き先の Before_No も戻る
        [Fact]
        public void UndoAndRedo_OfALink_RestoreTheTargetsBeforeNo()
        {
            Open("5");
            PictureBox[] b = Chain("80", "82", "81");
            // Linking start to block 2 replaces its arrow to block 1. After redo, block 1 has no
            // predecessor and block 2 lists both 1 and 0 as "1,0".
            Link(b[0], b[2]);
            Click("元に戻すToolStripMenuItem");
            Assert.Equal(new[] { "1", "0", "1" }, new[] { Com(0, "Next_No"), Com(1, "Before_No"), Com(2, "Before_No") });
            Click("やり直すToolStripMenuItem");
            Assert.Equal(new[] { "2", "", "1,0" }, new[] { Com(0, "Next_No"), Com(1, "Before_No"), Com(2, "Before_No") });
        }

        [Fact]
        public void SaveAsThenReopen_ByMenuAndByDrop_RestoresTheProgram()
        {
            Open("5");
            Chain("80", "82", "81");
            Get<TextBox>("NameTextBox").Text = "太郎";
            string path = Path.Combine(Path.GetTempPath(), "client_test" + Port + ".sfnet");
            // The save inserts (ネット) before the extension, so the file actually written is the
            // chosen name plus that tag.
            string saved = path.Replace(".sfnet", "(ネット).sfnet");
            File.Delete(saved);
            fileAnswer = path;
            Click("上書き保存ToolStripMenuItem");     // 名前が無いので「名前を付けて保存」になる
            string[] lines = File.ReadAllLines(saved, Encoding.Default);
            Assert.Equal(new[] { "OK", "START", "82,0,0,0,0,0,0", "END", "CLIENT5", "NAME", "太郎", "IP", "127.0.0.1", "COMMAND", "0-start-20-20--1--0,0,0,0,0,0" }, lines.Take(11));
            // Ten header lines up to COMMAND are followed by 200 command lines starting with block
            // 0, giving 10 + 200 = 210 lines.
            Assert.Equal(11 + 200 - 1, lines.Length);
            // A save leaves the "20=0" marker as the last undo entry.
            Assert.Equal("20=0", Get<List<string>>("Undo_List").Last());
            TestUtil.Call(f, "Delete_Program");
            Get<TextBox>("NameTextBox").Text = "";
            fileAnswer = saved;
            Click("保存ファイルの読み込みToolStripMenuItem");
            TestUtil.Call(f, "Create_Save_List");
            // Reading the saved file and rebuilding the save list gives exactly the lines that
            // were written.
            Assert.Equal(lines, Get<List<string>>("Save_List"));
            TestUtil.Call(f, "Delete_Program");
            PictureBox panel = Get<PictureBox>("DropPanel");
            // Dropping the file path on the panel loads it just as the menu does.
            Do("DropPanel_DragDrop", panel, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { saved }), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));
            Assert.Equal("server", Com(1, "Command_Name"));
            Assert.Equal("2", Com(1, "Next_No"));
            Get<TextBox>("NameTextBox").Text = "花子";
            Click("上書き保存ToolStripMenuItem");
            // The overwrite save now goes straight to the loaded file, so the file's NAME value
            // changes to the new name.
            Assert.Equal("花子", File.ReadAllLines(saved, Encoding.Default)[6]);
        }

        [Fact]
        public void ReadFile_OpensOnlyAFileOfItsOwnMode()
        {
            Open("6");
            string path = Path.Combine(Path.GetTempPath(), "client_test5.sfnet"), path7 = path.Replace("5.", "7.");
            File.WriteAllLines(path, new[] { "NG", "CLIENT5", "NAME", "x", "IP", "1.2.3.4", "COMMAND" }, Encoding.Default);
            // A complete mode-7 file: the header, the start command, then 5 * 40 - 1 = 199 filler
            // command lines.
            File.WriteAllLines(path7, new[] { "NG", "CLIENT7", "NAME", "x", "IP", "1.2.3.4", "COMMAND", "0-start-20-20--1--0,0,0,0,0,0" }
                .Concat(Enumerable.Repeat("0--0-0----", 5 * 40 - 1)), Encoding.Default);
            Drop("80", 20, 20);
            string title = f.Text, cut = path.Replace("5.", "6."), name = Get<TextBox>("NameTextBox").Text;
            fileAnswer = path;
            Click("保存ファイルの読み込みToolStripMenuItem");   // 開かなかったファイルは題名にも上書き保存先にもならない
            TestUtil.Call(f, "Read_File", path7);
            // Yes answers the unsaved prompt. The CLIENT5 file and then the CLIENT7 file are each
            // refused with their own message, and start stays in slot 0.
            Assert.Equal(new[] { "プログラムが保存されておりません。よろしいですか？", "このファイルはプログラム通信２人で保存されたファイルです。", "このファイルはプログラミング・USB機器転送で保存されたファイルです。" }, boxes);
            Assert.Equal("start", Com(0, "Command_Name"));
            // A mode-6 copy cut after 20 lines has a valid header but too few command lines, so
            // reading it fails.
            File.WriteAllLines(cut, File.ReadAllLines(path7, Encoding.Default).Take(20).Select(l => l.Replace("CLIENT7", "CLIENT6")), Encoding.Default);
            fileAnswer = cut;
            Click("保存ファイルの読み込みToolStripMenuItem");   // 途中で切れたファイルは読み込みの失敗を知らせる
            Assert.Equal("ファイルの読み込みに失敗しました。", boxes.Last());
            // Refused or failed reads leave the title, Total_FileName and the name box as they
            // were.
            Assert.Equal(new[] { title, "", name }, new[] { f.Text, Get<string>("Total_FileName"), Get<TextBox>("NameTextBox").Text });
            Assert.NotEmpty(Get<PictureBox>("DropPanel").Controls);   // 今のプログラムは消えずに残る
            f.Close();
            Open("7");
            TestUtil.Call(f, "Read_File", path7);
            Assert.Equal("1", Com(0, "Next_No"));
            Assert.Equal("x", Get<TextBox>("NameTextBox").Text);
        }

        [Fact]
        public void DeleteAll_AfterConfirming_ClearsEveryRoutine()
        {
            Open("2");
            Chain("60", "62", "61");
            answer = DialogResult.No;
            // The first ask is answered No, so the program stays. The second is answered Yes and
            // clears it. Both asks show the same text.
            Click("プログラム全削除ToolStripMenuItem");
            Assert.Equal("m_start_s", Com(0, "Command_Name"));
            answer = DialogResult.Yes;
            Click("プログラム全削除ToolStripMenuItem");
            Assert.Equal(new[] { "プログラムを全て消去します。よろしいですか？", "プログラムを全て消去します。よろしいですか？" }, boxes);
            Assert.Equal(0, TestUtil.Call(f, "Get_Com_Count"));
            Assert.Empty(Get<PictureBox>("DropPanel").Controls);
            // 消した後に保存すると取り消しの一覧は保存の印だけになり、元に戻すは何もしない
            fileAnswer = Path.Combine(Path.GetTempPath(), "client_test_empty.sfnet");
            Click("上書き保存ToolStripMenuItem");
            // After the clear and a save, the undo list holds only the save marker, so undo has
            // nothing to remove.
            Assert.Equal(new[] { "20=0" }, Get<List<string>>("Undo_List"));
            Click("元に戻すToolStripMenuItem");
            Assert.Equal(new[] { "20=0" }, Get<List<string>>("Undo_List"));
        }

        [Fact]
        public void ActivityView_RedrawsTheBlocksAtTheirActivitySize()
        {
            Open("5");
            Drop("80", 20, 20);
            Drop("82", 20, 120);
            ToolStripMenuItem view = Get<ToolStripMenuItem>("アクティビティ図ToolStripMenuItem");
            view.PerformClick();
            Assert.True(view.Checked);
            PictureBox server = Get<PictureBox[]>("Drop_Image")[1];
            Assert.Equal(MyFunction.Graphic_Width("server", Com(1, "Para")), server.Image.Width);
            // In activity view, Change_Image returns a path in the ZU/Activity folder, and the
            // block is redrawn at Graphic_Width for its command and Para.
            Assert.Contains("/ZU/Activity/", (string)TestUtil.Call(f, "Change_Image", 0, 1));
            view.PerformClick();
            // Turning the view off restores the normal block width of 100.
            Assert.Equal(100, Get<PictureBox[]>("Drop_Image")[1].Image.Width);
        }

        [Fact]
        public void SendProgram_SendsTheServerCommandToTheServer()
        {
            Open("5");
            PictureBox[] b = Chain("80", "82", "81");
            Do("Drop_Image_Click", b[1]);
            Get<ComboBox>("Command_Kind_Combo").SelectedIndex = 3;
            Do("OK_Button_Click", Get<Button>("OK_Button"));
            Capture();
            Click("サーバーに転送toolStripMenuItem8");
            // The datagram is split into at most three parts, so the comma-separated record after
            // "MSG CLIENT_A" stays whole.
            string[] r = Received().Split(new[] { ' ' }, 3);
            Assert.Equal(new[] { "MSG", "CLIENT_A" }, r.Take(2));
            string[] rec = r[2].Split(',');
            Assert.Equal(new[] { "5", "送信", "未読", "127.0.0.1", "127.0.0.1", "413" }, new[] { rec[0], rec[2], rec[3], rec[5], rec[6], rec[8] });
            Assert.True(Get<Button>("Sendbutton").Enabled);
            Assert.Contains("127.0.0.1へコマンド送信", Get<TextBox>("logTextBox").Text);
        }

        [Fact]
        public void SendText_SendsTheTypedMessageWithItsFontSettings()
        {
            Open("2");
            Chain("60", "66", "62", "61");
            Capture();
            Get<TextBox>("sendTextBox").Text = "こんにちは";
            Get<TextBox>("NameTextBox").Text = "太郎";
            Do("sendButton_Click", Get<Button>("Sendbutton"));
            // Field 7 of the record is the sender's name. Field 8 is the slash-separated body,
            // with 9 filled in after the text.
            string[] rec = Received().Split(new[] { ' ' }, 3)[2].Split(',');
            Assert.Equal("太郎", rec[7]);
            Assert.Equal("文字/False//1/0///こんにちは/9//", rec[8]);
            Assert.Equal("", Get<TextBox>("sendTextBox").Text);
            // 「起動から1分経過」は起動時刻から数える（実行は15秒で打ち切られる）：2分前に起動なら「はい」でフォント20へ
            TestUtil.Set(f, "StartTime", DateTime.Now.AddMinutes(-2));
            SetCom(0, "m_start_s", "4", "", Com(0, "Para"));
            SetCom(4, "m_if_s", "1", "2", "4,1,0,0,0,0");
            // Routine 0 is rewired as start to if block 4: the yes branch goes to block 1, which
            // sets font 20 and leads to 2; the no branch goes straight to 2.
            SetCom(1, "m_font_s", "2", "", "0,20,0,0,0,0");
            Get<TextBox>("sendTextBox").Text = "x";
            Do("sendButton_Click", Get<Button>("Sendbutton"));
            Assert.EndsWith("///x/20//", Received(2));
        }

        [Fact]
        public void SendStampAndText_ThroughTheAddressCommand()
        {
            Open("3");
            Chain("60", "63", "61");
            Capture();
            Do("stamppictureBox_Click", Get<PictureBox>("stamppictureBox"));
            Assert.True(Get<Panel>("stamppanel").Visible);
            Do("Stamp_Picture_Click", Get<PictureBox[]>("Stamp_Picture")[7]);
            Do("sendButton_Click", Get<Button>("OKbtn_Stamp"));
            // Stamp 7 is sent as a body ending in 7.png, and sending closes the stamp panel.
            Assert.EndsWith(",スタンプ/False//1/0///7.png", Received());
            Assert.False(Get<Panel>("stamppanel").Visible);
            Get<TextBox>("sendTextBox").Text = "写真.jpgを見て";   // 「jpg/」の無い文は文字として送る
            Do("sendButton_Click", Get<Button>("Sendbutton"));
            Assert.Contains(",文字/False//1/0///写真.jpgを見て/", Received(2));
        }

        [Fact]
        public void SendPicture_SendsTheShrunkJpegInSlices()
        {
            Open("2");
            Chain("60", "62", "61");
            Capture();
            string jpg = Path.Combine(Path.GetTempPath(), "client_test.jpg");
            using (Bitmap big = new Bitmap(400, 300)) big.Save(jpg, System.Drawing.Imaging.ImageFormat.Jpeg);
            fileAnswer = jpg;
            Do("sendButton_Click", Get<PictureBox>("picturebtn"));
            string[] first = Received().Split(',')[8].Split('/');
            // The first slice's body carries the file name in field 7, the file size in bytes in
            // field 8, the slice count in field 9 and slice index 0 in field 10.
            Assert.Equal(new[] { "画像", "client_test.jpg", new FileInfo(jpg).Length.ToString(), "0" }, new[] { first[0], first[7], first[8], first[10] });
            int slices = int.Parse(first[9]);
            // Joins the base64 text after "/message=" from datagrams 1 to n in arrival order. The
            // decoded picture must be the 400x300 file halved to 200x150.
            string b64 = string.Concat(Enumerable.Range(1, slices).Select(i => Received(i).Split(new[] { "/message=" }, StringSplitOptions.None)[1]));
            using (Bitmap sent = new Bitmap(new MemoryStream(Convert.FromBase64String(b64)))) Assert.Equal(new Size(200, 150), sent.Size);
        }

        [Fact]
        public void SendWithoutTextOrAddress_ShowsTheCodesOwnMessages()
        {
            Open("2");
            Chain("60", "62", "61");
            Do("sendButton_Click", Get<Button>("Sendbutton"));
            // The first send had empty text. Clearing the last address box makes the server
            // address unreadable on the second send.
            Get<TextBox>("IPAddTextbox4").Text = "";
            Get<TextBox>("sendTextBox").Text = "x";
            Do("sendButton_Click", Get<Button>("Sendbutton"));
            Assert.Equal(new[] { "送信するメッセージがありません。", "サーバーのIPアドレスが認識できません。" }, boxes);
        }

        [Fact]
        public void ReceiveProgram_RegistersAndShapesWhatIsReceived()
        {
            Open("2");
            Get<TabControl>("Program_tab").SelectedIndex = 1;
            Assert.True(Get<Panel>("Comm_panel3").Visible);
            PictureBox[] b = Chain("90", "96", "92", "92", "91");
            Do("DragImage0_MouseDown", Get<PictureBox>("DragImage96"), new MouseEventArgs(MouseButtons.None, 1, 0, 0, 0));
            // Dropping icon 96 onto placed block 3 replaces that block's command with m_font_r
            // instead of adding a block.
            Do("Drop_ImageDragDrop", b[3], new DragEventArgs(new DataObject(DataFormats.Bitmap, b[1].Image), 0, 0, 0, DragDropEffects.All, DragDropEffects.Copy));   // 置いたブロックの命令を置き換える
            Assert.Equal("m_font_r", Com(3, "Command_Name", 1));
            Do("recieve_btn_Click", Get<Button>("recieve_btn"));
            Assert.NotEqual("", Get<Label>("label22").Text);
            // Registering compiles the receive program into Command_RecieveList, and its third
            // entry is 960.
            Assert.Equal("960", Get<List<string>>("Command_RecieveList")[2]);
            // A record sent as another client would send it: MSG, the host name, then the
            // comma-separated record.
            new UDPSocketClient().Send("127.0.0.1", Port, "MSG CLIENT_A 2,12:00:00,送信,未読,192.0.2.1,127.0.0.1,127.0.0.1,花子,文字/False//1/0///やあ///");
            List<string> shown = Get<List<string>>("display_List");
            Assert.True(TestUtil.WaitFor(() => shown.Count == 1));
            string[] rec = shown[0].Split(',');
            // The shown copy is marked 受信 and 既読, and keeps the sender's address and name.
            Assert.Equal(new[] { "受信", "既読", "192.0.2.1", "花子" }, new[] { rec[2], rec[3], rec[4], rec[7] });
            Assert.Equal("文字/False//1/0///やあ/9//", rec[8]);
        }

        [Fact]
        public void Receive_DeletesTheBubbleNamedInADeleteMessage()
        {
            Open("3");
            UDPSocketClient s = new UDPSocketClient();
            s.Send("127.0.0.1", Port, "MSG CLIENT_B 3,12:00:00,送信,未読,192.0.2.1,127.0.0.1,192.0.2.1,花子,文字/False//1/0///やあ///");
            List<string> shown = Get<List<string>>("display_List");
            Assert.True(TestUtil.WaitFor(() => shown.Count == 1));
            Assert.Equal("受信", shown[0].Split(',')[2]);
            s.Send("127.0.0.1", Port, "MSG CLIENT_B 3,12:00:05,送信,未読,192.0.2.1,127.0.0.1,192.0.2.1,花子,削除/12:00:00////////");
            // A 削除 body naming 12:00:00 changes the earlier bubble in place, so the row count
            // stays at one.
            Assert.True(TestUtil.WaitFor(() => shown[0].Split(',')[8].Split('/')[2] == "削除"));
        }

        [Fact]
        public void Settings_ChangeThePortAndSendThePeriodicSignal()
        {
            Open("3");
            Click("設定toolStripMenuItem");
            Assert.True(Get<Panel>("setupPanel").Visible);
            Get<TextBox>("textBox5").Text = (Port + 1).ToString();
            // Applying a new port closes the panel and sets MYPORT to Port + 1. Capture then
            // listens on Port, and MYPORT is set back so the signal reaches it.
            Do("Portbtn_Click", Get<Button>("button1"));
            Assert.False(Get<Panel>("setupPanel").Visible);
            Assert.Equal(Port + 1, Get<int>("MYPORT"));
            Capture();
            TestUtil.Set(f, "MYPORT", Port);
            CheckBox signal = Get<CheckBox>("signalcheckBox");
            signal.Checked = true;
            Do("signalcheckBox_Click", signal);
            Assert.StartsWith("MSG SIGNAL 3,", Received());
            // Both calls read the first datagram, since Received defaults to n = 1. Ticking the
            // box sends one signal at once and starts the repeat timer.
            Assert.EndsWith(",定期信号//", Received());
            Assert.True(Get<Timer>("signalspantimer").Enabled);
        }

        [Fact]
        public void Report_SavesTheProgramPictureAndOpensTheReport()
        {
            Open("2");
            Chain("60", "62", "61");
            string pic = MyFunction.Base_Folder_Name() + "Report/Routine0.jpg";
            Click("レポート作成ToolStripMenuItem");
            Assert.True(File.Exists(pic));
            // In mode 2, only routine 0 has blocks here, so Routine0.jpg is written and
            // Routine1.jpg is not.
            Assert.False(File.Exists(MyFunction.Base_Folder_Name() + "Report/Routine1.jpg"));
            Report r = Application.OpenForms.OfType<Report>().Single();
            Assert.Equal(5, r.Print_Mode);
            // 図にはブロックも描かれ（図の左上がブロック0）、レポート画面にその図が見える
            Color block = ((Bitmap)Get<PictureBox[]>("Drop_Image")[0].Image).GetPixel(10, 10);
            using (Bitmap saved = new Bitmap(pic)) Assert.True(TestUtil.Near(saved.GetPixel(10, 10), block));
            PictureBox shown = TestUtil.Get<FlowLayoutPanel>(r, "Image_Panel").Controls.OfType<PictureBox>().First();
            // Waits until the report has painted, then compares the screen pixel inside its first
            // picture with block 0's colour.
            Assert.True(TestUtil.WaitFor(() => TestUtil.Near(OnScreen(shown, 10, 10), block)));
        }

        [Fact]
        public void Close_AsksWhenUnsaved_ThenShowsTheMenuAgain()
        {
            Open("5");
            PictureBox b = Drop("80", 20, 20);
            fileAnswer = Path.Combine(Path.GetTempPath(), "client_test_close.sfnet");
            Click("上書き保存ToolStripMenuItem");   // 保存した後に動かした
            Mouse(b, "MouseDown", 10, 10);
            Mouse(b, "MouseMove", 40, 10);
            Mouse(b, "MouseUp", 40, 10);
            File.WriteAllText(MyFunction.Base_Folder_Name() + "scratch.jpg", "x");
            answer = DialogResult.No;
            f.Close();
            Assert.Equal("画面を閉じるとプログラムは消去されます。よろしいですか？", boxes.Single());
            // Answering No cancels the close, so the form stays visible.
            Assert.True(f.Visible);
            answer = DialogResult.Yes;
            f.Close();
            Assert.True(f.IsDisposed);
            Assert.True(Application.OpenForms.OfType<Menu>().Single().Visible);
            Assert.False(File.Exists(MyFunction.Base_Folder_Name() + "scratch.jpg"));
            listener = new UDPSocketClient();
            // Closing removes scratch.jpg from the base folder and shows the Menu again. Listen
            // would throw if the form still held the port.
            listener.Listen(Port);   // 受信ポートは閉じられている
        }

        [Fact]
        public void ProgramCheck_GivesTheErrorCodeOfEachFault()
        {
            Open("2");
            // Each SetCom group rebuilds routine 0 and is checked in turn: no blocks gives -2; a
            // chain ending at a message with no end gives -1; loop parameters 0,2 before an end
            // give -3, and 1,0 give 0; adding an if block before the end gives -1 again.
            Assert.Equal("-2", TestUtil.Call(f, "Program_Check", 0));
            SetCom(0, "m_start_s", "1", "", "0,0,0,0,0,0");
            SetCom(1, "m_loop_s", "2", "", "0,3,0,0,0,0");
            SetCom(2, "m_message_s", "", "", "0,0,0,0,0,0");
            Assert.Equal("-1", TestUtil.Call(f, "Program_Check", 0));
            SetCom(2, "m_loop_s", "3", "", "0,2,0,0,0,0");
            SetCom(3, "m_end_s", "", "", "0,0,0,0,0,0");
            Assert.Equal("-3", TestUtil.Call(f, "Program_Check", 0));
            SetCom(2, "m_loop_s", "3", "", "1,0,0,0,0,0");
            Assert.Equal("0", TestUtil.Call(f, "Program_Check", 0));
            SetCom(3, "m_if_s", "4", "", "2,0,0,0,0,0");
            SetCom(4, "m_end_s", "", "", "0,0,0,0,0,0");
            Assert.Equal("-1", TestUtil.Call(f, "Program_Check", 0));
        }

        [Fact]
        public void CreateDataList_JumpsToTheByteAddressOfEachTarget()
        {
            Open("5");
            SetCom(0, "start", "2", "", "0,0,0,0,0,0");
            SetCom(1, "end", "", "", "0,0,0,0,0,0");
            SetCom(2, "if", "1", "3", "5,12,30,0,0,0");
            SetCom(3, "server", "1", "", "2,0,0,0,0,0");
            // Blocks are laid out in slot order, and each jump is replaced by its target's
            // address. The if block lists 12 and 30, then 2 for Next_No 1 (end) and 8 for Next_No2
            // 3 (server).
            List<string> code = (List<string>)TestUtil.Call(f, "Create_Data_List");
            // start(2) end(1) if(5) server(2): if は 3番地、server は 3+5=8番地、end は 2番地
            Assert.Equal(new[] { "400", "3", "401", "437", "12", "30", "2", "8", "412", "2" }, code);
            Assert.Equal(new[] { "3,2", "2,1", "8,3", "2,1" }, Get<List<string>>("Jikko_Address_List"));
        }
        [Fact]
        public void SaveList_SplicesTheElseBeforeItsJoinBlockOnly()
        {
            Open("5");
            SetCom(0, "start", "2", "", "0,0,0,0,0,0");
            SetCom(2, "if", "12", "1", "5,12,30,0,0,0");
            SetCom(12, "wait", "1", "", "0,3,0,0,0,0");
            SetCom(1, "wait", "3", "", "0,4,0,0,0,0");
            SetCom(3, "end", "", "", "0,0,0,0,0,0");
            // Block 2's Next_No 12 leads to 12 and then to 1, while Next_No2 is 1. The expected
            // lines show where that second path is placed relative to the main line.
            TestUtil.Call(f, "Create_Save_List");
            // 「いいえ」の先（1番）は本線の1番の前で合流する（12番の前ではない）
            Assert.Equal(new[] { "OK", "START", "84,5,12,30,0,0,0", "83,0,3,0,0,0,0", "88,0,0,0,0,0,0", "89,0,0,0,0,0,0", "83,0,4,0,0,0,0", "END" }, Get<List<string>>("Save_List").Take(8));
        }

        // 受信プログラムを Com_Info[1,*] に置いて受信登録する。各要素は "命令名:Para:次:次2"（Para 空は全て0）
        void Register(params string[] coms)
        {
            for (int i = 0; i < coms.Length; i++)
            {
                string[] c = coms[i].Split(':');
                // An empty Para becomes all zeros. The third and fourth parts give Next_No and
                // Next_No2; for example "m_if_r:2,0,0,0,0,0:2:3" branches to 2 and 3.
                SetCom(i, c[0], c[2], c[3], c[1] == "" ? "0,0,0,0,0,0" : c[1], 1);
            }
            Do("recieve_btn_Click", Get<Button>("recieve_btn"));
            Assert.NotEqual("", Get<Label>("label22").Text);
        }

        // 相手（ip）から時刻 12:00:00 の記録を1件、フォームの受信ポートへ送る
        void Arrive(string host, string msg, string ip = "127.0.0.1")
        {
            // The record's first field is the form's own peopleCount, so it matches the open mode.
            new UDPSocketClient().Send("127.0.0.1", Port, "MSG " + host + " " + f.peopleCount + ",12:00:00,送信,未読," + ip + ",127.0.0.1,127.0.0.1,花子," + msg);
        }

        List<string> Shown(int n)
        {
            List<string> shown = Get<List<string>>("display_List");
            Assert.True(TestUtil.WaitFor(() => shown.Count == n));
            return shown;
        }

        // 送信元への返信（HOST）を別のポートで受け取る（フォームは Port で受信したまま）
        void Echoes()
        {
            // MYPORT moves to Port + 1, so replies to the sender reach the test listener while the
            // form keeps receiving on Port.
            TestUtil.Set(f, "MYPORT", Port + 1);
            listener = new UDPSocketClient();
            listener.ReceivedData += (d, ep) => { lock (got) got.Add(d); };
            listener.Listen(Port + 1);
        }

        // 画面に見えている、コントロール c の (x,y) の色
        static Color OnScreen(Control c, int x, int y)
        {
            using (Bitmap b = new Bitmap(1, 1))
            {
                using (Graphics g = Graphics.FromImage(b)) g.CopyFromScreen(c.PointToScreen(new Point(x, y)), Point.Empty, b.Size);
                return b.GetPixel(0, 0);
            }
        }

        /// <summary>
        /// Each coordinate_List entry is a comma-separated rectangle. The tests use index 0 as
        /// left, 1 as top and 2 as right.
        /// </summary>
        int[] Box(int i) { return Get<List<string>>("coordinate_List")[i].Split(',').Select(int.Parse).ToArray(); }

        Color Pixel(int x, int y) { return ((Bitmap)Get<PictureBox>("MessagepictureBox").Image).GetPixel(x, y); }

        [Theory]
        [InlineData("0", "0", false)]            // 0時0分より前
        [InlineData("1", "0", true)]             // 0時0分以降
        [InlineData("2", "0", true)]             // 重要
        [InlineData("3", "0", false)]            // 重要でない
        [InlineData("4", "0", true)]             // 起動から0分以上
        [InlineData("5", "0", false)]            // 起動から0分未満
        [InlineData("6", "127.0.0.1", true)]     // 送信元が127.0.0.1
        [InlineData("7", "127.0.0.1", false)]    // 送信元が127.0.0.1でない
        [InlineData("8", "0", false)]            // エラー
        [InlineData("9", "0", true)]             // エラーでない
        public void ReceiveIf_TakesTheBranchOfEachCondition(string kind, string value, bool yes)
        {
            Open("2");
            TestUtil.Set(f, "MYPORT", Port + 1);   // 送信元への返信は誰も待たないポートへ
            // The program runs start, then the if block with the given kind and value. Yes goes to
            // font 20 and then to message; no goes straight to message; both end there.
            Register("m_start_r::1:", "m_if_r:" + kind + "," + value + ",0,0,0,0:2:3", "m_font_r:0,20,0,0,0,0:3:", "m_message_r::4:", "m_end_r:::");
            Arrive("CLIENT_A", "文字/True//1/0///やあ///");
            // Element 8 of the slash-split body holds the receive font, so it is 20 only on the
            // yes branch.
            Assert.Equal(yes ? "20" : "", Shown(1)[0].Split(',')[8].Split('/')[8]);
        }

        [Fact]
        public void ReceiveProgram_PasswordSoundWaitAndColours_ShapeTheShownBubble()
        {
            Open("2");
            TestUtil.Set(f, "MYPORT", Port + 1);
            Register("m_start_r::1:", "m_pass_r:0,1234,0,0,0,0:2:", "m_sound_r:3,0,0,0,0,0:3:", "m_wait_r:0,0,0,0,0,0:4:",
                "m_font_r:1,2,0,0,0,0:5:", "m_font_r:2,5,0,0,0,0:6:", "m_font_r:3,3,0,0,0,0:7:", "m_message_r::8:", "m_end_r:::");
            Arrive("CLIENT_A", "文字/False//1/0///やあ///");
            // The password, sound, wait and three font steps leave "2/3" at the end of the body
            // and 1234 in pass_r, and no message box appears.
            Assert.EndsWith(",花子,文字/False//1/0///やあ//2/3", Shown(1)[0]);
            Assert.Equal("1234", Get<string>("pass_r"));
            Assert.Empty(boxes);
            int[] b = Box(0);
            Assert.Equal(Color.Yellow.ToArgb(), Pixel((b[0] + b[2]) / 2, b[1] + 5).ToArgb());   // 吹き出しの色
            Assert.Equal(Color.Aqua.ToArgb(), Pixel(b[2] + 5, b[1]).ToArgb());                 // 画面の色
            // 先の時刻までの待機：待つ間もフォームは動き（タイマーが進む）、時刻が来てから表示する
            List<string> code = Get<List<string>>("Command_RecieveList");
            // Finds the compiled wait command 970 and sets its hour and minute one minute ahead,
            // so the next message is held.
            int w = code.IndexOf("970"), held = 0;
            code[w + 1] = DateTime.Now.Hour.ToString();
            code[w + 2] = (DateTime.Now.Minute + 1).ToString();
            using (Timer tick = new Timer { Interval = 50 })
            {
                // While the second message waits, the UI timer still ticks: after 20 ticks with
                // one bubble shown, it sets the hour to -1 to release the wait. The thread also
                // does this after 3 seconds.
                tick.Tick += (s, e) => { if (held < 20 && Get<List<string>>("display_List").Count == 1 && ++held == 20) code[w + 1] = "-1"; };
                tick.Start();
                new System.Threading.Thread(() => { System.Threading.Thread.Sleep(3000); code[w + 1] = "-1"; }) { IsBackground = true }.Start();   // 止まったフォームを放す
                Arrive("CLIENT_A", "文字/False//1/0///また///");
                Assert.Contains("また", Shown(2)[1]);
            }
            // held reaching 20 shows the form kept running for 20 timer ticks while the message
            // was held.
            Assert.Equal(20, held);
            // 時刻待ちが受信を保留したまま画面を閉じても、処理スレッドは止まり（プログラムは終わらず）メニューが戻る
            code[w + 1] = "24";
            Arrive("CLIENT_A", "文字/False//1/0///保留///");
            Assert.True(TestUtil.WaitFor(() => Get<List<string>>("Log_Pool").Count == 1));
            f.Close();
            System.Threading.Thread.Sleep(300);
            Assert.True(Application.OpenForms.OfType<Menu>().Single().Visible);
        }

        [Fact]
        public void Receive_ShowsTheStampAndAnswersTheSender()
        {
            Open("2");
            Echoes();
            Arrive("CLIENT_A", "スタンプ/False//1/0///7.png");
            Assert.Equal("受信", Shown(1)[0].Split(',')[2]);
            // A stamp bubble takes the box 5,15 to 55,65.
            Assert.Equal(new[] { 5, 15, 55, 65 }, Box(0));
            // The reply to the sender is a HOST message with the same record as sent, but with an
            // empty name.
            Assert.Equal("MSG HOST 2,12:00:00,送信,未読,127.0.0.1,127.0.0.1,127.0.0.1,,スタンプ/False//1/0///7.png", Received());
            // 返信を送った側で受けると、自分のスタンプをその記録の時刻（今ではない）を添えて描く
            new UDPSocketClient().Send("127.0.0.1", Port, Received());
            List<string> shown = Shown(2);
            // Reads a 100x60 area starting 50 pixels left of the bubble's left edge, joined as hex
            // colours, so any drawing change alters the string.
            string Drawn() { int[] b = Box(1); return string.Concat(Enumerable.Range(b[0] - 50, 100).SelectMany(x => Enumerable.Range(b[1], 60).Select(y => Pixel(x, y).ToArgb().ToString("X")))); }   // スタンプと時刻の所
            string at12 = Drawn();
            shown[1] = shown[1].Replace("12:00:00", "23:59:59");
            TestUtil.Call(f, "disp_MessagepictureBox");
            // Only the record's time changed before the redraw, so different pixels show the drawn
            // time comes from the record.
            Assert.NotEqual(at12, Drawn());
        }

        [Fact]
        public void Receive_ReassemblesThePictureFromItsSlices_WhileOthersWait()
        {
            Open("2");
            Echoes();
            string b64;
            using (Bitmap bmp = new Bitmap(40, 30))
            using (MemoryStream ms = new MemoryStream())
            {
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
                b64 = Convert.ToBase64String(ms.ToArray());
            }
            // Slices are 300 base64 characters. The +1 means an exact multiple of 300 gives one
            // extra, empty slice.
            int n = b64.Length / 300 + 1;
            for (int i = 0; i < n; i++)
            {
                Arrive("CLIENT_A", "画像/False//1/0///a.jpg/999/" + n + "/" + i + "/message=" + b64.Substring(i * 300, Math.Min(300, b64.Length - i * 300)));
                // A text from another address arrives between slices. The picture is shown first
                // once all slices are in, and the text after it.
                if (i == 0) Arrive("CLIENT_A", "文字/False//1/0///割り込み///", "127.0.0.2");
            }
            List<string> shown = Shown(2);
            // The finished picture is saved under the record's time as 120000.jpg, and its body
            // names that file in place of the base64 text.
            Assert.EndsWith(",受信,既読,127.0.0.1,127.0.0.1,127.0.0.1,花子,画像/False//1/0///a.jpg/999/" + n + "/" + (n - 1) + "/message=120000.jpg", shown[0]);
            Assert.Contains("割り込み", shown[1]);
            using (Bitmap pic = new Bitmap(MyFunction.Base_Folder_Name() + "120000.jpg")) Assert.Equal(new Size(40, 30), pic.Size);
            // A 40x30 picture gets the box 0,15 to 40,45.
            Assert.Equal(new[] { 0, 15, 40, 45 }, Box(0));
            Assert.Contains(",127.0.0.1,,画像/False//1/0///a.jpg/999/" + n + "/" + (n - 1) + "/message=", Received());   // 最後の切れ端で返信
        }

        [Fact]
        public void Receive_ViaServer_ShowsItsLogInTheReceiveFont()
        {
            Open("3");
            Register("m_start_r::1:", "m_font_r:0,14,0,0,0,0:2:", "m_message_r::3:", "m_end_r:::");
            string dir = Path.Combine(Path.GetTempPath(), "client_log" + Port);   // サーバーのログの保存先
            Directory.CreateDirectory(dir);
            // The log file is named after this machine's address with the dots removed, plus
            // .sflog, inside the folder the signal names.
            string log = Path.Combine(dir, Get<Label>("IPLabel").Text.Replace(".", "") + ".sflog");
            Encoding sjis = Encoding.GetEncoding("shift_jis");
            string[] lines = { "3,11:00:00,送信,未読,127.0.0.1,192.0.2.9,192.0.2.1,,文字/False//1/0///おはよう///",
                "3,12:00:00,受信,未読,192.0.2.1,192.0.2.9,127.0.0.1,花子,文字/False//1/0///やあ///" };
            File.WriteAllLines(log, lines, sjis);
            // The signal points at the log folder. The form loads the log, marks every record 既読,
            // applies receive font 14 to the incoming record and writes the result back.
            Arrive("CLIENT_B", "信号/False//1/0///" + dir + "/文字/やあ", "192.0.2.1");
            List<string> shown = Shown(2);
            Assert.Equal(lines[0].Replace("未読", "既読"), shown[0]);
            Assert.Equal("3,12:00:00,受信,既読,192.0.2.1,192.0.2.9,127.0.0.1,花子,文字/False//1/0///やあ/14//", shown[1]);
            Assert.Equal(shown, File.ReadAllLines(log, sjis));
            Assert.Equal(2, Get<List<string>>("coordinate_List").Count);
            File.AppendAllLines(log, new[] { lines[1].Replace("12:00", "12:01") }, sjis);
            // A HOST log message naming the same folder reloads the log, which now includes the
            // appended third record.
            Arrive("HOST", "ログ///////" + dir);   // サーバーの「ログ送信」
            Assert.StartsWith("3,12:01:00,受信,既読,", Shown(3)[2]);
        }
    }
}
