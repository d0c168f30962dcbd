/*
 * Drives the menu and help actions of the client and server forms as a user would, and checks what
 * they open. Dispose runs after each test and tears down every open form. Before disposing a
 * client or server form, it closes the UDP socket in that form's private "server" field. Opened
 * polls Application.OpenForms until a visible form of the requested type appears. The help test
 * puts a recording script on PATH in place of the system opener, so the PDF paths handed over can
 * be read back from a file.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MILANOR.Tests
{
    /// <summary>
    /// メニュー画面からクライアント・サーバーを開く、ヘルプを開く。
    /// </summary>
    public class MenuTests : IDisposable
    {
        public void Dispose()
        {
            // The list is copied first because disposing forms changes Application.OpenForms while
            // the loop runs.
            foreach (Form d in Application.OpenForms.Cast<Form>().ToList())
            {
                if (d is NetClient || d is NetServer) TestUtil.Get<UDPSocketClient>(d, "server").Close();
                d.Hide();
                d.Dispose();
            }
        }

        static T Opened<T>() where T : Form
        {
            T form = null;
            // The assignment inside the predicate keeps the match from the successful poll, and
            // that form is returned.
            Assert.True(TestUtil.WaitFor(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible)) != null));
            return form;
        }

        [Fact]
        public void Menu_OpensTheChosenFormInItsMode_AndHidesItself()
        {
            Menu menu = new Menu();
            menu.Show();
            ((Button)menu.Controls.Find("ClientButton7", true)[0]).PerformClick();
            // Button ClientButton7 must open the client with peopleCount "7", the mode string the
            // form runs in.
            NetClient client = Opened<NetClient>();
            Assert.Equal("7", client.peopleCount);
            Assert.False(menu.Visible);
            // The client is only hidden here, so its socket is closed now and Dispose later
            // removes the form.
            TestUtil.Get<UDPSocketClient>(client, "server").Close();
            client.Hide();

            menu.Show();
            ((Button)menu.Controls.Find("ServerButton6", true)[0]).PerformClick();
            NetServer server = Opened<NetServer>();
            Assert.Equal("6", server.peopleCount);
            Assert.False(menu.Visible);
        }

        [Fact]
        public void Help_HandsTheModesPdfToTheSystem()
        {
            // xdg-openの代わりに、渡されたファイル名を書き留めるだけのスクリプトを置く
            string bin = Path.Combine(Path.GetTempPath(), "milanor_help_bin");
            string record = Path.Combine(bin, "opened.txt");
            Directory.CreateDirectory(bin);
            // The record is deleted first so the line count below reflects only this run.
            File.Delete(record);
            // Each call appends its first argument as one line, so the two help clicks give two
            // lines in call order.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + record + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            // Prepending the folder makes this script found before any other xdg-open. The
            // original PATH is restored in finally.
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                NetClient client = new NetClient();
                client.peopleCount = "3";
                TestUtil.Call(client, "ヘルプToolStripMenuItem_Click", null, EventArgs.Empty);
                NetServer server = new NetServer();
                server.peopleCount = "5";
                TestUtil.Call(server, "ヘルプToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.True(TestUtil.WaitFor(() => File.Exists(record) && File.ReadAllLines(record).Length == 2));
                string[] opened = File.ReadAllLines(record);
                // Mode "3" on the client maps to the three-person client PDF, and mode "5" on the
                // server to the program PDF.
                Assert.Equal(Application.StartupPath + "/Help/Help3人クライアント.pdf", opened[0]);
                Assert.Equal(Application.StartupPath + "/Help/Helpプログラム.pdf", opened[1]);
                Assert.True(File.Exists(opened[0]) && File.Exists(opened[1]));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
