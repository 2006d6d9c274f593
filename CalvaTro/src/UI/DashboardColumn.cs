using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// Defines a dashboard column
    /// </summary>
    class DashboardColumn
    {
        string id;
        int width;
        SizeType sizeType;
        List<DashboardPanel> panels;

        /// <summary>
        /// Create a default instance
        /// </summary>
        public DashboardColumn()
        {
            // create cached list
            this.panels = new List<DashboardPanel>();
        }

        /// <summary>
        /// Create a custom instance
        /// </summary>
        public DashboardColumn(string id, SizeType sizeType, int width)
        {
            // create cached list
            this.panels = new List<DashboardPanel>();
            this.sizeType = sizeType;
            this.width = width;
            this.id = id;
        }

        /// <summary>
        /// The identifier is only set by the custom constructor and stays null for the default one.
        /// </summary>
        public string ID
        {
            get { return this.id; }
        }

        public int Width
        {
            get { return width; }
            set { width = value; }
        }

        /// <summary>
        /// Specifies the measurement unit of the width
        /// </summary>
        public SizeType SizeType
        {
            get { return sizeType; }
            set { sizeType = value; }
        }

        /// <summary>
        /// Contains the panels contained in this column
        /// </summary>
        public List<DashboardPanel> Panels
        {
            get { return panels; }
            set { panels = value; }
        }

        /// <summary>
        /// Calculate the real width from a total value
        /// based on the Width and SizeType values
        /// </summary>
        public int CalculateRealWidth(int controlWidth)
        {
            // Percent widths are truncated by integer division, e.g. 33 percent of 500 gives 165;
            // AutoSize yields zero.
            if (this.SizeType == SizeType.Absolute)
                return this.Width;
            else if (this.SizeType == SizeType.Percent)
                return (this.Width * controlWidth) / 100;
            else
                return 0;
        }
    }
}
