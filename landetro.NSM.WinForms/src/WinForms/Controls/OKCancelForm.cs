using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.Controls
{
    /// <summary>
    /// The dialog of an editor (WFEx.ShowOKCancelForm, ShowTabForm): the helper's UI above OK and
    /// Cancel, in a tab of its own when a tab caption is given. OK refuses values that have errors
    /// and tells them; a login without the Update right cannot press it.
    /// </summary>
    public class OKCancelForm : Form
    {
        private readonly UIHelper helper;
        private readonly Button btnOK = new Button { Name = "btnOK", Text = "OK", Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right };
        private readonly Button btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Size = new Size(75, 23), Anchor = AnchorStyles.Bottom | AnchorStyles.Right, DialogResult = DialogResult.Cancel };

        public OKCancelForm(UIHelper helper, UserControl control, Size size)
            : this(helper, control, helper.ModelIcon, null, size, null)
        {
        }

        public OKCancelForm(UIHelper helper, UserControl control, Image image, string tabCaption, Size size, string formText)
        {
            this.helper = helper;
            Name = "OKCancelForm";
            Text = formText ?? helper.Title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            Size = size;
            if (image != null)
                Icon = image.ToIcon();

            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            buttons.Controls.Add(btnOK);
            buttons.Controls.Add(btnCancel);
            buttons.Resize += delegate
            {
                btnCancel.Location = new Point(buttons.Width - 85, 8);
                btnOK.Location = new Point(buttons.Width - 166, 8);
            };
            control.Dock = DockStyle.Fill;
            if (tabCaption == null)
                Controls.Add(control);
            else
            {
                TabControl tabs = new TabControl { Dock = DockStyle.Fill };
                TabPage page = new TabPage(tabCaption);
                page.Controls.Add(control);
                tabs.TabPages.Add(page);
                Controls.Add(tabs);
            }
            Controls.Add(buttons);
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            btnOK.Click += btnOK_Click;
            selmcrmi.Authentication.Rights rights = _MainPage.MonitoringMainPageNew.UserRight;
            btnOK.Enabled = (rights & selmcrmi.Authentication.Rights.Update) == selmcrmi.Authentication.Rights.Update;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // A value being typed reaches the model when the box loses the focus.
            btnOK.Focus();
            string errors = GetErrors(helper.ObjectModel);
            if (!string.IsNullOrEmpty(errors))
            {
                MsgBox.Show(errors, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// The errors of the model's values, a line each; of a folder or check, those of the
        /// properties its tabs edit. Empty when there are none.
        /// </summary>
        public static string GetErrors(object model)
        {
            AllProperties item = model as AllProperties;
            IEnumerable<object> parts = item == null
                ? new[] { model }
                : new object[] { item.GeneralPropeties, item.CustomPropertiesObject, item.TargetComputers, item.ActionEvents, item.ScheduleScaning };
            return string.Join(Environment.NewLine, parts.OfType<IExDataErrorInfo>().Select(p => Errors(p)).Where(t => t.Length > 0).ToArray());
        }

        /// <summary>
        /// The error texts of the properties that have one; the object's own Error when it
        /// names none (a property that is not stored, say).
        /// </summary>
        private static string Errors(IExDataErrorInfo part)
        {
            string error = part.Error;
            if (!string.IsNullOrWhiteSpace(error))
                return error.Trim();
            return string.Join(Environment.NewLine, part.GetType().GetProperties()
                .Where(p => p.GetIndexParameters().Length == 0)
                .Select(p => part[p.Name]).Where(t => !string.IsNullOrEmpty(t)).ToArray());
        }
    }
}
