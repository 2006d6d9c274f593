/*
 * Wraps a TextBox bound through its Text property to a model property given by an expression. The
 * constructor applies the text alignment, which is right by default. The Control properties pass
 * straight through to the TextBox, so callers can set password masking, read-only, alignment and
 * multiline without reaching the inner control.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class TextBoxCW : UIControlWrapper<TextBox>
    {
        public override string BindingPropertyName
        {
            get { return "Text"; }
        }

        public TextBoxCW(UIHelper uiHelper, Expression<Func<object>> propertyExpression, HorizontalAlignment textAlign = HorizontalAlignment.Right)
            : base(uiHelper, propertyExpression)
        {
            // This goes through ControlTextAlign, which dereferences TheControl, so the base
            // constructor must already have created the control.
            ControlTextAlign = textAlign;
        }

        /// <summary>
        /// UseSystemPasswordChar masks with the system's character and, in WinForms, takes
        /// precedence over any PasswordChar.
        /// </summary>
        public bool ControlUseSystemPasswordChar
        {
            get
            {
                return TheControl.UseSystemPasswordChar;
            }
            set
            {
                TheControl.UseSystemPasswordChar = value;
            }
        }

        public bool ControlReadOnly
        {
            get
            {
                return TheControl.ReadOnly;
            }
            set
            {
                TheControl.ReadOnly = value;
            }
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

        /// <summary>
        /// With Multiline off, a TextBox keeps its single-line height whatever Height is set to.
        /// </summary>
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

        public override void CustomInit()
        {
        }
    }
}
