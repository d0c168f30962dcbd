using System.Drawing;
using System.Windows.Forms;

namespace MILANOR
{
    partial class NetClient
    {
        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menuStrip1 = new MenuStrip();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.contextMenuStrip2 = new ContextMenuStrip(this.components);
            this.saveFileDialog1 = new SaveFileDialog();
            this.openFileDialog1 = new OpenFileDialog();
            this.USBRecieveTimer = new Timer(this.components);
            this.debagTimer = new Timer(this.components);
            this.signalspantimer = new Timer(this.components);
            this.auroraDevice1 = new AuroraDevice(this.components);
            this.Command_Panel = new PictureBox();
            this.IPpanel1 = new Panel();
            this.Comm_panel1 = new Panel();
            this.Comm_panel2 = new Panel();
            this.Comm_panel3 = new Panel();
            this.panel11 = new Panel();
            this.Program_tab = new TabControl();
            this.tabPage1 = new TabPage();
            this.tabPage2 = new TabPage();
            this.panel1 = new Panel();
            this.panel4 = new Panel();
            this.DropPanel = new PictureBox();
            this.DropPanel_Recieve = new PictureBox();
            this.panel2 = new Panel();
            this.logMessageBox = new Panel();
            this.SendPanel = new Panel();
            this.stamppanel = new Panel();
            this.charaImagepanel = new Panel();
            this.setupPanel = new Panel();
            this.tabControl2 = new TabControl();
            this.tabPage6 = new TabPage();
            this.tabPage3 = new TabPage();
            this.groupBox1 = new GroupBox();
            this.panel10 = new Panel();
            this.SuspendLayout();
            this.Command_Panel.SuspendLayout();
            this.Program_tab.SuspendLayout();
            this.panel2.SuspendLayout();
            this.setupPanel.SuspendLayout();
            //
            // menuStrip1
            //
            this.ファイル読み込みtoolStripMenuItem = Item("ファイル読み込みtoolStripMenuItem", "ファイル(&F)", null);
            this.保存ファイルの読み込みToolStripMenuItem = Item("保存ファイルの読み込みToolStripMenuItem", "保存ファイルの読み込み", this.保存ファイルの読み込みToolStripMenuItem_Click);
            this.上書き保存ToolStripMenuItem = Item("上書き保存ToolStripMenuItem", "上書き保存", this.上書き保存ToolStripMenuItem_Click);
            this.名前を付けて保存ToolStripMenuItem = Item("名前を付けて保存ToolStripMenuItem", "名前を付けて保存", this.ファイルへ保存toolStripMenuItem_Click);
            this.ファイルへ保存toolStripMenuItem = Item("ファイルへ保存toolStripMenuItem", "ファイルへ保存", this.ファイルへ保存toolStripMenuItem_Click);
            this.ファイルへ保存toolStripMenuItem.Visible = false;
            this.toolStripMenuItem6 = new ToolStripSeparator();
            this.レポート作成ToolStripMenuItem = Item("レポート作成ToolStripMenuItem", "レポート作成", this.レポート作成ToolStripMenuItem_Click);
            this.ファイル読み込みtoolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.保存ファイルの読み込みToolStripMenuItem, this.上書き保存ToolStripMenuItem, this.名前を付けて保存ToolStripMenuItem, this.ファイルへ保存toolStripMenuItem, this.toolStripMenuItem6, this.レポート作成ToolStripMenuItem });
            this.編集toolStripMenuItem = Item("編集toolStripMenuItem", "編集(&E)", null);
            this.元に戻すToolStripMenuItem = Item("元に戻すToolStripMenuItem", "元に戻す", this.元に戻すToolStripMenuItem_Click);
            this.やり直すToolStripMenuItem = Item("やり直すToolStripMenuItem", "やり直す", this.やり直すToolStripMenuItem_Click);
            this.toolStripMenuItem7 = new ToolStripSeparator();
            this.プログラム全削除ToolStripMenuItem = Item("プログラム全削除ToolStripMenuItem", "プログラム全削除", this.プログラム全削除ToolStripMenuItem_Click);
            this.編集toolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.元に戻すToolStripMenuItem, this.やり直すToolStripMenuItem, this.toolStripMenuItem7, this.プログラム全削除ToolStripMenuItem });
            this.表示ToolStripMenuItem = Item("表示ToolStripMenuItem", "表示(&V)", null);
            this.アクティビティ図ToolStripMenuItem = Item("アクティビティ図ToolStripMenuItem", "アクティビティ図", this.アクティビティ図ToolStripMenuItem_Click);
            this.アクティビティ図ToolStripMenuItem.CheckOnClick = true;
            this.表示ToolStripMenuItem.DropDownItems.Add(this.アクティビティ図ToolStripMenuItem);
            this.設定toolStripMenuItem = Item("設定toolStripMenuItem", "設定(&S)", this.設定toolStripMenuItem_Click);
            this.ヘルプToolStripMenuItem = Item("ヘルプToolStripMenuItem", "ヘルプ(&H)", this.ヘルプToolStripMenuItem_Click);
            this.サーバーに転送toolStripMenuItem8 = Item("サーバーに転送toolStripMenuItem8", "サーバーに転送", this.サーバーに転送toolStripMenuItem8_Click_1);
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.ファイル読み込みtoolStripMenuItem, this.編集toolStripMenuItem, this.表示ToolStripMenuItem, this.設定toolStripMenuItem, this.ヘルプToolStripMenuItem, this.サーバーに転送toolStripMenuItem8 });
            this.menuStrip1.Name = "menuStrip1";
            //
            // contextMenuStrip1
            //
            this.命令の削除ToolStripMenuItem = Item("命令の削除ToolStripMenuItem", "命令の削除", this.命令の削除ToolStripMenuItem_Click);
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.矢印を消すToolStripMenuItem = Item("矢印を消すToolStripMenuItem", "矢印を消す", this.矢印を消すToolStripMenuItem_Click);
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.コピーToolStripMenuItem = Item("コピーToolStripMenuItem", "コピー", this.コピーToolStripMenuItem_Click);
            this.貼り付けToolStripMenuItem = Item("貼り付けToolStripMenuItem", "貼り付け", this.貼り付けToolStripMenuItem_Click);
            this.toolStripMenuItem3 = new ToolStripSeparator();
            this.水平方向位置揃えToolStripMenuItem = Item("水平方向位置揃えToolStripMenuItem", "水平方向位置揃え", null);
            this.左揃えToolStripMenuItem = Item("左揃えToolStripMenuItem", "左揃え", this.左揃えToolStripMenuItem_Click);
            this.中央揃えToolStripMenuItem = Item("中央揃えToolStripMenuItem", "中央揃え", this.左揃えToolStripMenuItem_Click);
            this.右揃えToolStripMenuItem = Item("右揃えToolStripMenuItem", "右揃え", this.左揃えToolStripMenuItem_Click);
            this.toolStripMenuItem5 = new ToolStripSeparator();
            this.均等揃えToolStripMenuItem1 = Item("均等揃えToolStripMenuItem1", "均等揃え", this.左揃えToolStripMenuItem_Click);
            this.水平方向位置揃えToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.左揃えToolStripMenuItem, this.中央揃えToolStripMenuItem, this.右揃えToolStripMenuItem, this.toolStripMenuItem5, this.均等揃えToolStripMenuItem1 });
            this.垂直方向位置揃えToolStripMenuItem = Item("垂直方向位置揃えToolStripMenuItem", "垂直方向位置揃え", null);
            this.上揃えToolStripMenuItem = Item("上揃えToolStripMenuItem", "上揃え", this.左揃えToolStripMenuItem_Click);
            this.中央揃えToolStripMenuItem1 = Item("中央揃えToolStripMenuItem1", "中央揃え", this.左揃えToolStripMenuItem_Click);
            this.下揃えToolStripMenuItem = Item("下揃えToolStripMenuItem", "下揃え", this.左揃えToolStripMenuItem_Click);
            this.toolStripMenuItem4 = new ToolStripSeparator();
            this.均等揃えToolStripMenuItem = Item("均等揃えToolStripMenuItem", "均等揃え", this.左揃えToolStripMenuItem_Click);
            this.垂直方向位置揃えToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.上揃えToolStripMenuItem, this.中央揃えToolStripMenuItem1, this.下揃えToolStripMenuItem, this.toolStripMenuItem4, this.均等揃えToolStripMenuItem });
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.命令の削除ToolStripMenuItem, this.toolStripMenuItem1, this.矢印を消すToolStripMenuItem, this.toolStripMenuItem2, this.コピーToolStripMenuItem, this.貼り付けToolStripMenuItem, this.toolStripMenuItem3, this.水平方向位置揃えToolStripMenuItem, this.垂直方向位置揃えToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            //
            // contextMenuStrip2
            //
            this.削除するToolStripMenuItem = Item("削除するToolStripMenuItem", "削除する", this.sendButton_Click);
            this.contextMenuStrip2.Items.Add(this.削除するToolStripMenuItem);
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            //
            // saveFileDialog1, openFileDialog1, timers
            //
            this.saveFileDialog1.Filter = "ネットワークファイル (*.sfnet)|*.sfnet";
            this.openFileDialog1.Filter = "ネットワークファイル (*.sfnet)|*.sfnet";
            this.USBRecieveTimer.Interval = 200;
            this.USBRecieveTimer.Tick += new System.EventHandler(this.timer1_Tick);
            this.signalspantimer.Interval = 60000;
            this.signalspantimer.Tick += new System.EventHandler(this.signalspantimer_Tick);
            //
            // Command_Panel（左列：IP欄・命令パレット・パラメータ欄）
            //
            Ctl(this.Command_Panel, null, "Command_Panel", 0, 24, 170, 696, null).BackColor = Color.FromArgb(220, 228, 240);
            this.Command_Panel.Controls.AddRange(new Control[] { this.IPpanel1, this.Comm_panel1, this.Comm_panel2, this.Comm_panel3 });
            //
            // IPpanel1
            //
            Ctl(this.IPpanel1, null, "IPpanel1", 3, 3, 164, 228, null).BorderStyle = BorderStyle.FixedSingle;
            this.label18 = Ctl(new Label(), this.IPpanel1, "label18", 3, 3, 150, 18, "自分のIPアドレス");
            this.IPLabel = Ctl(new Label(), this.IPpanel1, "IPLabel", 3, 20, 150, 18, "");
            this.label19 = Ctl(new Label(), this.IPpanel1, "label19", 3, 36, 158, 34, "");
            this.IPAddTextbox1 = Ctl(new TextBox(), this.IPpanel1, "IPAddTextbox1", 3, 70, 32, 19, "");
            this.label13 = Ctl(new Label(), this.IPpanel1, "label13", 35, 74, 8, 18, ".");
            this.IPAddTextbox2 = Ctl(new TextBox(), this.IPpanel1, "IPAddTextbox2", 43, 70, 32, 19, "");
            this.label14 = Ctl(new Label(), this.IPpanel1, "label14", 75, 74, 8, 18, ".");
            this.IPAddTextbox3 = Ctl(new TextBox(), this.IPpanel1, "IPAddTextbox3", 83, 70, 32, 19, "");
            this.label15 = Ctl(new Label(), this.IPpanel1, "label15", 115, 74, 8, 18, ".");
            this.IPAddTextbox4 = Ctl(new TextBox(), this.IPpanel1, "IPAddTextbox4", 123, 70, 32, 19, "");
            foreach (TextBox t in new TextBox[] { this.IPAddTextbox1, this.IPAddTextbox2, this.IPAddTextbox3, this.IPAddTextbox4 })
            {
                t.MaxLength = 3;
                t.KeyPress += new KeyPressEventHandler(this.IPAddTextbox1_KeyPress);
            }
            this.label16 = Ctl(new Label(), this.IPpanel1, "label16", 3, 100, 150, 18, "名前");
            this.NameTextBox = Ctl(new TextBox(), this.IPpanel1, "NameTextBox", 3, 118, 155, 19, "");
            this.label21 = Ctl(new Label(), this.IPpanel1, "label21", 3, 145, 150, 18, "起動時刻");
            this.label27 = Ctl(new Label(), this.IPpanel1, "label27", 3, 164, 150, 18, "");
            //
            // Comm_panel1（プログラム命令） Comm_panel2（送信プログラム命令） Comm_panel3（受信プログラム命令）
            //
            Ctl(this.Comm_panel1, null, "Comm_panel1", 7, 235, 156, 196, null).BorderStyle = BorderStyle.FixedSingle;
            Ctl(this.Comm_panel2, null, "Comm_panel2", 7, 235, 156, 196, null).BorderStyle = BorderStyle.FixedSingle;
            Ctl(this.Comm_panel3, null, "Comm_panel3", 7, 235, 156, 196, null).BorderStyle = BorderStyle.FixedSingle;
            this.Comm_panel2.Visible = false;
            this.Comm_panel3.Visible = false;
            this.DragImage80 = Palette(this.Comm_panel1, "DragImage80", "start", 3, 5);
            this.DragImage81 = Palette(this.Comm_panel1, "DragImage81", "end", 72, 5);
            this.DragImage82 = Palette(this.Comm_panel1, "DragImage82", "server", 3, 45);
            this.DragImage85 = Palette(this.Comm_panel1, "DragImage85", "m_message", 3, 45);
            this.DragImage86 = Palette(this.Comm_panel1, "DragImage86", "m_message", 72, 45);
            this.DragImage83 = Palette(this.Comm_panel1, "DragImage83", "wait", 3, 85);
            this.DragImage84 = Palette(this.Comm_panel1, "DragImage84", "if", 72, 85);
            this.DragImage60 = Palette(this.Comm_panel2, "DragImage60", "start", 3, 5);
            this.DragImage61 = Palette(this.Comm_panel2, "DragImage61", "end", 72, 5);
            this.DragImage62 = Palette(this.Comm_panel2, "DragImage62", "m_message", 3, 44);
            this.DragImage63 = Palette(this.Comm_panel2, "DragImage63", "m_message", 3, 44);
            this.DragImage64 = Palette(this.Comm_panel2, "DragImage64", "m_pass", 72, 44);
            this.DragImage65 = Palette(this.Comm_panel2, "DragImage65", "loop", 3, 84);
            this.DragImage66 = Palette(this.Comm_panel2, "DragImage66", "m_font", 72, 84);
            this.DragImage67 = Palette(this.Comm_panel2, "DragImage67", "wait", 3, 124);
            this.DragImage69 = Palette(this.Comm_panel2, "DragImage69", "if", 72, 124);
            this.DragImage90 = Palette(this.Comm_panel3, "DragImage90", "start", 3, 5);
            this.DragImage91 = Palette(this.Comm_panel3, "DragImage91", "end", 72, 5);
            this.DragImage92 = Palette(this.Comm_panel3, "DragImage92", "m_message", 3, 44);
            this.DragImage94 = Palette(this.Comm_panel3, "DragImage94", "m_pass", 72, 44);
            this.DragImage95 = Palette(this.Comm_panel3, "DragImage95", "sound", 3, 84);
            this.DragImage96 = Palette(this.Comm_panel3, "DragImage96", "m_font", 72, 84);
            this.DragImage97 = Palette(this.Comm_panel3, "DragImage97", "wait", 3, 124);
            this.DragImage99 = Palette(this.Comm_panel3, "DragImage99", "if", 72, 124);
            this.recieve_btn = Ctl(new Button(), this.Comm_panel3, "recieve_btn", 3, 164, 66, 25, "受信登録");
            this.recieve_btn.Click += new System.EventHandler(this.recieve_btn_Click);
            this.label23 = Ctl(new Label(), this.Comm_panel3, "label23", 72, 159, 80, 18, "登録時刻");
            this.label22 = Ctl(new Label(), this.Comm_panel3, "label22", 72, 177, 80, 18, "");
            //
            // panel11（本体の状態）
            //
            Ctl(this.panel11, null, "panel11", 179, 28, 300, 48, null).BorderStyle = BorderStyle.FixedSingle;
            this.label4 = Ctl(new Label(), this.panel11, "label4", 3, 5, 40, 18, "本体：");
            this.label1 = Ctl(new Label(), this.panel11, "label1", 45, 5, 200, 18, "接続されていません");
            this.label5 = Ctl(new Label(), this.panel11, "label5", 3, 26, 35, 18, "温度");
            this.label7 = Ctl(new Label(), this.panel11, "label7", 40, 26, 45, 18, "0");
            this.label6 = Ctl(new Label(), this.panel11, "label6", 90, 26, 45, 18, "明るさ");
            this.label2 = Ctl(new Label(), this.panel11, "label2", 137, 26, 40, 18, "0");
            this.label12 = Ctl(new Label(), this.panel11, "label12", 185, 26, 40, 18, "信号");
            this.label17 = Ctl(new Label(), this.panel11, "label17", 230, 26, 40, 18, "OFF");
            //
            // Program_tab（中央：プログラム作成エリア）
            //
            Ctl(this.Program_tab, null, "Program_tab", 172, 80, 520, 640, null).Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.Program_tab.Controls.AddRange(new Control[] { this.tabPage1, this.tabPage2 });
            this.Program_tab.SelectedIndexChanged += new System.EventHandler(this.Program_tab_SelectedIndexChanged);
            this.Program_tab.Selecting += new TabControlCancelEventHandler(this.Program_tab_Selecting);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Text = "送信プログラム";
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Text = "受信プログラム";
            foreach (PictureBox d in new PictureBox[] { this.DropPanel, this.DropPanel_Recieve })
            {
                d.SetBounds(0, 0, 510, 1500);
                d.DragEnter += new DragEventHandler(this.DropPanel_DragEnter);
                d.DragDrop += new DragEventHandler(this.DropPanel_DragDrop);
                d.Paint += new PaintEventHandler(this.DropPanel_Paint);
                d.MouseDown += new MouseEventHandler(this.DropPanel_MouseDown);
                d.MouseMove += new MouseEventHandler(this.DropPanel_MouseMove);
                d.MouseUp += new MouseEventHandler(this.DropPanel_MouseUp);
            }
            this.DropPanel.Name = "DropPanel";
            this.DropPanel_Recieve.Name = "DropPanel_Recieve";
            this.panel1.Name = "panel1";
            this.panel4.Name = "panel4";
            this.panel1.Dock = this.panel4.Dock = DockStyle.Fill;
            this.panel1.AutoScroll = this.panel4.AutoScroll = true;
            this.panel1.Controls.Add(this.DropPanel);
            this.panel4.Controls.Add(this.DropPanel_Recieve);
            this.tabPage1.Controls.Add(this.panel1);
            this.tabPage2.Controls.Add(this.panel4);
            //
            // panel2（右列：ログ・送信エリア）
            //
            Ctl(this.panel2, null, "panel2", 696, 28, 320, 692, null).Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            Ctl(this.stamppanel, this.panel2, "stamppanel", 10, 300, 166, 324, null).BorderStyle = BorderStyle.FixedSingle;
            this.stamppanel.Visible = false;
            this.stamppictureBox = Ctl(new PictureBox(), this.panel2, "stamppictureBox", 190, 645, 42, 42, null);
            this.picturebtn = Ctl(new PictureBox(), this.panel2, "picturebtn", 140, 645, 42, 42, null);
            this.stamppictureBox.Image = Img("illust/0.png");
            this.picturebtn.Image = Img("Sample/0.jpg");
            this.stamppictureBox.SizeMode = this.picturebtn.SizeMode = PictureBoxSizeMode.Zoom;
            this.stamppictureBox.Anchor = this.picturebtn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.stamppictureBox.Click += new System.EventHandler(this.stamppictureBox_Click);
            this.picturebtn.Click += new System.EventHandler(this.sendButton_Click);
            Ctl(this.SendPanel, this.panel2, "SendPanel", 0, 602, 320, 90, null).Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.sendTextBox = Ctl(new TextBox(), this.SendPanel, "sendTextBox", 3, 8, 312, 19, "");
            this.sendTextBox.KeyDown += new KeyEventHandler(this.sendTextBox_KeyDown);
            this.Sendbutton = Ctl(new Button(), this.SendPanel, "Sendbutton", 240, 40, 75, 45, "送信");
            this.Sendbutton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Sendbutton.Click += new System.EventHandler(this.sendButton_Click);
            Ctl(this.logMessageBox, this.panel2, "logMessageBox", 0, 0, 320, 527, null).AutoScroll = true;
            this.logMessageBox.BackColor = Color.FromArgb(255, 224, 192);
            this.MessagepictureBox = Ctl(new PictureBox(), this.logMessageBox, "MessagepictureBox", 0, 0, 302, 3000, null);
            this.MessagepictureBox.MouseDown += new MouseEventHandler(this.MessagepictureBox_MouseDown);
            this.logTextBox = Ctl(new TextBox(), this.panel2, "logTextBox", 0, 0, 320, 602, "");
            this.logTextBox.Multiline = true;
            this.logTextBox.ReadOnly = true;
            this.logTextBox.ScrollBars = ScrollBars.Vertical;
            this.DammypictureBox = Ctl(new PictureBox(), this.panel2, "DammypictureBox", 0, 0, 10, 100, null);
            this.DammypictureBox.Visible = false;
            //
            // stamppanel
            //
            this.pictureBox2 = Ctl(new PictureBox(), this.stamppanel, "pictureBox2", 0, 0, 166, 18, null);
            this.pictureBox2.BackColor = Color.SteelBlue;
            this.pictureBox2.MouseDown += new MouseEventHandler(this.pictureBox2_MouseDown);
            this.pictureBox2.MouseMove += new MouseEventHandler(this.pictureBox2_MouseMove);
            this.label26 = Ctl(new Label(), this.stamppanel, "label26", 3, 21, 160, 18, "スタンプを選んで下さい");
            Ctl(this.charaImagepanel, this.stamppanel, "charaImagepanel", 5, 40, 155, 208, null);
            this.label25 = Ctl(new Label(), this.stamppanel, "label25", 5, 262, 55, 18, "選択中：");
            this.choiceImage = Ctl(new PictureBox(), this.stamppanel, "choiceImage", 62, 250, 40, 40, null);
            this.choiceImage.SizeMode = PictureBoxSizeMode.Zoom;
            this.OKbtn_Stamp = Ctl(new Button(), this.stamppanel, "OKbtn_Stamp", 5, 295, 75, 23, "送信");
            this.OKbtn_Stamp.Click += new System.EventHandler(this.sendButton_Click);
            this.Cancelbtn = Ctl(new Button(), this.stamppanel, "Cancelbtn", 85, 295, 75, 23, "閉じる");
            this.Cancelbtn.Click += new System.EventHandler(this.Cancelbtn_Click);
            //
            // setupPanel（設定）
            //
            Ctl(this.setupPanel, null, "setupPanel", 300, 150, 300, 222, null).BorderStyle = BorderStyle.FixedSingle;
            this.setupPanel.Visible = false;
            this.label24 = Ctl(new Label(), this.setupPanel, "label24", 5, 5, 200, 18, "設定");
            Ctl(this.tabControl2, this.setupPanel, "tabControl2", 5, 24, 288, 160, null).Controls.AddRange(new Control[] { this.tabPage6, this.tabPage3 });
            this.tabPage6.Name = "tabPage6";
            this.tabPage6.Text = "通信";
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.Text = "定期信号";
            Ctl(this.groupBox1, this.tabPage6, "groupBox1", 5, 5, 268, 55, "ポート番号");
            this.textBox5 = Ctl(new TextBox(), this.groupBox1, "textBox5", 10, 22, 80, 19, "2345");
            this.signalcheckBox = Ctl(new CheckBox(), this.tabPage3, "signalcheckBox", 5, 5, 250, 18, "定期信号を送信する");
            this.signalcheckBox.Click += new System.EventHandler(this.signalcheckBox_Click);
            this.label28 = Ctl(new Label(), this.tabPage3, "label28", 5, 30, 270, 18, "");
            this.label29 = Ctl(new Label(), this.tabPage3, "label29", 5, 48, 270, 18, "行って下さい。");
            this.label30 = Ctl(new Label(), this.tabPage3, "label30", 5, 70, 80, 18, "送信間隔：");
            this.label31 = Ctl(new Label(), this.tabPage3, "label31", 90, 70, 80, 18, "60秒");
            this.button1 = Ctl(new Button(), this.setupPanel, "button1", 218, 190, 75, 25, "OK");
            this.button1.Click += new System.EventHandler(this.Portbtn_Click);
            //
            // panel10（内部データ表示：非表示）
            //
            Ctl(this.panel10, null, "panel10", 172, 400, 520, 300, null).Visible = false;
            this.label3 = Ctl(new Label(), this.panel10, "label3", 3, 3, 100, 18, "共有リスト");
            this.textBox1 = Ctl(new TextBox(), this.panel10, "textBox1", 3, 18, 100, 240, "");
            this.label9 = Ctl(new Label(), this.panel10, "label9", 106, 3, 100, 18, "送信データ");
            this.textBox2 = Ctl(new TextBox(), this.panel10, "textBox2", 106, 18, 100, 240, "");
            this.label10 = Ctl(new Label(), this.panel10, "label10", 209, 3, 100, 18, "アドレス");
            this.textBox4 = Ctl(new TextBox(), this.panel10, "textBox4", 209, 18, 100, 240, "");
            this.label20 = Ctl(new Label(), this.panel10, "label20", 312, 3, 100, 18, "受信データ");
            this.textBox6 = Ctl(new TextBox(), this.panel10, "textBox6", 312, 18, 100, 240, "");
            this.label8 = Ctl(new Label(), this.panel10, "label8", 415, 3, 100, 18, "本体データ");
            this.textBox3 = Ctl(new TextBox(), this.panel10, "textBox3", 415, 18, 100, 240, "");
            foreach (TextBox t in new TextBox[] { this.textBox1, this.textBox2, this.textBox3, this.textBox4, this.textBox6 })
            {
                t.Multiline = true;
                t.ScrollBars = ScrollBars.Vertical;
            }
            this.label11 = Ctl(new Label(), this.panel10, "label11", 3, 265, 100, 18, "");
            this.progressBar1 = Ctl(new ProgressBar(), this.panel10, "progressBar1", 106, 265, 306, 20, null);
            //
            // NetClient
            //
            this.ClientSize = new Size(1016, 720);
            this.Controls.AddRange(new Control[] { this.setupPanel, this.panel10, this.panel11, this.Command_Panel, this.Program_tab, this.panel2, this.menuStrip1 });
            this.MainMenuStrip = this.menuStrip1;
            this.AutoScroll = true;
            this.KeyPreview = true;
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "NetClient";
            this.Text = Form_Title;
            this.Load += new System.EventHandler(this.Fro_Load);
            this.Shown += new System.EventHandler(this.Fro_Shown);
            this.FormClosing += new FormClosingEventHandler(this.Fro_FormClosing);
            this.FormClosed += new FormClosedEventHandler(this.NetClient_FormClosed);
            this.KeyPress += new KeyPressEventHandler(this.NetClient_KeyPress);
            this.setupPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.Program_tab.ResumeLayout(false);
            this.Command_Panel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        // デザイナー用の小さな補助（名前・位置・大きさ・文字・親をまとめて設定する）
        private static T Ctl<T>(T c, Control parent, string name, int x, int y, int w, int h, string text) where T : Control
        {
            c.Name = name;
            c.SetBounds(x, y, w, h);
            if (text != null) { c.Text = text; }
            if (parent != null) { parent.Controls.Add(c); }
            return c;
        }

        private static ToolStripMenuItem Item(string name, string text, System.EventHandler click)
        {
            ToolStripMenuItem m = new ToolStripMenuItem(text) { Name = name };
            if (click != null) { m.Click += click; }
            return m;
        }

        private static Image Img(string file)
        {
            string path = Application.StartupPath + "/Img/" + file;
            return System.IO.File.Exists(path) ? new Bitmap(path) : null;
        }

        private PictureBox Palette(Panel parent, string name, string icon, int x, int y)
        {
            PictureBox p = Ctl(new PictureBox(), parent, name, x, y, 65, 35, null);
            p.Image = Img("Icon/Fro/ZU/Color/" + icon + ".gif");
            p.SizeMode = PictureBoxSizeMode.Zoom;
            p.MouseDown += new MouseEventHandler(this.DragImage0_MouseDown);
            p.GiveFeedback += new GiveFeedbackEventHandler(this.DragImage0_GiveFeedback);
            return p;
        }
    }
}
