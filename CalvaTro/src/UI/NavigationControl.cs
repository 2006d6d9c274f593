using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace CalvaTro.UI
{
    /// <summary>
    /// Is is a small user control that will host other control to build a menu.
    /// </summary>
    [Designer(typeof(ParentControlDesigner))]
    [ToolboxItem(false)]
    public partial class NavigationControl : UserControl
    {
        const int SpacingH = 2; //The buffer between buttons
        const int SpacingV = 10;

        public NavigationControl()
        {
            InitializeComponent();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {            
            // Every child that triggers a layout is forced to Dock.Top, so entries stack
            // vertically whatever Dock they were given.
            if (e.AffectedControl != null &&
                Controls.Contains(e.AffectedControl))
                e.AffectedControl.Dock = DockStyle.Top;

            base.OnLayout(e);
        }

        /// <summary>
        /// Applies the same docking to all current children in one pass.
        /// </summary>
        public void AutoArangeControls()
        {
            foreach (Control item in Controls)
                item.Dock = DockStyle.Top;
        }       
    }
}
