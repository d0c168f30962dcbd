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
        /// <summary>
        /// Signature for handing DoActionCommand from the receive worker thread to the UI thread.
        /// </summary>
        private delegate void DoActionCommandDelegate();
    }
}
