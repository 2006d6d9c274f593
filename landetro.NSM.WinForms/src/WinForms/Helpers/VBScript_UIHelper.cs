/*
 * Builds the settings form for a check that loads a VBScript file, runs a named function in it
 * with parameters, and compares the function's result with a text. CreateUIElements lays out
 * captions and bound inputs and creates two buttons beside the script path: one opens a file
 * dialog, and one opens the script in Notepad. The edit button is kept in a field so
 * SetControlStatus can enable it only while ScriptFile names an existing file. That field is
 * assigned only in CreateUIElements.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using landetro.AppFramework.Forms.MessageBoxExtensions;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Initerfaces;
using System.IO;



namespace landetro.NSM.WinForms.Helpers
{
    /// <summary>
    /// This UIhelper is for vb script
    /// its primary job is to execute a
    /// given VB script file , call a function inside
    /// and check the returned result from the function
    /// </summary>
    public class VBScript_UIHelper : CustomCheckPropetiesUIHelper<VBScript_CustomProperties>
    {
        public VBScript_UIHelper(VBScript_CustomProperties model)
            : base(model)
        {
        }

        /// <summary>
        /// Set in CreateUIElements and read in SetControlStatus; it stays null until the form
        /// elements are created.
        /// </summary>
        IUIControl editButton;

        public override void CreateUIElements(List<IUIElement> list)
        {
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);

        	var m= base.Model;
        	int i = 0;

            this.AddListUIElements(Ex.Translate("Load the file: "), list, i++);


            // The path box takes row 1 without advancing i, so the button pair added below lands
            // on the same row.
            this.AddListUIElements(new TextBoxCW(this, () => m.ScriptFile) { ControlWidth = 295 }, list, i);




            #region Open & Edit Buttons
            var openFileDialogButton = new GenericControlCW<Button>(this);
            openFileDialogButton.TheControl.Text = Ex.Translate("...");
            openFileDialogButton.TheControl.Height = 21;
            openFileDialogButton.TheControl.Width = 24;
            openFileDialogButton.TheControl.BindClick(this.OpenFileDialog_Action);



            editButton = new GenericControlCW<Button>(this);
            editButton.TheControl.Text = Ex.Translate(".");
            editButton.TheControl.Height = 21;
            editButton.TheControl.Width = 24;
            editButton.TheControl.BindClick(this.Edit_Action);

            // Both buttons go to column 1 of row 1, next to the 295-wide path box, and then i
            // moves to 2.
            this.AddListUIElements(new object[] 
                            {
								openFileDialogButton, editButton
								
                            }, list, i++, 1);

            #endregion


            this.AddListUIElements(
                Ex.Translate("run the function"), list, i++).ColumnSpan = 3;
            this.AddListUIElements(new TextBoxCW(this, () => m.VbFunctionToExecute) { ControlWidth = 350 },
                list, i++).ColumnSpan = 3;

            this.AddListUIElements(
                Ex.Translate("with the following parameters:"), list, i++).ColumnSpan = 3;
            // Advances the row index with no element. The rows therefore run 2 caption, 3 function
            // box, 4 caption, 6 multiline parameters box, 7 caption, 8 radios and 9 result text.
            i++;

            this.AddListUIElements(new TextBoxCW(this, () => m.Parameters) { ControlWidth = 350, ControlMultiline = true },
                list, i++).ColumnSpan = 3;

            this.AddListUIElements(
                Ex.Translate("The check will succeed if the result of the above function"), list, i++).ColumnSpan = 3;




            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 0);

            this.AddListUIElements(new EnumToRadioCW<VbScriptSuccessTypes>(this, () => m.SuccessType), list, i++).ColumnSpan = 3;

            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 0);

            this.AddListUIElements(new TextBoxCW(this, () => m.ResultText) { ControlWidth = 340 }, list, i).ColumnSpan = 3;

        }

        /// <summary>
        /// Action on a button that allows the user to select a file.
        /// </summary>

        public void OpenFileDialog_Action()
        {
            var m= base.Model;
            using (var dlg = new OpenFileDialog())
            {
                // The filter has two entries, .vbs files first and then all files. Only the
                // descriptions are translated; the patterns stay fixed.
                dlg.Filter = Ex.Translate("VBS files (*.vbs)") + "|*.vbs|" + Ex.Translate("All files (*.*)") + "|*.*";
                dlg.RestoreDirectory = true;

                // A non-blank stored path seeds the dialog. Any result other than OK returns and
                // leaves ScriptFile unchanged.
                if (!string.IsNullOrWhiteSpace(m.ScriptFile))
                    dlg.FileName = m.ScriptFile;

                var res = dlg.ShowDialog();
                if (res != DialogResult.OK)
                    return;
                m.ScriptFile = dlg.FileName;
            }
        }


        public void Edit_Action()
        {
            try
            {
                var m= base.Model;
                // Passes ScriptFile to notepad.exe as its argument. Any exception from starting
                // the process is logged through NSMLog and not rethrown to the click handler.
                System.Diagnostics.Process.Start("notepad.exe", m.ScriptFile);
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
            }
        }
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
            var m= base.Model;

            // Reacts only when name matches, by ordinal comparison, the value Ex.N gives for the
            // ScriptFile selector. The update is skipped while editButton or its control is null,
            // which is the case before CreateUIElements runs.
            if (string.CompareOrdinal(name, Ex.N(() => m.ScriptFile)) == 0
                && editButton != null
                && editButton.TheControl != null)
            {
                // The button is enabled only for a non-blank path that File.Exists finds, so a
                // blank or missing path disables editing in Notepad.
                editButton.TheControl.Enabled = !string.IsNullOrWhiteSpace(m.ScriptFile)

                                                && File.Exists(m.ScriptFile);
            }

        }

    }
}
