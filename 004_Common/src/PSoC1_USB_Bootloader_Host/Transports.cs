/*
 * Both transports look the device up by path in a new device list on connect. Disconnect only
 * drops the reference. WriteData and ReadData need a successful connect first, since device is
 * null otherwise.
 */
using System;
using CyUSB;

namespace PSoC1_USB_Bootloader_Host
{
    /// <summary>
    /// A record in 64-byte output reports after the report id; the status is the first byte of
    /// the next input report.
    /// </summary>
    public class HIDTransport : ITransport
    {
        private CyHidDevice device;

        public bool ConnectToUSBDevice(string Path)
        {
            device = new USBDeviceList(CyConst.DEVICES_HID, null)[Path] as CyHidDevice;
            return device != null;
        }

        public bool DisconnectFromUSBDevice()
        {
            device = null;
            return true;
        }

        public bool WriteData(ref byte[] dataPkt)
        {
            int len = device.Outputs.RptByteLen;
            // Example: a 70-byte record with a 64-byte report length goes out as two reports,
            // bytes 0 to 63 and then bytes 64 to 69 followed by zeros. Each report's byte 0 is
            // left at 0 by the clear.
            for (int sent = 0; sent < dataPkt.Length; sent += len)
            {
                Array.Clear(device.Outputs.DataBuf, 0, device.Outputs.DataBuf.Length);
                Array.Copy(dataPkt, sent, device.Outputs.DataBuf, 1, Math.Min(len, dataPkt.Length - sent));
                if (!device.WriteOutput())
                    return false;
            }
            return true;
        }

        public bool ReadData(out byte[] statusPacket)
        {
            statusPacket = new byte[device.Inputs.RptByteLen];
            if (!device.ReadInput())
                return false;
            // Byte 0 of the input buffer is the report id, so the status starts at byte 1.
            Array.Copy(device.Inputs.DataBuf, 1, statusPacket, 0, statusPacket.Length);
            return true;
        }
    }

    /// <summary>A record in one bulk OUT transfer; the status from the bulk IN endpoint.</summary>
    public class CyUSBTransport : ITransport
    {
        private CyUSBDevice device;

        public bool ConnectToUSBDevice(string Path)
        {
            device = new USBDeviceList(CyConst.DEVICES_CYUSB, null)[Path] as CyUSBDevice;
            return device != null;
        }

        public bool DisconnectFromUSBDevice()
        {
            device = null;
            return true;
        }

        public bool WriteData(ref byte[] dataPkt)
        {
            int len = dataPkt.Length;
            // XferData gets len by reference and updates it to the count transferred.
            return device.BulkOutEndPt.XferData(ref dataPkt, ref len);
        }

        public bool ReadData(out byte[] statusPacket)
        {
            // The array stays 64 bytes whatever len comes back; the bootloader reads only byte 0.
            statusPacket = new byte[64];
            int len = statusPacket.Length;
            return device.BulkInEndPt.XferData(ref statusPacket, ref len);
        }
    }
}
