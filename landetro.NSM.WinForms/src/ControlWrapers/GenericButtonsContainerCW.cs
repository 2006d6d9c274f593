/*
 * Wraps a ButtonsContainer that is set up through Init<TCONTROL> with the given button captions.
 * It binds the container's inner TheControl to the model property, using a control property name
 * that the caller chooses. The constructor stores that name, and Bind reads it back.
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
    public class GenericButtonsContainerCW<TCONTROL> : UIControlWrapper<ButtonsContainer> where TCONTROL : Control
    {
        string _bindingPropertyName = string.Empty;

        public GenericButtonsContainerCW(UIHelper uiHelper, Expression<Func<object>> modelPropertyName, string bindingPropertyName, params string[] buttonsCaption)
            : base(uiHelper, Ex.N(modelPropertyName))
        {
            TheControl.Init<TCONTROL>(buttonsCaption);
            _bindingPropertyName = bindingPropertyName;
        }

        public override string BindingPropertyName
        {
            get { return _bindingPropertyName; }
        }

        /// <summary>
        /// Binds the inner control rather than the container. Formatting is off, and
        /// OnPropertyChanged updates the source as soon as the control's property changes. A blank
        /// binding name skips binding altogether.
        /// </summary>
        public override void Bind(object bindingSource)
        {
            if (string.IsNullOrWhiteSpace(BindingPropertyName))
                return;

            TheControl.TheControl.DataBindings.Add(BindingPropertyName, bindingSource, PropertyName, false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public override void CustomInit()
        {
        }
    }
}
