using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils
{
    /// <summary>
    /// A button that shows a colour and lets the user pick another (the colour dialog, on a
    /// click). Automatic and MoreColors are the texts the picker offers.
    /// </summary>
    public class ColorButton : Button
    {
        private Color color = Color.Black;

        public string Automatic { get; set; }
        public string MoreColors { get; set; }

        public Color Color
        {
            get { return color; }
            set { color = value; Invalidate(); }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            using (ColorDialog dialog = new ColorDialog { Color = color, FullOpen = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    Color = dialog.Color;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle swatch = new Rectangle(5, 5, Width - 11, Height - 11);
            using (SolidBrush brush = new SolidBrush(color))
                e.Graphics.FillRectangle(brush, swatch);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
        }
    }
}
