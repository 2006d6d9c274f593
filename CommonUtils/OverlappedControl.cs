using System.Collections.Generic;
using System.Windows.Forms;

namespace CommonUtils
{
    /// <summary>
    /// Panels laid over each other, of which the one at PanelIndex shows (none at -1).
    /// </summary>
    public class OverlappedControl : UserControl
    {
        private int panelIndex = -1;

        public OverlappedControl()
        {
            Panels = new List<Panel>();
        }

        public List<Panel> Panels { get; private set; }

        public int PanelIndex
        {
            get { return panelIndex; }
            set
            {
                panelIndex = value;
                for (int i = 0; i < Panels.Count; i++)
                    Panels[i].Visible = i == panelIndex;
            }
        }
    }
}
