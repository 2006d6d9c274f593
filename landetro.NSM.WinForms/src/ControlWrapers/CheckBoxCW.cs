/*
 * Wraps a CheckBox whose Checked state is the bound property, for a model property given by an
 * expression.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class CheckBoxCW : UIControlWrapper<CheckBox>
    {
        public CheckBoxCW(UIHelper uiHelper, Expression<Func<object>> propertyExpression)
            : base(uiHelper, propertyExpression)
        {
        }

        public override string BindingPropertyName
        {
            get { return "Checked"; }
        }

        public override void CustomInit()
        {
            // At 16 pixels the control is about as wide as the box itself, so there is no room for
            // a caption.
            TheControl.Width = 16;
        }
    }
}
