/*
 * Exercises the shared control library directly in the test process. It covers DPI entry snapping,
 * list renaming, how the combo boxes cut and paint their text, polygon offsets, text alignment,
 * hover image swaps and embedded bitmap lookup. Small subclasses expose the controls' protected
 * event handlers so the tests can paint or hover a control without a real mouse. Drawing tests
 * render into same-sized bitmaps with Draw and compare them pixel by pixel with Same.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Common;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Subclasses exist only to reach the protected OnPaint or OnMouseEnter/OnMouseLeave, so
        /// tests can drive those handlers on an unshown control.
        /// </summary>
        class PaintedAd : AdComboxEx { public void PaintTo(Graphics g) { OnPaint(new PaintEventArgs(g, ClientRectangle)); } }
        class PaintedMy : MyComboBox { public void PaintTo(Graphics g) { OnPaint(new PaintEventArgs(g, ClientRectangle)); } }
        class Hover : PictureBoxEx { public void Hovered() { OnMouseEnter(EventArgs.Empty); } public void Gone() { OnMouseLeave(EventArgs.Empty); } }
        class HoverRGB : PicRGBEx { public void Hovered() { OnMouseEnter(EventArgs.Empty); } public void Gone() { OnMouseLeave(EventArgs.Empty); } }

        /// <summary>
        /// Types a value into the panel's text box and sends Enter (the '\r' key press), which is
        /// what makes the panel snap the text and set Value.
        /// </summary>
        static ELVAVELPanelText Enter(int isType, string typed)
        {
            var box = new ELVAVELPanelText { IsType = isType };
            box.myELVAVELText.Text = typed;
            box.myELVAVELText_KeyPress(box.myELVAVELText, new KeyPressEventArgs('\r'));
            return box;
        }

        [Fact]
        public void DpiEntrySnapsTypedValueOnEnter()
        {
            // With IsType 0 the step is 50: 1234 snaps to 1250, and Value 24 is 1250/50 - 1. Empty
            // text gives the 50 floor, and 9000 is held at 7200.
            var fifty = Enter(0, "1234");
            Assert.Equal(24, fifty.Value);
            Assert.Equal("1250", fifty.myELVAVELText.Text);
            // With IsType 1 the step is 100: 1250 comes out as 1200, and Value 10 is 1200/100 - 2.
            // Empty text gives the 200 floor.
            var hundred = Enter(1, "1250");
            Assert.Equal(10, hundred.Value);
            Assert.Equal("1200", hundred.myELVAVELText.Text);
            Assert.Equal("7200", Enter(0, "9000").myELVAVELText.Text);
            Assert.Equal("50", Enter(0, "").myELVAVELText.Text);
            Assert.Equal("200", Enter(1, "").myELVAVELText.Text);
        }

        [Fact]
        public void ListRenameRefusesDuplicateAndAppliesNewTitle()
        {
            var form = new Form();
            var list = new ListBoxExx { Size = new Size(200, 200) };
            form.Controls.Add(list);
            list.Items.Add(new ListBoxItem { Num = 1, Title = "One" });
            list.Items.Add(new ListBoxItem { Num = 2, Title = "Two" });
            // The form must be shown: a child control reports Visible as false while its parent is
            // hidden, so the txtEdit checks would fail otherwise.
            form.Show();
            list.SelectedIndex = 0;
            // OnMouseDoubleClick is protected, so it is found by reflection on the runtime type. A
            // double-click on the selected item opens the inline editor.
            list.GetType().GetMethod("OnMouseDoubleClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(list, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 50, 10, 0) });
            Assert.True(list.txtEdit.Visible);
            int duplicate = 0, updated = 0;
            list.MacroMSGChanged += (s, e) => duplicate++;
            list.UpdateChanged += (s, e) => updated++;

            // Renaming to a title another item already has raises MacroMSGChanged, not
            // UpdateChanged, and keeps the editor open.
            list.txtEdit.Text = "Two";
            list.OnChangedKey();
            Assert.Equal(1, duplicate);
            Assert.Equal(0, updated);
            Assert.True(list.txtEdit.Visible);

            // A new title raises UpdateChanged, keeps the previous title in OldMacroName, writes
            // the new one into the item and closes the editor.
            list.txtEdit.Text = "Three";
            list.OnChangedKey();
            Assert.Equal(1, updated);
            Assert.Equal("One", list.OldMacroName);
            Assert.Equal("Three", ((ListBoxItem)list.Items[0]).Title);
            Assert.False(list.txtEdit.Visible);
            form.Close();
        }

        /// <summary>Draws as the combo boxes paint: high-quality smoothing, on black.</summary>
        static Bitmap Draw(Action<Graphics> draw)
        {
            var bmp = new Bitmap(160, 18);
            using (var g = Graphics.FromImage(bmp)) { g.Clear(Color.Black); g.SmoothingMode = SmoothingMode.HighQuality; draw(g); }
            return bmp;
        }

        /// <summary>
        /// Assumes both bitmaps have the same size, which holds here because every bitmap comes
        /// from Draw at 160x18.
        /// </summary>
        static bool Same(Bitmap a, Bitmap b)
        {
            for (int x = 0; x < a.Width; x++)
                for (int y = 0; y < a.Height; y++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y)) return false;
            return true;
        }

        static Bitmap ComboText(string text, int height = 18)
        {
            // Draws the way the combo boxes draw their text, over the full 160-pixel width; height
            // defaults to the bitmap's 18 rows.
            return Draw(g => { var r = new Rectangle(0, 0, 160, height); StaticMethod.DrawComboBoxText(text, SystemFonts.DefaultFont, ref g, ref r, Color.White, RightToLeft.No); });
        }

        static Bitmap PlainText(string text)
        {
            // Reference rendering of an already shortened string, centred in the 2..138 pixel
            // band. Combo output must match it exactly.
            return Draw(g => { var r = new Rectangle(2, 0, 137, 18); StaticMethod.DrawText(text, SystemFonts.DefaultFont, ref g, ref r, Color.White, RightToLeft.No, ContentAlignment.MiddleCenter); });
        }

        [Fact]
        public void ComboTextIsCutByItsFirstCharacter()
        {
            // Text starting with a letter is cut to 12 characters plus "...", text starting with a
            // digit to 6 plus "...", and text that fits is drawn unchanged.
            Assert.True(Same(ComboText("Abcdefghijklmnop"), PlainText("Abcdefghijkl...")));
            Assert.True(Same(ComboText("123456789"), PlainText("123456...")));
            Assert.True(Same(ComboText("Short"), PlainText("Short")));
        }

        [Fact]
        public void ComboBoxesPaintTheirSelectedItem()
        {
            var ad = new PaintedAd();
            var my = new PaintedMy { Top = 30 };
            var form = new Form();
            foreach (ComboBox box in new ComboBox[] { ad, my })
            {
                form.Controls.Add(box);
                box.ForeColor = Color.White;
                box.Font = SystemFonts.DefaultFont;
                box.Width = 160;
                box.Items.Add("Abcdefghijklmnop");
                box.SelectedIndex = 0;
            }
            form.Show();
            // The reference uses the combo's own Height, known only once the form is shown, so
            // both controls' paints should match the cut-text drawing.
            var cut = ComboText("Abcdefghijklmnop", ad.Height);
            Assert.True(Same(cut, Draw(ad.PaintTo)));
            Assert.True(Same(cut, Draw(my.PaintTo)));
            form.Close();
        }

        [Fact]
        public void OffsetPolygonMovesEveryVertexByTheOffset()
        {
            var square = new[] { new Point(0, 0), new Point(100, 0), new Point(100, 100), new Point(0, 100) };
            // An offset of 10 moves each corner of the 100-pixel square 10 inward. The asserted
            // list also fixes the output order: input (0,0) comes back as (10,90).
            var moved = CalculateShape.GetOffSetPolygonPtArray(10, square);
            Assert.Equal(new[] { new Point(10, 90), new Point(90, 90), new Point(90, 10), new Point(10, 10) }, moved);
            // The circle's path is inset by the offset on every side: 100x100 at offset 2 bounds
            // to (2,2,96,96).
            Assert.Equal(new RectangleF(2, 2, 96, 96), CalculateShape.GetCircleOffSetGraphicsPath(2, 0, 0, 100, 100).GetBounds());
        }

        [Fact]
        public void AlignedTextStaysInsideItsBox()
        {
            // Right-aligned text in a 100-wide box drawn on the 160-wide bitmap: any lit pixel
            // past x 99 means the text escaped its box.
            var bmp = Draw(g => { var r = new Rectangle(0, 0, 100, 18); StaticMethod.DrawText("Short", SystemFonts.DefaultFont, ref g, ref r, Color.White, RightToLeft.No, ContentAlignment.MiddleRight); });
            int lit = 0;
            for (int x = 0; x < bmp.Width; x++)
                for (int y = 0; y < bmp.Height; y++)
                    if (bmp.GetPixel(x, y).R > 0) { Assert.InRange(x, 0, 99); lit++; }
            // At least one lit pixel is required, so an empty drawing cannot pass the bounds
            // check.
            Assert.True(lit > 0);
        }

        [Fact]
        public void PictureBoxesSwapImagesOnHoverAndLeave()
        {
            Image normal = new Bitmap(2, 2), hover = new Bitmap(2, 2);
            // On hover, PictureBoxEx shows HoverImage and takes HoverBackColor; on leave it
            // returns to NormalImage. PicRGBEx is checked for the image swap only.
            var box = new Hover { NormalImage = normal, HoverImage = hover, ToolTipText = "tip", HoverBackColor = Color.Red };
            box.Hovered();
            Assert.Same(hover, box.Image);
            Assert.Equal(Color.Red, box.BackColor);
            box.Gone();
            Assert.Same(normal, box.Image);
            var rgb = new HoverRGB { NormalImage = normal, HoverImage = hover, ToolTipText = "tip" };
            rgb.Hovered();
            Assert.Same(hover, rgb.Image);
            rgb.Gone();
            Assert.Same(normal, rgb.Image);
        }

        [Fact]
        public void EmbeddedBitmapsAreFoundByExactName()
        {
            Assert.NotNull(ImageObject.GetResBitmap("DorrilioCtrl.Image.BtnComboBoxDark.png"));
            Assert.NotNull(ImageObject.GetResBitmap("DorrilioCtrl.Image.BtnComboBoxLight.png"));
            // The lowercased name must fail, so the resource lookup matches names
            // case-sensitively.
            Assert.Null(ImageObject.GetResBitmap("dorrilioctrl.image.btncomboboxdark.png"));
        }
    }
}
