/*
 * Draws a horizontal rule as an unbound Label with AutoSize off, 2 pixels high and the given
 * width, whose Fixed3D border shows as a sunken line.
 */
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class SeparatorCW : UIControlWrapper<Label>
    {
        public SeparatorCW(UIHelper uiHelper, int width)
            : base(uiHelper, string.Empty)
        {
            // AutoSize must be off, or the Label would size itself to its text and ignore the
            // fixed height and width.
            TheControl.AutoSize = false;
            TheControl.Height = 2;
            TheControl.BorderStyle = BorderStyle.Fixed3D;
            TheControl.Width = width;
        }

        public override string BindingPropertyName
        {
            get { return string.Empty; }
        }

        public override void CustomInit()
        {

        }
    }
}
