/*
 * Supplies every IColorTable colour from the framework's ProfessionalColors and SystemColors.
 * DisplayInformation falls back to this table when no theme-specific table is loaded. Each getter
 * reads the current system value on every call and caches nothing, so the colours follow the
 * active theme. Several roles share a source, so they always look identical. TabStripBackground,
 * MenuStripBackground, MenuStripImageMargin, FindToolStripImageMargin, MonitorPanelBackground and
 * ContextMenuImageMargin all return ImageMarginGradientMiddle.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// IColorTable that maps to the system standard color of .net table
    /// </summary>
    public class DefaultColorTable : IColorTable
    {
        public DefaultColorTable()
        {
        }
        #region Public Properties

        /// <summary>
        /// The tab strip border uses the end shade of the image-margin gradient.
        /// </summary>
        public Color TabStripBorder
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientEnd;
            }
        }

        public Color TabStripBackground
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientMiddle;
            }
        }

        /// <summary>
        /// The begin and end colours of the selected-tab gradient come from unrelated
        /// ProfessionalColors members, GripLight and ImageMarginGradientBegin.
        /// </summary>
        public Color SelectedTabBackgroundBegin
        {
            get
            {
                return ProfessionalColors.GripLight;
            }
        }

        public Color SelectedTabBackgroundEnd
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientBegin;
            }
        }

        /// <summary>
        /// SelectedTabBackground and SelectedTabShadow both return
        /// ImageMarginRevealedGradientMiddle, so the shadow matches the selected tab fill.
        /// </summary>
        public Color SelectedTabBackground
        {
            get
            {
                return ProfessionalColors.ImageMarginRevealedGradientMiddle;
            }
        }

        public Color FocusedTabBackground
        {
            get
            {
                // A focused tab takes the start of the selected-button gradient, the same tint the
                // professional renderer uses for a hovered button.
                return ProfessionalColors.ButtonSelectedGradientBegin;
            }
        }

        public Color SelectedTabShadow
        {
            get
            {
                return ProfessionalColors.ImageMarginRevealedGradientMiddle;
            }
        }

        /// <summary>
        /// The two menu strip underlines use MenuStripGradientBegin and ImageMarginGradientBegin.
        /// </summary>
        public Color MenuStripFirstUnderline
        {
            get
            {
                return ProfessionalColors.MenuStripGradientBegin;
            }
        }

        public Color MenuStripSecondUnderline
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientBegin;
            }
        }

        public Color MenuStripBackground
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientMiddle;
            }
        }

        public Color MenuStripImageMargin
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientMiddle;
            }
        }

        /// <summary>
        /// The secondary and find tool strips share ToolStripBorder and ImageMarginGradientBegin,
        /// so the two strips render alike.
        /// </summary>
        public Color SecondaryToolStripBorder
        {
            get
            {
                return ProfessionalColors.ToolStripBorder;
            }
        }

        public Color SecondaryToolStripBackground
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientBegin;
            }
        }

        public Color FindToolStripBorder
        {
            get
            {
                return ProfessionalColors.ToolStripBorder;
            }
        }

        public Color FindToolStripBackground
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientBegin;
            }
        }

        public Color FindToolStripImageMargin
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientMiddle;
            }
        }

        public Color MonitorPanelBackground
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientMiddle;
            }
        }

        public Color ContextMenuImageMargin
        {
            get
            {
                return ProfessionalColors.ImageMarginGradientMiddle;
            }
        }

        /// <summary>
        /// Text, TabText and SelectedTabText all return SystemColors.ControlText, so selected tabs
        /// keep the same text colour as other tabs.
        /// </summary>
        public Color Text
        {
            get
            {
                return SystemColors.ControlText;
            }
        }

        public Color TabText
        {
            get
            {
                return SystemColors.ControlText;
            }
        }

        public Color SelectedTabText
        {
            get
            {
                return SystemColors.ControlText;
            }
        }

        /// <summary>
        /// Border returns the plain control face colour, and BorderDark returns its darker system
        /// shade.
        /// </summary>
        public Color Border
        {
            get
            {
                return SystemColors.Control;
            }
        }

        public Color BorderDark
        {
            get
            {
                return SystemColors.ControlDark;
            }
        }
        #endregion            
    }
}
