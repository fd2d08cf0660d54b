using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using CyUSB;

namespace Common
{
    /// <summary>
    /// The mouse's HID interface. The constructor starts a thread that searches for the mouse
    /// (vendor 0x0B05, the product ids of DeviceType) for about a second and waits for that first
    /// search: endthread tells that the search has ended, isMouseUpdate that it found a mouse to
    /// update.
    /// </summary>
    public class HIDClass
    {
        public enum DeviceType { UA, UC, PID_0x1654, PID_0xB728, PID_0xB728_ReceiveMode }

        private const int VID = 0x0B05;
        private const int SEARCH_TRIES = 5;
        private const int WM_DEVICECHANGE = 0x0219;
        private const int DBT_DEVICEARRIVAL = 0x8000;
        private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        public bool endthread;
        public bool isMouseUpdate;
        public bool IsAppFW;
        public IntPtr frmMainHandle;
        public DeviceType MyDeviceType;
        public List<MacroNameStruct> myMouseMacroName = new List<MacroNameStruct>();
        public ArrayList myMouseMacroData = new ArrayList();

        private CyHidDevice myMouse;
        private volatile bool stopSearch;
        private Thread searchThread;

        public HIDClass()
        {
            StartSearch();
            searchThread.Join(SEARCH_TRIES * 200 + 500);
        }

        private void StartSearch()
        {
            stopSearch = false;
            endthread = false;
            searchThread = new Thread(findMyDeviceMouse) { IsBackground = true };
            searchThread.Start();
        }

        private void findMyDeviceMouse()
        {
            var hidDevices = new USBDeviceList(CyConst.DEVICES_HID, null);
            for (int i = 0; i < SEARCH_TRIES && !stopSearch; i++)
            {
                myMouse = (hidDevices[VID, 0x1654] ?? hidDevices[VID, 0xB728]) as CyHidDevice;
                if (myMouse != null)
                {
                    MyDeviceType = myMouse.ProductID == 0x1654 ? DeviceType.PID_0x1654 : DeviceType.PID_0xB728;
                    isMouseUpdate = true;
                    break;
                }
                Thread.Sleep(200);
            }
            endthread = true;
        }

        /// <summary>
        /// Stops the search.
        /// </summary>
        public void ExitfindMyDeviceMouse()
        {
            stopSearch = true;
        }

        /// <summary>
        /// Sends one 65-byte output report (byte 0 is the report id) to the mouse.
        /// </summary>
        public bool SendToDevice64(byte[] data)
        {
            CyHidDevice mouse = myMouse;
            if (mouse == null)
                return false;
            Array.Clear(mouse.Outputs.DataBuf, 0, mouse.Outputs.DataBuf.Length);
            Array.Copy(data, mouse.Outputs.DataBuf, Math.Min(data.Length, mouse.Outputs.DataBuf.Length));
            return mouse.WriteOutput();
        }

        /// <summary>
        /// WM_DEVICECHANGE: a removal forgets the mouse, an arrival searches again when none is
        /// known.
        /// </summary>
        public void OnDeviceChange(Message m)
        {
            if (m.Msg != WM_DEVICECHANGE)
                return;
            if (m.WParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE && myMouse != null && new USBDeviceList(CyConst.DEVICES_HID, null)[myMouse.Path] == null)
            {
                myMouse = null;
                isMouseUpdate = false;
            }
            else if (m.WParam.ToInt32() == DBT_DEVICEARRIVAL && myMouse == null && endthread)
            {
                StartSearch();
            }
        }
    }

    public static class DeviceInfo
    {
        public static HIDClass _628HID = new HIDClass();
    }
}
