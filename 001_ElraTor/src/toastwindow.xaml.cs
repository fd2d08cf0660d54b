/*
 * Shows a small notification window at the lower-right of the work area. It is built either from a
 * title and text with an inline hyperlink, or from a title, up to three small icons and text. Once
 * loaded, it fades in over 0.1 s, and the fade-in's completion starts a 5-second timer. The
 * timer's tick starts a 0.1 s fade-out, whose completion closes the window unless
 * isAnimationPaused has been set. Mouse enter stops the timer and holds full opacity. Mouse leave
 * starts the countdown again, so the window stays while hovered.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace ElraTor
{
    public partial class ToastWindow : Window
    {
        /// <summary>
        /// Counts down 5 seconds once fully visible and again after each mouse leave. Its tick
        /// begins the fade-out.
        /// </summary>
        private DispatcherTimer timer;
        private DoubleAnimation fadeInAnimation;
        private DoubleAnimation fadeOutAnimation;
        /// <summary>
        /// Set by PauseAnimation and cleared by each tick. FadeOutCompleted closes the window only
        /// while this is false.
        /// </summary>
        private bool isAnimationPaused = false;
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private bool _isLightMode;
        /// <summary>
        /// Both constructors set this before InitializeComponent, so the theme value is already in
        /// place when the XAML loads.
        /// </summary>
        public bool IsLightMode
        {
            get => _isLightMode;
            set
            {
                _isLightMode = value;
                OnPropertyChanged(nameof(IsLightMode));
            }
        }

        /// <summary>
        /// Stored only by the hyperlink constructor. The icon constructor leaves it empty.
        /// </summary>
        private string url = "";

        /// <summary>
        /// content:title+content1+hyperlink+content2
        /// </summary>
        public ToastWindow(string title, string content1, string content2, string linkText, string url, bool isWhiteTheme)
        {
            // url must be an absolute URI. new Uri throws UriFormatException for a relative or
            // malformed string, before the window is ever shown.
            IsLightMode = isWhiteTheme;
            InitializeComponent();
            this.url = url;
            TitleTextBlock.Text = title;
            // The three inlines flow as one paragraph: content1, then the link, then content2.
            ContentTextBlock.Inlines.Add(new Run { Text = content1 });
            var hyperlink = new Hyperlink(new Run(linkText)) { NavigateUri = new Uri(url) };
            hyperlink.RequestNavigate += (sender, e) =>
            {
                // UseShellExecute hands the address to the shell's default handler instead of
                // trying to start it as an executable.
                Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            };
            ContentTextBlock.Inlines.Add(hyperlink);
            ContentTextBlock.Inlines.Add(new Run { Text = content2 });

            InitTimerAndAnimation();
            // Positioning and fade-in wait for Loaded, which fires after the window is shown, not
            // during construction.
            Loaded += (sender, e) =>
            {
                SetWindowLocation();
                StartFadeIn();
            };
        }

        /// <summary>
        /// content:title+l_icon+r_icon+c_icon+content
        /// </summary>
        public ToastWindow(string title, string content, bool l_icon, bool r_icon, bool c_icon, bool isWhiteTheme)
        {
            IsLightMode = isWhiteTheme;
            InitializeComponent();
            TitleTextBlock.Text = title;

            // Each true flag adds an 11x11 image and a space, always in the order left, right,
            // case, ahead of the text. With all three false, only the text appears.
            if (l_icon)
            {
                ContentTextBlock.Inlines.Add(new InlineUIContainer
                {
                    Child = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/earphone/l.png")),
                        Height = 11,
                        Width = 11
                    }
                });
                ContentTextBlock.Inlines.Add(new Run { Text = " " });
            }
            if (r_icon)
            {
                ContentTextBlock.Inlines.Add(new InlineUIContainer
                {
                    Child = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/earphone/r.png")),
                        Height = 11,
                        Width = 11
                    }
                });
                ContentTextBlock.Inlines.Add(new Run { Text = " " });
            }
            if (c_icon)
            {
                ContentTextBlock.Inlines.Add(new InlineUIContainer
                {
                    Child = new Image
                    {
                        Source = new BitmapImage(new Uri("pack://application:,,,/ElraTor;component/Assets/earphone/case.png")),
                        Height = 11,
                        Width = 11
                    }
                });
                ContentTextBlock.Inlines.Add(new Run { Text = " " });
            }
            ContentTextBlock.Inlines.Add(new Run { Text = content });

            InitTimerAndAnimation();
            Loaded += (sender, e) =>
            {
                SetWindowLocation();
                StartFadeIn();
            };
        }

        private void SetWindowLocation()
        {
            var workArea = SystemParameters.WorkArea;
            // An 8-unit margin is kept from the work area's right and bottom edges, which exclude
            // the taskbar. Example: right 1920 and Width 360 give Left = 1920 - 360 - 8 = 1552.
            this.Left = workArea.Right - this.Width - 8;
            this.Top = workArea.Bottom - this.Height - 8;
            this.Topmost = true;
        }

        private void InitTimerAndAnimation()
        {
            // Because the timer is started from the fade-in's Completed event, the 5 seconds count
            // only from full visibility.
            fadeInAnimation = new DoubleAnimation(0, 1, TimeSpan.FromSeconds(0.1));
            fadeInAnimation.Completed += StartTimer;

            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(5);
            timer.Tick += TimerTick;

            fadeOutAnimation = new DoubleAnimation(1, 0, TimeSpan.FromSeconds(0.1));
            fadeOutAnimation.Completed += FadeOutCompleted;
        }

        private void StartFadeIn()
        {
            this.BeginAnimation(Window.OpacityProperty, fadeInAnimation);
        }

        private void StartTimer(object sender, EventArgs e)
        {
            timer.Start();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            // Clearing the flag lets this fade-out close the window. Stopping the timer makes each
            // countdown produce one tick.
            isAnimationPaused = false;
            timer.Stop();

            this.BeginAnimation(Window.OpacityProperty, fadeOutAnimation);
        }

        private void FadeOutCompleted(object sender, EventArgs e)
        {
            if (!isAnimationPaused)
            {
                Close();
            }
        }

        private void PauseAnimation()
        {
            isAnimationPaused = true;
            // Passing null removes any running opacity animation. Setting Opacity to 1 then makes
            // a half-faded window fully visible again.
            this.BeginAnimation(Window.OpacityProperty, null);
            this.Opacity = 1;
        }

        private void RestartTimer()
        {
            timer.Stop();
            timer.Start();

            PauseAnimation();
        }

        private void UserClose(object sender, MouseButtonEventArgs e)
        {
            // The timer is stopped and the animation removed before Close, so no later tick or
            // fade-out acts on the closed window.
            timer.Stop();
            PauseAnimation();
            Close();
        }

        private void WindowMouseEnter(object sender, MouseEventArgs e)
        {
            // Hovering during the countdown or the fade-out halts both.
            timer.Stop();
            PauseAnimation();
        }

        private void WindowMouseLeave(object sender, MouseEventArgs e)
        {
            // DispatcherTimer.Start after Stop begins a fresh 5-second interval, not the
            // remainder.
            timer.Start();
        }
    }
}
