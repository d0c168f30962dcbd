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
        static readonly int Port = 25450 + System.Diagnostics.Process.GetCurrentProcess().Id % 500;
        NetServer form;
        UDPSocketClient client;
        readonly List<string> got = new List<string>();

        T C<T>(string name) { return TestUtil.Get<T>(form, name); }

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

        public void Dispose()
        {
            if (client != null) client.Close();
            if (form != null && !form.IsDisposed)
            {
                C<UDPSocketClient>("server").Close();
                form.Dispose();
            }
        }

        static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        // 次に開く確認やファイルの画面に、利用者の代わりに答える（fileがあればその名前で保存する）
        static void Answer(DialogResult result, string file = null)
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                if (dialog == null) return;
                timer.Dispose();
                if (file == null) { dialog.DialogResult = result; return; }
                All(dialog).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                All(dialog).OfType<Button>().First(b => b.Text.Contains("Save") || b.Text.Contains("保存")).PerformClick();
            };
            timer.Start();
        }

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
        public void TerminalAndWordLists_AddAndDeleteRows()
        {
            Open("3");
            TabControl tabs = C<TabControl>("tabControl1");
            C<TextBox>("NametextBox").Text = "太郎";
            C<TextBox>("IPAddTextbox8").Text = "20";
            C<Button>("button5").PerformClick();
            string ip = C<TextBox>("IPAddTextbox5").Text + "." + C<TextBox>("IPAddTextbox6").Text + "." + C<TextBox>("IPAddTextbox7").Text + ".20";
            tabs.SelectedIndex = 1;
            C<TextBox>("Bantextbox").Text = "ばか";
            C<CheckBox>("checkBox_kinsiMatch").Checked = true;
            C<Button>("button3").PerformClick();
            tabs.SelectedIndex = 2;
            C<TextBox>("RegisttextBox").Text = "宿題";
            TestUtil.Call(form, "RegisttextBox_KeyDown", null, new KeyEventArgs(Keys.Return));   // Enterキーでも追加
            string[] Rows(string name) => C<ListView>(name).Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + "," + i.SubItems[1].Text).ToArray();
            Assert.Equal(new[] { "太郎," + ip }, Rows("listView1"));
            Assert.Equal(new[] { "ばか,完全一致" }, Rows("listView_kinsi"));
            Assert.Equal(new[] { "宿題,部分一致" }, Rows("listView_toroku"));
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
            Assert.Single(got);
            Assert.False(C<Panel>("messagePanel").Visible);
            Assert.Contains("127.0.0.2 へメッセージ送信：こんにちは", C<TextBox>("logTextBox").Text);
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
            Assert.Single(C<List<string>>("Log_List_CSV"));
        }

        [Fact]
        public void PeriodicSignal_GoesToEveryTerminalUntilUnchecked()
        {
            Open("3");
            C<ListView>("listView1").Items.Add(new ListViewItem(new[] { "太郎", "127.0.0.1" }));
            Timer timer = C<Timer>("signalspantimer");
            C<CheckBox>("signalcheckBox").Checked = true;
            Assert.Contains(",定期信号//", Wait("MSG SIGNAL 3,"));
            Assert.True(timer.Enabled);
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
            Menu menu = Application.OpenForms.OfType<Menu>().Single();
            Assert.True(menu.Visible);
            menu.Dispose();
        }
    }
}
