/*
 * Holds the main editing window: palette images are dragged as bitmaps onto a drawing panel, and
 * incoming data arrives through a socket listener. Loading sizes the panel's drawing bitmap and
 * fills two sets of address boxes from the first IPv4 address of the host. Showing the window
 * sizes it to the screen, picks a palette layout from peopleCount and sets client_mode, then
 * starts listening on MYPORT. It then reads log.ini and display.ini, and display.ini's keys depend
 * on that client_mode, so the order matters. Closing may ask about the unsaved diagram and the log
 * folder, and closed stops the listener, empties the log queues under a lock and shows the Menu
 * form again.
 */
namespace MILANOR
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    public partial class NetServer : System.Windows.Forms.Form
    {
        /// <summary>
        /// Fixed 10-point font built once with the form; it is kept in a field so it is created
        /// only once.
        /// </summary>
        System.Drawing.Font objFont = new Font("ＭＳ Ｐゴシック", 10);
        /// <summary>
        /// Sizes Drop_Image, DropFont_Image and the second dimension of Com_Info, so it caps how
        /// many commands one routine can hold.
        /// </summary>
        const int Max_Command_No = 40;
        int Max_RepeatCount = 3;
        /// <summary>
        /// First dimension of Com_Info, so 5 routines of 40 commands give 200 Command_Info slots in
        /// all.
        /// </summary>
        const int Max_Routine = 5;
        int Access_Image_No = 0;
        int Access_Routine = 0;
        /// <summary>
        /// -1 means no component is chosen for deletion; Fro_Shown puts it back to -1 each time the
        /// form is shown.
        /// </summary>
        int Delete_Compornent_No = -1;

        public int client_mode;

        private bool isDraggable = false;

        private bool isLineStart = false;
        private bool isLineStart2 = false;
        private bool isLineEnd = false;
        /// <summary>タンケイ始</summary>
        private bool tankei_isLineStart = false;
        /// <summary>タンケイ終</summary>
        private bool tankei_isLineEnd = false;

        /// <summary>
        /// Drawing surface for the bitmap that Fro_Load puts in DropPanel.Image, so anything drawn
        /// through it lands in that bitmap and not straight on the screen.
        /// </summary>
        private System.Drawing.Graphics grfx;
        private System.Drawing.Pen blackPen = new Pen(Color.Black, 3);
        private System.Drawing.Point Dragpoint = new Point();
        /// <summary>
        /// Filled by DragImage0_MouseDown with the name of the pressed palette image minus its
        /// first nine characters.
        /// </summary>
        private string Drag_No = "";
        private string Form_Title = "SF-18 ネットワークプログラミングソフト :";
        private string Total_FileName = "";

        /// <summary>
        /// Four empty entries to start; the array length is fixed at four.
        /// </summary>
        public string[] SubTitle = new string[] { "", "", "", "" };

        private System.Windows.Forms.ComboBox Command_Kind_Combo;
        private System.Windows.Forms.Button OK_Button;
        private string _peopleCount;

        /// <summary>動作しているか？</summary>
        private bool Jikko_Flag = false;
        /// <summary>ログファイル保存先1</summary>
        private string log_path_St = "";
        /// <summary> 保存または通信実行したリスト</summary>
        List<string> Undo_List = new List<string>();
        /// <summary> 一度保存後、やり直しのリスト</summary>
        List<string> Repair_List = new List<string>();
        /// <summary>サブルーチンリスト</summary>
        List<string> SubRoutineList = new List<string>();

        /// <summary>送信したプログラムを管理するリスト用</summary>
        List<string> Jikko_Address_List = new List<string>();
        List<String> Save_List = new List<string>();

        List<string> Copy_List = new List<string>();
        int Copy_SubRoutine_No = 0;
        int startX = 0, startY = 0, endX = 0, endY = 0;
        int sX = 0, eX = 0, sY = 0, eY = 0;
        /// <summary>タンケイ始</summary>
        int tankei_startX = 0, tankei_startY = 0, tankei_endX = 0, tankei_endY = 0;

        List<string> Command_List = new List<string>();

        int graphic_width = 100;
        int graphic_height = 50;

        List<string> Click_No = new List<string>();

        private string[] P_data;
        private int P_dataCount = 0;
        /// <summary>
        /// One slot per possible command; the array is created empty and only holds the size.
        /// </summary>
        private System.Windows.Forms.PictureBox[] Drop_Image = new System.Windows.Forms.PictureBox[Max_Command_No];
        private System.Windows.Forms.PictureBox DragImage71;
        private System.Windows.Forms.PictureBox DragImage74;
        private System.Windows.Forms.PictureBox DragImage72;
        private System.Windows.Forms.PictureBox DragImage70;
        private System.Windows.Forms.PictureBox Command_Panel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem ファイル読み込みtoolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ファイルへ保存toolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem プログラム全削除ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem ヘルプToolStripMenuItem;
        private System.Windows.Forms.Panel panel11;
        private System.Windows.Forms.PictureBox DropPanel;
        private System.Windows.Forms.PictureBox[] DropFont_Image = new System.Windows.Forms.PictureBox[Max_Command_No];
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBox3;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel SendPanel;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.TextBox textBox4;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// Indexed as [routine, command], so the first index runs 0 to 4 and the second 0 to 39.
        /// </summary>
        private NetServer.Command_Info[,] Com_Info = new Command_Info[Max_Routine, Max_Command_No];
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem 命令の削除ToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 矢印を消すToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem コピーToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 貼り付けToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem 水平方向位置揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 左揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 中央揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 右揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem5;
        private System.Windows.Forms.ToolStripMenuItem 均等揃えToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 垂直方向位置揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 上揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 中央揃えToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem 下揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem4;
        private System.Windows.Forms.ToolStripMenuItem 均等揃えToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem6;
        private System.Windows.Forms.ToolStripMenuItem 保存ファイルの読み込みToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 編集toolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem7;
        private System.Windows.Forms.ToolStripMenuItem 元に戻すToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem やり直すToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem セットtoolStripMenuItem8;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.TextBox logTextBox;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.ToolStripMenuItem デモ１ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem デモ２ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem デモ３ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem デモ４ToolStripMenuItem;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox DragImage73;
        private System.Windows.Forms.PictureBox DragImage51;
        private System.Windows.Forms.PictureBox DragImage54;
        private System.Windows.Forms.PictureBox DragImage52;
        private System.Windows.Forms.PictureBox DragImage50;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.TextBox Bantextbox;
        private System.Windows.Forms.Panel setupPanel;
        /// <summary>
        /// The Para_ and IP_ control arrays below are allocated with fixed lengths and hold no
        /// controls until something assigns them.
        /// </summary>
        private System.Windows.Forms.Label[] Para_Label = new System.Windows.Forms.Label[2];
        private System.Windows.Forms.TextBox[] Para_Edit = new System.Windows.Forms.TextBox[1];
        private System.Windows.Forms.Button[] Para_Button = new System.Windows.Forms.Button[1];
        private System.Windows.Forms.Button Portbtn;
        private System.Windows.Forms.TextBox textBox5;
        private System.Windows.Forms.ToolStripMenuItem 設定toolStripMenuItem;
        private System.Windows.Forms.PictureBox DragImage76;
        private System.Windows.Forms.PictureBox DragImage75;
        private System.Windows.Forms.PictureBox DragImage77;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TextBox NametextBox;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderIP;
        private System.Windows.Forms.ComboBox[] Para_ClockCombo = new System.Windows.Forms.ComboBox[2];
        private System.Windows.Forms.TextBox[] IP_Edit = new System.Windows.Forms.TextBox[4];
        private System.Windows.Forms.Label[] IP_Label = new System.Windows.Forms.Label[3];
        private System.Windows.Forms.TextBox IPAddTextbox8;
        private System.Windows.Forms.TextBox IPAddTextbox7;
        private System.Windows.Forms.TextBox IPAddTextbox6;
        private System.Windows.Forms.TextBox IPAddTextbox5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.ListView[] IP_List = new System.Windows.Forms.ListView[1];
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button[] IP_ListButton = new System.Windows.Forms.Button[2];
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Panel messagePanel;
        private System.Windows.Forms.ToolStripMenuItem メッセージ送信ToolStripMenuItem;
        private System.Windows.Forms.PictureBox DragImage53;
        private System.Windows.Forms.ToolStripMenuItem レポート作成ToolStripMenuItem;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Button LogSave_btn;
        private System.Windows.Forms.CheckBox enc_checkBox;
        private System.Windows.Forms.Button LogClear_btn;
        private System.Windows.Forms.TextBox logTextBox_enc;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label Statuslabel;
        private System.Windows.Forms.Panel panel4;

        private string TeacherLog_folderpath = "";
        private string Teacher_IP = "";

        private int display_if_item_count = 0;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.TextBox IPAddTextbox13;
        private System.Windows.Forms.TextBox IPAddTextbox12;
        private System.Windows.Forms.TextBox IPAddTextbox11;
        private System.Windows.Forms.TextBox IPAddTextbox10;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.RadioButton radioButton2;
        private System.Windows.Forms.RadioButton radioButton1;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.TextBox textBox7;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.ToolStripMenuItem ログの読み込みToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 表示ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem アクティビティ図ToolStripMenuItem;
        private System.Windows.Forms.PictureBox DammypictureBox;
        private System.Windows.Forms.TabPage tabPage4;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label label32;
        private bool BackFlowBool = false;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.TextBox logpathtextBox;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.TabPage tabPage5;
        private System.Windows.Forms.CheckBox servercheckBox;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.Label label33;
        private System.Windows.Forms.Label label34;
        private System.Windows.Forms.CheckBox signalcheckBox;
        private System.Windows.Forms.Timer signalspantimer;
        private System.Windows.Forms.Button logbtn;
        private System.Windows.Forms.TabControl tabControl2;
        private System.Windows.Forms.TabPage tabPage6;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.ToolStripMenuItem 上書き保存ToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem 名前を付けて保存ToolStripMenuItem;
        private System.Windows.Forms.TabPage tabPage7;
        private System.Windows.Forms.TextBox RegisttextBox;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.Label label23;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.ListView listView_kinsi;
        private System.Windows.Forms.ColumnHeader columnKinsiword;
        private System.Windows.Forms.ColumnHeader columnkinsiitti;
        private System.Windows.Forms.CheckBox checkBox_kinsiMatch;
        private System.Windows.Forms.CheckBox checkBox_torokuMatch;
        private System.Windows.Forms.ListView listView_toroku;
        private System.Windows.Forms.ColumnHeader columnTorokuword;
        private System.Windows.Forms.ColumnHeader columnTorokuitti;

        /// <summary>ポート番号</summary>
        private int MYPORT = 2345;
        private List<string> Log_List_CSV = new List<string>();
        private List<string> Log_List_CSV_enc = new List<string>();

        private string picture_IP = "";
        private string savefilepath = "";
        private string savelogSt = "";
        private bool picturemode = false;

        private List<String> Log_process = new List<String>();
        /// <summary>
        /// Created with the form; Fro_Shown attaches server_ReceivedData before listening, and
        /// NetServer_FormClosed closes it.
        /// </summary>
        private UDPSocketClient server = new UDPSocketClient();
        private bool thread_bool = false;
        /// <summary>
        /// Emptied together with Log_process inside lock (Log_process), so code that changes either
        /// list from another thread must take the same lock.
        /// </summary>
        private List<String> Log_Pool = new List<String>();

        /// <summary>
        /// ログデータのヘッダー
        /// 日付、時間、送信元IP、サーバーIP、送信先IP、内容
        /// </summary>
        private string log_Head = "日付,時間,送信元IP,サーバーIP,送信先IP,内容";

        /// <summary>サーバーPCであるかどうか</summary>
        private bool server_Flag = false;

        private DateTime Last_Time = DateTime.Now;

        /// <summary>クライアントAのIP</summary>
        private string ClientA_IP = "";
        /// <summary>クライアントBのIP</summary>
        private string ClientB_IP = "";
        /// <summary>サーバーのIP</summary>
        private string Server_IP = "";

        private string MessageSt = "";

        private string HostPassSt = "";
        private string MessagePassSt = "";
        private System.Windows.Forms.Panel panel10;
        private int PictureDataSize = 0;
        /// <summary>
        /// Reset to 0 with the two queues when the form closes, so it stays in step with the
        /// emptied Log_process.
        /// </summary>
        private int Log_process_Count = 0;
        private System.ComponentModel.IContainer components = null;
        bool canceled = false;

        /// <summary>
        /// The designer call must come first, because every handler below reads controls that exist
        /// only after it has run.
        /// </summary>
        public NetServer()
        {
            InitializeComponent();
        }
        #region 画面表示等の関数

        /// <summary>
        /// Form1_Load関数
        /// Form1のロード時の初期処理
        /// 自クラスのIPをローカルIPテキストボックスにセットされる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Fro_Load(object sender, System.EventArgs e)
        {
            // Any failure while making the bitmap or resolving the host name lands in the catch
            // below and shows the same error box, so the address boxes may then stay empty.
            try
            {
                // The bitmap is as wide as the primary screen's working area, so the panel can
                // later be widened to panel1's width without going past the drawing.
                this.DropPanel.Image = new Bitmap(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width, this.DropPanel.Height);

                this.grfx = Graphics.FromImage(this.DropPanel.Image);
                // Double buffering with user painting lets the form paint from a back buffer,
                // which keeps redraws of the dragged images from flickering.
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
                this.DropPanel.AllowDrop = true;
                this.Access_Routine = 0;

                //ローカルIPアドレスの取得
                System.Net.IPHostEntry my_ip = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());

                // Only the first IPv4 address is used; IPv6 entries are skipped, and the break
                // stops at the first match.
                foreach (System.Net.IPAddress my_add in my_ip.AddressList)
                {
                    if (my_add.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        label13.Text = my_add.ToString();
                        string[] strtemp = label13.Text.Split('.');
                        IPAddTextbox5.Text = strtemp[0];
                        IPAddTextbox6.Text = strtemp[1];
                        IPAddTextbox7.Text = strtemp[2];
                        IPAddTextbox8.Text = "";

                        IPAddTextbox10.Text = strtemp[0];
                        IPAddTextbox11.Text = strtemp[1];
                        IPAddTextbox12.Text = strtemp[2];
                        IPAddTextbox13.Text = "";

                        break;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("ファイルの読み込みに失敗しました。", "エラー", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Form1_Shown関数
        /// Form1が表示されたあとの処理
        /// 画面サイズ、表示モード、通信の開始、設定ファイルの読み込み
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Fro_Shown(object sender, System.EventArgs e)
        {
            // Each showing starts with no file name, no delete target and no clicked items.
            Total_FileName = "";
            Delete_Compornent_No = -1;
            Click_No.Clear();

            int width;

            // The window takes three quarters of the screen when the working area is wider than
            // 780 pixels, and the full width otherwise.
            if (System.Windows.Forms.Screen.GetWorkingArea(this).Width > 780)
            {
                // For a 1366-pixel work area, 1366 * 3 / 4 is 1024 in integer arithmetic, so the
                // width is 1024, and Left is 1366 / 8 = 170, which centres the window.
                width = (int)Math.Floor(System.Windows.Forms.Screen.GetWorkingArea(this).Width * 3 / 4 + 0.5);
                this.Left = (int)Math.Floor(System.Windows.Forms.Screen.GetWorkingArea(this).Width / 8 + 0.5);
            }
            else
            {
                width = System.Windows.Forms.Screen.GetWorkingArea(this).Width;
                this.Left = 0;
            }

            int height;

            // Same rule for height with a limit of 750: a 768-pixel work area gives 768 * 3 / 4 =
            // 576 and Top = 96, while 720 gives the full 720 at Top 0.
            if (System.Windows.Forms.Screen.GetWorkingArea(this).Height > 750)
            {
                height = (int)Math.Floor(System.Windows.Forms.Screen.GetWorkingArea(this).Height * 3 / 4 + 0.5);
                this.Top = (int)Math.Floor(System.Windows.Forms.Screen.GetWorkingArea(this).Height / 8 + 0.5);
            }
            else
            {
                height = System.Windows.Forms.Screen.GetWorkingArea(this).Height;
                this.Top = 0;
            }

            this.Width = width;
            this.Height = height;

            this.panel1.Focus();
            this.DropPanel.BackColor = Color.FromArgb(230, 230, 250);

            // peopleCount must be set by the caller before the form is shown. "3" picks the
            // message palette with client_mode 1, while "5" and "6" pick the program palette with
            // client_mode 0. Any other value, or null, runs neither layout and leaves client_mode
            // at its default of 0.
            if (peopleCount == "3")
            {
                //画面表示　メッセージ
                showMessage();
                this.client_mode = 1;
                メッセージ送信ToolStripMenuItem.Visible = true;
            }
            else if (peopleCount == "5")
            {
                //画面表示　プログラム構築
                showProgram();
                this.client_mode = 0;
                メッセージ送信ToolStripMenuItem.Visible = false;
            }
            else if (peopleCount == "6")
            {
                //画面表示　プログラム構築
                showProgram();
                this.client_mode = 0;
                メッセージ送信ToolStripMenuItem.Visible = false;
            }

            //イベントハンドラを追加
            server.ReceivedData += new UDPSocketClient.DataEventHandler(this.server_ReceivedData);
            // The handler is attached before listening starts, so data that arrives at once
            // already has a receiver; if Listen throws, the form stays open and only warns.
            try
            {
                //指定したポートで受信を開始
                server.Listen(MYPORT);
            }
            catch
            {
                MessageBox.Show("通信ポートが使用中です。多重起動になっていないか確認して下さい。（多重起動の場合通信できません）", "エラー", MessageBoxButtons.OK);
            }

            Log_Clear();
            // Makes the drop panel as wide as its container panel now that the window size is
            // fixed.
            DropPanel.Width = panel1.Width;
            //log.iniの読み込み
            try
            {
                // Read from the program's startup folder; a missing file is skipped quietly, and
                // only a read or parse failure shows the warning.
                String iniPath = Application.StartupPath + "/log.ini";

                if (System.IO.File.Exists(iniPath))
                {
                    string[] strText = System.IO.File.ReadAllLines(iniPath, Encoding.Default);
                    string umtemp = "";

                    foreach (string temp in strText)
                    {
                        // Each line goes through Delete_Blank and then Delete_Comment before it is
                        // matched.
                        umtemp = MyFunction.Delete_Blank(temp);
                        umtemp = MyFunction.Delete_Comment(umtemp);

                        // The key is found anywhere in the line, and Split keeps only the text
                        // between the first and second '='. If several lines match, the last one
                        // wins.
                        if ((umtemp.IndexOf("teacher=") != -1))
                        {
                            string[] sp = umtemp.Split('=');
                            Teacher_IP = sp[1];
                        }
                        if ((umtemp.IndexOf("shareAddress=") != -1))
                        {
                            string[] sp = umtemp.Split('=');
                            TeacherLog_folderpath = sp[1];

                            //フォルダが存在しなければ作る
                            if (TeacherLog_folderpath != "")
                            {
                                // An empty value creates no folder; a non-empty path is made on
                                // the spot if it does not exist yet.
                                if (!System.IO.Directory.Exists(TeacherLog_folderpath))
                                {
                                    System.IO.Directory.CreateDirectory(TeacherLog_folderpath);
                                }
                            }

                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show("設定ファイル(log.ini)が読み込みできませんでした。", "警告", MessageBoxButtons.OK);
            }

            //display.iniの読み込み
            try
            {
                // Read after the palette has been laid out, so the lines here can hide images that
                // showMessage or showProgram just made visible.
                String iniPath = Application.StartupPath + "/display.ini";
                if (System.IO.File.Exists(iniPath))
                {
                    string[] strText = System.IO.File.ReadAllLines(iniPath, Encoding.Default);
                    string umtemp = "";
                    string umtemp2 = "";
                    foreach (string temp in strText)
                    {
                        // The order here is the reverse of log.ini: Delete_Comment runs first and
                        // Delete_Blank second.
                        umtemp = MyFunction.Delete_Comment(temp);
                        umtemp2 = MyFunction.Delete_Blank(umtemp);

                        if ((umtemp2.IndexOf("=") != -1))
                        {
                            string[] sp2 = umtemp2.Split('=');
                            // Which keys count depends on client_mode, which was set above from
                            // peopleCount, so server_ keys are ignored in program mode and
                            // pro_server_if is ignored in message mode.
                            if (client_mode == 1)
                            {
                                // Only the exact value "n" hides an image; any other value leaves
                                // it as the layout set it.
                                if (sp2[0] == "server_pass" && sp2[1] == "n")
                                {
                                    DragImage53.Visible = false;
                                }
                                if (sp2[0] == "server_if" && sp2[1] == "n")
                                {
                                    DragImage54.Visible = false;
                                }
                                if (sp2[0] == "server_countif")
                                {
                                    // int.Parse throws on a value that is not a number, which
                                    // jumps to the catch, shows the warning and skips every later
                                    // line of the file.
                                    display_if_item_count = int.Parse(sp2[1]);
                                }
                            }
                            else
                            {
                                if (sp2[0] == "pro_server_if" && sp2[1] == "n")
                                {
                                    DragImage74.Visible = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("設定ファイル(display.ini)が読み込みできませんでした。", "警告", MessageBoxButtons.OK);
            }

        }
        /// <summary>
        /// peopleCount プロパティ
        /// </summary>
        public string peopleCount
        {
            // Plain backing field with no checks; until something assigns it the value is null and
            // no palette branch in Fro_Shown matches.
            get { return this._peopleCount; }
            set { this._peopleCount = value; }
        }

        /// <summary>
        /// Hides all eight 7x palette images and lays out 50 to 54 on a two-column grid at x 12 and
        /// 83, with rows at 237, 279 and 322. DragImage54 sits alone in the third row.
        /// </summary>
        private void showMessage()
        {
            DragImage70.Visible = false;
            DragImage71.Visible = false;
            DragImage72.Visible = false;
            DragImage73.Visible = false;
            DragImage74.Visible = false;
            DragImage75.Visible = false;
            DragImage76.Visible = false;
            DragImage77.Visible = false;

            DragImage50.Left = 12;
            DragImage50.Top = 237;
            DragImage50.Visible = true;

            DragImage51.Left = 83;
            DragImage51.Top = 237;
            DragImage51.Visible = true;

            DragImage52.Left = 12;
            DragImage52.Top = 279;
            DragImage52.Visible = true;

            DragImage53.Left = 83;
            DragImage53.Top = 279;
            DragImage53.Visible = true;

            DragImage54.Left = 12;
            DragImage54.Top = 322;
            DragImage54.Visible = true;

            this.tabControl1.Visible = true;
            logTextBox.Top = 223;
            // The log box runs from 223 down to 82 pixels above panel2's bottom; a 600-pixel
            // panel2 gives 600 - 223 - 82 = 295.
            logTextBox.Height = panel2.Height - logTextBox.Top - 82;
            // The second log box is given the same bounds as the first, so the two sit exactly on
            // top of each other.
            logTextBox_enc.Width = logTextBox.Width;
            logTextBox_enc.Height = logTextBox.Height;
            logTextBox_enc.Top = logTextBox.Top;
            logTextBox_enc.Left = logTextBox.Left;
            enc_checkBox.Top = 200;
            LogSave_btn.Top = 196;
            LogClear_btn.Top = 196;
            tabControl1.SelectedIndex = 0;
            // Message mode names the second and third tabs of tabControl1 and the second tab of
            // tabControl2; showProgram clears these same three titles.
            tabControl1.TabPages[1].Text = "禁止ワード";
            tabControl1.TabPages[2].Text = "登録ワード";
            tabControl2.TabPages[1].Text = "通信方式";

        }

        /// <summary>
        /// Hides the 5x images and lays out the 7x images on the same grid. peopleCount "5" puts
        /// DragImage72 at the left of the second row. Any other value puts DragImage77 there and
        /// DragImage76 beside it instead.
        /// </summary>
        private void showProgram()
        {
            DragImage50.Visible = false;
            DragImage51.Visible = false;
            DragImage52.Visible = false;
            DragImage53.Visible = false;
            DragImage54.Visible = false;

            DragImage70.Left = 12;
            DragImage70.Top = 237;
            DragImage70.Visible = true;

            DragImage71.Left = 83;
            DragImage71.Top = 237;
            DragImage71.Visible = true;

            if (this.peopleCount == "5")
            {
                DragImage72.Left = 12;
                DragImage72.Top = 279;
                DragImage72.Visible = true;
                DragImage77.Visible = false;
                DragImage76.Visible = false;
            }
            else
            {
                DragImage72.Visible = false;
                DragImage77.Left = 12;
                DragImage77.Top = 279;
                DragImage77.Visible = true;
                DragImage76.Left = 83;
                DragImage76.Top = 279;
                DragImage76.Visible = true;
            }

            // DragImage73 is hidden in both program layouts.
            DragImage73.Visible = false;

            DragImage74.Left = 12;
            DragImage74.Top = 322;
            DragImage74.Visible = true;

            // DragImage75 is moved to the slot DragImage76 uses and kept hidden, so it takes no
            // place on screen unless something shows it later.
            DragImage75.Left = 83;
            DragImage75.Top = 279;
            DragImage75.Visible = false;

            this.tabControl1.Visible = true;
            logTextBox.Top = 223;
            logTextBox.Height = panel2.Height - logTextBox.Top - 82;
            logTextBox_enc.Width = logTextBox.Width;
            logTextBox_enc.Height = logTextBox.Height;
            logTextBox_enc.Top = logTextBox.Top;
            logTextBox_enc.Left = logTextBox.Left;
            enc_checkBox.Top = 200;
            LogSave_btn.Top = 196;
            LogClear_btn.Top = 196;
            tabControl1.SelectedIndex = 0;
            tabControl1.TabPages[1].Text = "";
            tabControl1.TabPages[2].Text = "";
            tabControl2.TabPages[1].Text = "";

        }

        /// <summary>
        /// Form1_Closing関数
        /// Form1の終了時の処理
        /// 保存先ファイルと現在のファイルに相違があれば、終了時に確認を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Fro_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // The prompt appears only when the diagram has commands and they differ from the last
            // saved list. Answering No cancels the close, and the log-deletion question below is
            // then not asked.
            Create_Save_List();
            // Create_Save_List must run first, so that Save_List reflects the diagram as it is now
            // before it is compared.
            if (Get_Com_Count() > 0 && !Check_SaveFile(Save_List))
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                    "画面を閉じるとプログラムは消去されます。よろしいですか？",
                    "確認",
                    MessageBoxButtons.YesNo);

                if (result == DialogResult.No)
                {
                    // 「いいえ」の場合は、フォームを閉じない
                    e.Cancel = true;
                }
            }
            // The log folder is deleted only when the server check box is checked, the close goes
            // ahead, and the user answers Yes.
            if (servercheckBox.Checked && !e.Cancel)
            {
                System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(
                "ログファイルを消去しますか？。”Yes”の場合は通信ログの履歴がすべて消去されます。",
                "確認",
                MessageBoxButtons.YesNo);
                if (result == DialogResult.Yes)
                {
                    // The folder removed is the one typed in logpathtextBox, not the
                    // TeacherLog_folderpath read from log.ini.
                    MyFunction.DeleteFolder(logpathtextBox.Text);

                }
            }


        }

        /// <summary>
        /// Form1_FormClosed関数
        /// Form1閉じられた時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NetServer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The listener is closed before the queues are emptied, so no new data is received
            // while they are cleared.
            if (server != null) server.Close();
            // 待ち行列と保留中の受信も画面と共に消す。処理スレッド（LongTask）はこれを見て止まる
            lock (Log_process) { Log_process.Clear(); Log_Pool.Clear(); Log_process_Count = 0; }

            //メインメニューを再表示
            Menu dlg = new Menu();
            // A new Menu form is built each time this form closes and shown centred on the screen.
            dlg.StartPosition = FormStartPosition.CenterScreen;
            dlg.Visible = true;


        }

        #endregion

        #region ドラッグドロップ・グラフイックイメージ設定関数

        /// <summary>
        /// DragImage0_GiveFeedback関数
        /// ドラッグ中は既定のカーソルを使う
        /// </summary> 
        /// <param name="sender">PictureBox //グラフイックイメージのドラッグバーイメージ</param>
        /// <param name="e"></param>
        private void DragImage0_GiveFeedback(object sender,
        System.Windows.Forms.GiveFeedbackEventArgs e)
        {
            // Keeps the system drag cursors for every drag effect instead of drawing a custom one.
            e.UseDefaultCursors = true;
        }

        /// <summary>
        /// DragImage0_MouseDown関数
        /// マウスのボタンが押されたとき起動
        /// ドラッグ番号をセットし、グラフイックイメージのドラッグドロップを開始する
        /// </summary> 
        /// <param name="sender">PictureBox //グラフイックイメージのドラッグバーイメージ</param>
        /// <param name="e"></param>
        private void DragImage0_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Runs for any mouse button: "DragImage71" minus its first nine characters gives "71",
            // and a right click updates Drag_No even though no drag starts.
            Drag_No = ((System.Windows.Forms.PictureBox)sender).Name.Remove(0, 9);

            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                System.Windows.Forms.PictureBox picbox = (System.Windows.Forms.PictureBox)sender;
                Bitmap bmp = (Bitmap)((System.Windows.Forms.PictureBox)sender).Image;
                //画像をPictureBoxの「Image」プロパティから取得したものをIDataObjectとして
                //初期設定
                System.Windows.Forms.DataObject data = new System.Windows.Forms.DataObject(System.Windows.Forms.DataFormats.Bitmap, bmp);
                //PictureBoxをドラッグドロップを開始
                picbox.DoDragDrop(data, System.Windows.Forms.DragDropEffects.All);
            }
        }

        /// <summary>
        /// DropPanel_DragEnter関数
        /// PictureBoxにドラッグアンドドロップされたときに呼ばれる
        /// </summary> 
        /// <param name="sender">表示するパネル</param>
        /// <param name="e"></param>
        private void DropPanel_DragEnter(object sender, DragEventArgs e)
        {
            // Palette drags are accepted as a copy; any other drag must be a file list in which
            // every path exists.
            if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
                e.Effect = System.Windows.Forms.DragDropEffects.Copy;
            else
            {
                //ファイルが存在するか調べる
                string[] filePath = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);
                // A drag that carries neither a bitmap nor a file list is refused.
                if (filePath == null)
                {
                    e.Effect = System.Windows.Forms.DragDropEffects.None;
                    return;
                }
                foreach (string path in filePath)
                {
                    // One missing path refuses the whole drop, while an empty list skips the loop
                    // and is accepted.
                    if (!System.IO.File.Exists(path))
                    {
                        e.Effect = System.Windows.Forms.DragDropEffects.None;
                        return;
                    }
                }
                e.Effect = System.Windows.Forms.DragDropEffects.Copy;
            }
        }
        #endregion
    }
}
