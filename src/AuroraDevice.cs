using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using HidSharp;

namespace MILANOR
{
    public delegate void DeviceDataEventHandler(object sender, DeviceDataEventArgs e);
    public delegate void DeviceErrorEventHandler(object sender, DeviceErrorEventArgs e);
    public delegate void DeviceMessageEventHandler(object sender, DeviceMessageEventArgs e);

    public class DeviceDataEventArgs : EventArgs
    {
        public byte[] data;     // レポートのバイト列（先頭はレポートID）
        public DeviceDataEventArgs(byte[] d) { data = d; }
    }
    public class DeviceErrorEventArgs : EventArgs
    {
        public string message;
        public DeviceErrorEventArgs(string m) { message = m; }
    }
    public class DeviceMessageEventArgs : EventArgs
    {
        public string message;
        public DeviceMessageEventArgs(string m) { message = m; }
    }

    /// <summary>
    /// The USB HID unit through HidSharp. Every event is raised on the thread that
    /// created the component (the UI thread), by Post to the SynchronizationContext found there.
    /// </summary>
    public class AuroraDevice : Component
    {
        // The code names no VID/PID. The unit is recognised by its HID product string, taken from the
        // names the form's messages use: a product name starting with Family is the unit (IsPresent);
        // the exact name Model is the current unit, for which get_old() is true (false means an older one).
        public const string Family = "オーロラクロック";
        public const string Model = "オーロラクロック２";

        // The device list searched: HidSharp's DeviceList.Local unless a stand-in list is handed in
        // here before the component is created (stubs/).
        public static DeviceList Devices;

        private readonly DeviceList list = Devices ?? DeviceList.Local;
        private readonly SynchronizationContext ctx = SynchronizationContext.Current;
        private readonly object sync = new object();
        private HidStream stream, reading;
        private bool watching, present;
        private EventHandler arrived, removed;

        public AuroraDevice() { }
        public AuroraDevice(IContainer container) { container.Add(this); }

        // The list is watched only once someone listens for arrival or removal.
        public event EventHandler DeviceArrived { add { Watch(); arrived += value; } remove { arrived -= value; } }
        public event EventHandler DeviceRemoved { add { Watch(); removed += value; } remove { removed -= value; } }
        public event EventHandler TransferCompleted;
        public event DeviceDataEventHandler DataRecieved;
        public event DeviceDataEventHandler DataSend;
        public event DeviceErrorEventHandler DeviceError;
        public event DeviceMessageEventHandler DeviceMessage;

        private HidDevice Find()
        {
            return list.GetHidDevices().FirstOrDefault(d => Name(d).StartsWith(Family));
        }

        // Devices without a product string (or not readable) count as no name.
        private static string Name(HidDevice d)
        {
            try { return d.GetProductName() ?? ""; }
            catch (Exception) { return ""; }
        }

        public bool IsPresent() { return Find() != null; }

        public bool get_old()
        {
            HidDevice d = Find();
            return d != null && Name(d) == Model;
        }

        public void Connect()
        {
            HidDevice d;
            lock (sync)
            {
                if (stream != null) return;
                d = Find();
                if (d == null) return;
                try { stream = d.Open(); }
                catch (Exception ex) { Error(ex); return; }
            }
            Post(() => { if (DeviceMessage != null) DeviceMessage(this, new DeviceMessageEventArgs(Name(d) + " 接続")); });
        }

        public void ReadStart()
        {
            HidStream s;
            lock (sync)
            {
                s = stream;
                if (s == null || s == reading) return;
                reading = s;
            }
            new Thread(() => ReadLoop(s)) { IsBackground = true }.Start();
        }

        private void ReadLoop(HidStream s)
        {
            byte[] buf = new byte[s.Device.GetMaxInputReportLength()];
            while (true)
            {
                int n;
                try { n = s.Read(buf, 0, buf.Length); }
                catch (TimeoutException) { continue; }
                catch (Exception ex) { if (s == stream) Error(ex); return; }
                byte[] d = new byte[n];
                Array.Copy(buf, d, n);
                Post(() => { if (DataRecieved != null) DataRecieved(this, new DeviceDataEventArgs(d)); });
            }
        }

        // One output report: report ID 0, then the bytes, padded to the max output report length.
        public void Transfer(byte[] data)
        {
            Connect();
            try
            {
                lock (sync)
                {
                    if (stream == null) throw new System.IO.IOException("接続されていません");
                    byte[] report = new byte[stream.Device.GetMaxOutputReportLength()];
                    Array.Copy(data, 0, report, 1, Math.Min(data.Length, report.Length - 1));
                    stream.Write(report);
                }
            }
            catch (Exception ex) { Error(ex); return; }
            byte[] sent = (byte[])data.Clone();
            Post(() => { if (DataSend != null) DataSend(this, new DeviceDataEventArgs(sent)); });
            Post(() => { if (TransferCompleted != null) TransferCompleted(this, EventArgs.Empty); });
        }

        private void Watch()
        {
            lock (sync)
            {
                if (watching) return;
                watching = true;
                present = IsPresent();
            }
            list.Changed += List_Changed;
        }

        // HidSharp raises Changed on its own thread for any device; only a change of presence counts.
        private void List_Changed(object sender, DeviceListChangedEventArgs e)
        {
            bool now = IsPresent();
            lock (sync)
            {
                if (now == present) return;
                present = now;
                if (!now) Close();
            }
            Post(() => { EventHandler h = now ? arrived : removed; if (h != null) h(this, EventArgs.Empty); });
        }

        private void Close()
        {
            HidStream s = stream;
            stream = null;
            reading = null;
            if (s != null) s.Dispose();
        }

        private void Error(Exception ex)
        {
            Post(() => { if (DeviceError != null) DeviceError(this, new DeviceErrorEventArgs(ex.Message)); });
        }

        private void Post(Action a)
        {
            if (ctx != null) ctx.Post(_ => a(), null); else a();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (watching) list.Changed -= List_Changed;
                lock (sync) Close();
            }
            base.Dispose(disposing);
        }
    }
}
