using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// Hidden from the designer toolbox.
    /// </summary>
    [ToolboxItem(false)]
    public class ActionLinkLabel : LinkLabel
    {
        #region Properties
        /// <summary>
        /// Flags the option container that precedes this option label with a separator line.
        /// </summary>
        public bool StartsGroup
        {
            get
            {
                return startsGroup;
            }
            set
            {
                startsGroup = value;
            }
        }
        #endregion

        /// <summary>
        /// Mono clips the text of a link indented by a left padding by that padding a second time:
        /// the text of such a link is drawn here, in the link's colour.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (Padding.Left == 0)
            {
                base.OnPaint(e);
                return;
            }
            OnPaintBackground(e);
            Rectangle bounds = new Rectangle(Padding.Left, 0, Width - Padding.Left, Height);
            TextRenderer.DrawText(e.Graphics, Text, Font, bounds, Enabled ? LinkColor : DisabledLinkColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }

        #region Fields

        /// <summary>
        /// Off by default, so no separator is shown unless StartsGroup is set.
        /// </summary>
        private bool startsGroup = false;

        #endregion
    }
}
