/*
 * Builds a fixed-size menu window with two button groups, and each button carries a mode number in
 * its Tag. A click hands that number to a new client or server form as peopleCount, shows that
 * form and hides the menu. Closing the menu ends the application, so the menu stays alive but
 * hidden while the opened form is in use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MILANOR
{
    /// <summary>
    /// メニュー画面。クライアント（児童用）かサーバー（サーバー担当のＰＣ）を、モードを選んで開きます。
    /// </summary>
    public partial class Menu : Form
    {
        public Menu()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.Text = "ネットワークプログラミングソフト";
            this.ClientSize = new Size(560, 300);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosed += new FormClosedEventHandler(this.Menu_FormClosed);
            Add_Group("クライアント（児童用）", 12, new string[,] {
                { "2", "② メッセージ送信・Mixモード" }, { "3", "③ メッセージ受信・IPモード" },
                { "5", "⑤ プログラミング・Mixモード" }, { "6", "⑥ プログラミング受信・IPモード" },
                { "7", "⑦ プログラミング・USB機器転送" } }, this.ClientButton_Click);
            Add_Group("サーバー（サーバー担当のＰＣ）", 284, new string[,] {
                { "3", "③ メッセージ受信・IPモード" }, { "5", "⑤ プログラミング・Mixモード" },
                { "6", "⑥ プログラミング受信・IPモード" } }, this.ServerButton_Click);
        }

        private void Add_Group(string title, int x, string[,] modes, EventHandler click)
        {
            GroupBox group = new GroupBox();
            group.Text = title;
            group.Location = new Point(x, 12);
            group.Size = new Size(264, 276);
            for (int i = 0; i < modes.GetLength(0); i++)
            {
                Button button = new Button();
                // Comparing the handler with ClientButton_Click picks the name prefix, giving
                // names such as ClientButton5 or ServerButton3.
                button.Name = (click == this.ClientButton_Click ? "ClientButton" : "ServerButton") + modes[i, 0];
                button.Tag = modes[i, 0];
                button.Text = modes[i, 1];
                // Buttons stack 48 pixels apart from y=24, so the fifth client button (i=4) sits
                // at y=216 and ends at 256, inside the 276-high box.
                button.Location = new Point(12, 24 + i * 48);
                button.Size = new Size(240, 40);
                button.Click += click;
                group.Controls.Add(button);
            }
            this.Controls.Add(group);
        }

        // ---<クライアントを開く>------------------------------
        private void ClientButton_Click(object sender, EventArgs e)
        {
            NetClient form = new NetClient();
            form.peopleCount = (string)((Button)sender).Tag;
            Open_Form(form);
        }

        // ---<サーバーを開く>------------------------------
        private void ServerButton_Click(object sender, EventArgs e)
        {
            NetServer form = new NetServer();
            form.peopleCount = (string)((Button)sender).Tag;
            Open_Form(form);
        }

        private void Open_Form(Form form)
        {
            form.StartPosition = FormStartPosition.CenterScreen;
            form.Show();
            this.Hide();
        }

        // ---<メニューを閉じたらプログラムを終了する>------------------------------
        private void Menu_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }
    }
}
