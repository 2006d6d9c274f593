/*
 * Draws tool strips with square corners and can mark buttons by text weight: with boldSelection
 * on, a hovered or checked ToolStripButton gets no background and bold text, while every other
 * item gets regular text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    // This class provides a simple renderer proper styling
    public class SysRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Set once by the constructor and read by both overrides to choose the styling.
        /// </summary>
        private bool boldSelection;

        // Set members
        public SysRenderer(bool boldSelection)
        {
            this.RoundedEdges = false;
            this.boldSelection = boldSelection;
        }

        // Overwrites the default background for a button
        protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e)
        {
            if (boldSelection)
            {
                if (e.Item is ToolStripButton)
                {
                    // Returning before the base call leaves the button without a hover or checked
                    // highlight, so bold text is the only marker.
                    if (e.Item.Selected || (e.Item as ToolStripButton).Checked)
                    {
                        return;
                    }
                }
            }

            base.OnRenderButtonBackground(e);
        }

        // Overwrite the text rendering
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Holds the font this method creates so it can be disposed after drawing; it stays
            // null when boldSelection is off, and the caller's font is then used unchanged.
            Font created = null;
            if (boldSelection)
            {
                if (e.Item is ToolStripButton && (e.Item.Selected || (e.Item as ToolStripButton).Checked))
                {
                    // Create a bold font
                    e.TextFont = created = new Font(e.TextFont, FontStyle.Bold);
                }
                else
                {
                    // Create a normal font
                    e.TextFont = created = new Font(e.TextFont, FontStyle.Regular);
                }
            }

            base.OnRenderItemText(e);

            // The font is needed only while the base renderer draws the text.
            if (created != null)
            {
                created.Dispose();
            }
        }
    }
}
