namespace MILANOR
{
    using System.Drawing;
    using System.Windows.Forms;

    partial class NetServer
    {
        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// 画面の部品を作る。左に状態タブ・命令パレット・パラメータ、中央にプログラム画面、右に端末/ワードリストとログ。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.ファイル読み込みtoolStripMenuItem = new ToolStripMenuItem();
            this.保存ファイルの読み込みToolStripMenuItem = new ToolStripMenuItem();
            this.上書き保存ToolStripMenuItem = new ToolStripMenuItem();
            this.名前を付けて保存ToolStripMenuItem = new ToolStripMenuItem();
            this.ファイルへ保存toolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem6 = new ToolStripSeparator();
            this.ログの読み込みToolStripMenuItem = new ToolStripMenuItem();
            this.レポート作成ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem7 = new ToolStripSeparator();
            this.プログラム全削除ToolStripMenuItem = new ToolStripMenuItem();
            this.編集toolStripMenuItem = new ToolStripMenuItem();
            this.元に戻すToolStripMenuItem = new ToolStripMenuItem();
            this.やり直すToolStripMenuItem = new ToolStripMenuItem();
            this.セットtoolStripMenuItem8 = new ToolStripMenuItem();
            this.設定toolStripMenuItem = new ToolStripMenuItem();
            this.表示ToolStripMenuItem = new ToolStripMenuItem();
            this.アクティビティ図ToolStripMenuItem = new ToolStripMenuItem();
            this.メッセージ送信ToolStripMenuItem = new ToolStripMenuItem();
            this.ヘルプToolStripMenuItem = new ToolStripMenuItem();
            this.デモ１ToolStripMenuItem = new ToolStripMenuItem();
            this.デモ２ToolStripMenuItem = new ToolStripMenuItem();
            this.デモ３ToolStripMenuItem = new ToolStripMenuItem();
            this.デモ４ToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.命令の削除ToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.矢印を消すToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.コピーToolStripMenuItem = new ToolStripMenuItem();
            this.貼り付けToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem3 = new ToolStripSeparator();
            this.水平方向位置揃えToolStripMenuItem = new ToolStripMenuItem();
            this.左揃えToolStripMenuItem = new ToolStripMenuItem();
            this.中央揃えToolStripMenuItem = new ToolStripMenuItem();
            this.右揃えToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem5 = new ToolStripSeparator();
            this.均等揃えToolStripMenuItem1 = new ToolStripMenuItem();
            this.垂直方向位置揃えToolStripMenuItem = new ToolStripMenuItem();
            this.上揃えToolStripMenuItem = new ToolStripMenuItem();
            this.中央揃えToolStripMenuItem1 = new ToolStripMenuItem();
            this.下揃えToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem4 = new ToolStripSeparator();
            this.均等揃えToolStripMenuItem = new ToolStripMenuItem();
            this.saveFileDialog1 = new SaveFileDialog();
            this.openFileDialog1 = new OpenFileDialog();
            this.folderBrowserDialog1 = new FolderBrowserDialog();
            this.signalspantimer = new Timer(this.components);
            this.panel11 = new Panel();
            this.Command_Panel = new PictureBox();
            this.tabControl2 = new TabControl();
            this.tabPage6 = new TabPage();
            this.label2 = new Label();
            this.label13 = new Label();
            this.label25 = new Label();
            this.Statuslabel = new Label();
            this.button1 = new Button();
            this.tabPage3 = new TabPage();
            this.servercheckBox = new CheckBox();
            this.panel6 = new Panel();
            this.label33 = new Label();
            this.logpathtextBox = new TextBox();
            this.button8 = new Button();
            this.logbtn = new Button();
            this.signalcheckBox = new CheckBox();
            this.label34 = new Label();
            this.label20 = new Label();
            this.label21 = new Label();
            this.label22 = new Label();
            this.tabPage4 = new TabPage();
            this.DammypictureBox = new PictureBox();
            this.label30 = new Label();
            this.label31 = new Label();
            this.label32 = new Label();
            this.tabPage5 = new TabPage();
            this.label1 = new Label();
            this.DragImage50 = new PictureBox();
            this.DragImage51 = new PictureBox();
            this.DragImage52 = new PictureBox();
            this.DragImage53 = new PictureBox();
            this.DragImage54 = new PictureBox();
            this.DragImage70 = new PictureBox();
            this.DragImage71 = new PictureBox();
            this.DragImage72 = new PictureBox();
            this.DragImage73 = new PictureBox();
            this.DragImage74 = new PictureBox();
            this.DragImage75 = new PictureBox();
            this.DragImage76 = new PictureBox();
            this.DragImage77 = new PictureBox();
            this.panel1 = new Panel();
            this.DropPanel = new PictureBox();
            this.setupPanel = new Panel();
            this.label12 = new Label();
            this.textBox5 = new TextBox();
            this.Portbtn = new Button();
            this.messagePanel = new Panel();
            this.label17 = new Label();
            this.textBox7 = new TextBox();
            this.groupBox1 = new GroupBox();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.panel5 = new Panel();
            this.listView2 = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.panel4 = new Panel();
            this.label29 = new Label();
            this.IPAddTextbox10 = new TextBox();
            this.label26 = new Label();
            this.IPAddTextbox11 = new TextBox();
            this.label27 = new Label();
            this.IPAddTextbox12 = new TextBox();
            this.label28 = new Label();
            this.IPAddTextbox13 = new TextBox();
            this.label18 = new Label();
            this.label19 = new Label();
            this.button6 = new Button();
            this.button7 = new Button();
            this.panel2 = new Panel();
            this.tabControl1 = new TabControl();
            this.tabPage1 = new TabPage();
            this.listView1 = new ListView();
            this.columnHeaderName = new ColumnHeader();
            this.columnHeaderIP = new ColumnHeader();
            this.label4 = new Label();
            this.NametextBox = new TextBox();
            this.label5 = new Label();
            this.IPAddTextbox5 = new TextBox();
            this.label7 = new Label();
            this.IPAddTextbox6 = new TextBox();
            this.label14 = new Label();
            this.IPAddTextbox7 = new TextBox();
            this.label15 = new Label();
            this.IPAddTextbox8 = new TextBox();
            this.button5 = new Button();
            this.button4 = new Button();
            this.tabPage2 = new TabPage();
            this.listView_kinsi = new ListView();
            this.columnKinsiword = new ColumnHeader();
            this.columnkinsiitti = new ColumnHeader();
            this.label6 = new Label();
            this.Bantextbox = new TextBox();
            this.checkBox_kinsiMatch = new CheckBox();
            this.button3 = new Button();
            this.button2 = new Button();
            this.tabPage7 = new TabPage();
            this.listView_toroku = new ListView();
            this.columnTorokuword = new ColumnHeader();
            this.columnTorokuitti = new ColumnHeader();
            this.label23 = new Label();
            this.RegisttextBox = new TextBox();
            this.checkBox_torokuMatch = new CheckBox();
            this.button10 = new Button();
            this.button9 = new Button();
            this.label24 = new Label();
            this.label16 = new Label();
            this.enc_checkBox = new CheckBox();
            this.LogSave_btn = new Button();
            this.LogClear_btn = new Button();
            this.logTextBox_enc = new TextBox();
            this.logTextBox = new TextBox();
            this.panel10 = new Panel();
            this.SendPanel = new Panel();
            this.label3 = new Label();
            this.textBox1 = new TextBox();
            this.label8 = new Label();
            this.textBox2 = new TextBox();
            this.label9 = new Label();
            this.textBox3 = new TextBox();
            this.label10 = new Label();
            this.textBox4 = new TextBox();
            this.label11 = new Label();
            this.menuStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panel11.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.ファイル読み込みtoolStripMenuItem, this.編集toolStripMenuItem, this.セットtoolStripMenuItem8,
                this.設定toolStripMenuItem, this.表示ToolStripMenuItem, this.メッセージ送信ToolStripMenuItem, this.ヘルプToolStripMenuItem,
                this.デモ１ToolStripMenuItem, this.デモ２ToolStripMenuItem, this.デモ３ToolStripMenuItem, this.デモ４ToolStripMenuItem });
            this.menuStrip1.Name = "menuStrip1";
            this.ファイル読み込みtoolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.保存ファイルの読み込みToolStripMenuItem,
                this.上書き保存ToolStripMenuItem, this.名前を付けて保存ToolStripMenuItem, this.ファイルへ保存toolStripMenuItem, this.toolStripMenuItem6,
                this.ログの読み込みToolStripMenuItem, this.レポート作成ToolStripMenuItem, this.toolStripMenuItem7, this.プログラム全削除ToolStripMenuItem });
            this.ファイル読み込みtoolStripMenuItem.Text = "ファイル";
            this.保存ファイルの読み込みToolStripMenuItem.Text = "ファイルの読み込み";
            this.保存ファイルの読み込みToolStripMenuItem.Click += new System.EventHandler(this.保存ファイルの読み込みToolStripMenuItem_Click);
            this.上書き保存ToolStripMenuItem.Text = "上書き保存";
            this.上書き保存ToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.S;
            this.上書き保存ToolStripMenuItem.Click += new System.EventHandler(this.上書き保存ToolStripMenuItem_Click);
            this.名前を付けて保存ToolStripMenuItem.Text = "名前を付けて保存";
            this.名前を付けて保存ToolStripMenuItem.Click += new System.EventHandler(this.ファイルへ保存toolStripMenuItem_Click);
            this.ファイルへ保存toolStripMenuItem.Text = "ファイルへ保存";
            this.ファイルへ保存toolStripMenuItem.Visible = false; // 名前を付けて保存と同じ処理
            this.ファイルへ保存toolStripMenuItem.Click += new System.EventHandler(this.ファイルへ保存toolStripMenuItem_Click);
            this.ログの読み込みToolStripMenuItem.Text = "ログの読み込み";
            this.ログの読み込みToolStripMenuItem.Click += new System.EventHandler(this.ログの読み込みToolStripMenuItem_Click);
            this.レポート作成ToolStripMenuItem.Text = "レポート作成";
            this.レポート作成ToolStripMenuItem.Click += new System.EventHandler(this.レポート作成ToolStripMenuItem_Click);
            this.プログラム全削除ToolStripMenuItem.Text = "プログラム全削除";
            this.プログラム全削除ToolStripMenuItem.Click += new System.EventHandler(this.プログラム全削除ToolStripMenuItem_Click);
            this.編集toolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.元に戻すToolStripMenuItem, this.やり直すToolStripMenuItem });
            this.編集toolStripMenuItem.Text = "編集";
            this.元に戻すToolStripMenuItem.Text = "元に戻す";
            this.元に戻すToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Z;
            this.元に戻すToolStripMenuItem.Click += new System.EventHandler(this.元に戻すToolStripMenuItem_Click);
            this.やり直すToolStripMenuItem.Text = "やり直す";
            this.やり直すToolStripMenuItem.ShortcutKeys = Keys.Control | Keys.Y;
            this.やり直すToolStripMenuItem.Click += new System.EventHandler(this.やり直すToolStripMenuItem_Click);
            this.セットtoolStripMenuItem8.Text = "セット";
            this.セットtoolStripMenuItem8.Click += new System.EventHandler(this.セットtoolStripMenuItem8_Click);
            this.設定toolStripMenuItem.Text = "設定";
            this.設定toolStripMenuItem.Click += new System.EventHandler(this.設定toolStripMenuItem_Click);
            this.表示ToolStripMenuItem.DropDownItems.Add(this.アクティビティ図ToolStripMenuItem);
            this.表示ToolStripMenuItem.Text = "表示";
            this.アクティビティ図ToolStripMenuItem.Text = "アクティビティ図";
            this.アクティビティ図ToolStripMenuItem.CheckOnClick = true;
            this.アクティビティ図ToolStripMenuItem.Click += new System.EventHandler(this.アクティビティ図ToolStripMenuItem_Click);
            this.メッセージ送信ToolStripMenuItem.Text = "メッセージ送信";
            this.メッセージ送信ToolStripMenuItem.Click += new System.EventHandler(this.メッセージ送信ToolStripMenuItem_Click);
            this.ヘルプToolStripMenuItem.Text = "ヘルプ";
            this.ヘルプToolStripMenuItem.Click += new System.EventHandler(this.ヘルプToolStripMenuItem_Click);
            this.デモ１ToolStripMenuItem.Text = "デモ１";
            this.デモ１ToolStripMenuItem.Visible = false;
            this.デモ２ToolStripMenuItem.Text = "デモ２";
            this.デモ２ToolStripMenuItem.Visible = false;
            this.デモ３ToolStripMenuItem.Text = "デモ３";
            this.デモ３ToolStripMenuItem.Visible = false;
            this.デモ４ToolStripMenuItem.Text = "デモ４";
            this.デモ４ToolStripMenuItem.Visible = false;
            //
            // contextMenuStrip1（整列の8項目は送り手のNameで処理を選ぶ）
            //
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.命令の削除ToolStripMenuItem, this.toolStripMenuItem1, this.矢印を消すToolStripMenuItem,
                this.toolStripMenuItem2, this.コピーToolStripMenuItem, this.貼り付けToolStripMenuItem, this.toolStripMenuItem3,
                this.水平方向位置揃えToolStripMenuItem, this.垂直方向位置揃えToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.命令の削除ToolStripMenuItem.Text = "命令の削除";
            this.命令の削除ToolStripMenuItem.Click += new System.EventHandler(this.命令の削除ToolStripMenuItem_Click);
            this.矢印を消すToolStripMenuItem.Text = "矢印を消す";
            this.矢印を消すToolStripMenuItem.Click += new System.EventHandler(this.矢印を消すToolStripMenuItem_Click);
            this.コピーToolStripMenuItem.Text = "コピー";
            this.コピーToolStripMenuItem.Click += new System.EventHandler(this.コピーToolStripMenuItem_Click);
            this.貼り付けToolStripMenuItem.Text = "貼り付け";
            this.貼り付けToolStripMenuItem.Click += new System.EventHandler(this.貼り付けToolStripMenuItem_Click);
            this.水平方向位置揃えToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.左揃えToolStripMenuItem, this.中央揃えToolStripMenuItem,
                this.右揃えToolStripMenuItem, this.toolStripMenuItem5, this.均等揃えToolStripMenuItem1 });
            this.水平方向位置揃えToolStripMenuItem.Text = "水平方向位置揃え";
            this.垂直方向位置揃えToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.上揃えToolStripMenuItem, this.中央揃えToolStripMenuItem1,
                this.下揃えToolStripMenuItem, this.toolStripMenuItem4, this.均等揃えToolStripMenuItem });
            this.垂直方向位置揃えToolStripMenuItem.Text = "垂直方向位置揃え";
            this.左揃えToolStripMenuItem.Name = "左揃えToolStripMenuItem";
            this.左揃えToolStripMenuItem.Text = "左揃え";
            this.中央揃えToolStripMenuItem.Name = "中央揃えToolStripMenuItem";
            this.中央揃えToolStripMenuItem.Text = "中央揃え";
            this.右揃えToolStripMenuItem.Name = "右揃えToolStripMenuItem";
            this.右揃えToolStripMenuItem.Text = "右揃え";
            this.均等揃えToolStripMenuItem1.Name = "均等揃えToolStripMenuItem1";
            this.均等揃えToolStripMenuItem1.Text = "均等揃え";
            this.上揃えToolStripMenuItem.Name = "上揃えToolStripMenuItem";
            this.上揃えToolStripMenuItem.Text = "上揃え";
            this.中央揃えToolStripMenuItem1.Name = "中央揃えToolStripMenuItem1";
            this.中央揃えToolStripMenuItem1.Text = "中央揃え";
            this.下揃えToolStripMenuItem.Name = "下揃えToolStripMenuItem";
            this.下揃えToolStripMenuItem.Text = "下揃え";
            this.均等揃えToolStripMenuItem.Name = "均等揃えToolStripMenuItem";
            this.均等揃えToolStripMenuItem.Text = "均等揃え";
            foreach (ToolStripMenuItem item in new[] { this.左揃えToolStripMenuItem, this.中央揃えToolStripMenuItem, this.右揃えToolStripMenuItem, this.均等揃えToolStripMenuItem1,
                this.上揃えToolStripMenuItem, this.中央揃えToolStripMenuItem1, this.下揃えToolStripMenuItem, this.均等揃えToolStripMenuItem })
                item.Click += new System.EventHandler(this.左揃えToolStripMenuItem_Click);
            //
            // signalspantimer（定期信号の間隔）
            //
            this.signalspantimer.Interval = 60000;
            this.signalspantimer.Tick += new System.EventHandler(this.signalspantimer_Tick);
            //
            // panel11（左の列：状態タブ、命令パレット、パラメータ入力）
            //
            this.panel11.AutoScroll = true;
            this.panel11.Dock = DockStyle.Left;
            this.panel11.Name = "panel11";
            this.panel11.Size = new Size(184, 651);
            this.panel11.Controls.Add(this.Command_Panel);
            this.Command_Panel.BackColor = SystemColors.Control;
            this.Command_Panel.Location = new Point(0, 0);
            this.Command_Panel.Name = "Command_Panel";
            this.Command_Panel.Size = new Size(163, 680);
            this.Command_Panel.Controls.Add(this.tabControl2);
            this.Command_Panel.Controls.Add(this.label1);
            this.tabControl2.Controls.Add(this.tabPage6);
            this.tabControl2.Controls.Add(this.tabPage3);
            this.tabControl2.Location = new Point(2, 2);
            this.tabControl2.Name = "tabControl2";
            this.tabControl2.SelectedIndex = 0;
            this.tabControl2.Size = new Size(160, 210);
            this.tabControl2.Selecting += new TabControlCancelEventHandler(this.tabControl2_Selecting);
            this.tabPage6.Controls.AddRange(new Control[] { this.label2, this.label13, this.label25, this.Statuslabel, this.button1 });
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Text = "サーバー";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(6, 8);
            this.label2.Text = "IPアドレス";
            this.label13.AutoSize = true;
            this.label13.Font = new Font(this.Font, FontStyle.Bold);
            this.label13.Location = new Point(14, 26);
            this.label13.Name = "label13";
            this.label13.Text = "0.0.0.0";
            this.label25.AutoSize = true;
            this.label25.Location = new Point(6, 54);
            this.label25.Text = "状態";
            this.Statuslabel.AutoSize = true;
            this.Statuslabel.Location = new Point(14, 72);
            this.Statuslabel.Name = "Statuslabel";
            this.Statuslabel.Text = "待機中";
            this.button1.Location = new Point(6, 100);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 23);
            this.button1.Text = "中止";
            this.button1.Visible = false; // 押したときの処理がないので出さない
            this.tabPage3.Controls.AddRange(new Control[] { this.servercheckBox, this.panel6, this.signalcheckBox, this.label34 });
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Text = "通信方式";
            this.servercheckBox.AutoSize = true;
            this.servercheckBox.Location = new Point(4, 6);
            this.servercheckBox.Name = "servercheckBox";
            this.servercheckBox.Text = "サーバーPCとして使う";
            this.servercheckBox.Click += new System.EventHandler(this.servercheckBox_Click);
            this.panel6.Controls.AddRange(new Control[] { this.label33, this.logpathtextBox, this.button8, this.logbtn });
            this.panel6.Enabled = false;
            this.panel6.Location = new Point(0, 28);
            this.panel6.Name = "panel6";
            this.panel6.Size = new Size(152, 92);
            this.label33.AutoSize = true;
            this.label33.Location = new Point(4, 2);
            this.label33.Text = "ログの保存先";
            this.logpathtextBox.Location = new Point(4, 18);
            this.logpathtextBox.Name = "logpathtextBox";
            this.logpathtextBox.Size = new Size(144, 19);
            this.logpathtextBox.MouseLeave += new System.EventHandler(this.logpathtextBox_MouseLeave);
            this.button8.Location = new Point(4, 42);
            this.button8.Name = "button8";
            this.button8.Size = new Size(70, 23);
            this.button8.Text = "参照";
            this.button8.Click += new System.EventHandler(this.button8_Click);
            this.logbtn.Location = new Point(78, 42);
            this.logbtn.Name = "logbtn";
            this.logbtn.Size = new Size(70, 23);
            this.logbtn.Text = "ログ送信";
            this.logbtn.Click += new System.EventHandler(this.logbtn_Click);
            this.signalcheckBox.AutoSize = true;
            this.signalcheckBox.Location = new Point(4, 124);
            this.signalcheckBox.Name = "signalcheckBox";
            this.signalcheckBox.Text = "定期信号を送る";
            this.signalcheckBox.CheckedChanged += new System.EventHandler(this.signalcheckBox_CheckedChanged);
            this.label34.AutoSize = true;
            this.label34.Location = new Point(20, 144);
            this.label34.Text = "（60秒ごと）";
            // tabPage4, tabPage5 とその上の部品は使われていない（どのタブにも載せない）
            this.tabPage4.Controls.AddRange(new Control[] { this.DammypictureBox, this.label20, this.label21, this.label22, this.label24, this.label30, this.label31, this.label32 });
            this.tabPage4.Name = "tabPage4";
            this.tabPage5.Name = "tabPage5";
            this.label1.AutoSize = true;
            this.label1.Location = new Point(6, 218);
            this.label1.Text = "命令（画面へドラッグ）";
            //
            // DragImage50-54, 70-77（命令パレット。位置は表示モードで決まる）
            //
            PictureBox[] palette = { this.DragImage50, this.DragImage51, this.DragImage52, this.DragImage53, this.DragImage54, this.DragImage70, this.DragImage71,
                this.DragImage72, this.DragImage73, this.DragImage74, this.DragImage75, this.DragImage76, this.DragImage77 };
            string[] icon = { "start", "end", "m_message", "m_pass", "if", "start", "end", "client", "standby", "if", "alarm", "client", "client" };
            for (int i = 0; i < palette.Length; i++)
            {
                palette[i].Name = "DragImage" + (i < 5 ? 50 + i : 65 + i);
                int j = i < 5 ? i : i - 5;
                palette[i].Location = new Point(j % 2 == 0 ? 12 : 83, 237 + 42 * (j / 2));
                palette[i].Size = new Size(66, 38);
                palette[i].SizeMode = PictureBoxSizeMode.StretchImage;
                palette[i].Image = Palette_Image(icon[i]);
                palette[i].MouseDown += new MouseEventHandler(this.DragImage0_MouseDown);
                palette[i].GiveFeedback += new GiveFeedbackEventHandler(this.DragImage0_GiveFeedback);
                this.Command_Panel.Controls.Add(palette[i]);
            }
            this.DragImage73.Visible = false;
            this.DragImage75.Visible = false;
            //
            // panel1（中央：プログラム画面）
            //
            this.panel1.AutoScroll = true;
            this.panel1.BorderStyle = BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.DropPanel);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Name = "panel1";
            this.DropPanel.ContextMenuStrip = this.contextMenuStrip1;
            this.DropPanel.Location = new Point(0, 0);
            this.DropPanel.Name = "DropPanel";
            this.DropPanel.Size = new Size(500, 1500);
            this.DropPanel.DragDrop += new DragEventHandler(this.DropPanel_DragDrop);
            this.DropPanel.DragEnter += new DragEventHandler(this.DropPanel_DragEnter);
            this.DropPanel.Paint += new PaintEventHandler(this.DropPanel_Paint);
            this.DropPanel.MouseDown += new MouseEventHandler(this.DropPanel_MouseDown);
            this.DropPanel.MouseMove += new MouseEventHandler(this.DropPanel_MouseMove);
            this.DropPanel.MouseUp += new MouseEventHandler(this.DropPanel_MouseUp);
            // setupPanel, messagePanel はフォームに直に載せる（panel1 は狭く、中央に出すと切れるため）
            this.setupPanel.BorderStyle = BorderStyle.FixedSingle;
            this.setupPanel.Controls.AddRange(new Control[] { this.label12, this.textBox5, this.Portbtn });
            this.setupPanel.Name = "setupPanel";
            this.setupPanel.Size = new Size(220, 80);
            this.setupPanel.Visible = false;
            this.label12.AutoSize = true;
            this.label12.Location = new Point(10, 14);
            this.label12.Text = "ポート番号";
            this.textBox5.Location = new Point(90, 11);
            this.textBox5.Name = "textBox5";
            this.textBox5.Size = new Size(60, 19);
            this.textBox5.Text = "2345";
            this.Portbtn.Location = new Point(130, 44);
            this.Portbtn.Name = "Portbtn";
            this.Portbtn.Size = new Size(75, 23);
            this.Portbtn.Text = "OK";
            this.Portbtn.Click += new System.EventHandler(this.Portbtn_Click);
            this.messagePanel.BorderStyle = BorderStyle.FixedSingle;
            this.messagePanel.Controls.AddRange(new Control[] { this.label17, this.textBox7, this.groupBox1, this.label18, this.label19, this.button6, this.button7 });
            this.messagePanel.Name = "messagePanel";
            this.messagePanel.Size = new Size(400, 340);
            this.messagePanel.Visible = false;
            this.label17.AutoSize = true;
            this.label17.Location = new Point(8, 8);
            this.label17.Text = "送るメッセージ";
            this.textBox7.Location = new Point(8, 26);
            this.textBox7.Multiline = true;
            this.textBox7.Name = "textBox7";
            this.textBox7.Size = new Size(382, 50);
            this.groupBox1.Controls.AddRange(new Control[] { this.radioButton1, this.radioButton2, this.panel5, this.panel4 });
            this.groupBox1.Location = new Point(8, 82);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(382, 190);
            this.groupBox1.Text = "送信先";
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new Point(8, 18);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Text = "リストから選ぶ";
            this.radioButton1.Click += new System.EventHandler(this.radioButton2_Click);
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new Point(200, 18);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Text = "アドレスを入力";
            this.radioButton2.Click += new System.EventHandler(this.radioButton2_Click);
            this.panel5.Controls.Add(this.listView2);
            this.panel5.Location = new Point(8, 40);
            this.panel5.Name = "panel5";
            this.panel5.Size = new Size(186, 142);
            this.listView2.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2 });
            this.listView2.Dock = DockStyle.Fill;
            this.listView2.FullRowSelect = true;
            this.listView2.HideSelection = false;
            this.listView2.Name = "listView2";
            this.listView2.View = View.Details;
            this.listView2.Click += new System.EventHandler(this.listView2_Click);
            this.columnHeader1.Text = "名前";
            this.columnHeader1.Width = 80;
            this.columnHeader2.Text = "IPアドレス";
            this.columnHeader2.Width = 100;
            this.panel4.Controls.AddRange(new Control[] { this.label29, this.IPAddTextbox10, this.label26, this.IPAddTextbox11, this.label27, this.IPAddTextbox12, this.label28, this.IPAddTextbox13 });
            this.panel4.Enabled = false;
            this.panel4.Location = new Point(200, 40);
            this.panel4.Name = "panel4";
            this.panel4.Size = new Size(176, 46);
            this.label29.AutoSize = true;
            this.label29.Location = new Point(2, 2);
            this.label29.Text = "IPアドレス";
            Octets(new[] { this.IPAddTextbox10, this.IPAddTextbox11, this.IPAddTextbox12, this.IPAddTextbox13 }, new[] { this.label26, this.label27, this.label28 }, 2, 20);
            this.label18.AutoSize = true;
            this.label18.Location = new Point(8, 280);
            this.label18.Text = "宛先：";
            this.label19.Location = new Point(50, 280);
            this.label19.Name = "label19";
            this.label19.Size = new Size(340, 24);
            this.button6.Location = new Point(232, 308);
            this.button6.Name = "button6";
            this.button6.Size = new Size(75, 23);
            this.button6.Text = "送信";
            this.button6.Click += new System.EventHandler(this.button6_Click);
            this.button7.Location = new Point(315, 308);
            this.button7.Name = "button7";
            this.button7.Size = new Size(75, 23);
            this.button7.Text = "閉じる";
            this.button7.Click += new System.EventHandler(this.button7_Click);
            //
            // panel2（右の列：端末・禁止ワード・登録ワードのリストとログ）
            //
            this.panel2.Controls.AddRange(new Control[] { this.tabControl1, this.label16, this.enc_checkBox, this.LogSave_btn, this.LogClear_btn,
                this.logTextBox_enc, this.logTextBox, this.panel10 });
            this.panel2.Dock = DockStyle.Right;
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(300, 651);
            this.tabControl1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage7);
            this.tabControl1.Location = new Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(294, 190);
            this.tabControl1.Selecting += new TabControlCancelEventHandler(this.tabControl1_Selecting);
            this.tabPage1.Controls.AddRange(new Control[] { this.listView1, this.label4, this.NametextBox, this.label5, this.IPAddTextbox5, this.label7,
                this.IPAddTextbox6, this.label14, this.IPAddTextbox7, this.label15, this.IPAddTextbox8, this.button5, this.button4 });
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "端末";
            this.listView1.Columns.AddRange(new ColumnHeader[] { this.columnHeaderName, this.columnHeaderIP });
            this.columnHeaderName.Text = "名前";
            this.columnHeaderName.Width = 110;
            this.columnHeaderIP.Text = "IPアドレス";
            this.columnHeaderIP.Width = 140;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(3, 110);
            this.label4.Text = "名前";
            this.NametextBox.Location = new Point(36, 107);
            this.NametextBox.Name = "NametextBox";
            this.NametextBox.Size = new Size(150, 19);
            this.label5.AutoSize = true;
            this.label5.Location = new Point(3, 134);
            this.label5.Text = "IP";
            Octets(new[] { this.IPAddTextbox5, this.IPAddTextbox6, this.IPAddTextbox7, this.IPAddTextbox8 }, new[] { this.label7, this.label14, this.label15 }, 36, 131);
            this.button5.Location = new Point(206, 105);
            this.button5.Name = "button5";
            this.button5.Size = new Size(75, 23);
            this.button5.Text = "追加";
            this.button5.Click += new System.EventHandler(this.button5_Click);
            this.button4.Location = new Point(206, 130);
            this.button4.Name = "button4";
            this.button4.Size = new Size(75, 23);
            this.button4.Text = "削除";
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.tabPage2.Controls.AddRange(new Control[] { this.listView_kinsi, this.label6, this.Bantextbox, this.checkBox_kinsiMatch, this.button3, this.button2 });
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "禁止ワード";
            this.listView_kinsi.Columns.AddRange(new ColumnHeader[] { this.columnKinsiword, this.columnkinsiitti });
            this.columnKinsiword.Text = "禁止ワード";
            this.columnKinsiword.Width = 160;
            this.columnkinsiitti.Text = "一致";
            this.columnkinsiitti.Width = 90;
            this.label6.AutoSize = true;
            this.label6.Location = new Point(3, 110);
            this.label6.Text = "ワード";
            this.Bantextbox.Location = new Point(44, 107);
            this.Bantextbox.Name = "Bantextbox";
            this.Bantextbox.Size = new Size(150, 19);
            this.Bantextbox.KeyDown += new KeyEventHandler(this.Bantextbox_KeyDown);
            this.checkBox_kinsiMatch.AutoSize = true;
            this.checkBox_kinsiMatch.Location = new Point(44, 132);
            this.checkBox_kinsiMatch.Name = "checkBox_kinsiMatch";
            this.checkBox_kinsiMatch.Text = "完全一致";
            this.button3.Location = new Point(206, 105);
            this.button3.Name = "button3";
            this.button3.Size = new Size(75, 23);
            this.button3.Text = "追加";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button2.Location = new Point(206, 130);
            this.button2.Name = "button2";
            this.button2.Size = new Size(75, 23);
            this.button2.Text = "削除";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.tabPage7.Controls.AddRange(new Control[] { this.listView_toroku, this.label23, this.RegisttextBox, this.checkBox_torokuMatch, this.button10, this.button9 });
            this.tabPage7.Name = "tabPage7";
            this.tabPage7.Text = "登録ワード";
            this.listView_toroku.Columns.AddRange(new ColumnHeader[] { this.columnTorokuword, this.columnTorokuitti });
            this.columnTorokuword.Text = "登録ワード";
            this.columnTorokuword.Width = 160;
            this.columnTorokuitti.Text = "一致";
            this.columnTorokuitti.Width = 90;
            this.label23.AutoSize = true;
            this.label23.Location = new Point(3, 110);
            this.label23.Text = "ワード";
            this.RegisttextBox.Location = new Point(44, 107);
            this.RegisttextBox.Name = "RegisttextBox";
            this.RegisttextBox.Size = new Size(150, 19);
            this.RegisttextBox.KeyDown += new KeyEventHandler(this.RegisttextBox_KeyDown);
            this.checkBox_torokuMatch.AutoSize = true;
            this.checkBox_torokuMatch.Location = new Point(44, 132);
            this.checkBox_torokuMatch.Name = "checkBox_torokuMatch";
            this.checkBox_torokuMatch.Text = "完全一致";
            this.button10.Location = new Point(206, 105);
            this.button10.Name = "button10";
            this.button10.Size = new Size(75, 23);
            this.button10.Text = "追加";
            this.button10.Click += new System.EventHandler(this.button10_Click);
            this.button9.Location = new Point(206, 130);
            this.button9.Name = "button9";
            this.button9.Size = new Size(75, 23);
            this.button9.Text = "削除";
            this.button9.Click += new System.EventHandler(this.button9_Click);
            foreach (ListView lv in new[] { this.listView1, this.listView_kinsi, this.listView_toroku })
            {
                lv.FullRowSelect = true;
                lv.HideSelection = false;
                lv.Location = new Point(3, 3);
                lv.Size = new Size(278, 98);
                lv.View = View.Details;
            }
            this.listView1.Name = "listView1";
            this.listView_kinsi.Name = "listView_kinsi";
            this.listView_toroku.Name = "listView_toroku";
            this.label16.AutoSize = true;
            this.label16.Location = new Point(3, 200);
            this.label16.Text = "通信ログ";
            this.enc_checkBox.AutoSize = true;
            this.enc_checkBox.Location = new Point(64, 200);
            this.enc_checkBox.Name = "enc_checkBox";
            this.enc_checkBox.Text = "暗号化";
            this.LogSave_btn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.LogSave_btn.Location = new Point(150, 196);
            this.LogSave_btn.Name = "LogSave_btn";
            this.LogSave_btn.Size = new Size(70, 23);
            this.LogSave_btn.Text = "CSV保存";
            this.LogSave_btn.Click += new System.EventHandler(this.LogSave_btn_Click);
            this.LogClear_btn.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.LogClear_btn.Location = new Point(225, 196);
            this.LogClear_btn.Name = "LogClear_btn";
            this.LogClear_btn.Size = new Size(70, 23);
            this.LogClear_btn.Text = "クリア";
            this.LogClear_btn.Click += new System.EventHandler(this.LogClear_btn_Click);
            // 暗号化にチェックすると、暗号化したログ（CSV保存される内容）を重ねて表示する
            foreach (TextBox log in new[] { this.logTextBox_enc, this.logTextBox })
            {
                log.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                log.Location = new Point(3, 223);
                log.Multiline = true;
                log.ReadOnly = true;
                log.ScrollBars = ScrollBars.Vertical;
                log.Size = new Size(294, 346);
            }
            this.logTextBox.Name = "logTextBox";
            this.logTextBox_enc.Name = "logTextBox_enc";
            this.logTextBox_enc.DataBindings.Add("Visible", this.enc_checkBox, "Checked", false, DataSourceUpdateMode.Never);
            this.panel10.Controls.Add(this.SendPanel);
            this.panel10.Dock = DockStyle.Bottom;
            this.panel10.Name = "panel10";
            this.panel10.Size = new Size(300, 82);
            // SendPanel は送信データ確認用（表示しない）
            this.SendPanel.Controls.AddRange(new Control[] { this.label3, this.textBox1, this.label8, this.textBox2, this.label9, this.textBox3, this.label10, this.textBox4, this.label11 });
            this.SendPanel.Dock = DockStyle.Fill;
            this.SendPanel.Name = "SendPanel";
            this.SendPanel.Visible = false;
            TextBox[] debug = { this.textBox1, this.textBox2, this.textBox3, this.textBox4 };
            Label[] debugLabel = { this.label3, this.label8, this.label9, this.label10, this.label11 };
            for (int i = 0; i < 5; i++)
            {
                debugLabel[i].AutoSize = true;
                debugLabel[i].Location = new Point(3 + 72 * (i % 4), i < 4 ? 2 : 62);
                if (i < 4)
                {
                    debug[i].Location = new Point(3 + 72 * i, 18);
                    debug[i].Multiline = true;
                    debug[i].Size = new Size(68, 40);
                }
            }
            this.textBox1.Name = "textBox1";
            //
            // NetServer
            //
            this.ClientSize = new Size(1000, 675);
            this.Controls.Add(this.setupPanel);
            this.Controls.Add(this.messagePanel);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel11);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "NetServer";
            this.StartPosition = FormStartPosition.Manual;
            this.Text = Form_Title;
            this.Load += new System.EventHandler(this.Fro_Load);
            this.Shown += new System.EventHandler(this.Fro_Shown);
            this.FormClosing += new FormClosingEventHandler(this.Fro_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.NetServer_FormClosed);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel11.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        /// <summary>IPアドレスの4つの入力欄と間の「.」を横に並べる</summary>
        private static void Octets(TextBox[] box, Label[] dot, int x, int y)
        {
            for (int i = 0; i < 4; i++)
            {
                box[i].Location = new Point(x + 40 * i, y);
                box[i].Size = new Size(30, 19);
                if (i < 3)
                {
                    dot[i].AutoSize = true;
                    dot[i].Location = new Point(x + 40 * i + 31, y + 4);
                    dot[i].Text = ".";
                }
            }
        }

        /// <summary>パレットの絵（色塗りの図のアイコン）。ファイルがなければ絵なし。</summary>
        private static Image Palette_Image(string name)
        {
            string path = Application.StartupPath + "/Img/Icon/Fro/ZU/Color/" + name + ".gif";
            return System.IO.File.Exists(path) ? Image.FromFile(path) : null;
        }
    }
}
