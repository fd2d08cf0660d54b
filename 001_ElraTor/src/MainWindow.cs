/*
 * The constructor attaches every handler before it starts anything, so the first callback from the
 * websocket thread, the device detector or the audio endpoint finds its handler in place. Those
 * callbacks arrive off the UI thread, so anything that touches a window goes through
 * Dispatcher.Invoke. The one shared piece of state, microphoneOSD, is only read and written on the
 * dispatcher thread.
 */
using NAudio.CoreAudioApi;
using System;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Windows;

namespace ElraTor
{
    /// <summary>
    /// The program's window. It starts the parts that run for the program's life: the websocket
    /// client to the launcher, whose messages with a "title" ask for a toast; the unify device
    /// detector, whose whitelisted, supported devices are reported to the launcher each time the
    /// link opens; and the microphone OSD, opened by the default communications microphone's own
    /// volume or mute notification.
    /// </summary>
    public class MainWindow : Window
    {
        private readonly bool isMaOnlyMode;
        private readonly WebSocketService webSocketService = new WebSocketService();
        /// <summary>
        /// Stays null when there is no default communications capture device; the volume handler is
        /// attached only after this is set.
        /// </summary>
        private MMDevice microphone;
        /// <summary>
        /// Closed resets this to null, so the next notification opens a new OSD instead of updating
        /// a closed one.
        /// </summary>
        private MicrophoneOSD microphoneOSD;

        /// <summary>A toast request: a link toast when it has a url, else an earbud toast.</summary>
        private class ToastMessage
        {
            /// <summary>
            /// These are fields, not properties, so deserializing them needs IncludeFields; JSON
            /// names must match them exactly, case included.
            /// </summary>
            public string title, content, content1, content2, linkText, url;
            public bool l_icon, r_icon, c_icon, white;
        }

        public MainWindow(bool isMaOnlyMode)
        {
            this.isMaOnlyMode = isMaOnlyMode;
            webSocketService.OnMessageReceived += WebSocket_MessageReceived;
            webSocketService.OnOpened += () => UnifyDetector.DetectedUnifyDgProcess(false);
            // The white table is filled before the detector starts, since UnifyDevice_Changed
            // drops any model not in it.
            UnifyDetector.UpdateUnifyDongleWhiteTable();
            UnifyDetector.InitUnifyDeviceDetector(UnifyDevice_Changed);
            // A background thread does not keep the process alive once the foreground threads end.
            new Thread(webSocketService.CreateWebSocketService) { IsBackground = true }.Start();

            try
            {
                // If this throws, the microphone OSD never opens, but the websocket and device
                // parts keep running.
                microphone = new MMDeviceEnumerator().GetDefaultAudioEndpoint(DataFlow.Capture, Role.Communications);
                microphone.AudioEndpointVolume.OnVolumeNotification += Microphone_VolumeNotification;
            }
            catch (Exception ex)
            {
                AcLogger.getInstance().OutputLogStrA("[Err] no default microphone: " + ex.Message);
            }
        }

        public void SetShowWindow()
        {
            Show();
            // Restores a minimized window before Activate brings it to the front.
            WindowState = WindowState.Normal;
            Activate();
        }

        private void WebSocket_MessageReceived(string msg)
        {
            try
            {
                var t = JsonSerializer.Deserialize<ToastMessage>(msg, new JsonSerializerOptions { IncludeFields = true });
                // A "null" payload or a missing title is ignored; malformed JSON throws and is
                // logged below.
                if (t?.title == null)
                    return;
                Dispatcher.Invoke(() =>
                {
                    // A url picks the link toast, using content1, content2 and linkText; otherwise
                    // the earbud toast uses content and the three icon flags. For example,
                    // {"title":"A","url":"u"} gives a link toast with null content1.
                    var toast = t.url != null
                        ? new ToastWindow(t.title, t.content1, t.content2, t.linkText, t.url, t.white)
                        : new ToastWindow(t.title, t.content, t.l_icon, t.r_icon, t.c_icon, t.white);
                    toast.Show();
                });
            }
            catch (Exception ex)
            {
                AcLogger.getInstance().OutputLogStrA("[Err] websocket message: " + ex.Message);
            }
        }

        private void UnifyDevice_Changed(IntPtr device_vidpid, IntPtr device_sn, IntPtr dongle_sn, IntPtr type)
        {
            // PtrToStringUni gives null for a zero pointer, so "" stands in before the model
            // lookup.
            string modelNum = Utilities.VidPidToModelNum(Marshal.PtrToStringUni(device_vidpid) ?? "");
            if (!UnifyDetector.UnifyDongleWhiteTable.Contains(modelNum))
                return;
            SdkDevType devType = Utilities.GetModelType(modelNum);
            if (devType == SdkDevType.NotSupport)
                return;
            try
            {
                // Anonymous member names become the JSON keys, and the enums go out as their
                // names, e.g. "Mouse".
                webSocketService.Send(JsonSerializer.Serialize(new
                {
                    modelNum,
                    cardIndex = Utilities.GetDeviceCardIndex(modelNum),
                    deviceType = devType.ToString(),
                    connMode = Utilities.GetModelConnMode(modelNum).ToString(),
                    deviceSn = Marshal.PtrToStringUni(device_sn),
                    dongleSn = Marshal.PtrToStringUni(dongle_sn),
                    type = Marshal.PtrToStringUni(type),
                }));
            }
            catch (Exception ex)
            {
                AcLogger.getInstance().OutputLogStrA("[Err] unify device report: " + ex.Message);
            }
        }

        private void Microphone_VolumeNotification(AudioVolumeNotificationData data)
        {
            Dispatcher.Invoke(() =>
            {
                // The first notification only opens the OSD; later ones, while it is open, pass
                // the mute state.
                if (microphoneOSD == null)
                {
                    microphoneOSD = new MicrophoneOSD(microphone);
                    microphoneOSD.Closed += (s, e) => microphoneOSD = null;
                    microphoneOSD.Show();
                }
                else
                {
                    microphoneOSD.Hardware_ValueChanged(data.Muted);
                }
            });
        }
    }
}
