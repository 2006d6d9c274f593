/*
 * Holds the colours used by the toolstrip renderers, filled by Load from an XML string. Any entry
 * that is missing or can't be parsed falls back to a colour from DefaultColorTable. A caller
 * constructs the table, calls Load, and then reads the colours through the read-only IColorTable
 * properties. Load parses the whole document before assigning any field, so malformed XML throws
 * from LoadXml and leaves the previous colours in place. Until Load has run, every property
 * returns the default Color value, Color.Empty.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace CalvaTro.UI.ToolStrips
{
    public class CustomColorTable : IColorTable
    {
        #region Members

        /// <summary>
        /// Source of fallback colours: each LoadColor call receives the matching DefaultColorTable
        /// property as its default, so a ColorTable root with no child elements yields exactly the
        /// defaults.
        /// </summary>
        private DefaultColorTable defaultColors;

        // Tabstrip:
        private Color tabStripBorder;
        private Color tabStripBackground;
        private Color selectedTabBackgroundBegin;
        private Color selectedTabBackgroundEnd;
        private Color selectedTabBackground;
        private Color focusedTabBackground;
        private Color selectedTabShadow;

        // Menustrip:
        private Color menuStripFirstUnderline;
        private Color menuStripSecondUnderline;
        private Color menuStripBackground;
        private Color menuStripImageMargin;

        // Secondary toolstrip:
        private Color secondaryToolStripBorder;
        private Color secondaryToolStripBackground;

        // Find toolstrip:
        private Color findToolStripBorder;
        private Color findToolStripBackground;
        private Color findToolStripImageMargin;

        // Monitor panel:
        private Color monitorPanelBackground;

        // Contextmenu
        private Color contextMenuImageMargin;

        // Texts:
        private Color text;
        private Color tabText;
        private Color selectedTabText;

        // Borders:
        private Color border;
        private Color borderDark;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// 
        /// Remember to load the customcolors!
        /// </summary>
        public CustomColorTable()
        {
            // Default colours:
            defaultColors = new DefaultColorTable();
        }

        #endregion

        /// <summary>
        /// Load xml with custom colors
        /// </summary>
        /// <param name="xml"></param>
        public void Load(string xml)
        {
            XmlDocument doc = new XmlDocument();
            // Clearing the resolver stops external DTDs or entities referenced in the XML from
            // being fetched while the document is parsed.
            doc.XmlResolver = null;
            // Throws XmlException on malformed input, before any field has been assigned.
            doc.LoadXml(xml);
            
            // Each colour is looked up by its property name as a child element of the root
            // ColorTable element, for example a Text element holding FF000000. The assignments are
            // independent, so their order does not matter.
            contextMenuImageMargin = LoadColor(doc, "ContextMenuImageMargin", defaultColors.ContextMenuImageMargin);
            findToolStripBackground = LoadColor(doc, "FindToolStripBackground", defaultColors.FindToolStripBackground);
            findToolStripBorder = LoadColor(doc, "FindToolStripBorder", defaultColors.FindToolStripBorder);
            findToolStripImageMargin = LoadColor(doc, "FindToolStripImageMargin", defaultColors.FindToolStripImageMargin);
            focusedTabBackground = LoadColor(doc, "FocusedTabBackground", defaultColors.FocusedTabBackground);
            menuStripBackground = LoadColor(doc, "MenuStripBackground", defaultColors.MenuStripBackground);
            menuStripFirstUnderline = LoadColor(doc, "MenuStripFirstUnderline", defaultColors.MenuStripFirstUnderline);
            menuStripImageMargin = LoadColor(doc, "MenuStripImageMargin", defaultColors.MenuStripImageMargin);
            menuStripSecondUnderline = LoadColor(doc, "MenuStripSecondUnderline", defaultColors.MenuStripSecondUnderline);
            monitorPanelBackground = LoadColor(doc, "MonitorPanelBackground", defaultColors.MonitorPanelBackground);
            secondaryToolStripBackground = LoadColor(doc, "SecondaryToolStripBackground", defaultColors.SecondaryToolStripBackground);
            secondaryToolStripBorder = LoadColor(doc, "SecondaryToolStripBorder", defaultColors.SecondaryToolStripBorder);
            selectedTabBackground = LoadColor(doc, "SelectedTabBackground", defaultColors.SelectedTabBackground);
            selectedTabBackgroundBegin = LoadColor(doc, "SelectedTabBackgroundBegin", defaultColors.SelectedTabBackgroundBegin);
            selectedTabBackgroundEnd = LoadColor(doc, "SelectedTabBackgroundEnd", defaultColors.SelectedTabBackgroundEnd);
            selectedTabShadow = LoadColor(doc, "SelectedTabShadow", defaultColors.SelectedTabShadow);
            selectedTabText = LoadColor(doc, "SelectedTabText", defaultColors.SelectedTabText);
            tabStripBackground = LoadColor(doc, "TabStripBackground", defaultColors.TabStripBackground);
            tabStripBorder = LoadColor(doc, "TabStripBorder", defaultColors.TabStripBorder);
            tabText = LoadColor(doc, "TabText", defaultColors.TabText);
            text = LoadColor(doc, "Text", defaultColors.Text);
            border = LoadColor(doc, "Border", defaultColors.Border);
            borderDark = LoadColor(doc, "BorderDark", defaultColors.BorderDark);
        }

        /// <summary>
        /// Gets RGB-value (heximal) from xml
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="name"></param>
        /// <param name="defaultColor"></param>
        /// <returns></returns>
        private Color LoadColor(XmlDocument doc, string name, Color defaultColor)
        {
            // The path is relative to the document node, so it matches only when the root element
            // is named ColorTable. An element with this name nested deeper is not found, and the
            // default is kept. If several elements share the name, the first one is used.
            XmlNode node = doc.SelectSingleNode("ColorTable/" + name);
            Color color = defaultColor;

            // A missing element skips parsing and returns defaultColor unchanged.
            if (node != null)
            {
                try
                {
                    // HexNumber accepts hex digits with surrounding whitespace but no 0x prefix.
                    // Eight digits fill all 32 bits, so FFFFFFFF parses to -1 rather than
                    // overflowing. Nine or more significant digits, an empty value or a non-hex
                    // character throw, and the empty catch keeps the default.
                    int imageArgb = int.Parse(node.InnerText, System.Globalization.NumberStyles.HexNumber);
                    // FromArgb takes alpha from the top byte. FF336699 gives an opaque colour with
                    // red 0x33, green 0x66 and blue 0x99, while 336699 has alpha 0 and so produces
                    // a fully transparent colour.
                    color = Color.FromArgb(imageArgb);
                }
                catch
                {
                }
            }
            return color;
        }

        #region IColorTable Members

        /// <summary>
        /// These properties only return the fields set by Load; none of them falls back to
        /// DefaultColorTable on its own.
        /// </summary>
        public Color TabStripBorder
        {
            get { return tabStripBorder; }
        }

        public Color TabStripBackground
        {
            get { return tabStripBackground; }
        }

        public Color SelectedTabBackgroundBegin
        {
            get { return selectedTabBackgroundBegin; }
        }

        public Color SelectedTabBackgroundEnd
        {
            get { return selectedTabBackgroundEnd; }
        }

        public Color SelectedTabBackground
        {
            get { return selectedTabBackground; }
        }

        public Color FocusedTabBackground
        {
            get { return focusedTabBackground; }
        }

        public Color SelectedTabShadow
        {
            get { return selectedTabShadow; }
        }

        public Color MenuStripFirstUnderline
        {
            get { return menuStripFirstUnderline; }
        }

        public Color MenuStripSecondUnderline
        {
            get { return menuStripSecondUnderline; }
        }

        public Color MenuStripBackground
        {
            get { return menuStripBackground; }
        }

        public Color MenuStripImageMargin
        {
            get { return menuStripImageMargin; }
        }

        public Color SecondaryToolStripBorder
        {
            get { return secondaryToolStripBorder; }
        }

        public Color SecondaryToolStripBackground
        {
            get { return secondaryToolStripBackground; }
        }

        public Color FindToolStripBorder
        {
            get { return findToolStripBorder; }
        }

        public Color FindToolStripBackground
        {
            get { return findToolStripBackground; }
        }

        public Color FindToolStripImageMargin
        {
            get { return findToolStripImageMargin; }
        }

        public Color MonitorPanelBackground
        {
            get { return monitorPanelBackground; }
        }

        public Color ContextMenuImageMargin
        {
            get { return contextMenuImageMargin; }
        }

        public Color Text
        {
            get { return text; }
        }

        public Color TabText
        {
            get { return tabText; }
        }

        public Color SelectedTabText
        {
            get { return selectedTabText; }
        }

        public Color Border
        {
            get { return border; }
        }

        public Color BorderDark
        {
            get { return borderDark; }
        }

        #endregion
    }
}
