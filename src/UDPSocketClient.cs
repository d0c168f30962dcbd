/*
 * Sends and receives UTF-8 text over UDP. Listen binds a single listener and starts a background
 * thread that loops on Receive, raising ReceivedData on that thread for each datagram. Close
 * clears the listener field and closes the socket, and that ends the loop. Send opens its own
 * socket for each call, separate from the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MILANOR
{
    /// <summary>
    /// UDPでの文字列の送受信（UTF-8、1回の送信で1データグラム）。
    /// </summary>
    public class UDPSocketClient
    {
        public delegate void DataEventHandler(string data, EndPoint ep);

        /// <summary>
        /// 受信した時に受信スレッドから発生します。
        /// </summary>
        public event DataEventHandler ReceivedData;

        private UdpClient listener;

        /// <summary>
        /// portで受信を始めます。使用中のportでは例外になります。
        /// </summary>
        public void Listen(int port)
        {
            // Because Close runs first, calling Listen again replaces the old listener. The old
            // thread then finds its socket is no longer the current one and exits.
            Close();
            // UdpClient(port) shares a taken port under Mono; bind it without address reuse so a
            // second copy of the program gets an error.
            UdpClient udp = new UdpClient(AddressFamily.InterNetwork);
            udp.Client.ExclusiveAddressUse = true;
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            udp.Client.ReceiveBufferSize = 1024 * 1024;
            listener = udp;
            Thread thread = new Thread(() => Receive_Loop(udp));
            thread.IsBackground = true;
            thread.Start();
        }

        private void Receive_Loop(UdpClient udp)
        {
            while (true)
            {
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, 0);
                byte[] data;
                try
                {
                    data = udp.Receive(ref ep);
                }
                catch (SocketException)
                {
                    // The check compares against the field: after Close or a new Listen, the field
                    // no longer holds this socket, so the error is taken as shutdown.
                    if (udp != listener) return;   // 閉じられた
                    continue;                      // ICMPの到達不能などは無視して受信を続ける
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                try
                {
                    DataEventHandler handler = ReceivedData;
                    // Copying the event into a local means a handler removed between the null
                    // check and the call cannot cause a null call.
                    if (handler != null) handler(Encoding.UTF8.GetString(data), ep);
                }
                catch
                {
                    // 受信処理側の例外で受信を止めない
                }
            }
        }

        /// <summary>
        /// hostのportへtextを送ります。失敗すると例外になります。
        /// </summary>
        public void Send(string host, int port, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (UdpClient udp = new UdpClient())
            {
                udp.Send(data, data.Length, host, port);
            }
        }

        /// <summary>
        /// 受信を止めます。
        /// </summary>
        public void Close()
        {
            UdpClient udp = listener;
            // The field is cleared before the close, so the receive thread, woken by the close,
            // sees its socket is no longer current and stops.
            listener = null;
            if (udp != null) udp.Close();
        }
    }
}
