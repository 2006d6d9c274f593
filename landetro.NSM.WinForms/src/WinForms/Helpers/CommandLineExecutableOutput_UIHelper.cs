/*
 * Builds the settings form for a check that runs an executable with parameters and compares its
 * command-line output with a text. Every input is bound to a property of the shared model.
 * CreateUIElements adds rows of translated captions and bound inputs, and changes the body padding
 * in the Context before the success-type radios and the result box. OpenFileDialog_Action lets the
 * user pick the executable and writes the chosen path back into FileToRun on the same model.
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
    /// <summary>
    /// This UIhelper is for Command line
    /// executable output. Basically executes
    /// a command line  process and returns the output
    /// </summary>
    public class CommandLineExecutableOutput_UIHelper : CustomCheckPropetiesUIHelper<CommandLineExecutableOutput_CustomProperties>
    {
        public CommandLineExecutableOutput_UIHelper(CommandLineExecutableOutput_CustomProperties model)
            : base(model)
        {
        }

        public override void CreateUIElements(List<IUIElement> list)
        {
            // Padding is reassigned in the Context before later rows, so the order of these
            // assignments relative to the AddListUIElements calls decides which rows are added
            // under which padding.
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            var m = base.Model;
            int i = 0;

            // The post-increment passes the current row and then advances i, so the rows are 0
            // caption, 1 path, 2 caption, 3 parameters, 4 caption, 5 radios and 6 result text.
            this.AddListUIElements(Ex.Translate("Run the file at location:"), list, i++);

            this.AddListUIElements(new object[] { new TextBoxCW(this, () => m.FileToRun) { ControlWidth = 350 } }, list, i);
            i++;


            this.AddListUIElements(Ex.Translate("with the following parameters:"), list, i++);
            this.AddListUIElements(new TextBoxCW(this, () => m.Parameters) { ControlWidth = 350 }, list, i);
            i++; ;

            this.AddListUIElements(Ex.Translate("The check will succeed if the command line output of the above executable"), list, i).ColumnSpan = 3;
            i++;


            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 5, 0, 0);
            this.AddListUIElements(new EnumToRadioCW<CommandLineSuccessTypes>(this, () => m.SuccessType), list, i).ColumnSpan = 3;
            i++; ;


            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 0);
            this.AddListUIElements(new TextBoxCW(this, () => m.ResultText) { ControlWidth = 340 }, list, i).ColumnSpan = 3;


        }


        public void OpenFileDialog_Action()
        {
            var m = base.Model;
            using (var dlg = new OpenFileDialog())
            {
                dlg.Filter = Ex.Translate("All files ") + "(*.*)|*.*";
                dlg.RestoreDirectory = true;

                // A blank stored path does not seed the dialog. Any result other than OK returns
                // and leaves FileToRun unchanged.
                if (!string.IsNullOrWhiteSpace(m.FileToRun))
                    dlg.FileName = m.FileToRun;

                var res = dlg.ShowDialog();
                if (res != DialogResult.OK)
                    return;
                m.FileToRun = dlg.FileName;
            }
        }

        /// <summary>
        /// Overrides the base status hook without touching any control, so no field here is enabled
        /// or disabled by another.
        /// </summary>
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
        }
    }
}
