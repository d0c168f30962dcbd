/*
 * Shows saved program pictures from the Report folder under the base folder and prints them.
 * Print_Mode must be set before the form loads, because Report_Load uses it to choose which files
 * to look for. Each file found becomes a Bitmap, kept in Report_Images and shown in a scrolling
 * top-down panel. The print button resets Print_Page, and Document_PrintPage then prints the same
 * list one image per page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;

namespace MILANOR
{
    /// <summary>
    /// レポート画面。保存したプログラムの図（5:クライアントのRoutine0～4.jpg、6:サーバーのServer.jpg）を表示し、印刷します。
    /// </summary>
    public class Report : Form
    {
        // 5:クライアント 6:サーバー
        public int Print_Mode;

        private List<Image> Report_Images = new List<Image>();
        private FlowLayoutPanel Image_Panel = new FlowLayoutPanel();
        private int Print_Page;

        public Report()
        {
            this.Text = "レポート";
            this.ClientSize = new Size(800, 600);
            Button print = new Button();
            print.Name = "PrintButton";
            print.Text = "印刷";
            print.Dock = DockStyle.Top;
            print.Click += new EventHandler(this.PrintButton_Click);
            this.Image_Panel.Dock = DockStyle.Fill;
            this.Image_Panel.AutoScroll = true;
            this.Image_Panel.FlowDirection = FlowDirection.TopDown;
            this.Image_Panel.WrapContents = false;
            this.Controls.Add(this.Image_Panel);
            // The panel is added before the button. Docking runs in reverse order of addition, so
            // the top button takes its strip first and the Fill panel gets the rest.
            this.Controls.Add(print);
            this.Load += new EventHandler(this.Report_Load);
        }

        // ---<画面を開いた時に図を読み込む>------------------------------
        private void Report_Load(object sender, EventArgs e)
        {
            string folder = MyFunction.Base_Folder_Name() + "Report/";
            List<string> names = new List<string>();
            // Any Print_Mode other than 5 or 6 leaves the list empty, so nothing is shown and
            // printing draws nothing.
            if (Print_Mode == 5)
            {
                for (int i = 0; i < 5; i++) names.Add(folder + "Routine" + i + ".jpg");
            }
            else if (Print_Mode == 6)
            {
                names.Add(folder + "Server.jpg");
            }
            foreach (string name in names)
            {
                // Missing files are skipped, so only existing pictures appear. For example, in
                // mode 5 with only Routine0.jpg present, one image is shown and one page prints.
                if (!File.Exists(name)) continue;
                // 次のレポート作成で上書きできるよう、ファイルはメモリにコピーしてから開く。
                // MonoのPictureBoxはJPEGのままの画像を表示しないので、Bitmapに写して渡す
                Image image = new Bitmap(Image.FromStream(new MemoryStream(File.ReadAllBytes(name))));
                Report_Images.Add(image);
                PictureBox box = new PictureBox();
                box.Image = image;
                box.SizeMode = PictureBoxSizeMode.AutoSize;
                Image_Panel.Controls.Add(box);
            }
        }

        // ---<印刷>------------------------------
        private void PrintButton_Click(object sender, EventArgs e)
        {
            PrintDocument document = new PrintDocument();
            document.PrintPage += new PrintPageEventHandler(this.Document_PrintPage);
            PrintDialog dialog = new PrintDialog();
            dialog.Document = document;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // This reset comes before each job, so a second print starts again from the first
                // image.
                Print_Page = 0;
                document.Print();
            }
        }

        // 1ページに1枚、用紙に収まるように縮小して印刷する
        private void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            if (Report_Images.Count == 0) return;
            Image image = Report_Images[Print_Page];
            Rectangle area = e.MarginBounds;
            // The scale is capped at 1, so small images print at full size. For example, a
            // 1600x1200 image in an 800x1000 margin area gets min(1, min(0.5, 0.83)) = 0.5 and
            // prints at 800x600.
            float scale = Math.Min(1f, Math.Min((float)area.Width / image.Width, (float)area.Height / image.Height));
            e.Graphics.DrawImage(image, area.Left, area.Top, image.Width * scale, image.Height * scale);
            Print_Page++;
            e.HasMorePages = Print_Page < Report_Images.Count;
        }
    }
}
