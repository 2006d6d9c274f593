/*
 * Paints an orange vertical gradient over each ToolStripButton after the standard professional
 * background. Passing false to the base class turns bold selection off, so the base always paints
 * its normal background and text keeps its normal style. A hovered button gets a darker-to-lighter
 * fill and a WindowText outline, and any other button gets the reversed gradient with no outline.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace CalvaTro.UI
{
    // This class provides a simple renderer proper styling
    internal class SysRendererEx : SysRenderer
    {
        // Set members
        public SysRendererEx()
            : base(false)
        {
        }

        // Overwrites the default background for a button
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            // The base background is painted first, so the gradient below covers it.
            base.OnRenderButtonBackground(e);

            if (e.Item is ToolStripButton)
            {
                // The content rectangle is widened 2 px up and to the left, and its size grows by
                // 3 px. For example, content at (4, 4) sized 16×16 gives a rectangle at (2, 2)
                // sized 19×19.
                Rectangle r = new Rectangle(
                    e.Item.ContentRectangle.Left - 2,
                    e.Item.ContentRectangle.Top - 2,
                    e.Item.ContentRectangle.Width + 3, e.Item.ContentRectangle.Height + 3);
                if (e.Item.Selected)
                {
                    // The gradient runs from the darker orange at the top to the lighter tone at
                    // the bottom.
                    LinearGradientBrush brush = new LinearGradientBrush(r, Color.FromArgb(255, 171, 83), Color.FromArgb(255, 220, 150), LinearGradientMode.Vertical);
                    try
                    {
                        e.Graphics.FillRectangle(brush, r);
                        e.Graphics.DrawRectangle(SystemPens.WindowText, r);
                    }
                    finally
                    {
                        // Disposing in finally frees the brush even when drawing throws.
                        if (brush != null)
                        {
                            brush.Dispose();
                        }
                    }
                }
                else
                {
                    // The colours are swapped relative to the hovered case, so an idle button
                    // shades from light at the top to dark.
                    LinearGradientBrush brush = new LinearGradientBrush(r, Color.FromArgb(255, 220, 150), Color.FromArgb(255, 171, 83), LinearGradientMode.Vertical);
                    try
                    {
                        e.Graphics.FillRectangle(brush, r);
                    }
                    finally
                    {
                        if (brush != null)
                        {
                            brush.Dispose();
                        }
                    }
                }
            }
        }

    }
}
