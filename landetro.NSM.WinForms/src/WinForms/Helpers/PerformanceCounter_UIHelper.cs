/*
 * Builds the performance counter check panel and opens a separate dialog to pick the counter. The
 * category, counter and instance boxes are always disabled, so only the button can change them.
 * Its handler edits a deep copy of the model through PerformanceCounterSelection_UIHelper and
 * copies the result back only when the dialog returns OK. Below a two-row gap, an operator combo
 * and a value box set the comparison.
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
    public class PerformanceCounter_UIHelper : CustomCheckPropetiesUIHelper<PerformanceCounter_CustomProperties>
    {

        // Construction
        public PerformanceCounter_UIHelper(PerformanceCounter_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            PerformanceCounter_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);

            int indexRow = 0;

            // The button is wrapped as a generic control and its inner Button is set up directly;
            // a click runs OpenSelection_Action.
            IUIControl btn = new GenericControlCW<Button>(this);
            btn.TheControl.Text = Ex.Translate("Open configuration");
            btn.TheControl.BindClick(OpenSelection_Action);
            btn.TheControl.Height = 21;
            btn.TheControl.Width = 235;
            btn.TheControl.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);

            // The caption goes in column 0 and the box in column 1 of the same row; only the
            // second call advances indexRow.
            WFEx.AddListUIElements(Ex.Translate("Performance object:"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.PerformanceCategory, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 235 }, this, list, indexRow++, 1);

            WFEx.AddListUIElements(Ex.Translate("Performance counter:"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.PerformanceCounter, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 235 }, this, list, indexRow++, 1);

            WFEx.AddListUIElements(Ex.Translate("Instance name:"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.PerformanceCounterInstance, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 235 }, this, list, indexRow++, 1);

            // The button takes row 3 in column 1, under the three text boxes.
            WFEx.AddListUIElements(btn, this, list, indexRow++, 1);

            // Two rows holding a single space, rows 4 and 5, leave a gap before the comparison on
            // row 6.
            for (int i = 1; i <= 2; i++)
                WFEx.AddListUIElements(" ", this, list, indexRow++, 0);

            WFEx.AddListUIElements(Ex.Translate("Value must be:"), this, list, indexRow, 0);

            // The operator combo and the Value box share column 1 of the caption's row, so row 6
            // reads as caption, operator, value.
            WFEx.AddListUIElements(new object[] { new EnumToComboCW<Equality_Operators>(this, () => m.Operator),
                                                                          " ", 
                                              new TextBoxCW(this, () => m.Value, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 102} }, 
                                                                                         this, list, indexRow, 1);
        }


    // Private methods

        private void OpenSelection_Action()
        {
            // Serializing and then deserializing gives an independent copy, so edits in the dialog
            // leave Model untouched if it is cancelled.
            byte[] data = Ex.BinSerialize(this.Model);
            var editedCopy = Ex.BinDeserialize<PerformanceCounter_CustomProperties>(data);

            var ui = new PerformanceCounterSelection_UIHelper(editedCopy);

            GetUI().UniversalControl.ShowWaitCursor();

            try
            {
                // Only an OK result writes the edited copy back; any other result discards it.
                if (System.Windows.Forms.DialogResult.OK == WFEx.ShowTabForm(ui, Ex.Translate("Performance counter selection"), 416, 436, null))
                {
                    Model.CopyData(editedCopy);
                    // ConfigurationPassword is assigned separately after CopyData.
                    this.Model.ConfigurationPassword = editedCopy.ConfigurationPassword;
                }
            }
            finally
            {
                // This sits in finally, so the default cursor comes back even if the dialog
                // throws.
                GetUI().UniversalControl.ShowDefaultCursor();
            }
        }

        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {

            PerformanceCounter_CustomProperties m = Model;

            // These three boxes are always disabled, so their values change only through the
            // selection dialog.
            if (Ex.OR(name, () => m.PerformanceCategory,
                            () => m.PerformanceCounter,
                            () => m.PerformanceCounterInstance))
                ctrl.Enabled = false;
        }

    }
}
