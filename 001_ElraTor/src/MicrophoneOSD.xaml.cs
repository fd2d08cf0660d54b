/*
 * Shows a topmost on-screen panel for one microphone endpoint, with a slider that mirrors its
 * master level on a 0–100 scale and an image button that toggles its mute. The device's volume
 * notifications push level and mute changes into the panel, while slider drags and button clicks
 * write them back to the device. A three-second DispatcherTimer starts at construction; when it
 * fires, a one-second opacity fade runs and the window closes at its end. Each user action
 * restarts that countdown and cancels any fade in progress, so the panel stays up while it is
 * being used.
 */
using NAudio.CoreAudioApi;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ElraTor
{
    /// <summary>
    /// MicrophoneOSD.xaml 的互動邏輯
    /// </summary>
    
    public partial class MicrophoneOSD : Window
    {
        /// <summary>
        /// Button images in three states each for unmuted and muted: _n is shown at rest, _h while
        /// the pointer is over the button, and _p while the left button is held down.
        /// </summary>
        BitmapImage mic_n = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/OSD button/mic_n.png"));
        BitmapImage mic_h = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/OSD button/mic_h.png"));
        BitmapImage mic_p = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/OSD button/mic_p.png"));
        BitmapImage mic_mute_n = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/OSD button/mic_mute_n.png"));
        BitmapImage mic_mute_h = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/OSD button/mic_mute_h.png"));
        BitmapImage mic_mute_p = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/OSD button/mic_mute_p.png"));

        /// <summary>
        /// Set when the panel writes the slider itself, so the next ValueChanged is taken as an
        /// outside change and is not written back to the device; it is cleared by that handler,
        /// or right after the write when the level was unchanged.
        /// </summary>
        private bool isOSUpdate = false;
        /// <summary>
        /// Held around every read and write of the master level so that a get and a set never
        /// overlap.
        /// </summary>
        private readonly object volumeLock = new object();
        private MMDevice microphoneDevice = null;
        private DispatcherTimer timer;
        private DoubleAnimation fadeOutAnimation;
        /// <summary>
        /// Set when a fade is cancelled and cleared when one starts, so AnimationCompleted closes
        /// the window only after a fade that ran to its end.
        /// </summary>
        private bool isAnimationPaused = false;
        /// <summary>
        /// The panel's own record of the mute state, matching the icon shown; the button and slider
        /// handlers decide from it rather than querying the device, and the device notification
        /// keeps it in step.
        /// </summary>
        private bool showMuteImage = false;

        public MicrophoneOSD(MMDevice micDevice)
        {
            InitializeComponent();

            Rect workingArea = SystemParameters.WorkArea;
            double captionHeight = SystemParameters.WindowCaptionHeight;

            // Centres the window horizontally in the work area (the screen minus the taskbar) and
            // puts its bottom edge 10 pixels above the work area's bottom; for example, a
            // 1920-wide area and a 400-wide window give Left = 760.
            this.Left = workingArea.Left + (workingArea.Width - this.Width) / 2;
            this.Top = workingArea.Top + (workingArea.Height - this.Height) - 10;

            Topmost = true;

            // The countdown starts before the device is attached, so the panel fades three seconds
            // after creation unless the user interacts or Hardware_ValueChanged is called.
            InitializeTimerAndAnimation();
            SetDefaultDeviceAndVolume(micDevice);

            // 記錄新麥克風通知OSD建立
            AcLogger.getInstance().OutputLogStrA("New Microphone OSD");
        }

        // 初始化Timer和動畫的函數
        private void InitializeTimerAndAnimation()
        {
            // Opacity goes from 1 to 0 over one second, and the Completed handler is what closes
            // the window.
            fadeOutAnimation = new DoubleAnimation(1.0, 0.0, TimeSpan.FromSeconds(1));
            fadeOutAnimation.Completed += AnimationCompleted;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(3);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            isAnimationPaused = false;
            timer.Stop();
            // Once the fade starts, the timer stays stopped; only RestartTimer can bring the
            // window back to full opacity.
            this.BeginAnimation(Window.OpacityProperty, fadeOutAnimation);
        }

        // 暫時停止淡出動畫並重設不透明度的函數
        private void PauseAnimation()
        {
            isAnimationPaused = true;
            // Passing null removes the running fade, so the local Opacity of 1 set next takes
            // effect instead of the animated value.
            this.BeginAnimation(Window.OpacityProperty, null);
            this.Opacity = 1;
        }

        private void AnimationCompleted(object sender, EventArgs e)
        {
            // 只有在動畫沒有被暫停時才關閉視窗
            if (!isAnimationPaused)
            {
                Close();
            }
        }

        /// <summary>
        /// Stop followed by Start resets the DispatcherTimer, giving a fresh three seconds from
        /// now.
        /// </summary>
        private void RestartTimer()
        {
            timer.Stop();
            timer.Start();
            PauseAnimation();
        }

        private void SetDefaultDeviceAndVolume(MMDevice micDevice)
        {
            microphoneDevice = micDevice;

            // Subscribed before the level is read so that later device changes reach the panel;
            // the subscription is removed in OnClosed.
            microphoneDevice.AudioEndpointVolume.OnVolumeNotification += AudioEndpoint_ValueChanged;
            VolumeSlider.Value = GetMicrophoneVolume();

            if (AudioEndpoint_isMuted() == true)
            {
                MuteButton.ImageSource = mic_mute_n;
                showMuteImage = true;
            }
            else
            {
                MuteButton.ImageSource = mic_n;
                showMuteImage = false;
            }
        }

        private void AudioEndpoint_ValueChanged(AudioVolumeNotificationData data)
        {
            // Runs the update synchronously through the window's dispatcher, so the slider and
            // button are changed on the UI thread whichever thread raised the notification.
            this.Dispatcher.Invoke(() =>
            {
                isOSUpdate = true;
                // If the level is unchanged the slider raises no ValueChanged, so the flag is
                // cleared here too and the next user drag is still written to the device.
                VolumeSlider.Value = GetMicrophoneVolume();
                isOSUpdate = false;

                // The icon is swapped only when the device's mute state differs from
                // showMuteImage, so repeated notifications with no mute change leave it alone.
                if (AudioEndpoint_isMuted() == true)
                {
                    if (showMuteImage == false)
                    {
                        MuteButton.ImageSource = mic_mute_n;
                        showMuteImage = true;
                    }
                }
                else
                {
                    if (showMuteImage == true)
                    {
                        MuteButton.ImageSource = mic_n;
                        showMuteImage = false;
                    }
                }
            });
        }

        /// <summary>
        /// Lets outside code keep the panel visible: it restarts the countdown and cancels any
        /// fade.
        /// </summary>
        public void Hardware_ValueChanged(bool muteToggle)
        {
            RestartTimer();
        }

        private void VolumeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isOSUpdate == true)
            {
                isOSUpdate = false;
                return;
            }

            // Moving the slider while muted unmutes the device first, so the new level takes
            // effect.
            if (showMuteImage == true)
            {
                MuteButton.ImageSource = mic_n;
                microphoneDevice.AudioEndpointVolume.Mute = false;
                showMuteImage = false;
            }

            // A failed write, from a value outside 0–100 or an exception from the device, puts the
            // slider back to the device's current level.
            if (SetMicrophoneVolume((float)VolumeSlider.Value) == false)
            {
                this.Dispatcher.Invoke(() =>
                {
                    VolumeSlider.Value = GetMicrophoneVolume();
                });
            }

            RestartTimer();
        }

        // 麥克風靜音狀態
        private bool AudioEndpoint_isMuted()
        {
            return microphoneDevice.AudioEndpointVolume.Mute;
        }

        // 取得麥克風音量
        private float GetMicrophoneVolume()
        {
            lock (volumeLock)
            {
                // Converts the device's 0.0–1.0 scalar to the slider's scale; for example, 0.37
                // gives 37.
                return microphoneDevice.AudioEndpointVolume.MasterVolumeLevelScalar * 100f;
            }
        }

        // 設置麥克風音量
        private bool SetMicrophoneVolume(float vol)
        {
            lock (volumeLock)
            {
                // Values outside 0–100 are refused without touching the device, while the
                // endpoints 0 and 100 themselves are accepted.
                if (vol < 0 || vol > 100) return false;

                try
                {
                    // 將拉桿位置(0~100)轉換為音量值(0.0~1.0)
                    float volumeValue = vol / 100;
                    // For example, a slider at 37 writes 0.37.
                    microphoneDevice.AudioEndpointVolume.MasterVolumeLevelScalar = volumeValue;
                    return true;
                }
                catch (Exception ex)
                {
                    // Device errors are logged and reported as false rather than thrown, so the
                    // slider handler can restore the slider.
                    AcLogger.getInstance().OutputLogStrA("SetMicrophoneVolume error: " + ex.Message);
                    return false;
                }
            }
        }

        // 通知OSD關閉記錄
        protected override void OnClosed(EventArgs e)
        {
            if (microphoneDevice != null)
            {
                // Unhooking the handler stops further device notifications from reaching this
                // closed window.
                microphoneDevice.AudioEndpointVolume.OnVolumeNotification -= AudioEndpoint_ValueChanged;
            }

            base.OnClosed(e);

            AcLogger.getInstance().OutputLogStrA("Microphone OSD close");
        }

        private void MuteButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows the pressed image of the current state; the toggle itself happens when the
            // button is released.
            if (showMuteImage == true)
            {
                MuteButton.ImageSource = mic_mute_p;
            }
            else
            {
                MuteButton.ImageSource = mic_p;
            }
        }

        private void MuteButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Flips the device mute to the opposite of showMuteImage and shows the resting image
            // of the new state.
            if (showMuteImage == true)    // Mute狀態
            {
                MuteButton.ImageSource = mic_n;
                microphoneDevice.AudioEndpointVolume.Mute = false;
                showMuteImage = false;
            }
            else
            {
                MuteButton.ImageSource = mic_mute_n;
                showMuteImage = true;
                microphoneDevice.AudioEndpointVolume.Mute = true;
            }

            RestartTimer();
        }

        /// <summary>
        /// Hover images follow showMuteImage, so the button keeps its muted or unmuted look while
        /// the pointer is over it.
        /// </summary>
        private void MuteButton_MouseEnter(object sender, MouseEventArgs e)
        {
            if (showMuteImage == true)
            {
                MuteButton.ImageSource = mic_mute_h;
            }
            else
            {
                MuteButton.ImageSource = mic_h;
            }
        }

        private void MuteButton_MouseLeave(object sender, MouseEventArgs e)
        {
            if (showMuteImage == true)
            {
                MuteButton.ImageSource = mic_mute_n;
            }
            else
            {
                MuteButton.ImageSource = mic_n;
            }
        }
    }
}
