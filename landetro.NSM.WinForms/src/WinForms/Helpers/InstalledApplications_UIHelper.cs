/*
 * Holds seven settings panels for separate checks, each a CustomCheckPropetiesUIHelper over its
 * own properties model. Every CreateUIElements follows one pattern: take the model as m, set the
 * body padding in Context, then append rows through WFEx.AddListUIElements with a row counter that
 * advances after each row. A row given as an object array mixes text and bound controls, so it
 * reads as one sentence with the input inside it. None of these classes overrides
 * SetControlStatus.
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
    /// <summary>
    /// Panel for the installed-applications check: an operation combo inside a sentence, then a
    /// multi-line box for application signatures.
    /// </summary>
    public class InstalledApplications_UIHelper : CustomCheckPropetiesUIHelper<InstalledApplications_CustomProperties>
    {

        // Construction
        public InstalledApplications_UIHelper(InstalledApplications_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            InstalledApplications_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 15, 0, 0);

            int indexRow = 0;

            // The OperationType combo sits between two pieces of text on row 0, so the chosen
            // operation completes the sentence.
            WFEx.AddListUIElements(new object[] { Ex.Translate("Check if "), new EnumToComboCW<CheckInstalledApplicationsOperationTypes>(this, () => m.OperationType), " is/are installed" }, this, list, indexRow++, 0);

            WFEx.AddListUIElements("Application signatures:", this, list, indexRow++, 0);
            // A multi-line box 350 wide and 90 high holds the signatures bound to
            // m.ApplicationSignatures.
            var ctrlLst = new TextBoxCW(this, () => m.ApplicationSignatures, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 350, ControlHeight = 90, ControlMultiline = true };
            WFEx.AddListUIElements(ctrlLst, this, list, indexRow++, 0);
        }

    }

    /// <summary>
    /// Panel for the volume-encryption check: one drive box, then fixed notes on the minimum
    /// supported systems.
    /// </summary>
    public class VolumesNotEncryptedByMS_UIHelper : CustomCheckPropetiesUIHelper<VolumesNotEncryptedByMS_CustomProperties>
    {

        // Construction
        public VolumesNotEncryptedByMS_UIHelper(VolumesNotEncryptedByMS_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            VolumesNotEncryptedByMS_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 15, 0, 0);

            int indexRow = 0;

            // The Disk box is only 30 wide, enough for a short drive name, between the two halves
            // of row 0.
            WFEx.AddListUIElements(new object[] { Ex.Translate("Check that the drive:"), new TextBoxCW(this, () => m.Disk, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 30 }, Ex.Translate("on the target computer(s)") }, this, list, indexRow++, 0);

            // A top padding of 0 here and 15 before the notes makes row 1 read as the rest of row
            // 0, and each pair of notes starts a new group.
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            WFEx.AddListUIElements(Ex.Translate("is encrypted. If it isn't an event will be generated"), this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 15, 0, 0);
            WFEx.AddListUIElements(Ex.Translate("Minimum supported client: Windows Vista Enterprise, Windows Vista Ultimate"),
                this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            WFEx.AddListUIElements(Ex.Translate("Minimum supported server: Windows Server 2008"),
                this, list, indexRow++, 0);
        }

    }

    /// <summary>
    /// Panel for the inactive-users check, with one number field, DaysElapsed.
    /// </summary>
    public class InactiveUsers_UIHelper : CustomCheckPropetiesUIHelper<InactiveUsers_CustomProperties>
    {

        // Construction
        public InactiveUsers_UIHelper(InactiveUsers_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            InactiveUsers_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(25, 15, 0, 0);

            int indexRow = 0;

            // The sentence runs over rows 0 and 1: this text ends with a space, and row 1 finishes
            // it around the number box.
            WFEx.AddListUIElements(Ex.Translate("Checks if there are inactive users who haven't logged "), this, list, indexRow++, 0);

            // DaysElapsed is right-aligned in a box 50 wide.
            WFEx.AddListUIElements(new object[] { Ex.Translate("on in the last"), new TextBoxCW(this, () => m.DaysElapsed, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, Ex.Translate(" days.") }, this, list, indexRow++, 0);

        }

    }

    /// <summary>
    /// Sets only the body padding and adds no rows, so list is left as it was passed in.
    /// </summary>
    public class IPSecPolicy_UIHelper : CustomCheckPropetiesUIHelper<IPSecPolicy_CustomProperties>
    {

        // Construction
        public IPSecPolicy_UIHelper(IPSecPolicy_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            IPSecPolicy_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
        }

    }

    /// <summary>
    /// Panel for the audit-policy check, which shows a description and no input.
    /// </summary>
    public class AuditPolicy_UIHelper : CustomCheckPropetiesUIHelper<AuditPolicy_CustomProperties>
    {

        // Construction
        public AuditPolicy_UIHelper(AuditPolicy_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            AuditPolicy_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(10, 5, 0, 0);

            int indexRow = 0;

            // AutoSize is off, so the label keeps the fixed 345 by 100 size set here instead of
            // sizing itself to the text.
            var infoLabel = new LabelCW(this, Ex.Translate("Checks the audit status of all event categories in the audit policy on target machines")) { ControlWidth = 345, ControlHeight = 100, ControlAutoSize = false };
            WFEx.AddListUIElements(infoLabel, this, list, indexRow++, 0);

        }

    }

    /// <summary>
    /// Panel for the inactive-computers check; it has the same two-row layout as
    /// InactiveUsers_UIHelper, with DaysElapsed on row 1.
    /// </summary>
    public class InactiveComputers_UIHelper : CustomCheckPropetiesUIHelper<InactiveComputers_CustomProperties>
    {

        // Construction
        public InactiveComputers_UIHelper(InactiveComputers_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            InactiveComputers_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(25, 15, 0, 0);

            int indexRow = 0;

            WFEx.AddListUIElements(Ex.Translate("Checks if there are inactive machines in the domain"), this, list, indexRow++, 0);
            WFEx.AddListUIElements(new object[] { Ex.Translate("on in the last"), new TextBoxCW(this, () => m.DaysElapsed, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, Ex.Translate(" days.") }, this, list, indexRow++, 0);
        
        }

    }

    /// <summary>
    /// Panel for the disk free-space check: a drive box on row 0 and a percent threshold on row 1.
    /// </summary>
    public class DiskSpacePercent_UIHelper : CustomCheckPropetiesUIHelper<DiskSpacePercent_CustomProperties>
    {

        // Construction
        public DiskSpacePercent_UIHelper(DiskSpacePercent_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            DiskSpacePercent_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(10, 5, 0, 0);

            int indexRow = 0;

            WFEx.AddListUIElements(new object[] { Ex.Translate("Check the drive: "), new TextBoxCW(this, () => m.Disk, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 30 }, Ex.Translate("on the target computer(s)") }, this, list, indexRow++, 0);
            // indexRow is not advanced after row 1 because no row follows it; Value is the
            // percentage that the caption compares free space against.
            WFEx.AddListUIElements(new object[] { "If volume free space is less than ", new TextBoxCW(this, () => m.Value, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 30 }, " % a event will be generated" }, this, list, indexRow, 0);
        }
 

    }
}
