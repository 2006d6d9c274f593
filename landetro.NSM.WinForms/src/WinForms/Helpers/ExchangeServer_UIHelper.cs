/*
 * Builds the settings panel for the Exchange server check and keeps its two service-list boxes in
 * step with a checkbox. CreateUIElements adds rows 0 to 4 in order: a prompt, the server-version
 * combo, the custom-list checkbox, a read-only box with the default list and an editable box for
 * the custom list. SetControlStatus then shows only one of the two list boxes, picked by
 * UseCustomServiceList.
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
    public class ExchangeServer_UIHelper : CustomCheckPropetiesUIHelper<ExchangeServer_CustomProperties>
    {

        // Construction
        public ExchangeServer_UIHelper(ExchangeServer_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            ExchangeServer_CustomProperties m = this.Model;

            // Padding takes left, top, right, bottom, so the heading sits 5 from the left and the
            // rows after it use 15 to sit indented under it.
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);

            int indexRow = 0;

            WFEx.AddListUIElements(Ex.Translate("Specify which Microsoft exchange server version is installed:"), this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 5, 0, 0);

            // The lambda names the model property the combo is bound to, and its values come from
            // the ExchangeServerTypes enum.
            var ctrlCombo = new EnumToComboCW<ExchangeServerTypes>(this, () => m.ServerType);
            ctrlCombo.ControlWidth = 325;
            WFEx.AddListUIElements(ctrlCombo, this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 0);

            // The checkbox and its caption are passed together as one array, so both sit on row 2.
            WFEx.AddListUIElements(new object[] { new CheckBoxCW(this, () => m.UseCustomServiceList), 
                                   Ex.Translate("use custom service list") }, 
                                   this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 0);
            // DefaultServiceList is shown read-only; only the custom list in the next row can be
            // edited.
            var ctrlTxtCustomSrvB = new TextBoxCW(this, () => m.DefaultServiceList, System.Windows.Forms.HorizontalAlignment.Left) { ControlReadOnly = true, ControlMultiline= true, ControlHeight = 120 , ControlWidth = 340 };
            WFEx.AddListUIElements(ctrlTxtCustomSrvB, this, list, indexRow++, 0);

            var ctrlTxtCustomSrvC = new TextBoxCW(this, () => m.CustomServiceList, System.Windows.Forms.HorizontalAlignment.Left) { ControlMultiline = true, ControlHeight = 120, ControlWidth = 340 };
            WFEx.AddListUIElements(ctrlTxtCustomSrvC, this, list, indexRow++, 0);
        }

        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
            ExchangeServer_CustomProperties m = this.Model;
            // Visible copies Enabled in both branches, so with UseCustomServiceList true the
            // custom box shows and the default box hides, and with false it is the other way
            // round.
            if (Ex.OR(name, () => m.CustomServiceList))
            {
                ctrl.Enabled = m.UseCustomServiceList;
                ctrl.Visible = ctrl.Enabled;
            }
            if (Ex.OR(name, () => m.DefaultServiceList))
            {
                ctrl.Enabled = !m.UseCustomServiceList;
                ctrl.Visible = ctrl.Enabled;
            }

        }

    }
}
