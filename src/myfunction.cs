/*
 * Static helpers used by the client. They manage the work folder and its Report subfolder, split
 * and edit separator-delimited strings, and look up colors and parameter counts. They also size
 * diagram shapes, draw blocks onto panel snapshots, read a SEND section from a file, clean ini
 * lines, delete folders and open files. Base_Folder_Name creates the work folder on every call, so
 * paths built from it can be written to at once. Get_Para_Count is the only instance method.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Text;
using System.Windows.Forms;

using System.Net.Sockets;

public class MyFunction	
{
    public static string Base_Folder_Name()
    {
        string Base_Folder;

        // 作業用フォルダ（一時ファイル専用）。クライアントは終了時にこの中のファイルを全て削除するので、
        // プログラムのフォルダそのものは指さない。Paths built from this result are joined directly,
        // so it always ends in a separator.
        Base_Folder = System.Windows.Forms.Application.StartupPath + "/Work/";
        // CreateDirectory does nothing when the folder already exists, so each call is cheap and
        // every caller gets a folder that exists.
        Directory.CreateDirectory(Base_Folder);

        return (Base_Folder);
    }
    public static void Report_Folder_Create()
    {
        // Base_Folder_Name creates the parent work folder before Report is added.
        System.IO.Directory.CreateDirectory(Base_Folder_Name() + "Report");
    }


    /// <summary>
    /// sepで区切られたsrcのpos番目（1から数える）の項目を返します。無い時は""。
    /// </summary>
    public static string CutData(string src, int pos, char sep)
    {
        if (src == null || pos < 1) return "";
        string[] sp = src.Split(sep);
        // For example, CutData("a,b,c", 2, ',') gives "b", and pos 4 gives "".
        return pos <= sp.Length ? sp[pos - 1] : "";
    }

    /// <summary>
    /// sepで区切られたsrcのindex番目（0から数える）の項目をvalueに置き換えます。
    /// 項目が足りない時は空の項目で埋めます。
    /// </summary>
    public static string change_Array_Data(string src, char sep, int index, string value)
    {
        // A null src is treated as an empty string, which splits into one empty item.
        System.Collections.Generic.List<string> sp = new System.Collections.Generic.List<string>((src ?? "").Split(sep));
        while (sp.Count <= index) sp.Add("");
        sp[index] = value;
        return string.Join(sep.ToString(), sp);
    }

    /// <summary>
    /// 色番号（"0"～"7"）から色を返します。0:赤 1:緑 2:青 3:黄 4:紫 5:水 6:白 それ以外:黒
    /// </summary>
    public static Color Get_ColorName(string no)
    {
        switch (no)
        {
            case "0": return Color.Red;
            case "1": return Color.Lime;
            case "2": return Color.Blue;
            case "3": return Color.Yellow;
            case "4": return Color.Fuchsia;
            case "5": return Color.Aqua;
            case "6": return Color.White;
            default: return Color.Black;
        }
    }

    /// <summary>
    /// .sf16ファイルのSEND以降の行を「/」でつないで、USB機器へ送るバイト列の文字列にします。
    /// ファイルが無い・読めない・SENDが無い時は""。
    /// </summary>
    public static string Create_Socket_List(string path)
    {
        try
        {
            string[] lines = File.ReadAllLines(path, Encoding.Default);
            // Needs an exact whole-line match, so " SEND" or "send" is not found.
            int start = Array.IndexOf(lines, "SEND");
            if (start == -1) return "";
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            for (int i = start + 1; i < lines.Length; i++)
            {
                // Blank lines are skipped and the others are trimmed; for example, "SEND", " 01 ",
                // "", "02" gives "01/02".
                if (lines[i].Trim() != "") list.Add(lines[i].Trim());
            }
            return string.Join("/", list);
        }
        catch
        {
            return "";
        }
    }

    /// <summary>
    /// ini行のコメント（「;」または「#」から行末まで）を削除します。
    /// </summary>
    public static string Delete_Comment(string line)
    {
        // For example, "port=80 ;main" becomes "port=80 "; the remaining spaces are removed
        // separately by Delete_Blank.
        int i = line.IndexOfAny(new char[] { ';', '#' });
        return i == -1 ? line : line.Substring(0, i);
    }

    /// <summary>
    /// ini行の空白（半角・全角・タブ）を全て削除します。
    /// </summary>
    public static string Delete_Blank(string line)
    {
        return line.Replace(" ", "").Replace("\u3000", "").Replace("\t", "");
    }

    /// <summary>
    /// コマンド番号と種類から、種類の後に続く設定値の数を返します。
    /// </summary>
    public int Get_Para_Count(int comNo, int kind)
    {
        switch (comNo)
        {
            // For example, a wait with kind 4 takes 2 values, kind 3 takes 1 and kind 5 takes
            // none.
            case 83: return kind <= 3 ? 1 : kind == 4 ? 2 : 0;                 // wait
            case 84: return kind <= 4 ? 1 : kind <= 6 ? 2 : 0;                 // if
            case 67: case 97: return kind == 0 ? 2 : kind <= 4 ? 1 : 0;        // m_wait_s / m_wait_r
            case 69: return kind <= 1 ? 2 : (kind >= 4 && kind <= 10) ? 1 : 0; // m_if_s
            case 99: return kind <= 1 ? 2 : (kind >= 4 && kind <= 7) ? 1 : 0;  // m_if_r
            case 65: return kind == 0 ? 1 : 0;                                 // m_loop_s
            case 62: return kind == 1 ? 1 : 0;                                 // m_message_s
            case 63: return kind == 0 ? 1 : 2;                                 // m_message_ip_s
            case 64: case 94: return kind == 1 ? 0 : 1;                        // m_pass_s / m_pass_r
            case 66: case 96: return 1;                                        // m_font_s / m_font_r
            case 85: return 1;                                                 // prog
            case 86: return 2;                                                 // prog_ip
            case 54: return (kind == 4 || kind == 5) ? 2 : ((kind >= 8 && kind <= 11) || kind == 14 || kind == 15 || kind == 18 || kind == 19) ? 1 : 0; // m_if（サーバー）
            case 72: return (kind == 0 || kind == 2) ? 1 : 0;                 // client
            case 76: case 77: return (kind == 0 || kind == 2) ? 2 : kind == 1 ? 1 : 0; // client_g / client_ip
            case 52: return (kind >= 1 && kind <= 7) ? 1 : 0;                  // m_message（サーバー）
            case 53: return 1;                                                 // m_pass（サーバー）
            default: return 0;                                                 // server, m_message_r, m_sound_r, standby, if, alarm, start/end
        }
    }

    /// <summary>
    /// アクティビティ図での図形の横幅。開始・終了は丸、その他はコメントが入る幅。
    /// </summary>
    public static int Graphic_Width(string comName, string para)
    {
        return Is_StartEnd(comName) ? 40 : 160;
    }

    /// <summary>
    /// アクティビティ図での図形の縦幅。条件分岐はひし形なので高くする。
    /// </summary>
    public static int Graphic_Height(string comName, string para)
    {
        if (Is_StartEnd(comName)) return 40;
        // Any name containing "if", such as "if", "m_if_s" or "m_if_r", gets the taller 60-pixel
        // shape.
        return comName.IndexOf("if") != -1 ? 60 : 40;
    }

    private static bool Is_StartEnd(string comName)
    {
        // The prefix tests cover both the _s and _r forms of the start and end markers.
        return comName == "start" || comName == "end" || comName.StartsWith("m_start") || comName.StartsWith("m_end");
    }

    /// <summary>
    /// DrawToBitmapで描いたパネルの絵に、見えているブロック（パネル上のPictureBox）の図柄をその位置に描き足します。
    /// MonoのDrawToBitmapは子コントロールを描かないためです。
    /// </summary>
    public static void Draw_Blocks(Bitmap bp, Control panel)
    {
        using (Graphics g = Graphics.FromImage(bp))
        {
            foreach (Control block in panel.Controls)
            {
                // Blocks are drawn in Controls order at their Location, which is relative to the
                // panel and so matches the bitmap's origin.
                if (block.Visible && block is PictureBox && ((PictureBox)block).Image != null) g.DrawImage(((PictureBox)block).Image, block.Location);
            }
        }
    }

    /// <summary>
    /// 現在時刻を「HH:mm:ss」で返します。
    /// </summary>
    public static string Get_Time()
    {
        return DateTime.Now.ToString("HH:mm:ss");
    }

    /// <summary>
    /// フォルダを中身ごと削除します。無い・消せない時は何もしません。
    /// </summary>
    public static void DeleteFolder(string path)
    {
        try
        {
            Directory.Delete(path, true);
        }
        catch
        {
        }
    }

    /// <summary>
    /// ファイルを既定のアプリで開きます。Mono（Linux）は実行ファイルでないファイルを開けないので、xdg-openに渡します。
    /// </summary>
    public static System.Diagnostics.Process Open_File(string path)
    {
        if (Environment.OSVersion.Platform != PlatformID.Unix)
        {
            return System.Diagnostics.Process.Start(path);
        }
        // The path is quoted so that spaces keep it one argument; with UseShellExecute false,
        // xdg-open is started directly.
        System.Diagnostics.ProcessStartInfo info = new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + path + "\"");
        info.UseShellExecute = false;
        return System.Diagnostics.Process.Start(info);
    }
}
