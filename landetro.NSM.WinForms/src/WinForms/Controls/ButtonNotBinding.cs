/*
 * A plain button in the wrapper layout that runs a callback on click instead of binding to the
 * model. The empty property name passed to the base makes Init skip registration and error
 * tracking, and the empty BindingPropertyName makes Bind do nothing.
 */
using System;
using System.Windows.Forms;
using landetro.NSM.WinForms.Helpers;
using System.Drawing;
using landetro.NSM.ControlWrapers;

namespace landetro.NSM.WinForms.Controls
{
    public class ButtonNotBinding : UIControlWrapper<Button>
    {
        public ButtonNotBinding(UIHelper uiHelper, string caption, Action<object> callback) : this(uiHelper, caption, callback, null) 
        {

        }

        public ButtonNotBinding(UIHelper uiHelper, string caption, Action<object> callback, object userdata) : base(uiHelper, string.Empty) 
        {
            TheControl.Text = caption;            
            this.Callback = callback;
            this.Userdata = userdata;

            TheControl.Click += Control_Click;

            this.BackColor = Color.FromKnownColor(KnownColor.Control);
        }

        private object Userdata { get; set; }
        private Action<object> Callback { get; set; }

        /// <summary>
        /// The handler is detached while the callback runs, so a click raised from inside the
        /// callback does not re-enter, and finally restores it. A null callback does nothing.
        /// </summary>
        void Control_Click(object sender, EventArgs e)
        {
            TheControl.Click -= Control_Click;

            try
            {
                if (Callback == null)
                {
                    return;
                }
        
                Callback(Userdata);
            }
            finally
            {
                TheControl.Click += Control_Click;
            }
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
