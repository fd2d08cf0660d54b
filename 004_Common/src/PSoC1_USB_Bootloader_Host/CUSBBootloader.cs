using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace PSoC1_USB_Bootloader_Host
{
    /// <summary>
    /// Writes a .dld file to the bootloader over a transport. The .dld holds one command record
    /// a line in ASCII hex, sent as it stands: FF38 (enter bootloader), FF39 (write a block),
    /// FF3B (exit bootloader). The device answers each record with a status byte.
    /// UpdateFirmware returns 0 on success, else the Steps value of the step that failed
    /// (1 connect, 2 enter bootloader, 3 program, 4 exit bootloader), or -1 for a file that
    /// can't be read.
    /// </summary>
    public abstract class CUSBBootloader : IBootloader
    {
        public delegate void UpdateUI(int value);

        /// <summary>Raised once with the number of steps (records) of the update.</summary>
        public event UpdateUI HexDataCheckSum;
        /// <summary>Raised with 1 for each step done.</summary>
        public event UpdateUI UpdateUIDelegate;
        public event UpdatingStatusHandler OnStatusChange;
        public event UpdatingPacketsHandler OnSendPacket;

        private const byte STATUS_OK = 0x01;
        private readonly ITransport transport;

        protected CUSBBootloader(ITransport transport)
        {
            this.transport = transport;
        }

        public int UpdateFirmware(string filePath, string devicePath)
        {
            List<byte[]> records = ParseDld(filePath);
            Status(Steps.PARSEDDLD, records != null);
            if (records == null)
                return -1;
            if (!transport.ConnectToUSBDevice(devicePath))
                return Status(Steps.CONNECTTOUSB, false);
            Status(Steps.CONNECTTOUSB, true);
            try
            {
                HexDataCheckSum?.Invoke(records.Count);
                foreach (byte[] record in records)
                {
                    Steps step = record[1] == 0x38 ? Steps.ENTERBOOTLOADER : record[1] == 0x3B ? Steps.EXITBOOTLOADER : Steps.PROGRAM;
                    if (!Send(record))
                        return Status(step, false);
                    UpdateUIDelegate?.Invoke(1);
                }
                Status(Steps.EXITBOOTLOADER, true);
                return 0;
            }
            finally
            {
                transport.DisconnectFromUSBDevice();
                Status(Steps.DISCONNECTFROMUSB, true);
            }
        }

        private bool Send(byte[] record)
        {
            byte[] packet = (byte[])record.Clone();
            OnSendPacket?.Invoke(Packets.OUT, packet);
            byte[] status;
            if (!transport.WriteData(ref packet) || !transport.ReadData(out status))
                return false;
            OnSendPacket?.Invoke(Packets.IN, status);
            return status.Length > 0 && status[0] == STATUS_OK;
        }

        private int Status(Steps step, bool ok)
        {
            OnStatusChange?.Invoke(step, new object[] { ok });
            return ok ? 0 : (int)step;
        }

        /// <summary>
        /// The records of the file, or null when it is missing or a line is not a hex record
        /// starting with FF.
        /// </summary>
        private static List<byte[]> ParseDld(string filePath)
        {
            if (!File.Exists(filePath))
                return null;
            var records = new List<byte[]>();
            foreach (string raw in File.ReadAllLines(filePath))
            {
                string line = raw.Trim();
                if (line.Length == 0)
                    continue;
                if (line.Length % 2 != 0 || line.Length < 4)
                    return null;
                byte[] record = new byte[line.Length / 2];
                for (int i = 0; i < record.Length; i++)
                    if (!byte.TryParse(line.Substring(i * 2, 2), NumberStyles.HexNumber, null, out record[i]))
                        return null;
                if (record[0] != 0xFF)
                    return null;
                records.Add(record);
            }
            return records.Count > 0 ? records : null;
        }
    }

    /// <summary>The bootloader reached through HID reports.</summary>
    public class CUSB_HID_Bootloader : CUSBBootloader
    {
        public CUSB_HID_Bootloader() : base(new HIDTransport()) { }
    }

    /// <summary>The bootloader reached through the CyUSB driver's bulk endpoints.</summary>
    public class CUSB_CyUSB_Bootloader : CUSBBootloader
    {
        public CUSB_CyUSB_Bootloader() : base(new CyUSBTransport()) { }
    }
}
