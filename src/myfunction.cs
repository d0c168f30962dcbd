using System.Drawing.Drawing2D;
using System.Windows.Forms;

using System.Net.Sockets;

public class MyFunction	
{
    public static string Base_Folder_Name()
    {
        string Base_Folder;

        // Paths built from this result are joined directly, so it always ends in a backslash.
        Base_Folder = System.Windows.Forms.Application.StartupPath + "\\";

        return (Base_Folder);
    }
    public static void Report_Folder_Create()
    {
        // CreateDirectory does nothing if the folder already exists, so this can be called before
        // every save.
        System.IO.Directory.CreateDirectory(Base_Folder_Name() + "Report");
    }

}
