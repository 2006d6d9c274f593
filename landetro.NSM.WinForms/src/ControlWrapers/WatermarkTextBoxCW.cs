/*
 * Wraps a WatermarkTextBox bound through its Text property to a model property given by an
 * expression. The constructor sets the alignment, which is right by default. ControlTextAlign,
 * WatermarkText, ControlMultiline and ControlPasswordChar forward straight to the inner control,
 * so callers never need to reach it.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class WatermarkTextBoxCW : UIControlWrapper<WatermarkTextBox>
    {
        public override string BindingPropertyName
        {
            get { return "Text"; }
        }

        public WatermarkTextBoxCW(UIHelper uiHelper, Expression<Func<object>> propertyExpression, HorizontalAlignment textAlign = HorizontalAlignment.Right)
            : base(uiHelper, propertyExpression)
        {
            // This dereferences TheControl, so the base constructor must have created the control
            // before this line runs.
            ControlTextAlign = textAlign;
        }

        public HorizontalAlignment ControlTextAlign
        {
            get
            {
                return TheControl.TextAlign;
            }
            set
            {
                TheControl.TextAlign = value;
            }
        }

        public string WatermarkText
        {
            get
            {
                return TheControl.WatermarkText;
            }
            set
            {
                TheControl.WatermarkText = value;
            }
        }

        public bool ControlMultiline
        {
            get
            {
                return TheControl.Multiline;
            }
            set
            {
                TheControl.Multiline = value;
            }
        }

        /// <summary>
        /// This exposes a specific mask character rather than UseSystemPasswordChar. The TextBox
        /// default of '\0' means no masking.
        /// </summary>
        public char ControlPasswordChar
        {
            get
            {
                return TheControl.PasswordChar;
            }
            set
            {
                TheControl.PasswordChar = value;
            }
        }

        public override void CustomInit()
        {
        }
    }
}
