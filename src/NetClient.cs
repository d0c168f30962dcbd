/*
 * Runs a Windows form that links a USB device, a flowchart-style drawing area and UDP messaging.
 * Device packets arrive through AuroraDevice events: each packet is turned into a four-digit hex
 * value and appended to textBox3. keisoku, driven by a timer tick, reads those buffered values
 * back into labels. While Jikko_Flag is set, the value "FFFF" ends the run and repaints the active
 * drawing surface. Fro_Load creates the off-screen bitmaps and Graphics objects and builds the
 * stamp palette. Fro_Shown then sizes the window, chooses a layout from peopleCount, starts
 * listening on MYPORT and applies display.ini, so peopleCount must be set before the form is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Net.NetworkInformation;
using System.Net;
using System.Net.Sockets;
using System.Timers;
using System.Globalization;
using System.Drawing.Drawing2D;
using System.Reflection;

namespace MILANOR
{
    public partial class NetClient : Form
    {
        /// <summary>
        /// Created and wired in the constructor; every device handler below reacts to its events.
        /// </summary>
        AuroraDevice device;
        /// <summary>
        /// Draws into DropPanel.Image, the bitmap made in Fro_Load, so nothing drawn through it
        /// shows until DropPanel.Refresh is called.
        /// </summary>
        Graphics grfx;
        /// <summary>
        /// Same role as grfx but for DropPanel_Recieve; the code uses it whenever Access_Routine is
        /// not 0.
        /// </summary>
        Graphics grfx_Recieve;
        int startX;
        int startY;
        int endX;
        int endY;
        Graphics m_grfx;           //各コマンドで使用するGraphicsオブジェクト
        Graphics m_grfx1;           //各コマンドで使用するGraphicsオブジェクト
        /// <summary>
        /// Set in Fro_Shown to 1 for the message layouts (peopleCount "2" and "3") and to 0 for the
        /// program layouts ("5", "6", "7"); it decides which display.ini keys apply and where
        /// panel11 goes.
        /// </summary>
        int client_mode;

        /// <summary>
        /// Second dimension of Com_Info, so command indexes must stay in 0..39.
        /// </summary>
        const int Max_Command_No = 40;   //技の最大数
        /// <summary>
        /// First dimension of Com_Info, so Access_Routine must stay in 0..4 when it indexes that
        /// array.
        /// </summary>
        const int Max_Routine = 5;   //サブルーチンの最大数
        const int Max_Font_Size = 20;
        const int Min_Font_Size = 8;
        private Font objFont = new System.Drawing.Font("ＭＳ Ｐゴシック", 10);
        private int Access_Image_No = 0;
        /// <summary>
        /// 0 selects DropPanel and grfx; any other value selects DropPanel_Recieve and grfx_Recieve
        /// in the receive and highlight code below.
        /// </summary>
        private int Access_Routine = 0;
        private int Delete_Compornent_No = -1;
        private bool isDraggable = false;
        private bool isLineStart = false;
        private bool isLineStart2 = false;
        private bool isLineEnd = false;
        private bool tankei_isLineStart = false;
        private bool tankei_isLineEnd = false;
        private Point Dragpoint;
        private string Drag_No = "";
        private Pen blackPen = new Pen(Color.Black, 3);
        private Pen FukidasiPen = new Pen(Color.Black, 1);
        private string Form_Title = "SF-18 ネットワークプログラミングソフト :";
        private string Total_FileName = "";
        public string[] SubTitle = new string[] { "", "", "", "" };
        /// <summary>
        /// Cleared again by device_DeviceArrived and by the "FFFF" value in device_DataRecieved.
        /// </summary>
        private bool Jikko_Flag = false;            //実行クリックでTrue->０既の画面
        private List<string> Undo_List = new List<string>();    //Undoリスト
        private List<string> Repair_List = new List<string>();    //Repairリスト
        /// <summary>
        /// Entries have the form "address,index": Draw_Com_Line_Jikko compares the part before the
        /// comma with a device value and uses the part after it as the Com_Info column.
        /// </summary>
        private List<string> Jikko_Address_List = new List<string>();    //実行アドレスリスト
        private List<string> Save_List = new List<string>();    //Saveリスト
        private List<string> Copy_List = new List<string>();    //コピーリスト
        /// <summary>
        /// graphic_width and graphic_height set the size of the red highlight rectangle in
        /// Draw_Com_Line_Jikko, which is 3 px larger than this size on each axis.
        /// </summary>
        private int graphic_width = 100;      //図形の横の大きさ
        private int graphic_height = 50;      //図形の縦の大きさ
        private List<string> Click_No = new List<string>();      //選択した画像番号順を保持
        PictureBox[] Drop_Image = new PictureBox[80];
        /// <summary>
        /// Indexed [Access_Routine, command index]; Draw_Com_Line_Jikko reads x and y from it to
        /// place the highlight rectangle.
        /// </summary>
        Command_Info[,] Com_Info = new Command_Info[Max_Routine, Max_Command_No];
        Label[] Para_Label = new Label[2];       //説明用のラベル
        TextBox[] Para_Edit = new TextBox[1];      //データ入力エディット
        CheckBox[] Para_Check = new CheckBox[1];        //チェックボックス
        TrackBar[] Para_TrackBar = new TrackBar[1];       //トラックバー
        /// <summary>
        /// Filled in Fro_Load from Img/illust/0.png to 34.png, so the array length must match the
        /// number of images loaded there.
        /// </summary>
        PictureBox[] Stamp_Picture = new PictureBox[35];       //スタンプ画像
        TextBox[] IP_Edit = new TextBox[4];      //データ入力エディット
        Label[] IP_Label = new Label[3];       //説明用のラベル
        ComboBox[] Para_ClockCombo = new ComboBox[2];      //コンボボックス（時刻用）
        Panel[] Color_Disp = new Panel[8];                  //カラー表示用パネル
        ListView[] IP_List = new ListView[1];  //リストビュー
        Button[] IP_ListButton = new Button[2];   //ボタン
        Button[] Para_Button = new Button[1];   //ボタン
        private string stampNo = "";    //スタンプの番号
        private Boolean BackFlowBool = false;   //バックフローが正の向きか否か
        private int m_zahyouY = 0;
        private int Banticount = 0;
        private List<string> Command_List = new List<string>();   //通信指令保存リスト
        private List<string> Command_RecieveList = new List<string>();   //受信指令保存リスト
        private int repeat_start_banti = 0;   //繰り返しの指令番号
        private string ClientA_IP = "";
        private string ClientB_IP = "";
        private string Server_IP = "";
        private string NameSt = ""; //操作している端末のニックネーム格納
        private string MessageSt = "";  //送信用テキスト
        private bool repeat_flag = false;   //ループ満了フラグ
        bool canceled = false;
        long filesize = 0;
        string pass_St = "";
        string font_size = "";
        string font_color = "";
        string disp_color = "";
        string back_color = "";
        string recieve_fontsize = "";
        string recieve_fontcolor = "";
        string recieve_dispcolor = "";
        string recieve_backcolor = "";
        bool impo_bool = false;
        int repeat_count = 0;
        int repeat_kaisu = 1;
        string sound_No = "";
        string stamp_url = "";
        string savelogSt = "";
        string pass_r = "";
        string tempst = "";
        string sendSt = "";
        int Fukidashi_H = 10;
        bool picturemode = false;
        string picture_IP = "";

        private List<String> Log_process = new List<String>();  //処理
        private List<string> Log_Pool = new List<string>();  //内容 + " , " + 日時 + " , " + 時間 + " , " + 送信 or 受信
        private List<string> display_List = new List<string>();  //画面表示内容
        private List<string> coordinate_List = new List<string>();  //画面座標内容
        private int Log_process_Count = 0; //Log_processに残っている件数（受信処理の待ち判定）

        private string send_Time = "";  //送信時間
        private string savePictureName = "";    //保存イメージの名前
        private int networkMode = 1;     //通信モード FSV2=1 FSV1A2=2
        private UDPSocketClient server = new UDPSocketClient();
        /// <summary>
        /// UDP port that server starts listening on in Fro_Shown, after the ReceivedData handler is
        /// attached.
        /// </summary>
        private int MYPORT = 2345;

        private bool thread_bool = false;   //スレッド含んでブレーク
        private string msg_ForServer = "";  //サーバーMSG

        private DateTime StartTime;
        private ComboBox Command_Kind_Combo;
        private Panel Color_Panel;
        private Button OK_Button;
        /// <summary>
        /// Backing field of peopleCount; Fro_Shown reads it once, and any value other than "2",
        /// "3", "5", "6" or "7" leaves every layout call out and client_mode at 0.
        /// </summary>
        private string _peopleCount;
        private Point mousePoint;
        private int selectImgNo;
        private int sX;
        private int eX;
        private int sY;
        private int eY;
        private int tankei_startX;
        private int tankei_startY;
        private int tankei_endX;
        private int tankei_endY;
        private int Copy_SubRoutine_No;
        private string[] P_data;
        private int P_dataCount;

        private System.ComponentModel.IContainer components = null;
        private Panel panel10;
        private PictureBox DragImage81;
        private PictureBox DragImage84;
        private PictureBox DragImage82;
        private PictureBox DragImage80;
        private PictureBox Command_Panel;
        private Panel panel1;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem ファイル読み込みtoolStripMenuItem;
        private ToolStripMenuItem ファイルへ保存toolStripMenuItem;
        private ToolStripMenuItem プログラム全削除ToolStripMenuItem;
        private ToolStripMenuItem ヘルプToolStripMenuItem;
        private Panel panel11;
        private Label label6;
        private Label label7;
        private Label label5;
        private Label label1;
        private Label label4;
        private Label label2;
        private PictureBox DropPanel;
        private Label label8;
        private TextBox textBox3;
        private Label label9;
        private TextBox textBox2;
        private TextBox textBox1;
        private Label label3;
        private AuroraDevice auroraDevice1;
        private System.Windows.Forms.Timer USBRecieveTimer;
        private Panel SendPanel;
        private Label label10;
        private Label label11;
        private TextBox textBox4;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem 命令の削除ToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem 矢印を消すToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem コピーToolStripMenuItem;
        private ToolStripMenuItem 貼り付けToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem 水平方向位置揃えToolStripMenuItem;
        private ToolStripMenuItem 左揃えToolStripMenuItem;
        private ToolStripMenuItem 中央揃えToolStripMenuItem;
        private ToolStripMenuItem 右揃えToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem 均等揃えToolStripMenuItem1;
        private ToolStripMenuItem 垂直方向位置揃えToolStripMenuItem;
        private ToolStripMenuItem 上揃えToolStripMenuItem;
        private ToolStripMenuItem 中央揃えToolStripMenuItem1;
        private ToolStripMenuItem 下揃えToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem 均等揃えToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem 保存ファイルの読み込みToolStripMenuItem;
        private ToolStripMenuItem 編集toolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem 元に戻すToolStripMenuItem;
        private ToolStripMenuItem やり直すToolStripMenuItem;
        private ToolStripMenuItem サーバーに転送toolStripMenuItem8;
        private Panel panel2;
        private TextBox logTextBox;
        private Label IPLabel;
        private TextBox IPAddTextbox4;
        private TextBox IPAddTextbox3;
        private TextBox IPAddTextbox2;
        private TextBox IPAddTextbox1;
        private TextBox sendTextBox;
        private ProgressBar progressBar1;
        private Label label16;
        private Label label17;
        private System.Windows.Forms.Timer debagTimer;
        private PictureBox DragImage62;
        private Label label13;
        private Label label19;
        private Label label18;
        private Label label15;
        private Label label14;
        private Button Sendbutton;
        private Panel logMessageBox;
        private PictureBox MessagepictureBox;
        private PictureBox DammypictureBox;
        private ToolStripMenuItem 設定toolStripMenuItem;
        private Label label25;
        private Panel stamppanel;
        private Button Cancelbtn;
        private Button OKbtn_Stamp;
        private Panel charaImagepanel;
        private Label label26;
        private PictureBox choiceImage;
        private PictureBox pictureBox2;
        private PictureBox stamppictureBox;
        private Panel IPpanel1;
        private PictureBox DragImage63;
        private TextBox NameTextBox;
        private PictureBox picturebtn;
        private ToolStripMenuItem レポート作成ToolStripMenuItem;
        private ToolStripMenuItem 表示ToolStripMenuItem;
        private ToolStripMenuItem アクティビティ図ToolStripMenuItem;
        private TabControl Program_tab;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private Panel panel4;
        private PictureBox DropPanel_Recieve;
        private Panel Comm_panel1;
        private Panel Comm_panel2;
        private PictureBox DragImage66;
        private PictureBox DragImage67;
        private PictureBox DragImage65;
        private PictureBox DragImage64;
        private PictureBox DragImage69;
        private PictureBox DragImage60;
        private PictureBox DragImage61;
        private Panel Comm_panel3;
        private PictureBox DragImage96;
        private PictureBox DragImage97;
        private PictureBox DragImage95;
        private PictureBox DragImage94;
        private PictureBox DragImage99;
        private PictureBox DragImage90;
        private PictureBox DragImage91;
        private PictureBox DragImage83;
        private PictureBox DragImage92;
        private Label label12;
        private Button recieve_btn;
        private Label label20;
        private TextBox textBox6;
        private Label label22;
        private Label label21;
        private Label label23;
        private Label label27;
        private System.Windows.Forms.Timer signalspantimer;
        private Panel setupPanel;
        private TabControl tabControl2;
        private TabPage tabPage6;
        private GroupBox groupBox1;
        private TextBox textBox5;
        private TabPage tabPage3;
        private Label label28;
        private CheckBox signalcheckBox;
        private Label label29;
        private Label label30;
        private Label label31;
        private Button button1;
        private Label label24;
        private ToolStripMenuItem 上書き保存ToolStripMenuItem;
        private ToolStripMenuItem 名前を付けて保存ToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem 削除するToolStripMenuItem;
        private PictureBox DragImage85;
        private PictureBox DragImage86;

        /// <summary>
        /// InitializeComponent runs first, so the labels and timers the device handlers touch
        /// already exist when a handler is attached.
        /// </summary>
        public NetClient()
        {
            InitializeComponent();
            //インスタンスを作成し、イベントハンドラを追加
            device = new AuroraDevice();
            device.DeviceArrived += new EventHandler(device_DeviceArrived);
            device.DeviceRemoved += new EventHandler(device_DeviceRemoved);
            device.DataRecieved += new DeviceDataEventHandler(device_DataRecieved);
            device.DataSend += new DeviceDataEventHandler(device_DataSend);
            device.TransferCompleted += new EventHandler(device_TransferCompleted);
            device.DeviceError += new DeviceErrorEventHandler(device_DeviceError);
            device.DeviceMessage += new DeviceMessageEventHandler(device_DeviceMessage);
        }

        /// <summary>
        /// Runs when the device is attached after startup; Fro_Shown covers a device that is
        /// already present.
        /// </summary>
        private void device_DeviceArrived(Object sender, EventArgs e)
        {
            device.Connect();
            label1.Text = "接続中";
            Jikko_Flag = false;
            // Blocks the thread that raised the event for two seconds between Connect and
            // ReadStart.
            Thread.Sleep(2000);
            device.ReadStart();
            USBRecieveTimer.Enabled = true;
        }


        //=========本体からデータを受信したときの処理==========================================================
        private void device_DataRecieved(Object sender, DeviceDataEventArgs e)
        {
            // Turns one device packet into a four-digit hex value and appends it as a new line of
            // textBox3, which keisoku later reads line by line.
            byte[] msg = e.data;     //データを受信
            // AppendText ends every value with "\r\n", so the last element of Lines is empty and
            // Lines[Length - 2] is the value appended most recently. A "0000" there means the
            // previous batch has ended, and the box is emptied before the new value is added.
            if ((textBox3.Lines.Length > 1) && (textBox3.Lines[textBox3.Lines.Length - 2] == "0000"))
            {
                textBox3.Text = "";
            }
            // Example: bytes 00 34 12 become "003412"; Remove drops the first byte, giving "3412",
            // and the swap gives "1234", so the second and third bytes are read low byte first. A
            // packet shorter than three bytes makes Substring throw.
            string msgs = System.BitConverter.ToString(msg).Replace("-", "");
            msgs = msgs.Remove(0, 2);
            msgs = msgs.Substring(2, 2) + msgs.Substring(0, 2);
            textBox3.AppendText(msgs + "\r\n");
            // Outside a run the value is only buffered. During a run, "FFFF" ends it: the flag is
            // cleared, the buffer is emptied and the surface for the current routine is cleared
            // and redrawn with Paint_Line.
            if (Jikko_Flag == true)
            {
                if (msgs == "FFFF")
                {
                    Jikko_Flag = false;
                    textBox3.Text = "";
                    USBRecieveTimer.Enabled = true;
                    // Clears the same surface that Draw_Com_Line_Jikko drew its highlight on,
                    // which removes the red rectangle.
                    if (Access_Routine == 0)
                    {
                        grfx.Clear(Color.FromArgb(230, 230, 250));
                        Paint_Line();  //矢印を描く
                        DropPanel.Refresh();
                    }
                    else
                    {
                        grfx_Recieve.Clear(Color.FromArgb(230, 230, 250));
                        Paint_Line();  //矢印を描く
                        DropPanel_Recieve.Refresh();
                    }
                }
            }
        }
        //===================================================================================================

        private void keisoku()
        {
            // Maps buffered values to labels by their line position: index 1 goes to label7, index
            // 3 to label2, and every other index sets label17.
            if (textBox3.Lines.Length == 0)
            {
                return;
            }
            // Reading stops at the first empty line or "0000", so a value appended after a
            // terminator is not shown until the buffer is cleared in device_DataRecieved.
            for (int i = 0; i < textBox3.Lines.Length; i++)
            {
                string sAddressNo = textBox3.Lines[i];
                if (sAddressNo == "" || sAddressNo == "0000")
                {
                    return;
                }
                // These three values are skipped at any index, so no label changes for them even
                // at index 1 or 3.
                if ((sAddressNo == "0001") || (sAddressNo == "0002") || (sAddressNo == "0003"))
                {

                }
                else if (i == 1)
                {
                    // Hex value divided by 100 and shown with one decimal place; for example
                    // "0A2F" is 2607, which shows as "26.1". Text that is not hex makes int.Parse
                    // throw.
                    label7.Text = (int.Parse(sAddressNo, System.Globalization.NumberStyles.HexNumber) / 100.0).ToString("F1");
                }
                else if (i == 3)
                {
                    // Shown as a plain decimal integer; for example "001E" shows as "30".
                    label2.Text = int.Parse(sAddressNo, System.Globalization.NumberStyles.HexNumber).ToString();
                }
                else
                {
                    // Any value other than "00F0" at the remaining indexes shows "ON".
                    if (sAddressNo == "00F0")
                    {
                        label17.Text = "OFF";
                    }
                    else
                    {
                        label17.Text = "ON";
                    }

                }
            }
        }

        //実行時にどの指令を実行読んでいるか、コマンドパネルで枠線を付けて表示
        private void Draw_Com_Line_Jikko(string AddressNo)
        {
            // Highlights only on the routine 0 surface; with another routine selected the call
            // does nothing.
            if (Access_Routine != 0) { return; }

            if (AddressNo == "0") { return; }
            // Linear search through Jikko_Address_List; the break below means only the first entry
            // whose address matches is drawn.
            for (int i = 0; i < Jikko_Address_List.Count; i++)
            {
                // Example: the entry "12,3" matches AddressNo "12", and the rectangle is placed
                // from Com_Info[Access_Routine, 3]. An entry without a comma makes jArray[1]
                // throw.
                string[] jArray = Jikko_Address_List[i].Split(',');
                string ArrayIndex = jArray[0];
                string ArrayCount = jArray[1];
                if (AddressNo == ArrayIndex)
                {
                    if (Access_Routine == 0)
                    {
                        grfx.Clear(Color.FromArgb(230, 230, 250));
                    }
                    else
                    {
                        grfx_Recieve.Clear(Color.FromArgb(230, 230, 250));
                    }
                    // A new pen is made on each match and disposed after drawing.
                    System.Drawing.Pen myPen = new System.Drawing.Pen(Color.Red, 5);
                    int X = Com_Info[Access_Routine, int.Parse(ArrayCount)].x;
                    int Y = Com_Info[Access_Routine, int.Parse(ArrayCount)].y;
                    // A position of 0 or less on either axis draws no rectangle, but the surface
                    // is still cleared and the arrows redrawn.
                    if (X > 0 && Y > 0)
                    {
                        if (Access_Routine == 0)
                        {
                            grfx.DrawRectangle(myPen, X - 2, Y - 2, graphic_width + 3, graphic_height + 3);
                        }
                        else
                        {
                            grfx_Recieve.DrawRectangle(myPen, X - 2, Y - 2, graphic_width + 3, graphic_height + 3);
                        }
                        // Pauses 50 ms after drawing, before the arrows are repainted and the
                        // panel refreshed.
                        System.Threading.Thread.Sleep(50);
                    }
                    myPen.Dispose();
                    Paint_Line();  //矢印を描く
                    DropPanel.Refresh();
                    break;
                }
            }
        }
        /// <summary>
        /// timer1_Tick and timer1_Tick_1 both just call keisoku, so either handler updates the
        /// labels from textBox3.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            keisoku();
        }

        /// <summary>
        /// Stops the receive timer so the labels are no longer refreshed from textBox3.
        /// </summary>
        private void device_DeviceRemoved(Object sender, EventArgs e)
        {
            label1.Text = "接続されていません";
            USBRecieveTimer.Enabled = false;
        }

        private void device_DataSend(Object sender, DeviceDataEventArgs e)
        {
            //デバイスにデータを送信した
        }

        private void device_TransferCompleted(Object sender, EventArgs e)
        {
        }

        private void device_DeviceMessage(Object sender, DeviceMessageEventArgs e)
        {
        }

        private void device_DeviceError(Object sender, DeviceErrorEventArgs e)
        {
        }

        private void timer1_Tick_1(object sender, EventArgs e)
        {
            keisoku();
        }



        //フォームロード時
        private void Fro_Load(object sender, EventArgs e)
        {
            // Every step of the load shares one catch, so a failure in any step skips all the
            // steps after it, such as the tab drawing setup and double buffering.
            try
            {
                // Both bitmaps are as wide as the primary screen's working area, so Fro_Shown can
                // widen the panels to their containers without reallocating.
                DropPanel.Image = new Bitmap(Screen.PrimaryScreen.WorkingArea.Width, DropPanel.Height);
                DropPanel_Recieve.Image = new Bitmap(Screen.PrimaryScreen.WorkingArea.Width, DropPanel_Recieve.Height);
                // These Graphics objects are kept for the life of the form; all later drawing goes
                // into the bitmaps and is shown by refreshing the PictureBox.
                grfx = Graphics.FromImage(DropPanel.Image);
                grfx_Recieve = Graphics.FromImage(DropPanel_Recieve.Image);
                this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

                DropPanel.AllowDrop = true;
                DropPanel_Recieve.AllowDrop = true;

                Access_Routine = 0;

                //IPアドレスの取得
                System.Net.IPHostEntry ipHostEntry = System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName());
                // Takes the first IPv4 address of this host. It shows it in IPLabel and copies the
                // first three octets into the edit boxes, leaving the fourth empty for the user.
                foreach (System.Net.IPAddress ipAddress in ipHostEntry.AddressList)
                {
                    // IPv4のときだけ出力する
                    if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        IPLabel.Text = ipAddress.ToString();
                        string[] ipadd = IPLabel.Text.Split('.');
                        IPAddTextbox1.Text = ipadd[0];
                        IPAddTextbox2.Text = ipadd[1];
                        IPAddTextbox3.Text = ipadd[2];
                        IPAddTextbox4.Text = "";

                        break;
                    }
                }

                // m_grfx draws antialiased into MessagepictureBox, and m_grfx1 draws into
                // DammypictureBox without antialiasing.
                MessagepictureBox.Image = new Bitmap(Screen.PrimaryScreen.WorkingArea.Width, MessagepictureBox.Height);
                m_grfx = Graphics.FromImage(MessagepictureBox.Image);
                m_grfx.SmoothingMode = SmoothingMode.AntiAlias;

                DammypictureBox.Image = new Bitmap(Screen.PrimaryScreen.WorkingArea.Width, DammypictureBox.Height);
                m_grfx1 = Graphics.FromImage(DammypictureBox.Image);



                // Lays out 35 stamps 25 px square, 29 px apart. The wrap check runs before each
                // placement, so x goes 4, 33, 62, 91, 120 and then 149 exceeds 130, giving five
                // stamps per row, seven rows and y values from 0 to 180.
                int w = 4;
                int h = 0;
                for (int i = 0; i < 35; i++)
                {
                    if (w > 130)
                    {
                        w = 4;
                        h += 30;
                    }
                    Stamp_Picture[i] = new PictureBox();
                    // A missing or unreadable image throws, and the remaining stamps are not
                    // created.
                    Stamp_Picture[i].Image = Image.FromFile(Application.StartupPath + "/Img/illust/" + i.ToString() + ".png");
                    Stamp_Picture[i].Size = new Size(25, 25);
                    Stamp_Picture[i].Location = new Point(w, h);
                    Stamp_Picture[i].SizeMode = PictureBoxSizeMode.StretchImage;
                    Stamp_Picture[i].Name = "Stamp_Picture" + i.ToString();
                    Stamp_Picture[i].Click += new System.EventHandler(Stamp_Picture_Click);//Panelに貼り付ける
                    charaImagepanel.Controls.Add(Stamp_Picture[i]);
                    w += 29;
                }

                // With OwnerDrawFixed the tabs are painted only by TabControl1_DrawItem.
                Program_tab.DrawMode = TabDrawMode.OwnerDrawFixed;
                Program_tab.DrawItem += new DrawItemEventHandler(TabControl1_DrawItem);

                EnableDoubleBuffering(MessagepictureBox);

            }
            catch (Exception)
            {
                // The same message is shown whether the bitmaps, the host lookup, the IP parsing
                // or an image file failed.
                MessageBox.Show("ファイルの読み込みに失敗しました。", "エラー", System.Windows.Forms.MessageBoxButtons.OK);
            }
        }



        //フォーム表示時
        private void Fro_Shown(object sender, EventArgs e)
        {
            // Resets the current file name, the pending delete index and the click order before
            // the layout is chosen.
            Total_FileName = "";

            Delete_Compornent_No = -1;
            Click_No.Clear();

            int w;
            // The window uses three quarters of the working area and is centered when it is larger
            // than 780 by 750 px; otherwise it fills the area from 0. The arithmetic is integer,
            // so +0.5 and Floor do not change the value; for example a width of 1366 gives 1024 at
            // Left 170.
            if (Screen.GetWorkingArea(this).Width > 780)
            {
                w = (int)Math.Floor(Screen.GetWorkingArea(this).Width * 3 / 4 + 0.5);
                this.Left = (int)Math.Floor(Screen.GetWorkingArea(this).Width / 8 + 0.5);
            }
            else
            {
                w = Screen.GetWorkingArea(this).Width;
                this.Left = 0;
            }
            int h;
            if (Screen.GetWorkingArea(this).Height > 750)
            {
                h = (int)Math.Floor(Screen.GetWorkingArea(this).Height * 3 / 4 + 0.5);
                this.Top = (int)Math.Floor(Screen.GetWorkingArea(this).Height / 8 + 0.5);
            }
            else
            {
                h = Screen.GetWorkingArea(this).Height;
                this.Top = 0;
            }

            this.Width = w;
            this.Height = h;
            panel1.Focus();

            DropPanel.BackColor = Color.FromArgb(230, 230, 250);
            DropPanel_Recieve.BackColor = Color.FromArgb(230, 230, 250);
            // Covers a device that is attached before the form opens; device_DeviceArrived covers
            // one attached later. Both start reading and enable USBRecieveTimer.
            if (device.IsPresent())
            {
                label1.Text = "接続中";
                device.Connect();
                device.ReadStart();
                USBRecieveTimer.Enabled = true;
            }

            // Message modes use client_mode 1 and program modes use 0. Mode "7" uses show_2_1
            // instead of show_2 and asks for the peer's address instead of the server's.
            if (_peopleCount == "2")
            {
                showMessage(); //② メッセージ送信・Mixモード（児童は送信用と取込用のタブが別々、教員は１つのタブ上で全てを設定する。）
                show_2();
                label19.Text = "メッセージを送信する相手の" + Environment.NewLine + "IPアドレスを入力して下さい。";
                label28.Text = "※チェックを入れる前に送信先のIPアドレスの登録を";
                client_mode = 1;
            }
            else if (_peopleCount == "3")
            {
                showMessage_ip();  //③　メッセージ受信・IPモード（児童は送信用と取込用のタブが別々、教員は１つのタブ上で全てを設定する。）
                show_3();
                label19.Text = "サーバー担当のＰＣの" + Environment.NewLine + "IPアドレスを入力して下さい。";
                label28.Text = "※チェックを入れる前にサーバーのIPアドレスの登録を";
                client_mode = 1;
            }
            else if (_peopleCount == "5")
            {
                showProgram();      //⑤ プログラミング・Mixモード（児童は送信用と取込用のタブが別々、教員は１つのタブ上で全てを設定する。
                show_2();
                label19.Text = "サーバー担当のＰＣの" + Environment.NewLine + "IPアドレスを入力して下さい。";
                client_mode = 0;
            }
            else if (_peopleCount == "6")
            {
                showProgram();      //⑥ プログラミング受信・IPモード（児童は送信用と取込用のタブが別々、教員は１つのタブ上で全てを設定する。
                show_3();
                label19.Text = "サーバー担当のＰＣの" + Environment.NewLine + "IPアドレスを入力して下さい。";
                client_mode = 0;
            }
            else if (_peopleCount == "7")
            {
                showProgram();
                show_2_1();
                label19.Text = "メッセージを送信する相手の" + Environment.NewLine + "IPアドレスを入力して下さい。";
                client_mode = 0;
            }

            // The handler is attached before Listen, so it is in place before listening starts.
            server.ReceivedData += new UDPSocketClient.DataEventHandler(server_ReceivedData);

            try
            {
                // If the port is taken, only a message is shown, and the form keeps running
                // without listening.
                server.Listen(MYPORT);
            }
            catch
            {
                MessageBox.Show("通信ポートが使用中です。多重起動になっていないか確認して下さい。（多重起動の場合通信できません）", "エラー", System.Windows.Forms.MessageBoxButtons.OK);
            }

            if (MyConst.product_Mode == 2)
            {
                MessageBox.Show("本ソフトはサンプル用のソフトとなっております。" + Environment.NewLine + "動作や仕様等を試すものであり、授業で使用する為のものではございません。" + Environment.NewLine + "メッセージ、スタンプ等はあらかじめ決められたサンプル用が送信されます。" + Environment.NewLine + "ご了承下さい。", "お知らせ！", System.Windows.Forms.MessageBoxButtons.OK);
            }

            // The drop panels take their containers' widths, which fit inside the screen-wide
            // bitmaps made in Fro_Load.
            DropPanel.Width = panel1.Width;
            DropPanel_Recieve.Width = panel4.Width;
            // In message mode panel11 is shown at 467,28 only when MyConst.aurora_Mode is set; in
            // program mode it is always shown at 179,28.
            if (client_mode == 1)
            {
                if (MyConst.aurora_Mode)
                {
                    panel11.Left = 467;
                    panel11.Top = 28;
                    panel11.Visible = true;
                }
                else
                {
                    panel11.Visible = false;
                }
            }
            else
            {
                panel11.Left = 179;
                panel11.Top = 28;
                panel11.Visible = true;
            }

            // The start time is kept in StartTime and shown in label27.
            StartTime = DateTime.Now;
            label27.Text = StartTime.ToString("HH時mm分ss秒");

            // displayファイルを読み込む
            try
            {
                string sFilePath = Application.StartupPath + "/display.ini";

                // A missing display.ini is not an error: every palette item stays visible.
                if (System.IO.File.Exists(sFilePath))
                {
                    string[] result = System.IO.File.ReadAllLines(sFilePath, Encoding.Default);
                    string temp = "";
                    string k = "";
                    foreach (string s in result)
                    {
                        k = MyFunction.Delete_Comment(s);
                        // 「=」で分割 → 前半がキー、後半が値
                        temp = MyFunction.Delete_Blank(k);
                        // Lines without "=" are skipped, so comment and blank lines do nothing.
                        if (temp.IndexOf("=") == -1) { continue; }
                        // Only the first two parts are compared, so for "a=b=c" the value checked
                        // is "b". A value must be exactly "n" to hide an item, and any other value
                        // leaves it visible.
                        string[] str = temp.Split('=');
                        // Message-mode keys hide items on the message palette; they are ignored in
                        // program mode, and the program keys are ignored in message mode.
                        if (client_mode == 1)
                        {
                            if (str[0] == "message_client_if" && str[1] == "n")
                            {
                                DragImage69.Visible = false;
                            }
                            if (str[0] == "message_client_wait" && str[1] == "n")
                            {
                                DragImage67.Visible = false;
                            }
                            if (str[0] == "message_client_loop" && str[1] == "n")
                            {
                                DragImage65.Visible = false;
                            }
                            if (str[0] == "message_client_func" && str[1] == "n")
                            {
                                DragImage64.Visible = false;
                            }
                            if (str[0] == "message_client_font" && str[1] == "n")
                            {
                                DragImage66.Visible = false;
                            }
                        }
                        else
                        {
                            // In program mode only these two keys are read; each hides one palette
                            // image.
                            if (str[0] == "pro_client_wait" && str[1] == "n")
                            {
                                DragImage83.Visible = false;
                            }
                            if (str[0] == "pro_client_if" && str[1] == "n")
                            {
                                DragImage84.Visible = false;
                            }
                        }
                    }
                }
            }
            catch (Exception) { MessageBox.Show("設定ファイル(display.ini)が読み込みできませんでした。", "警告", System.Windows.Forms.MessageBoxButtons.OK); }
        }

        public static void EnableDoubleBuffering(Control control)
        {
            // DoubleBuffered is a protected property of Control, so it is set through reflection
            // with the NonPublic and SetProperty flags.
            control.GetType().InvokeMember(
                "DoubleBuffered",
                 BindingFlags.SetProperty | BindingFlags.Instance
                 | BindingFlags.NonPublic, null, control, new object[] { true });
        }

        /// <summary>
        /// Must be assigned before the form is shown, because Fro_Shown reads it once to choose the
        /// layout and client_mode.
        /// </summary>
        public string peopleCount
        {
            set { _peopleCount = value; }
            get { return _peopleCount; }
        }

        //メッセージモード（IPだけ編集可能）
        private void showMessage_ip()
        {
            // The IP mode uses the show_3 layout, while showMessage uses show_2. Apart from that
            // the two methods lay out the same message area.
            show_3();

            show_Send();    //送信エリアの表示

            // The text log is hidden and the picture-based log fills panel2 from its top-left
            // corner, leaving 165 px at the bottom. The message picture is 18 px narrower than its
            // container.
            logTextBox.Visible = false;
            logMessageBox.Visible = true;
            logMessageBox.Top = 0;
            logMessageBox.Left = 0;
            logMessageBox.Width = panel2.Width;
            logMessageBox.Height = panel2.Height - 165;
            MessagepictureBox.Width = logMessageBox.Width - 18;
        }

        //メッセージモード（IP・送信先編集可能）
        private void showMessage()
        {
            // Lays out the message area like showMessage_ip, but with the show_2 layout.
            show_2();

            show_Send();    //送信エリアの表示

            // Same sizing as showMessage_ip: logMessageBox takes panel2's width and its height
            // minus 165 px, and MessagepictureBox is 18 px narrower.
            logTextBox.Visible = false;
            logMessageBox.Visible = true;
            logMessageBox.Top = 0;
            logMessageBox.Left = 0;
            logMessageBox.Width = panel2.Width;
            logMessageBox.Height = panel2.Height - 165;
            MessagepictureBox.Width = logMessageBox.Width - 18;
        }

    }
}
