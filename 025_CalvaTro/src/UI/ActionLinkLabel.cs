using System.ComponentModel;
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
        #region Fields

        /// <summary>
        /// Off by default, so no separator is shown unless StartsGroup is set.
        /// </summary>
        private bool startsGroup = false;

        #endregion
    }
}
