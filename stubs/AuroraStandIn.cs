// Stands in for the USB HID unit that AuroraDevice drives (none on these machines), at HidSharp's level: a
// DeviceList holding one HidDevice whose HidStream behaves like the unit. The person running it
// steers it through one text file (path handed to StandInList), read while it runs:
//   the file exists = the unit is plugged in (creating/deleting it raises the list's Changed);
//   lines temperature=23.5 (°C), brightness=120, signal=ON or OFF, name=... (product string,
//   default AuroraDevice.Model; another name acts as an older or foreign unit).
// Every 0.5 s it sends the frame 0001,T,0002,L,0003,S,0000, one input report per value (report ID 0,
// the 16-bit value little-endian in bytes 1-2; T = °C x 100, S = 00F0 for OFF, 000F for ON).
// It takes the transferred bytes (byte 1 of each output report); once a program is complete
// (248 ... 250, or a 251 transfer followed by 0.5 s without bytes) it sends FFFF before the next
// frame, as the unit does when the run ends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using HidSharp;
using MILANOR;

namespace AuroraStandIn
{
    public class StandInList : DeviceList
    {
        public readonly StandInDevice Unit;

        public StandInList(string file)
        {
            Unit = new StandInDevice(file);
            bool was = File.Exists(file);
            new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(200);
                    if (File.Exists(file) == was) continue;
                    was = !was;
                    RaiseChanged();
                }
            }) { IsBackground = true }.Start();
        }

        public override IEnumerable<Device> GetAllDevices()
        {
            return File.Exists(Unit.FileName) ? new Device[] { Unit } : new Device[0];
        }

        public override bool AreDriversBeingInstalled { get { return false; } }
    }

    public class StandInDevice : HidDevice
    {
        public readonly string FileName;
        public byte[] LastProgram;          // the last program taken, for whoever looks
        private string[] lines = new string[0];

        public StandInDevice(string file) { FileName = file; }

        public string Value(string key, string def)
        {
            try { lines = File.ReadAllLines(FileName); } catch (IOException) { }
            foreach (string l in lines)
            {
                string[] kv = l.Split('=');
                if (kv.Length == 2 && kv[0].Trim() == key) return kv[1].Trim();
            }
            return def;
        }

        public ushort[] Frame()
        {
            double t = double.Parse(Value("temperature", "0"), CultureInfo.InvariantCulture);
            ushort l = ushort.Parse(Value("brightness", "0"));
            ushort s = (ushort)(Value("signal", "OFF").ToUpper() == "ON" ? 0x000F : 0x00F0);
            return new ushort[] { 1, (ushort)Math.Round(t * 100), 2, l, 3, s, 0 };
        }

        protected override DeviceStream OpenDeviceDirectly(OpenConfiguration c) { return new StandInStream(this); }
        public override string GetFileSystemName() { return FileName; }
        public override string DevicePath { get { return FileName; } }
        public override string GetProductName(GetStringFlags f) { return Value("name", AuroraDevice.Model); }
        public override string GetManufacturer(GetStringFlags f) { return "stand-in"; }
        public override string GetSerialNumber(GetStringFlags f) { return ""; }
        public override int GetMaxInputReportLength() { return 65; }
        public override int GetMaxOutputReportLength() { return 65; }
        public override int GetMaxFeatureReportLength() { return 0; }
        public override int VendorID { get { return 0; } }
        public override int ProductID { get { return 0; } }
        public override int ReleaseNumberBcd { get { return 0; } }
    }

    public class StandInStream : HidStream
    {
        private readonly StandInDevice unit;
        private readonly Queue<ushort> reports = new Queue<ushort>();
        private DateTime nextFrame = DateTime.Now, lastByte;
        private List<byte> program;
        private bool ended, closed;

        public StandInStream(StandInDevice d) : base(d) { unit = d; ReadTimeout = WriteTimeout = 3000; }

        public override int ReadTimeout { get; set; }
        public override int WriteTimeout { get; set; }

        private void Check()
        {
            if (closed) throw new ObjectDisposedException("StandInStream");
            if (!File.Exists(unit.FileName)) throw new IOException("unplugged");
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            while (true)
            {
                Check();
                lock (reports)
                {
                    if (program != null && program[0] == 251 && DateTime.Now - lastByte > TimeSpan.FromSeconds(0.5)) End();
                    if (reports.Count == 0 && ended) { ended = false; reports.Enqueue(0xFFFF); }
                    if (reports.Count == 0 && DateTime.Now >= nextFrame)
                    {
                        nextFrame = DateTime.Now.AddSeconds(0.5);
                        foreach (ushort v in unit.Frame()) reports.Enqueue(v);
                    }
                    if (reports.Count > 0)
                    {
                        int n = Math.Min(count, 65);
                        ushort v = reports.Dequeue();
                        Array.Clear(buffer, offset, n);
                        buffer[offset + 1] = (byte)v;
                        buffer[offset + 2] = (byte)(v >> 8);
                        return n;
                    }
                }
                Thread.Sleep(20);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            Check();
            byte b = buffer[offset + 1];
            lock (reports)
            {
                if (program == null && b != 248 && b != 251) return;
                if (program == null) program = new List<byte>();
                program.Add(b);
                lastByte = DateTime.Now;
                if (program[0] == 248 && b == 250) End();
            }
        }

        private void End()
        {
            unit.LastProgram = program.ToArray();
            Console.WriteLine("stand-in: program taken: " + string.Join(" ", program));
            program = null;
            ended = true;
        }

        public override void GetFeature(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override void SetFeature(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            closed = true;
            base.Dispose(disposing);
        }
    }
}
