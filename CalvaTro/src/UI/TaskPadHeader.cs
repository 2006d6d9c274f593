/*
 * A simple header: a large title label above a thin separator line, docked to the top of its
 * container and skipped by Tab.
 */
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using static CalvaTro.UI.ToolStrips.DisplayInformation;

namespace CalvaTro.UI
{
    [Localizable(true)]    
    public partial class TaskPadHeader : UserControl
    {
        public TaskPadHeader()
        {
            InitializeComponent();           
            this.Dock = DockStyle.Top;            
            this.TabStop = false;
            
        }

        [Localizable(true)]
        public string Title
        {
            get
            {
                return lblTitle.Text;
            }
            set
            {
                lblTitle.Text = value;
            }
        }

        public bool ShowSepartor
        {
            get
            {
                return separator.Visible;
            }
            set
            {
                // Shows or hides the separator line under the title.
                separator.Visible = value;
            }
        }

        private void separator_Paint(object sender, PaintEventArgs e)
        {
            // Fills the separator with the shared dark border color, painting over the black set
            // in the designer.
            using (SolidBrush brush = new SolidBrush(ColorTable.BorderDark))
                e.Graphics.FillRectangle(brush, e.ClipRectangle);
        }        
        
    }
}
