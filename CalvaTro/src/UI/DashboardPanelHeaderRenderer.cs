/*
 * Paints a tool strip as a dashboard panel header: a flat panel-colored background, a one-pixel
 * dark outline, and a filled, outlined highlight behind a selected button, using the standard
 * professional look otherwise.
 */
using System.Drawing;
using System.Windows.Forms;
using CalvaTro.UI.ToolStrips;

namespace CalvaTro.UI {
    class DashboardPanelHeaderRenderer : ToolStripProfessionalRenderer {
        public DashboardPanelHeaderRenderer() {
            this.RoundedEdges = false;
        }

        protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
            using (Brush b = new SolidBrush(DisplayInformation.ColorTable.MonitorPanelBackground)) {
                e.Graphics.FillRectangle(b, e.AffectedBounds);
            }
        }

        protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
            using (Pen p = new Pen(DisplayInformation.ColorTable.BorderDark)) {
                // DrawRectangle reaches one pixel past its width and height, so both shrink by
                // one; at 200x25 the edges land on pixels 199 and 24, inside the bounds.
                Rectangle outline = new Rectangle(e.AffectedBounds.Left,
                    e.AffectedBounds.Top,
                    e.AffectedBounds.Width - 1,
                    e.AffectedBounds.Height - 1);
                e.Graphics.DrawRectangle(p, outline);
            }
        }

        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
            if (e.Item.Selected) {
                // This rectangle is in item coordinates, starting at top 1 and 2 pixels smaller so
                // that its outline stays inside the button.
                Rectangle r = new Rectangle(0, 1, e.Item.Width - 2, e.Item.Height - 2);
                using (Brush b = new SolidBrush(ProfessionalColors.ButtonSelectedGradientMiddle)) {
                    e.Graphics.FillRectangle(b, r);
                }

                using (Pen p = new Pen(DisplayInformation.ColorTable.Border)) {
                    e.Graphics.DrawRectangle(p, r);
                }
            } else {
                base.OnRenderButtonBackground(e);
            }
        }
    }
}
