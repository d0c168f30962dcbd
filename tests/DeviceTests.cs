using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AuroraStandIn;
using Xunit;

namespace MILANOR.Tests
{
    /// <summary>
    /// USB機器: 本物のAuroraDeviceを、stubs/の代わりの機器一覧の上で動かす。
    /// 機器はファイルがあれば接続、中身の値をセンサーの値として送ってくる。
    /// </summary>
    public class DeviceTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance gives each test its own device file, so tests never share
        /// a plugged-in state.
        /// </summary>
        readonly string unit = Path.Combine(Path.GetTempPath(), "milanor_unit" + Guid.NewGuid().ToString("N") + ".txt");
        StandInList list;
        NetClient form;

        NetClient Open(string mode, string values)
        {
            // A null value skips the write, so the device starts unplugged.
            if (values != null) File.WriteAllText(unit, values);
            // The static device list is assigned before the form is created and shown.
            AuroraDevice.Devices = list = new StandInList(unit);
            form = new NetClient();
            form.peopleCount = mode;
            form.Show();
            return form;
        }

        public void Dispose()
        {
            AuroraDevice.Devices = null;
            File.Delete(unit);
            // Returns early when Open never ran, because there is no socket or device to close.
            if (form == null) return;
            TestUtil.Get<UDPSocketClient>(form, "server").Close();
            TestUtil.Get<AuroraDevice>(form, "device").Dispose();
            form.Dispose();
        }

        string Text(string label) { return TestUtil.Get<Label>(form, label).Text; }
        /// <summary>
        /// A running receive timer is the sign that the form is currently reading the device.
        /// </summary>
        bool Polling() { return TestUtil.Get<System.Windows.Forms.Timer>(form, "USBRecieveTimer").Enabled; }

        [Fact]
        public void ConnectionLabel_FollowsPluggingInAndOut()
        {
            Open("7", null);
            Assert.Equal("接続されていません", Text("label1"));
            File.WriteAllText(unit, "brightness=5");
            Assert.True(TestUtil.WaitFor(() => Text("label1") == "接続中" && Polling()));
            // 保存していないプログラムがあり、閉じるのを「いいえ」でやめたら、受信タイマーは動いたまま
            Array com = TestUtil.Get<Array>(form, "Com_Info");
            // GetValue returns a boxed element. Setting the field on that box and then calling
            // SetValue writes the change back, even if the element is a value type.
            object c = com.GetValue(0, 0);
            c.GetType().GetField("Command_Name").SetValue(c, "start");
            com.SetValue(c, 0, 0);
            List<string> boxes = new List<string>();
            string noFile = null;
            using (System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // Close blocks on a modal question, so this timer answers "No" every 50 ms and
                // records each box's text.
                answer.Tick += (s, e) => TestUtil.AnswerDialogs(null, boxes, DialogResult.No, ref noFile);
                answer.Start();
                form.Close();
            }
            Assert.Equal(new[] { "画面を閉じるとプログラムは消去されます。よろしいですか？" }, boxes);
            Assert.True(Polling());
            File.Delete(unit);
            // Deleting the file unplugs the device, which must stop the receive timer.
            Assert.True(TestUtil.WaitFor(() => Text("label1") == "接続されていません" && !Polling()));
        }

        [Fact]
        public void SensorLabels_ShowTheValuesSet()
        {
            Open("7", "temperature=23.5\nbrightness=321\nsignal=OFF\n");
            Assert.True(TestUtil.WaitFor(() => Text("label7") == "23.5" && Text("label2") == "321" && Text("label17") == "OFF"));
            File.WriteAllText(unit, "temperature=8\nbrightness=40\nsignal=ON\n");
            // A temperature of "8" is shown as "8.0", while "23.5" is shown unchanged.
            Assert.True(TestUtil.WaitFor(() => Text("label7") == "8.0" && Text("label2") == "40" && Text("label17") == "ON"));
        }

        [Fact]
        public void WaitOnBrightness_HoldsUntilTheValueSetPassesIt()
        {
            Open("5", "temperature=20\nbrightness=100\n");
            // start → wait（明るさが200より大きくなるまで）→ end を画面にドロップ
            List<string> lines = new List<string> { "CLIENT5", "COMMAND",
                "0-start-40-20--1--0,0,0,0,0,0", "1-wait-40-100-0-2--0,200,0,0,0,0", "2-end-40-180-1---0,0,0,0,0,0" };
            while (lines.Count < 202) lines.Add("0--0-0----");
            string file = unit + ".sfnet";
            File.WriteAllLines(file, lines, Encoding.Default);
            TestUtil.Call(form, "DropPanel_DragDrop", null, new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            File.Delete(file);
            foreach (string box in new[] { "IPAddTextbox1", "IPAddTextbox2", "IPAddTextbox3", "IPAddTextbox4" })
                TestUtil.Get<TextBox>(form, box).Text = box.EndsWith("1") ? "127" : box.EndsWith("4") ? "1" : "0";
            Assert.True(TestUtil.WaitFor(() => Text("label2") == "100"));

            DateTime start = DateTime.Now, set = DateTime.MaxValue;
            // The set time starts at MaxValue, so the check after the send fails unless this write
            // happened before the send returned.
            new Thread(() => { Thread.Sleep(1500); File.WriteAllText(unit, "temperature=20\nbrightness=300\n"); set = DateTime.Now; }).Start();
            // The click handler runs on this thread, so it returns only after the wait step ends
            // or times out.
            TestUtil.Call(form, "sendButton_Click", TestUtil.Get<Button>(form, "Sendbutton"), EventArgs.Empty);
            Assert.True(DateTime.Now > set);                                // 100のあいだは待ち続け
            Assert.True((DateTime.Now - start).TotalSeconds < 10);         // 300になれば15秒の打ち切りより前に終わる
            Assert.Equal("300", Text("label2"));
        }

        [Fact]
        public void Mode7_TransfersAReceivedProgram_AndTheRunEndsOnFFFF()
        {
            Open("7", "brightness=5\n");
            Assert.True(TestUtil.WaitFor(() => Text("label1") == "接続中"));
            // Sends a mode-7 message over loopback UDP to port 2345, the port the form is expected
            // to listen on.
            new UDPSocketClient().Send("127.0.0.1", 2345, "MSG CLIENT_A 7,12:00:00,送信,未読,127.0.0.1,127.0.0.1,127.0.0.1,peer,440-65/0x42");
            Assert.True(TestUtil.WaitFor(() => list.Unit.LastProgram != null));
            Assert.Equal(new byte[] { 248, 65, 66, 250 }, list.Unit.LastProgram);
            // 転送のあと実行中になり、機器のFFFFで実行終了（受信タイマーが戻る）
            Assert.True(TestUtil.WaitFor(() => !TestUtil.Get<bool>(form, "Jikko_Flag") && Polling()));
        }
    }
}
