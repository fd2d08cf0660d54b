/*
 * Builds one form holding an instance of each Common control. With "-shot FILE" a timer waits for
 * the form to show, saves a screen capture of it and closes it, which ends Application.Run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Common;

namespace Example
{
    /// <summary>
    /// One form that shows each control of the Common library. With -shot FILE it saves what the
    /// form shows to FILE and closes.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WinForms needs the UI thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            var form = new Form { Text = "Common controls", ClientSize = new Size(420, 330), BackColor = Color.DimGray };
            var list = new ListBoxExx { Location = new Point(10, 10), Size = new Size(180, 160), TitleColor = Color.White, SelectedColor = Color.Firebrick };
            // Adds rows numbered 1 to 3, titled "Macro1" to "Macro3", which ToString shows.
            for (int i = 1; i <= 3; i++)
                list.Items.Add(new ListBoxItem { Num = i, Title = "Macro" + i });
            var ad = new AdComboxEx { Location = new Point(210, 10) };
            var my = new MyComboBox { Location = new Point(210, 40) };
            ad.Items.AddRange(new object[] { "500 Hz", "1000 Hz" });
            my.Items.AddRange(new object[] { "Profile 1", "Profile 2" });
            form.Controls.AddRange(new Control[]
            {
                list, ad, my,
                new ELVAVELPanelText { Location = new Point(210, 70), Size = new Size(50, 20) },
                new PictureBoxEx { Location = new Point(270, 70), Size = new Size(20, 20), BackColor = Color.SteelBlue },
                new PicRGBEx { Location = new Point(300, 70), Size = new Size(20, 20), BackColor = Color.Red },
                new ProgressBarEx { Location = new Point(210, 100), Size = new Size(180, 12), Value = 60 },
                new PanelText { Location = new Point(210, 120), Size = new Size(180, 30), MessageText = "PanelText" },
                new LabelEx { Location = new Point(10, 180), Text = "LabelEx", ForeColor = Color.White },
                new LableKeyEx { Location = new Point(10, 210), Text = "Key" },
                new KeyBaordLabelEx { Location = new Point(10, 250), textEx = "A", Text = "A" },
            });
            // Capture mode needs exactly two arguments, the first being "-shot".
            if (args.Length == 2 && args[0] == "-shot")
            {
                // The 1.5 s delay gives the form time to appear and paint; a WinForms timer ticks
                // on the UI thread.
                var timer = new Timer { Interval = 1500, Enabled = true };
                timer.Tick += (s, e) =>
                {
                    // Stopping first makes the capture run once.
                    timer.Stop();
                    using (var bmp = new Bitmap(form.Width, form.Height))
                    {
                        // This copies screen pixels at the form's place, so any window over the
                        // form is captured too.
                        Graphics.FromImage(bmp).CopyFromScreen(form.Location, Point.Empty, form.Size);
                        bmp.Save(args[1]);
                    }
                    form.Close();
                };
            }
            // Blocks until the form closes; in capture mode that follows the save.
            Application.Run(form);
        }
    }
}
