/*
 * Builds the settings form for a check on whether a file exists and, optionally, whether it
 * contains a given string. All controls are bound to one model. CreateUIElements adds rows for a
 * caption, the path box with a browse button, the existence-type radios, the contains-string
 * checkbox and a multiline text box. The browse button calls OpenFileDialog_Action, which writes
 * the chosen path back to FileName. SetControlStatus ties the enabled state of the checkbox and
 * the text box to the existence type and to the checkbox value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using landetro.AppFramework.Forms.MessageBoxExtensions;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Initerfaces;
using System.IO;
using landetro.NSM.WinForms;

namespace landetro.NSM.WinForms.Helpers
{
    public class FileExistence_UIHelper : CustomCheckPropetiesUIHelper<FileExistence_CustomProperties>
    {
        public FileExistence_UIHelper(FileExistence_CustomProperties model)
            : base(model)
        {
        }

        public override void CreateUIElements(List<IUIElement> list)
        {
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);

            var m = base.Model;
            int i = 0;
            this.AddListUIElements(Ex.Translate("Check that the file"), list, i++);


            // The "..." button is a wrapped WinForms Button, 24 wide and 21 high, whose click is
            // bound to OpenFileDialog_Action.
            var control = new GenericControlCW<Button>(this);
            control.TheControl.Text = Ex.Translate("...");
            control.TheControl.BindClick(this.OpenFileDialog_Action);
            control.TheControl.Height = 21;
            control.TheControl.Width = 24;


            // Row 1 holds the 311-wide path box, a single-space string and the browse button as
            // one sequence.
            this.AddListUIElements(new object[]
                                       {
                                           new TextBoxCW(this, ()=>m.FileName){ControlWidth=311},
                                           " ",
                                           control,
                                       }, list, i++);



            this.AddListUIElements(new EnumToRadioCW<FileExistence_Types>(this, () => m.FileExistence_Types), list, i++);


            this.AddListUIElements(new object[]{
                new CheckBoxCW(this, () => m.MustContainsString),
                Ex.Translate("File must contains the following string (not case sensitive):")

            }, list, i++);


            // The box is multiline and 100 high so the search string can span several lines.
            this.AddListUIElements(new TextBoxCW(this, ()=>m.StringInFile){ControlWidth=350,ControlMultiline=true,ControlHeight=100}, list, i++);
        }
        /// <summary>
        /// Action on a button that allows the user to select a file.
        /// </summary>

        public void OpenFileDialog_Action()
        {
            var m = base.Model;
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = Ex.Translate("All files ") + "(*.*)|*.*";
                dlg.RestoreDirectory = true;
                
                // Only a non-blank stored path seeds the dialog. Cancelling, or any result other
                // than OK, leaves FileName unchanged.
                if (!string.IsNullOrWhiteSpace(m.FileName))
                    dlg.FileName = m.FileName;

                var res= dlg.ShowDialog();
                if (res != DialogResult.OK)
                    return;
                m.FileName = dlg.FileName;
            }
        }

        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
            var m = base.Model;
            // The contains-string checkbox is enabled only when the selected type is FileExists.
            if (Ex.OR(name, () => m.MustContainsString))
            {
                ctrl.Enabled = m.FileExistence_Types == FileExistence_Types.FileExists;
            }
            // The search-text box needs both FileExists and a ticked checkbox. For example,
            // FileExists with the checkbox unticked leaves it disabled.
            if (Ex.OR(name, () => m.StringInFile))
            {
                ctrl.Enabled =
                    m.FileExistence_Types == FileExistence_Types.FileExists
                    && m.MustContainsString == true;
            }
        }
    }
}
