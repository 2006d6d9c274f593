/*
 * Wraps a WinForms Label whose bound property is Text, so a model property given by an expression
 * is shown as text. The constructor turns AutoSize off so the label keeps the size it is given,
 * and aligns the text left and vertically centred.
 */
using System;
using System.Drawing;
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class BindableLabelCW : UIControlWrapper<Label>
    {
        public override string BindingPropertyName
        {
            get { return "Text"; }
        }
        public BindableLabelCW(UIHelper uiHelper, Expression<Func<object>> propertyExpression, HorizontalAlignment textAlign = HorizontalAlignment.Right)
            : base(uiHelper, propertyExpression)
        {
            this.TheControl.AutoSize = false;
            this.TheControl.TextAlign = ContentAlignment.MiddleLeft;
        }

        public override void CustomInit()
        {

        }
    }
}
