/*
 * Draws message log entries and file sizes onto the form's drawing surfaces. It maps command names
 * and parameters to byte sizes, icon numbers and command codes, checks IPv4 text, saves the
 * routine panels as cropped JPEG reports and sends a periodic signal. The draw_Picture methods
 * share the running vertical position m_zahyouY: each one writes a header line, draws a picture
 * below it, moves the position down and appends the picture's rectangle to coordinate_List. The
 * command-table helpers all read Com_Info, indexed by routine and then slot, where an empty
 * Command_Name marks an unused slot. send_signal runs once when the signal box is checked and then
 * again on every timer tick.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Sockets;
using System.Net;
using System.Net.NetworkInformation;

using System.Collections.Generic;
using System.Drawing.Drawing2D;

using System.IO;     

namespace MILANOR
{
    public partial class NetClient : System.Windows.Forms.Form
    {
        /// <summary>
        /// Draws an outgoing message entry: a header naming ClientB_IP, with NameSt in front when
        /// it is set, then message.jpg from the work folder 15 pixels lower. The y argument is
        /// replaced by the running m_zahyouY, so only x decides placement. For example, with
        /// m_zahyouY at 100 and an image 80 pixels tall, the image is drawn at y 115,
        /// "x,115,x+w,195" is recorded and m_zahyouY ends at 200.
        /// </summary>
        private void draw_Picture1(int x, int y)
        {
            if (NameSt != "")
            {
                draw_IPText(NameSt + "(" + ClientB_IP + ")へ", m_zahyouY);
            }
            else
            {
                draw_IPText(ClientB_IP + "へ", m_zahyouY);
            }

            // The 15-pixel step leaves room for the header text line above the picture.
            m_zahyouY = m_zahyouY + 15;
            y = m_zahyouY;

            string text_fname = MyFunction.Base_Folder_Name() + "message.jpg"; ;
            Bitmap bmp = new Bitmap(text_fname);
            m_grfx.DrawImage(bmp, x, y);

            // The extra 5 pixels separate this entry from the next one drawn below it.
            m_zahyouY = m_zahyouY + bmp.Height + 5;

            // Records the entry's bounds as "left,top,right,bottom" text in drawing order.
            coordinate_List.Add(x + "," + y + "," + (x + bmp.Width) + "," + (y + bmp.Height));

            // A Bitmap loaded from a file keeps that file locked until it is disposed, so it is
            // released as soon as it has been drawn.
            bmp.Dispose();
        }

        /// <summary>
        /// Same layout as draw_Picture1, but for a received message: the header names ClientA_IP
        /// and the picture is message_recieve.jpg.
        /// </summary>
        private void draw_Picture_recieve(int x, int y)
        {
            if (NameSt != "")
            {
                draw_IPText(NameSt + "(" + ClientA_IP + ")から", m_zahyouY);
            }
            else
            {
                draw_IPText(ClientA_IP + "から", m_zahyouY);
            }

            m_zahyouY = m_zahyouY + 15;
            y = m_zahyouY;

            string text_fname = MyFunction.Base_Folder_Name() + "message_recieve.jpg"; ;
            Bitmap bmp = new Bitmap(text_fname);
            m_grfx.DrawImage(bmp, x, y);

            m_zahyouY = m_zahyouY + bmp.Height + 5;

            coordinate_List.Add(x + "," + y + "," + (x + bmp.Width) + "," + (y + bmp.Height));

            bmp.Dispose();
        }

        /// <summary>
        /// Overload that draws a received entry from any image path instead of the fixed file; the
        /// header, spacing and rectangle recording match the other overload.
        /// </summary>
        private void draw_Picture_recieve(string path, int x, int y)
        {
            if (NameSt != "")
            {
                draw_IPText(NameSt + "(" + ClientA_IP + ")から", m_zahyouY);
            }
            else
            {
                draw_IPText(ClientA_IP + "から", m_zahyouY);
            }

            m_zahyouY = m_zahyouY + 15;
            y = m_zahyouY;

            Bitmap bmp = new Bitmap(path);
            m_grfx.DrawImage(bmp, x, y);

            m_zahyouY = m_zahyouY + bmp.Height + 5;

            coordinate_List.Add(x + "," + y + "," + (x + bmp.Width) + "," + (y + bmp.Height));

            bmp.Dispose();
        }

        /// <summary>
        /// Plays Img/sound/&lt;soundNo&gt;.wav under the startup folder; SoundPlayer.Play plays on
        /// another thread, so the call returns without waiting for the sound to finish.
        /// </summary>
        void play_sound(string soundNo)
        {
            string wavfiles = System.Windows.Forms.Application.StartupPath + "/Img/sound/" + soundNo + ".wav";
            System.Media.SoundPlayer snd = new System.Media.SoundPlayer(wavfiles);
            snd.Play();
        }

        
		/// <summary>
		/// Writes a size given in bytes as megabytes with two decimals. The bare number goes onto
		/// m_grfx1 at x 5, and the "(n MB)" form goes onto m_grfx 50 pixels below y1.
		/// </summary>
		void draw_filesize(int Size, int x, int y1)
		{
			//  大きさをMBに変換
			double dSize = Size / 10000;
			// The division by 10000 above is integer division, so the value is truncated before it
			// becomes a double; for example, 12,345,678 becomes 1234 and then 12.34 here.
			dSize = dSize / 100;
			using (System.Drawing.Font zfont2 = new System.Drawing.Font("MS UI Gothic", 9))
			using (System.Drawing.StringFormat hanyou = new System.Drawing.StringFormat())
			{
			m_grfx1.DrawString(dSize.ToString(), zfont2, Brushes.Black, 5, y1, hanyou);
			SizeF path2 = m_grfx1.MeasureString(dSize.ToString(), zfont2, 1000, hanyou);

			m_grfx.DrawString("(" + dSize.ToString() + "MB)", zfont2, Brushes.Black, x, y1 + 50, hanyou);
			}
}
/// <summary>
/// Same megabyte conversion as draw_filesize, but it only writes "(n MB)" onto m_grfx; the using
/// statements without braces cover just the single DrawString call.
/// </summary>
void draw_filesize1(int Size, int x, int y1)
		{
			//  大きさをMBに変換
			double dSize = Size / 10000;
			// For example, 5,000,000 bytes gives 500 after the integer division and 5 here, shown
			// as "(5MB)".
			dSize = dSize / 100;
			using (System.Drawing.Font zfont2 = new System.Drawing.Font("MS UI Gothic", 9))
			using (System.Drawing.StringFormat hanyou = new System.Drawing.StringFormat())
			m_grfx.DrawString("(" + dSize.ToString() + "MB)", zfont2, Brushes.Black, x, y1 + 50, hanyou);
		}



        /// <summary>
        /// 24-hour local time, for example "14:05:09".
        /// </summary>
        private string Get_Time()
        {
            return (DateTime.Now.ToString("HH:mm:ss"));
        }

        /// <summary>
        /// Counts the used slots across every routine by scanning all Max_Routine × Max_Command_No
        /// entries.
        /// </summary>
        private int Get_Com_Count()
        {
            int count_no = 0;

            for (int Num = 0; Num < Max_Routine; Num++)
            {
                for (int No = 0; No < (Max_Command_No); No++)
                {
                    if (string.IsNullOrEmpty(Com_Info[Num, No].Command_Name) == false)
                    {
                        count_no = count_no + 1;
                    }
                }
            }

            return count_no;
        }

        /// <summary>
        /// Returns the byte offset of slot No within routine Rou by adding Get_Command_Byte for
        /// each used slot before it; empty slots add nothing. For example, slot 0 "server" (2) and
        /// slot 1 "wait" with kind "4" (4) give 6 for No = 2. A No at or beyond Max_Command_No sums
        /// the whole routine.
        /// </summary>
        private int Get_Byte_Adrress(int Rou, int No)
        {
            int Count_no = 0;

            for (int Num = 0; Num < Max_Command_No; Num++)
            {
                // Stops before reaching No, so the slot's own size is not included.
                if (Num == No) { break; }

                if ( string.IsNullOrEmpty(Com_Info[Rou, Num].Command_Name) == false)
                {
                    Count_no = Count_no + Get_Command_Byte(Com_Info[Rou, Num].Command_Name, Com_Info[Rou, Num].Para);
                }
            }

            return (Count_no);
        }

        /// <summary>
        /// Returns the number of bytes a command takes, chosen by its name and the first
        /// comma-separated field of para. Names not listed take 2 and the end markers take 1.
        /// </summary>
        private int Get_Command_Byte(String comname, String para)
        {
            // Split always returns at least one element, so parameter[0] exists even when para is
            // empty.
            String[] parameter = para.Split(',');

            if (comname == "server") { return (2); }
            if (comname == "wait") 
            {
                // int.Parse throws FormatException when the first field is not an integer, so wait
                // commands need a numeric kind. Kinds up to 3, negatives included, take 3 bytes,
                // "4" takes 4 and larger kinds take 2.
                if (int.Parse(parameter[0]) <= 3)
                { return (3); }
                else if (parameter[0] == "4")
                {
                    return (4); 
                }
                else
                { return (2); }
            }
            if (comname == "if")
            {
                // For if, kinds up to 4 take 4 bytes, "5" and "6" take 5 and the rest take 3; a
                // non-numeric kind throws here as well.
                if (int.Parse(parameter[0]) <= 4)
                { return (4); }
                else if ((parameter[0] == "5") || (parameter[0] == "6"))
                {
                    return (5);
                }
                else
                { return (3); }
            }
            if (comname == "prog") { return (3); }
            if (comname == "prog_ip") { return (4); }
            // From here on kinds are compared as text, so values such as "00" or " 0" fall into
            // the else branches.
            if (comname == "m_message_s")
            {
                if (parameter[0] == "0")
                {
                    return (2);
                }
                else
                {
                    return (3);
                }
            }
            if (comname == "m_message_ip_s")
            {
                if (parameter[0] == "0")
                {
                    return (3);
                }
                else
                {
                    return (4);
                }
            }
            // Pass commands on both sides take 3 bytes for kinds "0" and "2" and 2 bytes
            // otherwise.
            if ((comname == "m_pass_s") || (comname == "m_pass_r"))
            {
                if ((parameter[0] == "0") || (parameter[0] == "2"))
                {
                    return (3);
                }
                else
                {
                    return (2);
                }
            }
            if (comname == "m_loop_s")
            {
                if (parameter[0] == "0")
                {
                    return (3);
                }
                else
                {
                    return (2);
                }
            }
            if ((comname == "m_font_s") || (comname == "m_font_r")) { return (3); }
            // Wait commands on both sides take 4 bytes for "0", 3 for "1" to "4" and 2 for
            // anything else.
            if ((comname == "m_wait_s") || (comname == "m_wait_r"))
            {
                if (parameter[0] == "0")
                {
                    return (4);
                }
                else if ((parameter[0] == "1") || (parameter[0] == "2") || (parameter[0] == "3") || (parameter[0] == "4"))
                {
                    return (3);
                }
                else
                {
                    return (2);
                }
            }
            // Kinds "0" and "1" take 5 bytes, "2" and "3" take 3, "4" to "10" take 4 and any other
            // kind takes 3.
            if (comname == "m_if_s")
            {
                if ((parameter[0] == "0") || (parameter[0] == "1"))
                {
                    return (5);
                }
                else if ((parameter[0] == "2") || (parameter[0] == "3"))
                {
                    return (3);
                }
                else if ((parameter[0] == "4") || (parameter[0] == "5") || (parameter[0] == "6") || (parameter[0] == "7") || (parameter[0] == "8") || (parameter[0] == "9") || (parameter[0] == "10"))
                {
                    return (4);
                }
                else
                {
                    return (3);
                }
            }
            // Same as m_if_s, except that the 4-byte range stops at "7".
            if (comname == "m_if_r")
            {
                if ((parameter[0] == "0") || (parameter[0] == "1"))
                {
                    return (5);
                }
                else if ((parameter[0] == "2") || (parameter[0] == "3"))
                {
                    return (3);
                }
                else if ((parameter[0] == "4") || (parameter[0] == "5") || (parameter[0] == "6") || (parameter[0] == "7"))
                {
                    return (4);
                }
                else
                {
                    return (3);
                }
            }
            // The end markers are the only one-byte commands.
            if ((comname == "end") || (comname == "m_end_s") || (comname == "m_end_r")) { return (1); }

            // Covers every other name, for example "start", "else", "m_message_r" and "m_sound_r".
            return (2);
        }

        /// <summary>
        /// Runs Program_Check on routine rNo and turns the codes "-1" to "-4" into Japanese
        /// messages for the user. Any other result is returned unchanged.
        /// </summary>
        private string Get_Error_St(int rNo)
        {
            String ReturnSt = "";

            ReturnSt = Program_Check(rNo);

            if (ReturnSt == "-1")
            {
                return "プログラムが正しく結ばれておりません。プログラムを確認して下さい。";
            }

            if (ReturnSt == "-2")
            {
                return "プログラム開始命令がありません。プログラムを確認して下さい。";
            }

            if (ReturnSt == "-3")
            {
                return "繰り返し命令の位置関係が間違っております。プログラムを確認して下さい。";
            }

            if (ReturnSt == "-4")
            {
                return "変数x,yを使った条件分岐命令は事前に変数に代入する命令が必要です。プログラムを確認して下さい。";
            }

            return ReturnSt;
        }

        /// <summary>
        /// Maps a command name to its icon number as text, using the same numbers as Get_ComNo.
        /// "else" maps to 88, and every name not listed, including start and end, maps to 89.
        /// </summary>
        private String Get_AiconNo(String Com)
        {
            if (Com == "server") { return "82"; }
            else if (Com == "wait") { return "83"; }
            else if (Com == "if") { return "84"; }
            else if (Com == "prog") { return "85"; }
            else if (Com == "prog_ip") { return "86"; }

            else if (Com == "m_message_s") { return "62"; }
            else if (Com == "m_message_ip_s") { return "63"; }
            else if (Com == "m_pass_s") { return "64"; }
            else if (Com == "m_loop_s") { return "65"; }
            else if (Com == "m_font_s") { return "66"; }
            else if (Com == "m_wait_s") { return "67"; }
            else if (Com == "m_if_s") { return "69"; }

            else if (Com == "m_message_r") { return "92"; }
            else if (Com == "m_pass_r") { return "94"; }
            else if (Com == "m_sound_r") { return "95"; }
            else if (Com == "m_font_r") { return "96"; }
            else if (Com == "m_wait_r") { return "97"; }
            else if (Com == "m_if_r") { return "99"; }

            else if (Com == "else") { return "88"; }

            else { return "89"; }
        }

        /// <summary>
        /// Turns a command and its first parameter into a three-digit code. Names without a suffix
        /// give 4xx codes, names ending "_s" give 6xx or 700 to 702, and names ending "_r" give
        /// 9xx. Names not listed give "".
        /// </summary>
        private String Get_ComSendNo(String ComName, String para)
        {
            String[] Para = para.Split(',');

            String Para0 = Para[0];

            if (ComName == "start") { return "400";}
            if (ComName == "end") { return "401"; }
            //サーバー命令
            if (ComName == "server")
            {
                if (Para0 == "0") { return "410"; }
                if (Para0 == "1") { return "411"; }
                if (Para0 == "2") { return "412"; }
                if (Para0 == "3") { return "413"; }
                if (Para0 == "4") { return "414"; }
                if (Para0 == "5") { return "415"; }
                // Server kinds "0" to "5" map to 410–415, and anything else maps to 416.
                return "416";
            }
            //待機命令
            if (ComName == "wait")
            {
                if (Para0 == "0") { return "420"; }
                if (Para0 == "1") { return "421"; }
                if (Para0 == "2") { return "422"; }
                if (Para0 == "3") { return "423"; }
                // Wait kind "4" maps to 425, while unmatched kinds fall through to 424.
                if (Para0 == "4") { return "425"; }
                return "424";
            }
            //条件分岐
            if (ComName == "if")
            {
                if (Para0 == "0") { return "430"; }
                if (Para0 == "1") { return "431"; }
                if (Para0 == "2") { return "432"; }
                if (Para0 == "3") { return "433"; }
                if (Para0 == "4") { return "434"; }
                if (Para0 == "5") { return "437"; }
                if (Para0 == "6") { return "438"; }
                // Odd kinds 7 through 17 give 435; any other unmatched value, such as 8, 10 or
                // non-numeric text, gives 436.
                if (Para0 == "7" || Para0 == "9" || Para0 == "11" || Para0 == "13" || Para0 == "15" || Para0 == "17") { return "435"; }
                else { return "436"; }  
            }
            if (ComName == "prog") { return "440"; }
            if (ComName == "prog_ip") 
            {
                if (Para0 == "0") { return "450"; }
                else { return "451"; }
            }
            if (ComName == "m_start_s") { return "600"; }
            if (ComName == "m_end_s") { return "601"; }
            if (ComName == "m_message_s")
            {
                if (Para0 == "0") { return "610"; }
                else { return "611"; }
            }
            if (ComName == "m_message_ip_s")
            {
                if (Para0 == "0") { return "620"; }
                else if (Para0 == "1") { return "621"; }
                else { return "622"; }
            }
            //パスコマンド
            if (ComName == "m_pass_s")
            {
                if (Para0 == "0") { return "640"; }
                else if (Para0 == "1") { return "641"; }
                else { return "642"; }
            }
            if (ComName == "m_loop_s")
            {
                if (Para0 == "0") { return "650"; }
                else { return "651"; }
            }
            if (ComName == "m_font_s")
            {
                if (Para0 == "0") { return "660"; }
                else if (Para0 == "1") { return "661"; }
                else if (Para0 == "2") { return "662"; }
                else { return "663"; }
            }
            if (ComName == "m_wait_s")
            {
                if (Para0 == "0") { return "670"; }
                else if (Para0 == "1") { return "671"; }
                else if (Para0 == "2") { return "672"; }
                else if (Para0 == "3") { return "673"; }
                else if (Para0 == "4") { return "674"; }
                else { return "675"; }
            }
            if (ComName == "m_if_s")
            {
                if (Para0 == "0") { return "690"; }
                else if (Para0 == "1") { return "691"; }
                else if (Para0 == "2") { return "692"; }
                else if (Para0 == "3") { return "693"; }
                else if (Para0 == "4") { return "694"; }
                else if (Para0 == "5") { return "695"; }
                else if (Para0 == "6") { return "696"; }
                else if (Para0 == "7") { return "697"; }
                else if (Para0 == "8") { return "698"; }
                else if (Para0 == "9") { return "699"; }
                else if (Para0 == "10") { return "700"; }
                else if (Para0 == "11") { return "701"; }
                else { return "702"; }
            }
            if (ComName == "m_start_r") { return "900"; }
            if (ComName == "m_end_r") { return "901"; }
            if (ComName == "m_message_r") { return "920"; }

            //パスコマンド
            if (ComName == "m_pass_r") { return "940"; }
            // Sound kinds "0" to "8" map to 950–958, and anything else maps to 959.
            if (ComName == "m_sound_r")
            {
                if (Para0 == "0") { return "950"; }
                else if (Para0 == "1") { return "951"; }
                else if (Para0 == "2") { return "952"; }
                else if (Para0 == "3") { return "953"; }
                else if (Para0 == "4") { return "954"; }
                else if (Para0 == "5") { return "955"; }
                else if (Para0 == "6") { return "956"; }
                else if (Para0 == "7") { return "957"; }
                else if (Para0 == "8") { return "958"; }
                else { return "959"; }
            }
            if (ComName == "m_font_r")
            {
                if (Para0 == "0") { return "960"; }
                else if (Para0 == "1") { return "961"; }
                else if (Para0 == "2") { return "962"; }
                else { return "963"; }
            }
            if (ComName == "m_wait_r") { return "970"; }
            if (ComName == "m_if_r")
            {
                if (Para0 == "0") { return "990"; }
                else if (Para0 == "1") { return "991"; }
                else if (Para0 == "2") { return "992"; }
                else if (Para0 == "3") { return "993"; }
                else if (Para0 == "4") { return "994"; }
                else if (Para0 == "5") { return "995"; }
                else if (Para0 == "6") { return "996"; }
                else if (Para0 == "7") { return "997"; }
                else if (Para0 == "8") { return "998"; }
                else { return "999"; }
            }

            // Reached by names with no code, for example "else".
            return "";
        }

        /// <summary>
        /// Numeric counterpart of Get_AiconNo. The start and end markers return -1, and names not
        /// listed return 99, the same value as m_if_r.
        /// </summary>
        private int Get_ComNo(string ComName)
        {
            switch (ComName)
            {
                case "start":
                    {
                        return -1;  // 用途：未設定
                    }
                case "end":
                    {
                        return -1;  // 用途：未設定
                    }
                case "server":
                    {
                        return 82;
                    }
                case "wait":
                    {
                        return 83;  // 用途：待機命令:サーバ
                    }
                case "if":
                    {
                        return 84;  // 用途：条件命令:サーバ
                    }
                case "prog":
                    {
                        return 85;
                    }
                case "prog_ip":
                    {
                        return 86;
                    }
                case "m_start_s":
                    {
                        return -1;  // 用途：未設定
                    }
                case "m_end_s":
                    {
                        return -1;  // 用途：未設定
                    }
                case "m_message_s":
                    {
                        return 62;
                    }
                case "m_message_ip_s":
                    {
                        return 63;
                    }
                case "m_pass_s":
                    {
                        return 64;
                    }
                case "m_loop_s":
                    {
                        return 65;
                    }
                case "m_font_s":
                    {
                        return 66;
                    }
                case "m_wait_s":
                    {
                        return 67;
                    }
                case "m_if_s":
                    {
                        return 69;
                    }
                case "m_start_r":
                    {
                        return -1;  // 用途：未設定
                    }
                case "m_end_r":
                    {
                        return -1;  // 用途：未設定
                    }
                case "m_message_r":
                    {
                        return 92;
                    }
                case "m_pass_r":
                    {
                        return 94;
                    }
                case "m_sound_r":
                    {
                        return 95;
                    }
                case "m_font_r":
                    {
                        return 96;
                    }
                case "m_wait_r":
                    {
                        return 97;
                    }
                case "m_if_r":
                    {
                        return 99;
                    }
            }

            return 99;
        }

        /// <summary>
        /// Finds the first empty slot in the routine chosen by Access_Routine. The search starts at
        /// slot 1, so slot 0 is never returned, and the result is -1 when every slot from 1 up is
        /// in use.
        /// </summary>
        private int Get_Image_No()
        {
            int NoRe = 0;

            for (int No = 1; No < Max_Command_No; No++)
            {
                if (string.IsNullOrEmpty(Com_Info[Access_Routine, No].Command_Name) == true)
                {
                    NoRe = No;
                    return (NoRe);
                }
            }
            return (-1);
        }

        /// <summary>
        /// Returns true when Add_No exactly equals one of the comma-separated entries of Before_St;
        /// for example, "3,12" contains "12" but not "1" or "2".
        /// </summary>
        private bool Check_Before_No(string Before_St, string Add_No)
        {
            String[] Befor_No = Before_St.Split(',');

            foreach (String zw in Befor_No)
            {
                if (zw == Add_No)
                {
                    return true;
                }
            }
            return false;
        }

        private bool CheckIPAddress(string ip)
        {
            // Counts the dots by comparing the length before and after removing them.
            int dotcount = ip.Length - ip.Replace(".", "").Length;
            if (dotcount != 3)
            {
                return false;
            }

            string[] ip_array = ip.Split('.');

            foreach(string txt in ip_array)
            {
                try
                {
                    // Parsed here only to test that the part is a number; the catch turns any
                    // parse failure into false.
                    int.Parse(txt);
                }
                catch
                {
                    return false;
                }

                if (Int32.Parse(txt) < 0 || Int32.Parse(txt) > 255)
                {
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// Saves an image of each routine's block panel to Report/Routine&lt;n&gt;.jpg in the work
		/// folder, cropped to the area around the placed blocks.
		/// </summary>
		private void Save_Picture()
        {
            //保存ファイルの作成
            MyFunction.Report_Folder_Create();

            // Old reports for every routine are deleted first, so a routine that is now empty
            // leaves no stale image behind; delete errors are ignored.
            try
            {
                for (int NoPic = 0; NoPic < Max_Routine; NoPic++)
                {
                    if (File.Exists(MyFunction.Base_Folder_Name() + "Report/Routine" + NoPic + ".jpg"))
                    {
                        File.Delete(MyFunction.Base_Folder_Name() + "Report/Routine" + NoPic + ".jpg");
                    }
                }
            }
            catch { }

            //保存開始
            for (int NoPic = 0; NoPic < 2; NoPic++)
            {
                // Only routines 0 and 1 are saved, and routine 1 is skipped when _peopleCount is
                // "5" or "6".
                if (NoPic == 1 && (_peopleCount == "5" || _peopleCount == "6"))
                { break;  }

                //コントロールが配置されているか
                bool cont_arrange = false;

                // A routine with no used slot produces no file.
                for (int No = 0; No < Max_Command_No; No++)
                {
                    if (string.IsNullOrEmpty(Com_Info[NoPic, No].Command_Name) == false)
                    {
                        cont_arrange = true;
                        break;
                    }
                }

                if (cont_arrange)
                {
                    // Selects the routine's tab before its panel is drawn; the selection goes back
                    // to tab 0 at the end.
                    if (NoPic == 0)
                    {
                        Program_tab.SelectedIndex = 0;
                    }
                    else
                    {
                        Program_tab.SelectedIndex = 1;
                    }

                    //最大
                    int maxX = 0;
                    // These scans find the bounding box of the blocks' top-left corners over the
                    // used slots.
                    for (int No = 0; No < Max_Command_No; No++)
                    {
                        if (string.IsNullOrEmpty(Com_Info[NoPic, No].Command_Name) == false)
                        {
                            if (maxX < Com_Info[NoPic, No].x) { maxX = Com_Info[NoPic, No].x; }
                        }
                    }

                    //最小
                    int minX = maxX;
                    // minX starts from maxX, which is never smaller than any used x, so this scan
                    // can only lower it.
                    for (int No = 0; No < Max_Command_No; No++)
                    {
                        if (string.IsNullOrEmpty(Com_Info[NoPic, No].Command_Name) == false)
                        {
                            if (minX > Com_Info[NoPic, No].x) { minX = Com_Info[NoPic, No].x; }
                        }
                    }

                    //最大
                    int maxY = 0;
                    for (int No = 0; No < Max_Command_No; No++)
                    {
                        if (string.IsNullOrEmpty(Com_Info[NoPic, No].Command_Name) == false)
                        {
                            if (maxY < Com_Info[NoPic, No].y) { maxY = Com_Info[NoPic, No].y; }
                        }
                    }

                    //最小
                    int minY = maxY;
                    for (int No = 0; No < Max_Command_No; No++)
                    {
                        if (string.IsNullOrEmpty(Com_Info[NoPic, No].Command_Name) == false)
                        {
                            if (minY > Com_Info[NoPic, No].y) { minY = Com_Info[NoPic, No].y; }
                        }
                    }

                    //保存開始
                    if (NoPic == 0)
                    {
                        // Renders the whole panel, then draws the blocks onto it with Draw_Blocks.
                        System.Drawing.Bitmap bp = new Bitmap(DropPanel.Width, DropPanel.Height);
                        DropPanel.DrawToBitmap(bp, new Rectangle(0, 0, DropPanel.Width, DropPanel.Height));
                        MyFunction.Draw_Blocks(bp, DropPanel);

                        // Pads the box by 22 pixels, without going below 0 on the left or top or
                        // past the panel on the right or bottom. The right and bottom also add the
                        // block size, because stored positions are top-left corners. For example,
                        // x from 100 to 300 with graphic_width 160 on an 800-pixel panel crops
                        // from 78 to 482, a width of 404.
                        if (minX >= 22) minX = minX - 22;
                        if (maxX + graphic_width + 22 >= DropPanel.Width) { maxX = DropPanel.Width; }
                        else { maxX = maxX + graphic_width + 22; }

                        if (minY >= 22) minY = minY - 22;
                        if (maxY + graphic_height + 22 >= DropPanel.Height) { maxY = DropPanel.Height; }
                        else { maxY = maxY + graphic_height + 22; }

                        // Clone copies the crop into a new 24-bit bitmap; the using disposes the
                        // full-size bitmap, and bp now refers to the crop.
                        using (System.Drawing.Bitmap whole = bp) bp = whole.Clone(new Rectangle(minX, minY, maxX - minX, maxY - minY), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                        bp.Save(MyFunction.Base_Folder_Name() + "Report/" + "Routine" + NoPic + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                        bp.Dispose();
                    }
                    else
                    {
                        // Same steps for the received-side panel, with padding clamped to that
                        // panel's size.
                        System.Drawing.Bitmap bp = new Bitmap(DropPanel_Recieve.Width, DropPanel_Recieve.Height);
                        DropPanel_Recieve.DrawToBitmap(bp, new Rectangle(0, 0, DropPanel_Recieve.Width, DropPanel_Recieve.Height));
                        MyFunction.Draw_Blocks(bp, DropPanel_Recieve);

                        if (minX >= 22) minX = minX - 22;
                        if (maxX + graphic_width + 22 >= DropPanel_Recieve.Width) { maxX = DropPanel_Recieve.Width; }
                        else { maxX = maxX + graphic_width + 22; }

                        if (minY >= 22) minY = minY - 22;
                        if (maxY + graphic_height + 22 >= DropPanel_Recieve.Height) { maxY = DropPanel_Recieve.Height; }
                        else { maxY = maxY + graphic_height + 22; }

                        using (System.Drawing.Bitmap whole = bp) bp = whole.Clone(new Rectangle(minX, minY, maxX - minX, maxY - minY), System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                        bp.Save(MyFunction.Base_Folder_Name() + "Report/" + "Routine" + NoPic + ".jpg", System.Drawing.Imaging.ImageFormat.Jpeg);
                        bp.Dispose();
                    }
                }
            }
            Program_tab.SelectedIndex = 0;
        }

        /// <summary>
        /// The Escape character (0x1B) sets canceled; this handler only raises the flag.
        /// </summary>
        private void NetClient_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '\x001B')
            {
                canceled = true;
            }
        }

        //オーロラモードか確認
        private bool AuroraMode(List<string> DataList)
        {
            //ブロック命令が１つでもあったらオーロラモード
            foreach (String comUse in DataList)
            {
                // Returns true as soon as any code is one of the wait codes 420–424 or the if
                // codes 430–436. An empty list gives false.
                if(comUse == "420" || 
                    comUse == "421" || 
                    comUse == "422" || 
                    comUse == "423" || 
                    comUse == "424" || 
                    comUse == "430" || 
                    comUse == "431" || 
                    comUse == "432" || 
                    comUse == "433" || 
                    comUse == "434" ||
                    comUse == "435" ||
                    comUse == "436") 
                { return true; }
            }

            return false;
        }

        /// <summary>
        /// Checking the box sends one signal at once and then starts the timer for repeats;
        /// unchecking it only stops the timer.
        /// </summary>
        private void signalcheckBox_Click(object sender, EventArgs e)
        {
            if (signalcheckBox.Checked)
            {
                send_signal();

                signalspantimer.Enabled = true;
            }
            else
            {
                signalspantimer.Enabled = false;
            }
        }

        private void signalspantimer_Tick(object sender, EventArgs e)
        {
            send_signal();
        }

        /// <summary>
        /// Sends "SIGNAL" to the address typed in the four boxes, on port MYPORT. Nothing is sent
        /// while any box is empty.
        /// </summary>
        private void send_signal()
        {
            if (IPAddTextbox1.Text =="" || IPAddTextbox2.Text =="" || IPAddTextbox3.Text =="" || IPAddTextbox4.Text =="")
            {
                return;
            }

            string strIpAddress = IPAddTextbox1.Text + "." + IPAddTextbox2.Text + "." + IPAddTextbox3.Text + "." + IPAddTextbox4.Text;

            //送受信ラベルに貼っておくIP
            ClientA_IP = strIpAddress;
            // All three address fields get the same address and NameSt is cleared, so entries
            // drawn afterwards label the target by its address alone.
            Server_IP = strIpAddress;
            ClientB_IP = strIpAddress;
            NameSt = "";
            //定期信号では送る文はない。
            MessageSt = "定期信号//";
            //サーバのIPアドレスを指定 

            IPEndPoint hostzw = new IPEndPoint(System.Net.IPAddress.Parse(strIpAddress), MYPORT);
            // IPAddress.Parse throws FormatException when the joined text is not an address.
            Send(hostzw, "SIGNAL");
        }

        /// <summary>
        /// Disposes the designer's components container along with the form when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
