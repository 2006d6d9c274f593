using System.Drawing;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Table of color values to be displayed by ToolStrip controls.
    /// </summary>
    public interface IColorTable
    {
        //=====================================================================
        // Tab strip controls

        /// <summary>
        /// Gets the border color of the tab strip control.
        /// </summary>
        Color TabStripBorder
        {
            // Every member is get-only, so a renderer can read colours but cannot change them
            // through this interface. Retheming means supplying a different IColorTable.
            get;
        }

        /// <summary>
        /// Gets the background color of the tab strip control.
        /// </summary>
        Color TabStripBackground
        {
            get;
        }

        /// <summary>
        /// Gets the starting color of the background gradient in a selected tab.
        /// </summary>
        Color SelectedTabBackgroundBegin
        {
            // Begin and End are the two ends of one gradient and should be changed together. A
            // mismatched pair shows as a visible band across the selected tab.
            get;
        }

        /// <summary>
        /// Gets the ending color of the background gradient in a selected tab.
        /// </summary>
        Color SelectedTabBackgroundEnd
        {
            get;
        }

        /// <summary>
        /// Gets the background color in a selected tab.
        /// </summary>
        Color SelectedTabBackground
        {
            // This is a plain fill for a selected tab, separate from the Begin/End gradient pair,
            // so changing one does not affect the other.
            get;
        }

        /// <summary>
        /// Gets the background color in a focused tab.
        /// </summary>
        Color FocusedTabBackground
        {
            // Focused and selected are separate states with their own colours, so a tab may need
            // one colour or both.
            get;
        }

        /// <summary>
        /// Gets the color of the tab's text shadow.
        /// </summary>
        Color SelectedTabShadow
        {
            get;
        }

        /// <summary>
        /// Gets the first underline color below the tab.
        /// </summary>
        Color MenuStripFirstUnderline
        {
            // The first and second underlines are drawn as a pair below the tab. Keep them
            // distinct or they merge into one line.
            get;
        }

        /// <summary>
        /// Gets the second underline color below the tab.
        /// </summary>
        Color MenuStripSecondUnderline
        {
            get;
        }

        /// <summary>
        /// Gets the background color of the MPM.
        /// </summary>
        Color MenuStripBackground
        {
            get;
        }

        /// <summary>
        /// Gets the image margin color of the MPM.
        /// </summary>
        Color MenuStripImageMargin
        {
            get;
        }

        //=====================================================================
        // Secondary toolstrip controls

        /// <summary>
        /// Gets the border color of the secondary toolstrip.
        /// </summary>
        Color SecondaryToolStripBorder
        {
            get;
        }

        /// <summary>
        /// Gets the background color of the secondary toolstrip.
        /// </summary>
        Color SecondaryToolStripBackground
        {
            get;
        }

        /// <summary>
        /// Gets the border color of the find toolstrip.
        /// </summary>
        Color FindToolStripBorder
        {
            // The find strip has its own border, background and margin, separate from the
            // secondary strip, so changing one strip leaves the other as it is.
            get;
        }

        /// <summary>
        /// Gets the background color of the find toolstrip.
        /// </summary>
        Color FindToolStripBackground
        {
            get;
        }

        /// <summary>
        /// Gets the image margin color of the find toolstrip.
        /// </summary>
        Color FindToolStripImageMargin
        {
            get;
        }

        //=====================================================================
        // Monitor panel controls

        /// <summary>
        /// Gets the background color of the monitor panel control.
        /// </summary>
        Color MonitorPanelBackground
        {
            get;
        }

        //=====================================================================
        // Context menus and dropdowns

        /// <summary>
        /// Gets the image margin color of context menus.
        /// </summary>
        Color ContextMenuImageMargin
        {
            get;
        }

        //=====================================================================
        // Miscellaneous

        /// <summary>
        /// Gets the standard text color.
        /// </summary>
        Color Text
        {
            get;
        }

        /// <summary>
        /// Gets the color of tab text.
        /// </summary>
        Color TabText
        {
            // Text, TabText and SelectedTabText are independent. Changing the standard text colour
            // does not recolour tab captions.
            get;
        }

        /// <summary>
        /// Gets the text color of selected tabs.
        /// </summary>
        Color SelectedTabText
        {
            get;
        }

        /// <summary>
        /// Gets the standard border color.
        /// </summary>
        Color Border
        {
            get;
        }

        /// <summary>
        /// Gets the darker variant of the standard border color.
        /// </summary>
        Color BorderDark
        {
            // BorderDark is meant as the darker variant of Border, so keep it darker when changing
            // Border.
            get;
        }
    }
}
