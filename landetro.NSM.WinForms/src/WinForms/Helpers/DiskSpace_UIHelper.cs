/*
 * Builds the settings form for a disk-space check on a named drive. A drive text box, a check-type
 * radio group, a right-aligned value box and a unit combo are bound to the model. Three rows are
 * added: row 0 the drive sentence, row 1 the radios, row 2 the value with its unit.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Initerfaces;

namespace landetro.NSM.WinForms.Helpers
{
    public class DiskSpace_UIHelper : CustomCheckPropetiesUIHelper<DiskSpace_CustomProperties>
    {
        public DiskSpace_UIHelper(DiskSpace_CustomProperties model)
            : base(model)
        {
        }

        public override void CreateUIElements(List<IUIElement> list)
        {
            var m = base.Model;
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int i = 0;

            this.AddListUIElements(new object[]
                                       {
                                           Ex.Translate("Check that the drive:"),
                                           new TextBoxCW(this, () => m.Disk) { ControlWidth = 30 }, Ex.Translate("on the target computer(s)")
                                       }, list, i++);


            // The left padding changes to 20 before row 1 and is not set back, so row 2 is also
            // added while this padding is in the Context.
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(20, 5, 0, 0);
            this.AddListUIElements(new EnumToRadioCW<DiskSpace_CheckTypes>(this, () => m.CheckType), list, i++);

            // This is the last row, so i is passed without incrementing. The "   " string
            // separates the value box from the unit combo.
            this.AddListUIElements(new object[]
                                       {
                                           
                                                                 new TextBoxCW(this, ()=>m.Value, HorizontalAlignment.Right){ControlWidth=100},"   ",
                                    new EnumToComboCW<UMTypes>(this, ()=>m.UMType){ControlWidth=100}
                                       }, list, i);
        }
    }
}
