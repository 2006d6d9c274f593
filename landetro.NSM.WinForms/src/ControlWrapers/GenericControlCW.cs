/*
 * Wraps any control type T that has a public parameterless constructor, with an empty model
 * property name and an empty binding property name.
 */
using System.Linq.Expressions;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class GenericControlCW<T> : UIControlWrapper<T> where T : Control, new()
    {
        public GenericControlCW(UIHelper uiHelper)
            : base(uiHelper, string.Empty)
        {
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
