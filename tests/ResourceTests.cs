/*
 * Checks that the images, sounds and help files the forms read from beside the executable exist.
 * Icons goes through every control whose name starts with DragImage. For each one, it writes that
 * command into block slot (0,0) with two first-parameter values, once with the activity-diagram
 * view checked and once unchecked. It then asks the form's Change_Image for the file it would
 * load, and returns every path that does not exist.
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
    /// 実行ファイルの横に置く画像・音・ヘルプが揃っているか。
    /// </summary>
    public class ResourceTests
    {
        /// <summary>
        /// Walks the control tree depth first, yielding each child before its own descendants.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            return c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(All(x)));
        }

        // パレットの命令をすべて、両方の図（アクティビティ図・色塗り）と第1設定値0/1で置いたときの図形ファイル
        static List<string> Icons(Form form)
        {
            List<string> missing = new List<string>();
            Array info = TestUtil.Get<Array>(form, "Com_Info");
            ToolStripMenuItem view = TestUtil.Get<ToolStripMenuItem>(form, "アクティビティ図ToolStripMenuItem");
            Control[] palette = All(form).Where(x => x.Name.StartsWith("DragImage")).ToArray();
            Assert.NotEmpty(palette);
            foreach (Control c in palette)
                foreach (string para in new[] { "0,0,0,0,0,0", "1,0,0,0,0,0" })
                    foreach (bool activity in new[] { true, false })
                    {
                        object ci = info.GetValue(0, 0);
                        // Remove(0, 9) drops the nine letters of DragImage, so DragImage50 passes
                        // "50" to Get_ComName.
                        ci.GetType().GetField("Command_Name").SetValue(ci, TestUtil.Call(form, "Get_ComName", c.Name.Remove(0, 9)));
                        ci.GetType().GetField("Para").SetValue(ci, para);
                        // The element is written back so the edited fields reach the array even if
                        // GetValue returned a boxed copy.
                        info.SetValue(ci, 0, 0);
                        view.Checked = activity;
                        string file = (string)TestUtil.Call(form, "Change_Image", 0, 0);
                        // Misses are collected rather than asserted one by one, so a failure lists
                        // every absent icon with its control name.
                        if (!File.Exists(file)) missing.Add(c.Name + " " + file);
                    }
            return missing;
        }

        [Fact]
        public void EveryPaletteCommand_HasItsIconInBothViews()
        {
            using (NetClient client = new NetClient())
            using (NetServer server = new NetServer())
            {
                Assert.Empty(Icons(client).Concat(Icons(server)));
            }
        }

        [Fact]
        public void StampsSoundsSampleAndHelp_AreBesideTheProgram()
        {
            int stamps;
            using (NetClient client = new NetClient())
                stamps = TestUtil.Get<PictureBox[]>(client, "Stamp_Picture").Length;
            // The stamp count read from the form also sets how many illustration files are
            // expected.
            Assert.Equal(35, stamps);
            List<string> files = new List<string> { "Img/Sample/0.jpg", "Help/Help2人.pdf", "Help/Help3人クライアント.pdf", "Help/Help3人サーバー.pdf", "Help/Helpプログラム.pdf" };
            // With 35 stamps this expects Img/illust/0.png through Img/illust/34.png.
            for (int i = 0; i < stamps; i++) files.Add("Img/illust/" + i + ".png");
            for (int i = 0; i < 10; i++) files.Add("Img/sound/" + i + ".wav");   // 音の命令950～959
            // Paths are checked against Application.StartupPath, so the files must sit beside the
            // test executable.
            Assert.Empty(files.Where(f => !File.Exists(Path.Combine(Application.StartupPath, f))));
            // 受信した音はSoundPlayerで鳴らすので、読める形式であること
            new System.Media.SoundPlayer(Path.Combine(Application.StartupPath, "Img/sound/0.wav")).Load();
        }
    }
}
