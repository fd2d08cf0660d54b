/*
 * Shows a borderless 450x320 reminder dialog with a heading label, a caller-supplied message and
 * an Okay image button, and closes with DialogResult.OK when the button is released. A 200 ms
 * timer is started in the constructor and sets TopMost on every tick, keeping the dialog above
 * other windows until the button handler stops it. The string constructor fills the labels from
 * MyXML.CurrentLanguage and applies fonts; the parameterless one keeps the designer texts and
 * fonts.
 */
using System;
using System.Windows.Forms;
using MG400.Properties;
using Common;

namespace MG400
{
    //提示界面，点击按钮后关闭
    public class ELVAVELReminder :Form
    {
        #region //声明标签控件
        private System.Windows.Forms.Label labReminder;
        private Common.ImageButton btnOkay;
        private System.Windows.Forms.Label Labtitl;
        /// <summary>
        /// Its 200 ms interval and Tick handler are set in InitializeComponent, and it is owned by
        /// components so Dispose releases it.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private System.ComponentModel.IContainer components = null;

        #endregion
        #region //构造方法
        public ELVAVELReminder()
        {
            // Must run before timer.Start, because the timer and labels are only created here.
            InitializeComponent();

            timer.Start();
            // User painting with double buffering and transparent back colors lets the transparent
            // labels and button draw over the background image without flicker.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            // AutoSize with GrowOnly stays within the 450x320 set as both MinimumSize and
            // MaximumSize in InitializeComponent, so the size is fixed.
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;

            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
        }
        public ELVAVELReminder(string TITLE)
        {
            InitializeComponent();
            timer.Start();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;

            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            
            // Entries 111 and 78 of the current language table give the heading and button texts.
            labReminder.Text = MyXML.CurrentLanguage[111];
            btnOkay.Text = MyXML.CurrentLanguage[78];
            // The message label is 406x111, centered and not auto-sized, so longer text wraps
            // inside that area instead of resizing the form.
            Labtitl.Text = TITLE;
            FontSetting();   
        }
        #endregion
        #region //设置字体
        /// <summary>
        /// 设置Label默认字体大小
        /// </summary>
        public void FontSetting()
        {
            // Each case sets the same 13, 10 and 9 point bold fonts, and the unconditional lines
            // after the switch set them again, so every language name, listed or not, ends with
            // those sizes.
            switch (MyXML.DefaultLanName)
            {
                case "Chinese":
                    labReminder.Font = new System.Drawing.Font(MyXML.fontname, 13, System.Drawing.FontStyle.Bold);
                    Labtitl.Font = new System.Drawing.Font(MyXML.fontname, 10, System.Drawing.FontStyle.Bold);
                    btnOkay.Font = new System.Drawing.Font(MyXML.fontname, 9, System.Drawing.FontStyle.Bold);
            
                    break;
                case "Italian":
                case "Spanish":
                case "Russian":
                case "French":
                case "English":
                    labReminder.Font = new System.Drawing.Font(MyXML.fontname, 13, System.Drawing.FontStyle.Bold);
                    Labtitl.Font = new System.Drawing.Font(MyXML.fontname, 10, System.Drawing.FontStyle.Bold);
                    btnOkay.Font = new System.Drawing.Font(MyXML.fontname, 9, System.Drawing.FontStyle.Bold);
                   
                    break;
                case "ChineseTran":
                    labReminder.Font = new System.Drawing.Font(MyXML.fontname, 13, System.Drawing.FontStyle.Bold);
                    Labtitl.Font = new System.Drawing.Font(MyXML.fontname, 10, System.Drawing.FontStyle.Bold);
                    btnOkay.Font = new System.Drawing.Font(MyXML.fontname, 9, System.Drawing.FontStyle.Bold);
                    
                    break;
                case "Japanese":
                    labReminder.Font = new System.Drawing.Font(MyXML.fontname, 13, System.Drawing.FontStyle.Bold);
                    Labtitl.Font = new System.Drawing.Font(MyXML.fontname, 10, System.Drawing.FontStyle.Bold);
                    btnOkay.Font = new System.Drawing.Font(MyXML.fontname, 9, System.Drawing.FontStyle.Bold);
                    
                    break;
                case "Korean":
                    labReminder.Font = new System.Drawing.Font(MyXML.fontname, 13, System.Drawing.FontStyle.Bold);
                    Labtitl.Font = new System.Drawing.Font(MyXML.fontname, 10, System.Drawing.FontStyle.Bold);
                    btnOkay.Font = new System.Drawing.Font(MyXML.fontname, 9, System.Drawing.FontStyle.Bold);
                    
                    break;
            }
            labReminder.Font = new System.Drawing.Font(MyXML.fontname, 13, System.Drawing.FontStyle.Bold);
            Labtitl.Font = new System.Drawing.Font(MyXML.fontname, 10, System.Drawing.FontStyle.Bold);
            btnOkay.Font = new System.Drawing.Font(MyXML.fontname, 9, System.Drawing.FontStyle.Bold);
        }
        #endregion
        #region //事件
        private void btnOkay_MouseUp(object sender, MouseEventArgs e)
        {
            // Stopping the timer first keeps Tick from setting TopMost again while the form
            // closes.
            timer.Stop();
            // Lets ShowDialog return OK to the caller.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }
        private void ELVAVELReminder_MouseDown(object sender, MouseEventArgs e)
        {
            // The form has no border, so a mouse-down on its background is passed with the window
            // handle to CommonClass.ClickMove.
            Common.CommonClass.ClickMove(e, this.Handle);
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // Reapplied every 200 ms, so another window that takes the top position is covered
            // again within one tick.
            this.TopMost = true;
        }
        #endregion

        #region //析构方法
        protected override void Dispose(bool disposing)
        {
            // components holds the timer, so disposing it also disposes the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        /// <summary>
        /// 初始化控件
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.labReminder = new System.Windows.Forms.Label();
            this.btnOkay = new Common.ImageButton();
            this.Labtitl = new System.Windows.Forms.Label();
            this.timer = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.btnOkay)).BeginInit();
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
            this.labReminder.TabIndex = 34;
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
            this.btnOkay.flag = ((byte)(0));
            this.btnOkay.Font = new System.Drawing.Font("Calibri", 9F);
            this.btnOkay.ForeColor = System.Drawing.Color.White;
            this.btnOkay.HoverImage = global::MG400.Properties.Resources.btnMacroAppyHover;
            this.btnOkay.id = ((byte)(0));
            this.btnOkay.IsSmall = false;
            this.btnOkay.Location = new System.Drawing.Point(310, 244);
            this.btnOkay.Name = "btnOkay";
            this.btnOkay.NormalImage = global::MG400.Properties.Resources.btnMacroAppyNoraml;
            this.btnOkay.Size = new System.Drawing.Size(89, 31);
            this.btnOkay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.btnOkay.TabIndex = 35;
            this.btnOkay.TabStop = false;
            this.btnOkay.temptag = ((byte)(0));
            this.btnOkay.Text = "Okay";
            this.btnOkay.ToolTipText = null;
            this.btnOkay.value = 0;
            this.btnOkay.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnOkay_MouseUp);
            // 
            // Labtitl
            // 
            this.Labtitl.BackColor = System.Drawing.Color.Transparent;
            this.Labtitl.Font = new System.Drawing.Font("Calibri", 10.5F);
            this.Labtitl.ForeColor = System.Drawing.Color.White;
            this.Labtitl.Location = new System.Drawing.Point(22, 105);
            this.Labtitl.Name = "Labtitl";
            this.Labtitl.Size = new System.Drawing.Size(406, 111);
            this.Labtitl.TabIndex = 36;
            this.Labtitl.Text = "Setting Is Done Successfully";
            this.Labtitl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // timer
            // 
            this.timer.Interval = 200;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // ELVAVELReminder
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.BackgroundImage = global::MG400.Properties.Resources.ELVAVELInstruction;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(450, 320);
            this.Controls.Add(this.Labtitl);
            this.Controls.Add(this.btnOkay);
            this.Controls.Add(this.labReminder);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximumSize = new System.Drawing.Size(450, 320);
            this.MinimumSize = new System.Drawing.Size(450, 320);
            this.Name = "ELVAVELReminder";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ELVAVELReminder_MouseDown);
            ((System.ComponentModel.ISupportInitialize)(this.btnOkay)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }

}
