// Stand-in for the CyUSB library (USB and HID device access, not served here), over a simulated
// bus: the folder that the environment variable CYUSB_BUS names. Each sub-folder is one attached
// device, named KIND_VVVV_PPPP (KIND HID or USB, vendor and product id in hex), e.g. HID_0B05_1654.
// The devices behave as a mouse and its bootloader do (see SimDevice below).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace CyUSB
{
    public delegate void App_PnP_Callback(IntPtr pnpEvent, IntPtr hRemovedDevice);

    public static class CyConst
    {
        public const byte DEVICES_CYUSB = 0x01;
        public const byte DEVICES_HID = 0x04;
        public static readonly IntPtr DBT_DEVICEARRIVAL = new IntPtr(0x8000);
        public static readonly IntPtr DBT_DEVICEREMOVECOMPLETE = new IntPtr(0x8004);
    }

    public class USBDevice
    {
        public int VendorID { get; private set; }
        public int ProductID { get; private set; }
        /// <summary>The device's folder on the simulated bus.</summary>
        public string Path { get; private set; }

        internal USBDevice(string path, int vid, int pid)
        {
            Path = path;
            VendorID = vid;
            ProductID = pid;
        }
    }

    /// <summary>The devices of the asked kinds now on the bus; each call looks again.</summary>
    public class USBDeviceList : IDisposable
    {
        private readonly byte mask;

        public USBDeviceList(byte deviceMask, App_PnP_Callback fnCallBack)
        {
            mask = deviceMask;
        }

        private List<USBDevice> Devices()
        {
            var list = new List<USBDevice>();
            string bus = Environment.GetEnvironmentVariable("CYUSB_BUS");
            if (string.IsNullOrEmpty(bus) || !Directory.Exists(bus))
                return list;
            foreach (string dir in Directory.GetDirectories(bus))
            {
                string[] part = System.IO.Path.GetFileName(dir).Split('_');
                int vid, pid;
                if (part.Length != 3 || !int.TryParse(part[1], NumberStyles.HexNumber, null, out vid) || !int.TryParse(part[2], NumberStyles.HexNumber, null, out pid))
                    continue;
                if (part[0] == "HID" && (mask & CyConst.DEVICES_HID) != 0)
                    list.Add(new CyHidDevice(dir, vid, pid));
                else if (part[0] == "USB" && (mask & CyConst.DEVICES_CYUSB) != 0)
                    list.Add(new CyUSBDevice(dir, vid, pid));
            }
            return list;
        }

        public int Count { get { return Devices().Count; } }

        public USBDevice this[int VID, int PID]
        {
            get { return Devices().Find(d => d.VendorID == VID && d.ProductID == PID); }
        }

        public USBDevice this[string path]
        {
            get { return Devices().Find(d => d.Path == path); }
        }

        public USBDevice Add()
        {
            return null;
        }

        public void Remove(IntPtr hDev)
        {
        }

        /// <summary>The list holds no device handles here, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    public class CyHidReport
    {
        public byte[] DataBuf;
        public int RptByteLen { get { return DataBuf.Length - 1; } }

        internal CyHidReport(int len)
        {
            DataBuf = new byte[len + 1];
        }
    }

    /// <summary>A HID device: 64-byte reports after the report id byte.</summary>
    public class CyHidDevice : USBDevice
    {
        public CyHidReport Outputs = new CyHidReport(64);
        public CyHidReport Inputs = new CyHidReport(64);

        internal CyHidDevice(string path, int vid, int pid) : base(path, vid, pid) { }

        public bool WriteOutput()
        {
            return SimDevice.Receive(Path, Outputs.DataBuf, 1, Outputs.RptByteLen);
        }

        public bool ReadInput()
        {
            byte[] answer = SimDevice.Answer(Path);
            if (answer == null)
                return false;
            Array.Clear(Inputs.DataBuf, 0, Inputs.DataBuf.Length);
            Array.Copy(answer, 0, Inputs.DataBuf, 1, Math.Min(answer.Length, Inputs.RptByteLen));
            return true;
        }
    }

    public class CyBulkEndPoint
    {
        private readonly string path;
        private readonly bool bIn;

        internal CyBulkEndPoint(string path, bool bIn)
        {
            this.path = path;
            this.bIn = bIn;
        }

        public bool XferData(ref byte[] buf, ref int len)
        {
            if (!bIn)
                return SimDevice.Receive(path, buf, 0, len);
            byte[] answer = SimDevice.Answer(path);
            if (answer == null)
                return false;
            len = Math.Min(len, answer.Length);
            Array.Copy(answer, buf, len);
            return true;
        }
    }

    /// <summary>A device on the CyUSB driver, reached through its bulk endpoints.</summary>
    public class CyUSBDevice : USBDevice
    {
        public CyBulkEndPoint BulkOutEndPt { get; private set; }
        public CyBulkEndPoint BulkInEndPt { get; private set; }

        internal CyUSBDevice(string path, int vid, int pid) : base(path, vid, pid)
        {
            BulkOutEndPt = new CyBulkEndPoint(path, false);
            BulkInEndPt = new CyBulkEndPoint(path, true);
        }
    }

    /// <summary>
    /// What the simulated devices do with the data they are sent.
    /// A mouse in application firmware: the report 11 AA BB makes it re-appear as its bootloader,
    /// the folder HID_0B05_1A2B; every report it takes is appended as hex to its file "reports".
    /// The bootloader takes the .dld records FF38 (enter, 8-byte key), FF39 (key, 2-byte block
    /// number, 64 data bytes, 2 checksum bytes, the first the low byte of the data's sum) and FF3B
    /// (exit, key), arriving whole or in report-sized pieces. The key the enter record brings is
    /// the one the others must carry. Each record is answered with one status byte: 01 done, 02
    /// wrong key, 04 wrong checksum, 08 unknown record. Written blocks land in its file "flash.bin" at
    /// block number x 64. After FF3B it re-appears as the mouse it was.
    /// </summary>
    internal static class SimDevice
    {
        public const byte OK = 0x01, BAD_KEY = 0x02, BAD_CHECKSUM = 0x04, BAD_RECORD = 0x08;

        private class State
        {
            public List<byte> Pending = new List<byte>();
            public byte[] Key;
            public byte[] Answer;
        }

        private static readonly Dictionary<string, State> states = new Dictionary<string, State>();

        private static State StateOf(string path)
        {
            lock (states)
            {
                State s;
                if (!states.TryGetValue(path, out s))
                    states[path] = s = new State();
                return s;
            }
        }

        private static bool IsBootloader(string path)
        {
            return System.IO.Path.GetFileName(path).EndsWith("_1A2B", StringComparison.OrdinalIgnoreCase);
        }

        public static bool Receive(string path, byte[] buf, int offset, int len)
        {
            if (!Directory.Exists(path))
                return false;
            if (!IsBootloader(path))
            {
                File.AppendAllText(System.IO.Path.Combine(path, "reports"), BitConverter.ToString(buf, offset, len).Replace("-", "") + "\n");
                if (buf[offset] == 0x11 && buf[offset + 1] == 0xAA && buf[offset + 2] == 0xBB)
                    Reappear(path, "HID_0B05_1A2B");
                return true;
            }
            State s = StateOf(path);
            lock (s)
            {
                s.Pending.AddRange(new ArraySegment<byte>(buf, offset, len));
                int need = s.Pending.Count < 2 || s.Pending[0] != 0xFF ? 0 : s.Pending[1] == 0x39 ? 78 : 10;
                if (need == 0 || s.Pending.Count >= need)
                {
                    byte[] record = s.Pending.GetRange(0, Math.Max(need, Math.Min(2, s.Pending.Count))).ToArray();
                    s.Pending.Clear();
                    s.Answer = new[] { Execute(path, s, record) };
                }
            }
            return true;
        }

        public static byte[] Answer(string path)
        {
            State s = StateOf(path);
            lock (s)
            {
                byte[] answer = s.Answer;
                s.Answer = null;
                return answer;
            }
        }

        private static byte Execute(string path, State s, byte[] r)
        {
            if (r.Length < 10 || r[0] != 0xFF || (r[1] != 0x38 && r[1] != 0x39 && r[1] != 0x3B))
                return BAD_RECORD;
            byte[] key = new byte[8];
            Array.Copy(r, 2, key, 0, 8);
            if (r[1] == 0x38)
            {
                s.Key = key;
                return OK;
            }
            if (s.Key == null || BitConverter.ToString(s.Key) != BitConverter.ToString(key))
                return BAD_KEY;
            if (r[1] == 0x3B)
            {
                s.Key = null;
                Reappear(path, ReadOr(path, "appfw", null));
                return OK;
            }
            int sum = 0;
            for (int i = 12; i < 76; i++)
                sum += r[i];
            if ((byte)sum != r[76])
                return BAD_CHECKSUM;
            using (var flash = new FileStream(System.IO.Path.Combine(path, "flash.bin"), FileMode.OpenOrCreate))
            {
                flash.Position = ((r[10] << 8) | r[11]) * 64;
                flash.Write(r, 12, 64);
            }
            return OK;
        }

        private static string ReadOr(string path, string file, string otherwise)
        {
            string f = System.IO.Path.Combine(path, file);
            return File.Exists(f) ? File.ReadAllText(f).Trim() : otherwise;
        }

        private static void Reappear(string path, string name)
        {
            if (string.IsNullOrEmpty(name))
                return;
            string to = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(path), name);
            Directory.Move(path, to);
            File.WriteAllText(System.IO.Path.Combine(to, "appfw"), System.IO.Path.GetFileName(path));
        }
    }
}
