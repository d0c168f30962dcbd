/*
 * Starts the Windows Forms application with visual styles and GDI+ text rendering turned off, and
 * keeps it running until the Menu form closes.
 */
using System;
using System.Windows.Forms;

namespace MILANOR
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイント。メニュー画面から始めます。
        /// </summary>
        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Menu());
        }
    }
}
