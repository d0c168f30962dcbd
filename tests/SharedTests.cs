/*
 * Checks the shared helpers one at a time: cutting and replacing fields in delimited records,
 * colour and parameter-count lookups, ini line clean-up, reading the SEND section of a program
 * file, overwriting a save file, and a UDP round trip on loopback. Each test stands alone; only
 * the UDP test holds a resource, a port, which it releases in finally.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace MILANOR.Tests
{
    public class SharedTests
    {
        [Fact]
        public void CutData_Is1Based_AndEmptyPastTheEnd()
        {
            Assert.Equal("a", MyFunction.CutData("a,b,c", 1, ','));
            Assert.Equal("c", MyFunction.CutData("a,b,c", 3, ','));
            // Index 4 on three fields is past the end and gives an empty string, as does null
            // input.
            Assert.Equal("", MyFunction.CutData("a,b,c", 4, ','));
            Assert.Equal("", MyFunction.CutData(null, 1, ','));
        }

        [Fact]
        public void ChangeArrayData_Is0Based_AndPadsPastTheEnd()
        {
            Assert.Equal("2,12:00:00,受信,未読", MyFunction.change_Array_Data("2,12:00:00,送信,未読", ',', 2, "受信"));
            // スタンプの送信データは8項目しかないが、文字の大きさ・色（8～10番目）を書き込まれても落ちない
            Assert.Equal("a/b//X", MyFunction.change_Array_Data("a/b", '/', 3, "X"));
        }

        [Fact]
        public void GetColorName_GivesTheNamedColoursThatGetColorNoCompares()
        {
            // Color equality also compares whether a colour is named, so these results must be the
            // named values, not equal ARGB ones.
            Assert.Equal(System.Drawing.Color.Red, MyFunction.Get_ColorName("0"));
            Assert.Equal(System.Drawing.Color.White, MyFunction.Get_ColorName("6"));
            Assert.Equal(System.Drawing.Color.Black, MyFunction.Get_ColorName("9"));
        }

        [Fact]
        public void GetParaCount_ClockKindsTakeTwoValues()
        {
            MyFunction f = new MyFunction();
            Assert.Equal(2, f.Get_Para_Count(83, 4));   // wait 時刻
            Assert.Equal(1, f.Get_Para_Count(83, 0));   // wait 明るさ
            // A kind that takes values for some sub-kinds gives 0 for the others.
            Assert.Equal(0, f.Get_Para_Count(83, 5));
            Assert.Equal(2, f.Get_Para_Count(84, 5));   // if 時刻
            Assert.Equal(2, f.Get_Para_Count(67, 0));   // m_wait_s 時刻
            Assert.Equal(2, f.Get_Para_Count(86, 0));   // prog_ip アドレスとファイル
            Assert.Equal(2, f.Get_Para_Count(54, 4));   // サーバー m_if 時刻
            Assert.Equal(0, f.Get_Para_Count(-1, 0));   // start/end
        }

        [Fact]
        public void IniCleanUp_GivesTheSameKeyInEitherOrder()
        {
            // The line holds ordinary spaces, a full-width space and a tab before a semicolon
            // comment; either order of the two clean-ups must give the same key.
            string line = "message_client_if = n\u3000\t; 条件を隠す";
            Assert.Equal("message_client_if=n", MyFunction.Delete_Blank(MyFunction.Delete_Comment(line)));
            Assert.Equal("message_client_if=n", MyFunction.Delete_Comment(MyFunction.Delete_Blank(line)));
            // A hash also starts a comment, and the backslashes in the value survive both steps.
            Assert.Equal(@"shareAddress=\\pc\log", MyFunction.Delete_Comment(MyFunction.Delete_Blank(@"shareAddress = \\pc\log # 共有")));
        }

        [Fact]
        public void CreateSocketList_JoinsTheSendSection_OrSaysNothingToSend()
        {
            string path = Path.Combine(Path.GetTempPath(), "milanor_test.sf16");
            // The SEND lines are joined with slashes and the blank line is skipped, so 251, 0x41,
            // blank and 66 give 251/0x41/66; the PROGRAM section is left out.
            File.WriteAllLines(path, new[] { "PROGRAM", "1,2", "SEND", "251", "0x41", "", "66" }, Encoding.Default);
            Assert.Equal("251/0x41/66", MyFunction.Create_Socket_List(path));
            File.WriteAllLines(path, new[] { "PROGRAM", "1,2" }, Encoding.Default);
            // With no SEND section, and with a missing file, the result is an empty string rather
            // than an exception.
            Assert.Equal("", MyFunction.Create_Socket_List(path));
            Assert.Equal("", MyFunction.Create_Socket_List(path + ".missing"));
        }

        [Fact]
        public void FileSave_OverwritesInTheReadersEncoding()
        {
            string path = Path.Combine(Path.GetTempPath(), "milanor_test.sfnet");
            File_Read_Write.File file = new File_Read_Write.File();
            // The first save writes six lines and the second only three; reading back exactly
            // three shows that the file is replaced, not partly overwritten.
            file.File_Save(new[] { "OK", "NAME", "太郎（ネット）", "COMMAND", "0--0-0----", "extra" }, path);
            string[] lines = { "OK", "NAME", "太郎（ネット）" };
            file.File_Save(lines, path);
            Assert.Equal(lines, File.ReadAllLines(path, Encoding.Default));
        }

        [Fact]
        public void UdpSocketClient_ExchangesOnLoopback_AndATakenPortThrows()
        {
            // A range apart from the server tests' listener, again spread by process id.
            int port = 23450 + (System.Diagnostics.Process.GetCurrentProcess().Id % 500);
            UDPSocketClient receiver = new UDPSocketClient();
            string got = null;
            EndPoint from = null;
            ManualResetEvent done = new ManualResetEvent(false);
            receiver.ReceivedData += (data, ep) => { got = data; from = ep; done.Set(); };
            receiver.Listen(port);
            try
            {
                // A second listener on a port already in use must throw.
                Assert.ThrowsAny<SocketException>(() => new UDPSocketClient().Listen(port));
                new UDPSocketClient().Send("127.0.0.1", port, "MSG CLIENT_A 2,12:00:00,送信,未読,文字/こんにちは");
                // Waits up to five seconds for the callback; got and from are read only after done
                // is set.
                Assert.True(done.WaitOne(5000));
                Assert.Equal("MSG CLIENT_A 2,12:00:00,送信,未読,文字/こんにちは", got);
                Assert.Equal(IPAddress.Loopback, ((IPEndPoint)from).Address);
            }
            finally
            {
                receiver.Close();
            }
            // 閉じた後はポートが空き、もう一度受信できる
            receiver.Listen(port);
            receiver.Close();
        }
    }
}
