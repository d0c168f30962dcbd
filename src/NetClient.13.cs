using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO.Compression;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using HidSharp;

namespace MILANOR
{
    public partial class NetClient : System.Windows.Forms.Form
    {
        // Command = No,Command_Name,x,y,Next_No,Before_No,Next_No2,Para

        private struct Command_Info
        {
            /// <summary>
            /// Fields follow the order of the Command line above; Next_No, Before_No and Next_No2
            /// hold step numbers as text, not as Int32 like No.
            /// </summary>
            public Int32 No;
            public string Command_Name;
            public Int32 x, y;
            public string Next_No;
            public string Before_No;
            public string Next_No2;
            public string Para;
        }

        /// <summary>
        /// Signatures for marshalling log and progress updates from worker threads onto the UI
        /// thread.
        /// </summary>
        private delegate void PrintStringInvoker(String str, Color col);
        private delegate void UpdateProgressBarDelegate();
    }
}
