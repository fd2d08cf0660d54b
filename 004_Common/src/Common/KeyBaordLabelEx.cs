/*
 * A Label subclass that keeps a byte value, an extra text string and a pressed flag in plain
 * fields behind properties, and asks for a transparent extended window style.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Common
{
   public class KeyBaordLabelEx:Label
    {
        private byte Value;
        public byte value
        {
            get { return this.Value; }
            set { this.Value = value; }
        }

        private string TextEx;
        public string textEx
        {
            get { return this.TextEx; }
            set { this.TextEx = value; }
        }

        private bool Down;
        public bool _Down
        {
            get { return this.Down; }
            set { this.Down = value; }
        }

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // OR-ing into the base ExStyle keeps every extended style Label already requested
                // and adds only this bit.
                cp.ExStyle |= 0x20; //   WS_EX_TRANSPARENT 
                return cp;
            }
        }
    }
}
