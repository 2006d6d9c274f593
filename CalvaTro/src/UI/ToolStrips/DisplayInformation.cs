using System;
using System.IO;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Used to determine theme file name, color scheme, and load a color table
    /// </summary>
    public static class DisplayInformation
    {
        #region UxTheme P/Invokes

        // used for getting information about Visual System Theme
        [DllImport("uxtheme.dll", EntryPoint = "GetCurrentThemeName", CharSet = CharSet.Auto)]
        public static extern int GetCurrentThemeName(StringBuilder pszThemeFileName, int dwMaxNameChars,
               StringBuilder pszColorBuff, int dwMaxColorChars,
               StringBuilder pszSizeBuff, int cchMaxSizeChars);
        
        #endregion // UxTheme P/Invokes

        #region Constants

        // theme file names
        private const string lunaFileName = "luna.msstyles";
        /// <summary>
        /// Compared case-insensitively against only the file name of the active theme path, so the
        /// folder does not matter.
        /// </summary>
        private const string zuneFileName = "zune.msstyles";
        private const string royaleFileName = "royale.msstyles";
        private const string aeroFileName = "aero.msstyles";

        // color scheme for luna
        private const string lunaBlueColorScheme = "NormalColor";
        /// <summary>
        /// Compared case-insensitively with VisualStyleInformation.ColorScheme, and only consulted
        /// when the theme file is luna.msstyles.
        /// </summary>
        private const string lunaOliveColorScheme = "HomeStead";
        private const string lunaSilverColorScheme = "Metallic";
        
        #endregion //Constants

        #region Private Fields

        #region ThreadStatic

        /// <summary>
        /// These fields are shared by all threads. They read null here until SetScheme has
        /// assigned them.
        /// </summary>
        private static volatile string colorScheme;
        private static volatile IColorTable colorTable;
        
        #endregion // ThreadStatic

        #endregion //Private Fields

        #region Public Properties

        /// <summary>
        /// Gets the name of the active color scheme.
        /// </summary>
        /// <value>The name of the active color scheme.</value>
        public static string ColorScheme
        {
            get
            {
                // Assigned only when visual styles are supported. Otherwise it keeps its earlier
                // value.
                return DisplayInformation.colorScheme;
            }
        }

        /// <summary>
        /// Gets the resource color table for the active color scheme.
        /// </summary>
        /// <value>The resource color table for the active color scheme.</value>
        public static IColorTable ColorTable
        {
            get
            {
                // Not reassigned when visual styles are supported but turned off by the user. It
                // then keeps its earlier value, or null if none was ever set.
                return DisplayInformation.colorTable;
            }
        }
        
        #endregion //Public Properties

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        static DisplayInformation()
        {
            // look for user changing theme
            Microsoft.Win32.SystemEvents.UserPreferenceChanged +=
                new Microsoft.Win32.UserPreferenceChangedEventHandler(OnUserPreferenceChanged);

            // The handler above is never removed, so the theme is re-read after every preference
            // change for the life of the process.
            DisplayInformation.SetScheme();
        }

        #endregion //Constructors

        #region Event Handlers

        /// <summary>
        /// look for user changing theme
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnUserPreferenceChanged(object sender, Microsoft.Win32.UserPreferenceChangedEventArgs e)
        {
            // Runs for every preference category, not only visual style changes, so each change
            // rebuilds the color table.
            DisplayInformation.SetScheme();
        }

        #endregion //Event Handlers

        #region Private Methods

        #region SetScheme

        /// <summary>
        /// Sets the name of the color scheme
        /// </summary>
        private static void SetScheme()
        {
            // if another theme is being used
            if (VisualStyleRenderer.IsSupported)
            {
                // get name of theme
                DisplayInformation.colorScheme = VisualStyleInformation.ColorScheme;

                // if a theme has been selected by the user
                if (VisualStyleInformation.IsEnabledByUser)
                {
                    // get the file name of the current theme
                    StringBuilder filename = new StringBuilder(512);

                    // get the name of the active theme .msstyles file
                    DisplayInformation.GetCurrentThemeName(filename, filename.Capacity, null, 0, null, 0);
                    // This is the full path of the active .msstyles file. Only its file name is
                    // compared below, ignoring case.
                    string theme = filename.ToString();

                    // set the color table depending upon the theme and color scheme
                    // luna.msstyles
                    if (string.Compare(DisplayInformation.lunaFileName, Path.GetFileName(theme), true) == 0)
                    {
                        // blue
                        if (string.Compare(DisplayInformation.colorScheme, DisplayInformation.lunaBlueColorScheme, true) == 0)
                        {
                            // Every match creates and loads a new table and replaces the previous
                            // one. Nothing is kept between calls.
                            CustomColorTable lunaBlueColorTable = new CustomColorTable();
                            lunaBlueColorTable.Load(Properties.Resources.lunaBlueColorTable);
                            DisplayInformation.colorTable = lunaBlueColorTable;
                        }
                            // olive
                        else if (string.Compare(DisplayInformation.colorScheme, DisplayInformation.lunaOliveColorScheme, true) == 0)
                        {
                            CustomColorTable lunaOliveColorTable = new CustomColorTable();
                            lunaOliveColorTable.Load(Properties.Resources.lunaOliveColorTable);
                            DisplayInformation.colorTable = lunaOliveColorTable;
                        }
                            // silver
                        else if (string.Compare(DisplayInformation.colorScheme, DisplayInformation.lunaSilverColorScheme, true) == 0)
                        {
                            CustomColorTable lunaSilverColorTable = new CustomColorTable();
                            lunaSilverColorTable.Load(Properties.Resources.lunaSilverColorTable);
                            DisplayInformation.colorTable = lunaSilverColorTable;
                        }
                            // default to .net ProfessionalToolStripColorTable
                        else
                        {
                            // Luna with an unrecognized color scheme falls back to the
                            // system-derived default table.
                            DisplayInformation.colorTable = new DefaultColorTable();
                        }
                    }
                        // zune.msstyles
                    else if (string.Compare(DisplayInformation.zuneFileName, Path.GetFileName(theme), true) == 0)
                    {
                        CustomColorTable zuneColorTable = new CustomColorTable();
                        zuneColorTable.Load(Properties.Resources.zuneColorTable);
                        DisplayInformation.colorTable = zuneColorTable;
                    }
                        // royale.msstyles
                    else if (string.Compare(DisplayInformation.royaleFileName, Path.GetFileName(theme), true) == 0)
                    {
                        CustomColorTable royaleColorTable = new CustomColorTable();
                        royaleColorTable.Load(Properties.Resources.royaleColorTable);
                        DisplayInformation.colorTable = royaleColorTable;
                    }
                        // aero.msstyles
                    else if (string.Compare(DisplayInformation.aeroFileName, Path.GetFileName(theme), true) == 0)
                    {
                        CustomColorTable aeroColorTable = new CustomColorTable();
                        aeroColorTable.Load(Properties.Resources.aeroColorTable);
                        DisplayInformation.colorTable = aeroColorTable;
                    }
                        // Classic theme - default to .net ProfessionalToolStripColorTable
                    else
                    {
                        // Any other theme file name lands here and uses the default table.
                        DisplayInformation.colorTable = new DefaultColorTable();
                    }
                }
            }
                // ToolStripProfessionalRenderer not available or not the current renderer because 
                // the OS setting in Display->Appearance is either Windows Standard or Windows Classic
            else
            {
                // colorScheme is not assigned in this branch and keeps its earlier value.
                DisplayInformation.colorTable = new DefaultColorTable();
            }
        }
        
        #endregion //SetScheme

        #endregion //Private Methods
    }
}
