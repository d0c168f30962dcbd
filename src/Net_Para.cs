/*
 * A small fixed-size dialog for one comma-separated line of command settings. The caller sets
 * Drop_Mode before showing it, and the Load handler puts that number in the title. OK copies the
 * text box into Para_Result and closes with DialogResult.OK. Cancel, or the Escape key through
 * CancelButton, closes without touching Para_Result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MILANOR
{
    /// <summary>
    /// コマンドの設定画面（メニューモード用）。「種類,設定値1,…,設定値5」の形で設定値を入力します。
    /// </summary>
    public class Net_Para : Form
    {
        // 命令ID（ドラッグしたコマンドの番号）
        public int Drop_Mode;
        // OKを押した時の設定値
        public string Para_Result;

        private TextBox Para_Text = new TextBox();

        public Net_Para()
        {
            this.StartPosition = FormStartPosition.Manual;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ClientSize = new Size(300, 80);
            this.Para_Text.SetBounds(12, 12, 276, 20);
            // The starting text has six zero fields: the kind followed by five values.
            this.Para_Text.Text = "0,0,0,0,0,0";
            Button ok = new Button();
            ok.Text = "OK";
            ok.SetBounds(132, 44, 75, 24);
            ok.Click += new EventHandler(this.OK_Button_Click);
            Button cancel = new Button();
            cancel.Text = "キャンセル";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(213, 44, 75, 24);
            this.Controls.AddRange(new Control[] { this.Para_Text, ok, cancel });
            this.AcceptButton = ok;
            this.CancelButton = cancel;
            this.Load += new EventHandler(this.Net_Para_Load);
        }

        private void Net_Para_Load(object sender, EventArgs e)
        {
            // This runs on Load, not in the constructor, because the caller can set Drop_Mode only
            // after construction.
            this.Text = "コマンドの設定 (" + Drop_Mode + ")";
        }

        // ---<OK>------------------------------
        private void OK_Button_Click(object sender, EventArgs e)
        {
            Para_Result = Para_Text.Text;
            this.DialogResult = DialogResult.OK;
        }
    }
}
