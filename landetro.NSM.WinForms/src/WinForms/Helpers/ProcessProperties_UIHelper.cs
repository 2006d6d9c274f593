/*
 * Builds the settings form for a check that compares a chosen property of a named process with a
 * value. The layout is a two-column grid over rows 0 to 3. Each caption or operator goes in column
 * 0 and its bound control in column 1.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using landetro.AppFramework.Forms.MessageBoxExtensions;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.WinForms;

namespace landetro.NSM.WinForms.Helpers
{
    public class ProcessProperties_UIHelper : CustomCheckPropetiesUIHelper<ProcessProperties_CustomProperties>
    {
        public ProcessProperties_UIHelper(ProcessProperties_CustomProperties model)
            : base(model)
        {
        }

        public override void CreateUIElements(List<IUIElement> list)
        {
            
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            var m = base.Model;
            int i=0;
            // The caption and the combo share row 0, with the combo placed in column 1. i is
            // advanced only after both are added.
            this.AddListUIElements(Ex.Translate("Check that the"), list, i);
            this.AddListUIElements(new EnumToComboCW<ProcessCheckTypes>(this, () => m.ProcessCheckType) { ControlWidth = 210 }, list, i, 1);
            i++;

            this.AddListUIElements(Ex.Translate("used by the process"), list, i);
            this.AddListUIElements(new TextBoxCW(this, () => m.ProcessName) { ControlWidth = 210 }, list, i, 1);
            i++;
            // The hint goes to column 1 of row 2, under the process-name box. The post-increment
            // then moves on to row 3.
            this.AddListUIElements(Ex.Translate("(include process extension e.g. explorer.exe)"), list, i++, 1);

            // Row 3 puts the operator combo in column 0 and the right-aligned value box in column
            // 1.
            this.AddListUIElements(new EnumToComboCW<ProcessPropertiesOperators>(this, () => m.Operator), list, i, 0);
            this.AddListUIElements(new TextBoxCW(this, () => m.Value, HorizontalAlignment.Right) { ControlWidth = 210 }, list, i, 1);
            
        }
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
           
        }
    }
}
