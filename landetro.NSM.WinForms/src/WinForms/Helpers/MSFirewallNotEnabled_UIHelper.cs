/*
 * Builds the firewall-profile check panel as a two-column grid, with a caption in column 0 and its
 * checkbox in column 1 on each row. The caption call passes indexRow unchanged and the checkbox
 * call advances it, so both land on the same row. Rows 0 to 2 cover the domain, public and
 * standard profiles.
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
using WFEx = landetro.NSM.WFEx;

namespace landetro.NSM.WinForms.Helpers
{
    public class MSFirewallNotEnabled_UIHelper : CustomCheckPropetiesUIHelper<MSFirewallNotEnabled_CustomProperties>
    {

        // Construction
        public MSFirewallNotEnabled_UIHelper(MSFirewallNotEnabled_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            MSFirewallNotEnabled_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(25, 15, 0, 0);

            int indexRow = 0;

            WFEx.AddListUIElements(Ex.Translate("Check domain profile"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new CheckBoxCW(this, () => m.CheckDomainProfile), this, list, indexRow++, 1);

            WFEx.AddListUIElements(Ex.Translate("Check public profile"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new CheckBoxCW(this, () => m.CheckPublicProfile), this, list, indexRow++, 1);

            WFEx.AddListUIElements(Ex.Translate("Check standard profile"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new CheckBoxCW(this, () => m.CheckStandardProfile), this, list, indexRow++, 1);
        }

        /// <summary>
        /// The empty body overrides the base method, so the base SetControlStatus is not run for
        /// this panel's controls.
        /// </summary>
        protected override void SetControlStatus(string name, IUniversalControl ctrl) { }
    }
}
