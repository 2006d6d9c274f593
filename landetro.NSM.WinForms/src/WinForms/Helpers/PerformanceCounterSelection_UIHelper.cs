/*
 * Backs the performance counter selection dialog. CreateUI returns a PerformanceCounter_Selection,
 * and CreateUIElements only sets the body padding without adding rows. PerformanceCounter_UIHelper
 * creates this helper over a copy of its model and opens it as a dialog.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using landetro.NSM.CommonClasses;
using landetro.NSM.WinForms;
using landetro.NSM.CustomProperties;
using landetro.NSM.ControlWrapers;

using System.Linq.Expressions;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.Interface;
using landetro.NSM.WinForms.StandardUI;

using Ex = landetro.NSM.Ex;

namespace landetro.NSM.WinForms.Helpers
{
    public class PerformanceCounterSelection_UIHelper : UIHelper
    {

        // Construction
        public PerformanceCounterSelection_UIHelper(PerformanceCounter_CustomProperties model) : base(model) { }


    // Protected methods

        protected override IUI CreateUI()
        {
            return new PerformanceCounter_Selection();
        }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
        }

    }
}
