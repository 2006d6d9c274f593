using System.Windows.Forms;

namespace landetro.NSM.WinForms.Controls
{
    /// <summary>
    /// A menu item whose properties (Enabled, Text, ToolTipText) can be bound to a command.
    /// </summary>
    public class BindableToolStripMenuItem : ToolStripMenuItem, IBindableComponent
    {
        private BindingContext bindingContext;
        private ControlBindingsCollection dataBindings;

        public BindingContext BindingContext
        {
            get { return bindingContext ?? (bindingContext = new BindingContext()); }
            set { bindingContext = value; }
        }

        public ControlBindingsCollection DataBindings
        {
            get { return dataBindings ?? (dataBindings = new ControlBindingsCollection(this)); }
        }
    }

    /// <summary>
    /// A menu separator whose Enabled can be bound to a command.
    /// </summary>
    public class BindableToolStripSeparator : ToolStripSeparator, IBindableComponent
    {
        private BindingContext bindingContext;
        private ControlBindingsCollection dataBindings;

        public BindingContext BindingContext
        {
            get { return bindingContext ?? (bindingContext = new BindingContext()); }
            set { bindingContext = value; }
        }

        public ControlBindingsCollection DataBindings
        {
            get { return dataBindings ?? (dataBindings = new ControlBindingsCollection(this)); }
        }
    }
}
