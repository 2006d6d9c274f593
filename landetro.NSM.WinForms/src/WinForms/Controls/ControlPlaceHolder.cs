using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.Controls
{
    /// <summary>
    /// A place the designer reserves for a control that the editor makes when it binds
    /// (WFEx.MapControl): Init puts the control in, filling the place, and binds one of its
    /// properties to the model's property.
    /// </summary>
    public class ControlPlaceHolder : UserControl, IUniversalControl
    {
        public Control TheControl { get; private set; }

        public T Init<T>(UIHelper helper, Expression<Func<object>> modelProperty, string controlPropertyName) where T : Control, new()
        {
            T control = new T();
            control.Dock = DockStyle.Fill;
            // The designer's colour only marks the place.
            BackColor = System.Drawing.Color.Transparent;
            Controls.Clear();
            Controls.Add(control);
            TheControl = control;
            if (modelProperty != null)
                control.DataBindings.Add(controlPropertyName, helper.ModelBindingSource, Ex.N(modelProperty), false, DataSourceUpdateMode.OnPropertyChanged);
            return control;
        }

        public object ControlInstance
        {
            get { return TheControl; }
        }

        public void ShowWaitCursor()
        {
            Cursor = Cursors.WaitCursor;
        }

        public void ShowDefaultCursor()
        {
            Cursor = Cursors.Default;
        }
    }
}
