using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// A panel framed as its Border says: none, a thin line (Simple, Standard), a line with a
    /// check mark (Valid) or an exclamation mark (Error) in the upper right corner, or a coloured
    /// band down the left side (ErrorBand, InfoBand).
    /// </summary>
    [ToolboxItem(false)]
    public class BorderedPanel : Panel
    {
        private BorderType border = BorderType.Simple;

        public BorderedPanel()
        {
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public BorderType Border
        {
            get { return border; }
            set
            {
                border = value;
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (border == BorderType.None)
                return;
            Rectangle frame = new Rectangle(0, 0, Width - 1, Height - 1);
            Color color = border == BorderType.Error || border == BorderType.ErrorBand ? Color.Firebrick
                : border == BorderType.InfoBand ? Color.SteelBlue : SystemColors.ControlDark;
            using (Pen pen = new Pen(color))
                e.Graphics.DrawRectangle(pen, frame);
            using (Brush brush = new SolidBrush(color))
            {
                if (border == BorderType.ErrorBand || border == BorderType.InfoBand)
                    e.Graphics.FillRectangle(brush, 0, 0, 4, Height);
                else if (border == BorderType.Valid || border == BorderType.Error)
                    e.Graphics.DrawString(border == BorderType.Valid ? "\u2713" : "!", Font, brush, Width - 14, 1);
            }
        }
    }
}
