/*
 * Runs a mouse firmware upgrade and reports the outcome through the process exit code. On load, if
 * the HID helper allows it, the form takes its firmware path from MyXML.GT300FW and starts a
 * worker thread; otherwise it exits with ExitCodeHIDNot. The worker sends a 65-byte report to the
 * device and waits ten seconds. It then polls the CyUSB and HID device lists once a second through
 * SetDevice until a device path appears or TimeCount runs out. The chosen bootloader flashes the
 * file, and its progress events update the form through Invoke. ELVAVELMessage is a separate
 * borderless Okay/Cancel dialog with localized texts.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Common;
using CyUSB;
namespace MG400.子界面
{
    #region ROG固件升级界面
    /// <summary>
    /// Hidden, borderless form. Results go out as process exit codes rather than return values, so
    /// a launching program reads the exit code.
    /// </summary>
    public class ELVAVELFirmwareUp : Form
    {
        #region 变量
        /// <summary>
        /// 使用HID升级
        /// </summary>
        private PSoC1_USB_Bootloader_Host.CUSBBootloader Bootloader;
        /// <summary>
        /// 设备管理对象 USBDeviceList，用于设备检测;cyUSB
        /// </summary>
        private USBDeviceList _cyDevices;
        /// <summary>
        /// 设备管理对象 USBDeviceList，用于设备检测;HID
        /// </summary>
        private USBDeviceList _hidDevices;
        //以bootloader方式通讯的设备
        private CyUSBDevice _cyDevice;
        //以HID方式通讯的设备
        private CyHidDevice _hidDevice;
        /// <summary>
        /// 退出码
        /// </summary>
        public int ExitCodeSuccess = 1;
        /// <summary>
        /// Failures use 17 to 20, success uses 1, and the Cancel button exits with 0.
        /// </summary>
        public int ExitCodeFail = 17;
        public int ExitCodeFWPathNot = 18;//找不到固件路径
        public int ExitCodeHIDNot = 19;//找不到Mouse的HID
        public int ExitCodeFindHIDDelay = 20;//找Hid设备延时
        /// <summary>
        /// Number of one-second polls in BootloaderMode. UpdateEvent overwrites the initial 500
        /// before starting the worker thread that reads it.
        /// </summary>
        public int TimeCount = 500;
        private ELVAVELHelper MyHelper = new ELVAVELHelper();
        private MyXML myxml = new MyXML();
        /// <summary>
        /// HID helper for the mouse. Its endthread and isMouseUpdate flags decide whether an
        /// upgrade may start, and WndProc forwards device-change messages to it.
        /// </summary>
        private Common.HIDClass _myhid628 = new Common.HIDClass();
        /// <summary>
        /// Designer container, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion
        ~ELVAVELFirmwareUp()
        {
        }
        #region 初始化控件
        public ELVAVELFirmwareUp()
        {
            InitializeComponent();
            Control.CheckForIllegalCrossThreadCalls = false;
            // Reading this.Handle in FindHID creates the window handle, so the helper has a target
            // window before the form is ever shown.
            FindHID();
            this.Hide();
        }
        /// <summary>
        /// 防止UpdateTool调用
        /// </summary>
        /// <param name="hidden"></param>
        public ELVAVELFirmwareUp(bool hidden)
        {
            InitializeComponent();
            Control.CheckForIllegalCrossThreadCalls = false;
            FindHID();
            this.Hide();
        }
        /// <summary>
        /// 找到设备显示控件样式
        /// </summary>
        private void EnabledControl()
        {
            this.labIcon.Visible = true;
            this.labtitleone.Visible = true;
            this.labtitletwo.Visible = false;
            this.picDelay.Visible = false;
            this.HexPro.Visible = false;
            this.labCount.Visible = false;
            DeviceInfo._628HID.IsAppFW = true;
        }
        #region 禁用Mouse键盘功能并一直寻找 626 HID Handle new
        private void FindHID()
        {
            // The helper gets this form's handle. ExitfindMyDeviceMouse is called only when the
            // helper already reports endthread.
            _myhid628.frmMainHandle = this.Handle;
            if (_myhid628.endthread)
            {
                _myhid628.ExitfindMyDeviceMouse();
            }
        }

        #endregion 

        /// <summary>
        /// 选择路径
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload_MouseUp(object sender, MouseEventArgs e)
        {
            // Same gate as the Load handler: the picker opens while the helper's search has not
            // ended or an update is flagged. Otherwise the process exits with 19.
            if (!_myhid628.endthread || _myhid628.isMouseUpdate)
            {
                OpenFileDialog openfileDialog1 = new OpenFileDialog();
                openfileDialog1.Title = "Open";
                // Only .dld files are offered, starting in the application folder.
                openfileDialog1.Filter = "(*.dld)|*.dld";
                openfileDialog1.InitialDirectory = Application.StartupPath;
                if (openfileDialog1.ShowDialog() == DialogResult.OK)
                {
                    // fName is read later by BootloaderMode on the worker thread.
                    fName = openfileDialog1.FileName;
                    UpdateEvent();
                }
            }
            else
            {
                System.Environment.Exit(ExitCodeHIDNot);
            }
        }
        /// <summary>
        /// 升级界面
        /// </summary>
        private void UpdateEvent()
        {
            // A missing file ends the process with 18 before any command is sent to the device.
            if (File.Exists(fName))
            {
                // Gives the bootloader about 20 one-second polls, after the 10-second wait in
                // SetUpdateMode.
                TimeCount = 20;
                // The 10-second wait and the polling loop run here, off the UI thread. The
                // progress handlers come back through Invoke.
                Thread thread = new Thread(new ThreadStart(SetUpdateMode));
                thread.Start();

            }
            else
            {
                System.Environment.Exit(ExitCodeFWPathNot);
            }
        }
        private void ELVAVELFirmwareUp_MouseDown(object sender, MouseEventArgs e)
        {
            CommonClass.ClickMove(e, this.Handle);
        }
      /// <summary>
        /// 退出安装
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_MouseUp(object sender, MouseEventArgs e)
        {
             // Exit code 0 marks a user cancel and stays distinct from ExitCodeSuccess (1).
             Environment.Exit(0); 
        }
        #endregion
        /// <summary>
        /// Runs on the worker thread. It sends one output report, sleeps 10 seconds and then calls
        /// BootloaderMode, so this thread is blocked for at least that long.
        /// </summary>
        public void SetUpdateMode()
        {
            Debug.WriteLine("进入BootLoader模式");
            // Byte 0 and bytes 4 to 64 stay zero; only bytes 1 to 3 carry the command.
            byte[] sendData = new byte[65];
            sendData[1] = 0x11;
            sendData[2] = 0xaa;
            sendData[3] = 0xbb;

            _myhid628.SendToDevice64(sendData);
            // BootloaderMode builds its device lists only after this wait ends.
            Thread.Sleep(10000);
            BootloaderMode();
        }
        /// <summary>
        /// Builds both device lists with plug-and-play callbacks and polls until devicePath is
        /// filled. On success it attaches the progress handlers and calls UpdateFirmware; each
        /// branch after the loop ends the process.
        /// </summary>
        public void BootloaderMode()
        { 
             bool isFind=false;
              //建立cyusb通讯设备的设备管理对象，并指定了设备发生"insertion或remove"时需要调用的函数入口。
              _cyDevices = new USBDeviceList(CyConst.DEVICES_CYUSB, new App_PnP_Callback(PnPCyUSBEventHandler));
              //建立HID通讯设备的设备管理对象，并指定了设备发生"insertion或remove"时需要调用的函数入口。
              _hidDevices = new USBDeviceList(CyConst.DEVICES_HID, new App_PnP_Callback(PnPHIDEventHandler));
              // With TimeCount 20 the loop runs at most 20 times. Each pass calls SetDevice,
              // decrements the count and sleeps one second, so the limit is about 20 seconds. The
              // PnP callbacks can also fill devicePath during a sleep; the next check then ends
              // the loop.
              while (TimeCount >0)
              {
                  try
                  {
                      SetDevice();
                      TimeCount--;
                      Thread.Sleep(1000);
                      Debug.WriteLine(TimeCount.ToString());
                      if (!String.IsNullOrEmpty(devicePath))
                      {
                          Debug.WriteLine("连接成功,准备升级");
                          isFind = true;
                          break;
                      }
                      else
                      {
                          Debug.WriteLine("连接失败！");
                          isFind = false;
                      }
                  }
                  catch (Exception ex)
                  {
                      // An exception inside the loop ends the process with 17 immediately.
                      Environment.Exit(ExitCodeFail);
                  }
              }
             
              if (isFind)
              {
                  // Both handlers are attached before UpdateFirmware starts. The total count can
                  // then set the bar's Maximum, and later increments advance it.
                  Bootloader.HexDataCheckSum += UpdateProgressBarCount;
                  Bootloader.UpdateUIDelegate += UpdateProgressBarIndex;
                  // Bootloader and devicePath come from the last SetDevice call. If both device
                  // kinds were found, the CyUSB pair wins because SetDevice assigns it last.
                  int ihr = Bootloader.UpdateFirmware(fName, devicePath);
                  // A return of 0 exits with 1; any other value exits with 17. Both exits go
                  // through Invoke to the UI thread.
                  if (!SUCCEEDED(ihr))
                  {
                      this.Invoke(new EventHandler((e, m) =>
                      {
                          Environment.Exit(ExitCodeFail); 
                      }));
                  }
                  else
                  {

                      this.Invoke(new EventHandler((e, m) => { Environment.Exit(ExitCodeSuccess); }));
                  }
              }
              else 
              {
                  // No device path after all polls: exit with 17.
                  Environment.Exit(ExitCodeFail);
              }
        }
        #region HID--CYUSB
        /// <summary>
        /// Called on device arrival or removal. It updates the CyUSB list and reruns SetDevice, so
        /// devicePath can change between polls.
        /// </summary>
        private void PnPCyUSBEventHandler(IntPtr pnpEvent, IntPtr hRemovedDevice)
        {
            if (pnpEvent.Equals(CyConst.DBT_DEVICEREMOVECOMPLETE))
            {
                _cyDevices.Remove(hRemovedDevice);
                SetDevice();
            }
            if (pnpEvent.Equals(CyConst.DBT_DEVICEARRIVAL))
            {
                _cyDevices.Add();
                SetDevice();
            }
        }
        /// <summary>
        /// Same as PnPCyUSBEventHandler, but for the HID list.
        /// </summary>
        private void PnPHIDEventHandler(IntPtr pnpEvent, IntPtr hRemovedDevice)
        {
            if (pnpEvent.Equals(CyConst.DBT_DEVICEREMOVECOMPLETE))
            {
                _hidDevices.Remove(hRemovedDevice);
                SetDevice();
            }
            if (pnpEvent.Equals(CyConst.DBT_DEVICEARRIVAL))
            {
                _hidDevices.Add();
                SetDevice();
            }
        }
        /// <summary>
        /// 接收设备的函数
        /// </summary>
        private void SetDevice()
        {
            // Looks up the ID pair 0x0B05, 0x1A2B in both lists. A device, once found, stays in
            // its field on later calls; only the catch block reassigns _cyDevice. Any exception
            // here ends the process with 17.
            try
            {
                if (_cyDevices.Count > 0)
                    _cyDevice = _cyDevices[0x0B05, 0x1A2B] as CyUSBDevice;
                if (_hidDevices.Count > 0)
                    _hidDevice = _hidDevices[0x0B05, 0x1A2B] as CyHidDevice;
                if (_cyDevice == null)
                    _cyDevice = _cyDevices[0x0B05, 0x1A2B] as CyUSBDevice;
                if (_hidDevice == null)
                {
                    _hidDevice = _hidDevices[0x0B05, 0x1A2B] as CyHidDevice;
                    // The HID list has entries but none match the pair. Both lists are then
                    // disposed and rebuilt with the same callbacks, so the next poll sees a fresh
                    // enumeration.
                    if (_hidDevices.Count > 0 && _hidDevice == null) //占用情况
                    {
                        _cyDevices.Dispose();
                        _hidDevices.Dispose();
                        _cyDevices = new USBDeviceList(CyConst.DEVICES_CYUSB, new App_PnP_Callback(PnPCyUSBEventHandler));
                        _hidDevices = new USBDeviceList(CyConst.DEVICES_HID, new App_PnP_Callback(PnPHIDEventHandler));
                    }
                    Debug.WriteLine("_hiddevice:" + _hidDevice + "      hidList:" + _hidDevices.Count);
                }
                // The HID bootloader is chosen first. It is replaced by the CyUSB bootloader when
                // a CyUSB device was also found, and devicePath follows the same order.
                if (_hidDevice != null)
                {
                    Bootloader = new PSoC1_USB_Bootloader_Host.CUSB_HID_Bootloader();
                    devicePath = _hidDevice.Path;
                }
                if (_cyDevice != null)
                {
                    Bootloader = new PSoC1_USB_Bootloader_Host.CUSB_CyUSB_Bootloader();
                    devicePath = _cyDevice.Path;
                }
            }
            catch
            {
                _cyDevice = _cyDevices[0, 0] as CyUSBDevice;
                Environment.Exit(ExitCodeFail); 
            }
        }
        #endregion
        /// <summary>
        /// IBootloader's codes: 0 succeeds, any other value fails.
        /// </summary>
        private bool SUCCEEDED(int hr) { return (hr == 0); }
        #region 状态
        /// <summary>
        /// Called with the total step count. Invoke moves the work to the UI thread, which owns the
        /// controls.
        /// </summary>
        public void UpdateProgressBarCount(int Count)
        {
            this.Invoke(new EventHandler((e, m) =>
            {
                // The buttons are disabled so the user cannot cancel or start another download
                // while flashing.
                this.btnCancel.Enabled = false;
                this.btnDownload.Enabled = false;
                // Switches from the intro layout to the progress layout and sets the bar's Maximum
                // to Count.
                this.labCount.Visible = true;
                this.HexPro.Visible = true;
                this.picDelay.Visible = false;
                this.labtitleone.Visible = false;
                this.labtitletwo.Visible = true;
                this.labIcon.Visible = false;
                this.HexPro.Maximum = Count;
                this.HexPro.Visible = true;
                this.labCount.Text = "0%";
                this.labCount.Visible = true;
            }));
        }

        /// <summary>
        /// Adds Index to the bar and shows the value as a rounded percentage. Example: with Maximum
        /// 400 each unit is 0.25; a Value of 150 gives 37.5, which Convert.ToInt32 rounds to even,
        /// 38.
        /// </summary>
        public void UpdateProgressBarIndex(int Index)
        {
            this.Invoke(new EventHandler((e, m) => 
            {
                // Updates stop once Value reaches Maximum.
                if (this.HexPro.Value < this.HexPro.Maximum)
                {
                    this.HexPro.Value += Index;
                    //设置labCount的值
                    float percent = (100F / this.HexPro.Maximum);
                    float temp = this.HexPro.Value * percent;
                    int tmpint = Convert.ToInt32(temp);
                    this.labCount.Text = tmpint + "%";
                }
            }));
           
        }
        #endregion 
        /// <summary>
        /// Firmware file path, set by Load or the file picker and read by the worker thread.
        /// </summary>
        private string fName = string.Empty;
        /// <summary>
        /// Set by SetDevice; a non-empty value ends the polling loop in BootloaderMode.
        /// </summary>
        private string devicePath = string.Empty;
        /// <summary>
        /// Starts the upgrade with no user input, using the path from MyXML.GT300FW and the same
        /// gate as the Download button.
        /// </summary>
        private void ELVAVELFirmwareUp_Load(object sender, EventArgs e)
        {
            this.Hide();
            if (!_myhid628.endthread || _myhid628.isMouseUpdate)
            {
                this.ShowInTaskbar = false;
                fName = MyXML.GT300FW; 
                UpdateEvent();
            }
            else
            {
                System.Environment.Exit(ExitCodeHIDNot);
            }
        }


        protected override void WndProc(ref Message m)
        {
            const int WM_DEVICECHANGE = 0x0219;
            // WM_DEVICECHANGE (0x0219) goes to the HID helper. The base call still runs for every
            // message, so normal processing continues.
            switch (m.Msg)
            {
                case WM_DEVICECHANGE:
                    _myhid628.OnDeviceChange(m);
                    break;
            }
            base.WndProc(ref m);
        }
        #region Release
        /// <summary>
        /// Standard designer dispose: the container's components go first, then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
       
        /// <summary>
        /// Designer layout: a fixed 450x320 borderless form that starts minimized and is kept off
        /// the taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            this.labTitle = new System.Windows.Forms.Label();
            this.labIcon = new System.Windows.Forms.Label();
            this.labtitleone = new System.Windows.Forms.Label();
            this.labtitletwo = new System.Windows.Forms.Label();
            this.picDelay = new System.Windows.Forms.PictureBox();
            this.HexPro = new Common.ProgressBarEx();
            this.btnDownload = new Common.ImageButton();
            this.btnCancel = new Common.ImageButton();
            this.labCount = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picDelay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDownload)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).BeginInit();
            this.SuspendLayout();
            // 
            // labTitle
            // 
            this.labTitle.AutoSize = true;
            this.labTitle.BackColor = System.Drawing.Color.Transparent;
            this.labTitle.Font = new System.Drawing.Font("Calibri", 15F);
            this.labTitle.ForeColor = System.Drawing.Color.White;
            this.labTitle.Location = new System.Drawing.Point(25, 28);
            this.labTitle.Name = "labTitle";
            this.labTitle.Size = new System.Drawing.Size(164, 24);
            this.labTitle.TabIndex = 41;
            this.labTitle.Text = "Firmware Upgrade";
            this.labTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // labIcon
            // 
            this.labIcon.BackColor = System.Drawing.Color.Transparent;
            this.labIcon.Image = global::MG400.Properties.Resources.NoFindIcon;
            this.labIcon.Location = new System.Drawing.Point(34, 135);
            this.labIcon.Name = "labIcon";
            this.labIcon.Size = new System.Drawing.Size(59, 50);
            this.labIcon.TabIndex = 43;
            // 
            // labtitleone
            // 
            this.labtitleone.BackColor = System.Drawing.Color.Transparent;
            this.labtitleone.Font = new System.Drawing.Font("Calibri", 9F);
            this.labtitleone.ForeColor = System.Drawing.Color.White;
            this.labtitleone.Location = new System.Drawing.Point(97, 139);
            this.labtitleone.Name = "labtitleone";
            this.labtitleone.Size = new System.Drawing.Size(328, 97);
            this.labtitleone.TabIndex = 44;
            this.labtitleone.Text = "Press Firmware to Upgrade Firmware. Do not Power Off PC or Disconnect Mouse While" +
                " Upgrading Firmware.";
            // 
            // labtitletwo
            // 
            this.labtitletwo.BackColor = System.Drawing.Color.Transparent;
            this.labtitletwo.Font = new System.Drawing.Font("Calibri", 9F);
            this.labtitletwo.ForeColor = System.Drawing.Color.White;
            this.labtitletwo.Location = new System.Drawing.Point(20, 174);
            this.labtitletwo.Name = "labtitletwo";
            this.labtitletwo.Size = new System.Drawing.Size(409, 75);
            this.labtitletwo.TabIndex = 45;
            this.labtitletwo.Text = "Do Not Close the Driver. After the Mouse Firmware Is Upgraded, Unplug the Mouse a" +
                "nd Driver Will Be Closed Automatically.";
            this.labtitletwo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picDelay
            // 
            this.picDelay.BackColor = System.Drawing.Color.Transparent;
            this.picDelay.Image = global::MG400.Properties.Resources.Process;
            this.picDelay.Location = new System.Drawing.Point(207, 142);
            this.picDelay.Name = "picDelay";
            this.picDelay.Size = new System.Drawing.Size(37, 37);
            this.picDelay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picDelay.TabIndex = 46;
            this.picDelay.TabStop = false;
            // 
            // HexPro
            // 
            this.HexPro.BackColor = System.Drawing.Color.Transparent;
            this.HexPro.BoxColor = System.Drawing.Color.Empty;
            this.HexPro.Color = System.Drawing.Color.Empty;
            this.HexPro.IsDraw = false;
            this.HexPro.Location = new System.Drawing.Point(47, 149);
            this.HexPro.Name = "HexPro";
            this.HexPro.Size = new System.Drawing.Size(357, 23);
            this.HexPro.TabIndex = 154;
            this.HexPro.Value = 5;
            // 
            // btnDownload
            // 
            this.btnDownload.action = 0;
            this.btnDownload.BackColor = System.Drawing.Color.Transparent;
            this.btnDownload.DefaultName = null;
            this.btnDownload.DefaultValue = 0;
            this.btnDownload.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDownload.DownImage = global::MG400.Properties.Resources.btnMacroAppyDown;
            this.btnDownload.flag = 0;
            this.btnDownload.Font = new System.Drawing.Font("Calibri", 9F);
            this.btnDownload.ForeColor = System.Drawing.Color.White;
            this.btnDownload.HoverImage = global::MG400.Properties.Resources.btnMacroAppyHover;
            this.btnDownload.id = 0;
            this.btnDownload.IsSmall = false;
            this.btnDownload.Location = new System.Drawing.Point(215, 252);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.NormalImage = global::MG400.Properties.Resources.btnMacroAppyNoraml;
            this.btnDownload.Size = new System.Drawing.Size(89, 31);
            this.btnDownload.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnDownload.TabIndex = 155;
            this.btnDownload.TabStop = false;
            this.btnDownload.temptag = ((byte)(0));
            this.btnDownload.Text = "Download";
            this.btnDownload.ToolTipText = null;
            this.btnDownload.value = 0;
            this.btnDownload.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnDownload_MouseUp);
            // 
            // btnCancel
            // 
            this.btnCancel.action = 0;
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.DefaultName = null;
            this.btnCancel.DefaultValue = 0;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCancel.DownImage = global::MG400.Properties.Resources.btnMacroAppyDown;
            this.btnCancel.flag = 0;
            this.btnCancel.Font = new System.Drawing.Font("Calibri", 9F);
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.HoverImage = global::MG400.Properties.Resources.btnMacroAppyHover;
            this.btnCancel.id = 0;
            this.btnCancel.IsSmall = false;
            this.btnCancel.Location = new System.Drawing.Point(320, 252);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.NormalImage = global::MG400.Properties.Resources.btnMacroAppyNoraml;
            this.btnCancel.Size = new System.Drawing.Size(89, 31);
            this.btnCancel.TabIndex = 156;
            this.btnCancel.TabStop = false;
            this.btnCancel.temptag = ((byte)(0));
            this.btnCancel.Text = "Cancel";
            this.btnCancel.ToolTipText = null;
            this.btnCancel.value = 0;
            this.btnCancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnCancel_MouseUp);
            // 
            // labCount
            // 
            this.labCount.AutoSize = true;
            this.labCount.BackColor = System.Drawing.Color.Transparent;
            this.labCount.Font = new System.Drawing.Font("Calibri", 14.25F, System.Drawing.FontStyle.Bold);
            this.labCount.ForeColor = System.Drawing.Color.White;
            this.labCount.Location = new System.Drawing.Point(204, 111);
            this.labCount.Name = "labCount";
            this.labCount.Size = new System.Drawing.Size(34, 23);
            this.labCount.TabIndex = 157;
            this.labCount.Text = "0%";
            // 
            // ELVAVELFirmwareUp
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackgroundImage = global::MG400.Properties.Resources.ELVAVELInstruction;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(450, 320);
            this.Controls.Add(this.labCount);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.labtitleone);
            this.Controls.Add(this.labIcon);
            this.Controls.Add(this.HexPro);
            this.Controls.Add(this.picDelay);
            this.Controls.Add(this.labtitletwo);
            this.Controls.Add(this.labTitle);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximumSize = new System.Drawing.Size(450, 320);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(450, 320);
            this.Name = "ELVAVELFirmwareUp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ELVAVELFirmwareUp";
            this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
            this.Load += new System.EventHandler(this.ELVAVELFirmwareUp_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ELVAVELFirmwareUp_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.picDelay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnDownload)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.Label labTitle;
        private System.Windows.Forms.Label labIcon;
        private System.Windows.Forms.Label labtitleone;
        private System.Windows.Forms.Label labtitletwo;
        /// <summary>
        /// Progress bar whose Maximum and Value are set by the two progress handlers.
        /// </summary>
        private Common.ProgressBarEx HexPro;
        private System.Windows.Forms.PictureBox picDelay;
        private Common.ImageButton btnDownload;
        private Common.ImageButton btnCancel;
        private System.Windows.Forms.Label labCount;
        #endregion
    }
    /// <summary>
    /// Borderless confirmation dialog. Only the Okay button sets DialogResult.OK before closing;
    /// Cancel just closes.
    /// </summary>
    public class ELVAVELMessage : Form
    {
        private System.ComponentModel.IContainer components = null;
        public ELVAVELMessage(string title)
        {
            InitializeComponent();
            // Turns on user painting, double buffering and transparent backgrounds; UpdateStyles
            // applies the new flags.
            SetStyle(ControlStyles.UserPaint
                 | ControlStyles.ResizeRedraw
                 | ControlStyles.SupportsTransparentBackColor
                 | ControlStyles.AllPaintingInWmPaint
                 | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            // The passed title replaces the designer's default question text.
            labtitle.Text = title;
            // Both calls must run after InitializeComponent, because they overwrite its texts and
            // fonts.
            InitFont();
            FontSetting();
        }
        public void InitFont()
        {
            // The texts come from the current language table at indexes 111, 78 and 79.
            labReminder.Text = MyXML.CurrentLanguage[111];
            //Okay index
            btnOkay.Text = MyXML.CurrentLanguage[78];
            //Cancel
            btnCancel.Text = MyXML.CurrentLanguage[79];
           
        }

        public void FontSetting()
        {
            // All four controls use MyXML.fontname in bold, at sizes 13, 9, 9 and 10 points.
            this.labReminder.Font = new System.Drawing.Font(MyXML.fontname, 13F, System.Drawing.FontStyle.Bold);
            this.btnOkay.Font = new System.Drawing.Font(MyXML.fontname, 9F, System.Drawing.FontStyle.Bold);
            this.btnCancel.Font = new System.Drawing.Font(MyXML.fontname, 9F, System.Drawing.FontStyle.Bold);
            this.labtitle.Font = new System.Drawing.Font(MyXML.fontname, 10F, System.Drawing.FontStyle.Bold);
        }
        /// <summary>
        /// Close
        /// </summary>
        private void btnCancel_MouseUp(object sender, MouseEventArgs e)
        {
            // Only the left mouse button closes the dialog.
            if (e.Button == MouseButtons.Left)
            {
                this.Close();
            }
        }
        /// <summary>
        /// Okay
        /// </summary>
        private void btnOkay_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // DialogResult is set before Close so the caller sees OK.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }

        private void ELVAVELMessage_MouseDown(object sender, MouseEventArgs e)
        {
             CommonClass.ClickMove(e, this.Handle);
        }

        #region Release
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout for the 450x320 dialog and its two image buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.labReminder = new System.Windows.Forms.Label();
            this.btnOkay = new Common.ImageButton();
            this.btnCancel = new Common.ImageButton();
            this.labtitle = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.btnOkay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).BeginInit();
            this.SuspendLayout();
            // 
            // labReminder
            // 
            this.labReminder.AutoSize = true;
            this.labReminder.BackColor = System.Drawing.Color.Transparent;
            this.labReminder.Font = new System.Drawing.Font("Calibri", 15F);
            this.labReminder.ForeColor = System.Drawing.Color.White;
            this.labReminder.Location = new System.Drawing.Point(25, 28);
            this.labReminder.Name = "labReminder";
            this.labReminder.Size = new System.Drawing.Size(91, 24);
            this.labReminder.TabIndex = 42;
            this.labReminder.Text = "Reminder";
            // 
            // btnOkay
            // 
            this.btnOkay.action = 0;
            this.btnOkay.BackColor = System.Drawing.Color.Transparent;
            this.btnOkay.DefaultName = null;
            this.btnOkay.DefaultValue = 0;
            this.btnOkay.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnOkay.DownImage = global::MG400.Properties.Resources.btnMacroAppyDown;
            this.btnOkay.flag = 0;
            this.btnOkay.Font = new System.Drawing.Font("Calibri", 9F);
            this.btnOkay.ForeColor = System.Drawing.Color.White;
            this.btnOkay.HoverImage = global::MG400.Properties.Resources.btnMacroAppyHover;
            this.btnOkay.id = 0;
            this.btnOkay.IsSmall = false;
            this.btnOkay.Location = new System.Drawing.Point(215, 252);
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.NormalImage = global::MG400.Properties.Resources.btnMacroAppyNoraml;
            this.btnOkay.Size = new System.Drawing.Size(89, 31);
            this.btnOkay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnOkay.TabIndex = 43;
            this.btnOkay.TabStop = false;
            this.btnOkay.temptag = ((byte)(0));
            this.btnOkay.Text = "Okay";
            this.btnOkay.ToolTipText = null;
            this.btnOkay.value = 0;
            this.btnOkay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnOkay_MouseUp);
            // 
            // btnCancel
            // 
            this.btnCancel.action = 0;
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.DefaultName = null;
            this.btnCancel.DefaultValue = 0;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCancel.DownImage = global::MG400.Properties.Resources.btnMacroAppyDown;
            this.btnCancel.flag = 0;
            this.btnCancel.Font = new System.Drawing.Font("Calibri", 9F);
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.HoverImage = global::MG400.Properties.Resources.btnMacroAppyHover;
            this.btnCancel.id = 0;
            this.btnCancel.IsSmall = false;
            this.btnCancel.Location = new System.Drawing.Point(320, 252);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.NormalImage = global::MG400.Properties.Resources.btnMacroAppyNoraml;
            this.btnCancel.Size = new System.Drawing.Size(89, 31);
            this.btnCancel.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnCancel.TabIndex = 44;
            this.btnCancel.TabStop = false;
            this.btnCancel.temptag = ((byte)(0));
            this.btnCancel.Text = "Cancel";
            this.btnCancel.ToolTipText = null;
            this.btnCancel.value = 0;
            this.btnCancel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnCancel_MouseUp);
            // 
            // labtitle
            // 
            this.labtitle.BackColor = System.Drawing.Color.Transparent;
            this.labtitle.Font = new System.Drawing.Font("Calibri", 10.5F);
            this.labtitle.ForeColor = System.Drawing.Color.White;
            this.labtitle.Location = new System.Drawing.Point(26, 123);
            this.labtitle.Name = "labtitle";
            this.labtitle.Size = new System.Drawing.Size(397, 74);
            this.labtitle.TabIndex = 45;
            this.labtitle.Text = "Reset all to default settings?";
            this.labtitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // ELVAVELMessage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackgroundImage = global::MG400.Properties.Resources.ELVAVELInstruction;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(450, 320);
            this.Controls.Add(this.labtitle);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOkay);
            this.Controls.Add(this.labReminder);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Xolonium", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "ELVAVELMessage";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ELVAVELMessage";
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ELVAVELMessage_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.btnOkay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.btnCancel)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.Windows.Forms.Label labReminder;
        private Common.ImageButton btnOkay;
        private Common.ImageButton btnCancel;
        private System.Windows.Forms.Label labtitle;
        #endregion
    }
    #endregion
}
