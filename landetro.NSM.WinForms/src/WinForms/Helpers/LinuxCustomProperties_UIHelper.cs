/*
 * Provides one settings helper per Linux check model, each built the same way. The constructor
 * hands the model to the generic base. CreateUIElements adds label strings and control wrappers to
 * the list at explicit row and column positions. A local row counter advances only once a row is
 * complete, so calls that share an index place a label and its input side by side in columns 0 and
 * 1. Body padding for the following rows is stored in the shared Context first. Only the
 * file-existence helper has enable rules. The other SetControlStatus overrides are empty, and
 * several helpers don't override it at all.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Initerfaces;

namespace landetro.NSM.WinForms.Helpers
{
    /// <summary>
    /// Its enable rules form a chain: StringInFile depends on MustContainsString, which in turn
    /// depends on the chosen existence type.
    /// </summary>
    public class LinuxFileExistence_UIHelper : CustomCheckPropetiesUIHelper<LinuxFileExistence_CustomProperties>
    {
        public LinuxFileExistence_UIHelper(LinuxFileExistence_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            LinuxFileExistence_CustomProperties m = Model;
            int indexRow = 0;
            // A single label string is passed on its own rather than in an object array.
            WFEx.AddListUIElements(Ex.Translate("Check that the file"), this, list, indexRow++, 0);

            WFEx.AddListUIElements(new object[] { new TextBoxCW(this, () => m.FileName, HorizontalAlignment.Left) { ControlWidth = 355 } }, this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 5, 0, 0);
            // The existence-type radio row is indented to 15 because the checkbox and text below
            // only apply to one of its values.
            WFEx.AddListUIElements(new EnumToRadioCW<FileExistence_Types>(this, () => m.FileExistence_Types), this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 5, 0, 0);
            WFEx.AddListUIElements(new object[] { new CheckBoxCW(this, () => m.MustContainsString), Ex.Translate("File must contains the following string (not case sensitive):") }, this, list, indexRow++, 0);
            // The last row is a multiline box 100 high, and it sits in the same indented block as
            // the checkbox.
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.StringInFile, HorizontalAlignment.Left) { ControlWidth = 340, ControlMultiline = true, ControlHeight = 100 }, this, list, indexRow++, 0);
        }

        // Allows to set status of controls: Enable, ReadyOnly
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
            LinuxFileExistence_CustomProperties m = Model;
            // MustContainsString can be changed only while FileExistence_Types is IfFileExists.
            if (Ex.OR(name, () => m.MustContainsString))
            {
                ctrl.Enabled = m.FileExistence_Types == FileExistence_Types.IfFileExists;
            }
            // StringInFile needs both conditions. Example: with IfFileExists and
            // MustContainsString false, it is disabled. With any other existence type, it is
            // disabled whatever the checkbox holds.
            if (Ex.OR(name, () => m.StringInFile))
            {
                ctrl.Enabled = m.FileExistence_Types == FileExistence_Types.IfFileExists && m.MustContainsString;
            }
        }
    }

    public class LinuxCPUUsage_UIHelper : CustomCheckPropetiesUIHelper<LinuxCPUUsage_CustomProperties>
    {
        public LinuxCPUUsage_UIHelper(LinuxCPUUsage_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            LinuxCPUUsage_CustomProperties m = Model;
            int indexRow = 0;
            // indexRow is not incremented here, so the label sits in column 0 of row 0. The
            // right-aligned box and "%" go into column 1 of that same row.
            WFEx.AddListUIElements(Ex.Translate("Maximum global usage allowed:"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new object[] { new TextBoxCW(this, () => m.MaxUsage, HorizontalAlignment.Right) { ControlWidth = 50 }, "%" }, this, list, indexRow++, 1);
        }

        // Allows to set status of controls: Enable, ReadyOnly
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
        }
    }

    public class LinuxFolderSize_UIHelper : CustomCheckPropetiesUIHelper<LinuxDirectorySize_CustomProperties>
    {
        public LinuxFolderSize_UIHelper(LinuxDirectorySize_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            LinuxDirectorySize_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            WFEx.AddListUIElements(Ex.Translate("Check if the size of the folder: "), this, list, indexRow++, 0);
            // This text box carries its own Padding on top of the body padding in Context, which
            // shifts it 2 down.
            WFEx.AddListUIElements(new object[] { new TextBoxCW(this, () => m.FolderName, HorizontalAlignment.Left) { ControlWidth = 350, Padding = new Padding(0, 2, 0, 0) } }, this, list, indexRow++, 0);
            // The label continues the sentence started on row 0. It is followed by the size box, a
            // space and a UMTypes unit combo.
            WFEx.AddListUIElements(new object[] { Ex.Translate("does not exceed the following size:"), new TextBoxCW(this, () => m.SizeValue, HorizontalAlignment.Right) { ControlWidth = 120 }, " ", new EnumToComboCW<UMTypes>(this, () => m.UMType) { ControlWidth = 50 } }, this, list, indexRow++, 0);
        }

        // Allows to set status of controls: Enable, ReadyOnly
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
        }
    }

    /// <summary>
    /// There is no SetControlStatus override here, so control status is whatever the base class's
    /// SetControlStatus produces.
    /// </summary>
    public class LinuxFileSize_UIHelper : CustomCheckPropetiesUIHelper<LinuxFileSize_CustomProperties>
    {
        public LinuxFileSize_UIHelper(LinuxFileSize_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            LinuxFileSize_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            WFEx.AddListUIElements(Ex.Translate("Check if the size of the file: "), this, list, indexRow++, 0);
            WFEx.AddListUIElements(new object[] { new TextBoxCW(this, () => m.FileName, HorizontalAlignment.Left) { ControlWidth = 342 } }, this, list, indexRow++, 0);
            WFEx.AddListUIElements(new object[] { Ex.Translate("does not exceed the following size:"), new TextBoxCW(this, () => m.SizeValue, HorizontalAlignment.Right) { ControlWidth = 111 }, " ", new EnumToComboCW<UMTypes>(this, () => m.UMType) { ControlWidth = 50 } }, this, list, indexRow++, 0);
        }
    }

    public class LinuxPrinterAvailability_UIHelper : CustomCheckPropetiesUIHelper<LinuxPrinterAvailability_CustomProperties>
    {
        public LinuxPrinterAvailability_UIHelper(LinuxPrinterAvailability_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            LinuxPrinterAvailability_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            WFEx.AddListUIElements(Ex.Translate("Printer display name as displayed on the target computer(s) (no UNC)"), this, list, indexRow++, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.PrinterName, HorizontalAlignment.Left) { ControlWidth = 350 }, this, list, indexRow++, 0);
        }
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
        }
    }

    /// <summary>
    /// There is no SetControlStatus override, so the base class's version applies.
    /// </summary>
    public class LinuxProcessRunning_UIHelper : CustomCheckPropetiesUIHelper<LinuxProcessRunning_CustomProperties>
    {
        public LinuxProcessRunning_UIHelper(LinuxProcessRunning_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            LinuxProcessRunning_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            WFEx.AddListUIElements(Ex.Translate("Check that the following process is running:"), this, list, indexRow++, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.ProcessName, HorizontalAlignment.Left) { ControlWidth = 350 }, this, list, indexRow++, 0);
        }
    }

    public class LinuxUserAndGroupMembership_UIHelper : CustomCheckPropetiesUIHelper<LinuxUserAndGroupMembership_CustomProperties>
    {
        public LinuxUserAndGroupMembership_UIHelper(LinuxUserAndGroupMembership_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            LinuxUserAndGroupMembership_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            // ColumnSpan 3 on the returned element lets the heading cover the label and input
            // columns below it. Together with the next increment, row 1 stays empty: heading at 0,
            // Group at 2, Allowed members at 3.
            WFEx.AddListUIElements(Ex.Translate("Specify the authorized members of a group:"), this, list, indexRow++, 0).ColumnSpan = 3;
            indexRow++;
            WFEx.AddListUIElements(Ex.Translate("Group:"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.Group, HorizontalAlignment.Left) { ControlWidth = 225 }, this, list, indexRow, 1);
            indexRow++;
            // The "\n" splits the label over two lines next to a multiline members box that is 160
            // high.
            WFEx.AddListUIElements(Ex.Translate("Allowed members:\n(separated by commas)"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.AllowedMembers, HorizontalAlignment.Left) { ControlWidth = 225, ControlHeight = 160, ControlMultiline = true }, this, list, indexRow, 1);
            indexRow++;
        }
    }

    public class LinuxDiskPartition_UIHelper : CustomCheckPropetiesUIHelper<LinuxDiskPartition_CustomProperties>
    {
        public LinuxDiskPartition_UIHelper(LinuxDiskPartition_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            // base.CreateUIElements runs first, so anything it adds comes before these rows in the
            // list. The rows below still start at index 0.
            base.CreateUIElements(list);
            LinuxDiskPartition_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            WFEx.AddListUIElements(Ex.Translate("Check that the following partition is mounted:"), this, list, indexRow++, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.PartitionName, HorizontalAlignment.Left) { ControlWidth = 350 }, this, list, indexRow++, 0);
        }
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
        }
    }

    public class LinuxDiskSpace_UIHelper : CustomCheckPropetiesUIHelper<LinuxDiskSpace_CustomProperties>
    {
        public LinuxDiskSpace_UIHelper(LinuxDiskSpace_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            LinuxDiskSpace_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            // The prompt, the Disk box and the trailing text all share row 0.
            WFEx.AddListUIElements(new object[] { Ex.Translate("Check that the drive:"), new TextBoxCW(this, () => m.Disk, HorizontalAlignment.Left) { ControlWidth = 100 }, Ex.Translate("on the target computer(s)") }, this, list, indexRow++, 0);
            // A bottom padding of 10 separates the radio row, and then the value row, from what
            // follows them.
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 5, 0, 10);
            WFEx.AddListUIElements(new EnumToRadioCW<DiskSpace_CheckTypes>(this, () => m.CheckType), this, list, indexRow++, 0);
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 10);
            // The value box and its UMTypes unit combo share one row, separated by a " " string.
            WFEx.AddListUIElements(new object[] { new TextBoxCW(this, () => m.Value, HorizontalAlignment.Right) { ControlWidth = 100 }, " ", new EnumToComboCW<UMTypes>(this, () => m.UMType) { ControlWidth = 100 } }, this, list, indexRow++, 0);
        }
    }

    public class LinuxDaemonCheck_UIHelper : CustomCheckPropetiesUIHelper<LinuxDaemonCheck_CustomProperties>
    {
        public LinuxDaemonCheck_UIHelper(LinuxDaemonCheck_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            LinuxDaemonCheck_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            // ColumnSpan 2 lets the heading cover both the label column and the input column used
            // by the Name and State rows.
            WFEx.AddListUIElements(new object[] { Ex.Translate("Check that daemon") }, this, list, indexRow++, 0).ColumnSpan = 2;
            WFEx.AddListUIElements(Ex.Translate("Name:"), this, list, indexRow, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.DaemonName, HorizontalAlignment.Left) { ControlWidth = 305 }, this, list, indexRow, 1);
            indexRow++;
            WFEx.AddListUIElements(Ex.Translate("State:"), this, list, indexRow, 0);
            // The status radio goes into column 1 beside the "State:" label, and the increment
            // after it closes the row.
            WFEx.AddListUIElements(new EnumToRadioCW<DaemonStatusTypes>(this, () => m.Status), this, list, indexRow, 1);
            indexRow++;
        }
    }
}
