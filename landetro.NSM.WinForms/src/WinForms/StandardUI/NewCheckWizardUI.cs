/*
 * Runs the new-check wizard as a fixed dialog, where each page hosts a UI built from a helper.
 * Init builds the pages in this order: folder (only when the helper has no folder yet), type,
 * general, custom and targets. It also records each page's helper in pageHelpers. Leaving the type
 * page fills the last three pages with UIs for the check it creates. Leaving any page runs Refuse
 * against that page's model. On the targets page a refusal sets stayOpen, which OnFormClosing
 * consumes to cancel one close.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;
using CommonUtils.Wizard;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The new check wizard's window (NewCheckWizardUIHelper): a page per step, each step's
    /// editor in it. Next refuses a step whose values have errors, with their text; Finish on the
    /// last page closes the window with OK.
    /// </summary>
    public class NewCheckWizardUI : Form, IUI
    {
        private readonly Wizard wizard = new Wizard { Name = "wizard" };
        private readonly WizardPage pageFolder = new WizardPage { Name = "pageFolder" };
        private readonly WizardPage pageType = new WizardPage { Name = "pageType" };
        private readonly WizardPage pageGeneral = new WizardPage { Name = "pageGeneral" };
        private readonly WizardPage pageCustom = new WizardPage { Name = "pageCustom" };
        private readonly WizardPage pageTargets = new WizardPage { Name = "pageTargets", IsFinishPage = true };
        /// <summary>
        /// Maps each page to the helper whose model Refuse validates, and a page missing from it is
        /// never refused. pageGeneral and pageCustom get entries only after the type page has been
        /// left.
        /// </summary>
        private readonly Dictionary<WizardPage, UIHelper> pageHelpers = new Dictionary<WizardPage, UIHelper>();
        /// <summary>
        /// The check whose pages are currently built. Leaving the type page again with the same
        /// check keeps the existing UIs.
        /// </summary>
        private AllProperties pagesCheck;
        /// <summary>
        /// Set when Finish is refused; OnFormClosing cancels exactly one close for it and then
        /// clears it.
        /// </summary>
        private bool stayOpen;

        public NewCheckWizardUI()
        {
            Name = "NewCheckWizardUI";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 450);
            Controls.Add(wizard);
            CancelButton = wizard.btnCancel;
        }

        public UIHelper Helper { get; private set; }

        public object ObjectModel
        {
            get { return Helper == null ? null : Helper.ObjectModel; }
        }

        public IUniversalControl UniversalControl
        {
            get { return new UniversalControl(this); }
        }

        private NewCheckWizardUIHelper WizardHelper
        {
            get { return (NewCheckWizardUIHelper)Helper; }
        }

        public void Init(UIHelper model)
        {
            Helper = model;
            Text = Helper.Title;
            // Without a folder page the wizard opens on the type page.
            if (WizardHelper.Folder == null)
            {
                AddPage(pageFolder, WizardHelper.WizardTreeSelectorUIHelper, Ex.Translate("Select the folder of the new check"));
                pageFolder.CloseFromNext += (sender, e) => Refuse(e, pageFolder);
            }
            AddPage(pageType, WizardHelper.CheckPropertiesPickerUIHelper, Ex.Translate("Select the type of the check"));
            pageType.CloseFromNext += pageType_CloseFromNext;
            foreach (WizardPage page in new[] { pageGeneral, pageCustom })
            {
                WizardPage current = page;
                wizard.Pages.Add(page);
                page.CloseFromNext += (sender, e) => Refuse(e, current);
            }
            wizard.Pages.Add(pageTargets);
            // A login without the Update right sees the steps read-only and cannot finish.
            selmcrmi.Authentication.Rights rights = _MainPage.MonitoringMainPageNew.UserRight;
            // (rights & Update) == Update holds only when every bit of Update is set, so a
            // combined rights value that contains Update also passes.
            pageTargets.ShowFromNext += (sender, e) => wizard.NextEnabled = (rights & selmcrmi.Authentication.Rights.Update) == selmcrmi.Authentication.Rights.Update;
            // Going back re-enables Next, which the ShowFromNext handler may have switched off.
            pageTargets.CloseFromBack += (sender, e) => wizard.NextEnabled = true;
            pageTargets.CloseFromNext += (sender, e) =>
            {
                // stayOpen carries the refusal to OnFormClosing. Only an accepted Finish sets the
                // OK result.
                stayOpen = Refuse(e, pageTargets);
                if (!stayOpen)
                    DialogResult = DialogResult.OK;
            };
            // Every page in Pages, including the ones not yet filled, also becomes a child control
            // of the wizard.
            foreach (WizardPage page in wizard.Pages)
                wizard.Controls.Add(page);
        }

        /// <summary>
        /// Finish on a page with errors keeps the window open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (stayOpen)
            {
                e.Cancel = true;
                // It is reset so that only the one refused Finish is blocked; later closes, such
                // as Cancel, go through.
                stayOpen = false;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// The window of a test run's messages closes with the wizard.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            MessagesDisplay.SmartClose();
            base.OnFormClosed(e);
        }

        private void AddPage(WizardPage page, UIHelper helper, string title)
        {
            Control ui = (Control)helper.GetUI();
            ui.Dock = DockStyle.Fill;
            page.Controls.Add(ui);
            page.Controls.Add(new Header { Title = title, Description = helper.Description, Image = helper.ModelIcon });
            pageHelpers[page] = helper;
            wizard.Pages.Add(page);
        }

        /// <summary>
        /// The check of the chosen kind gets its pages: general properties, custom properties,
        /// target computers.
        /// </summary>
        private void pageType_CloseFromNext(object sender, PageEventArgs e)
        {
            if (Refuse(e, pageType))
                return;
            AllProperties check = WizardHelper.CreateSelectedAllProperties();
            // This is a reference comparison. The pages are rebuilt only when
            // CreateSelectedAllProperties returns a different object, for example after the user
            // goes back and picks another kind.
            if (check == pagesCheck)
                return;
            pagesCheck = check;
            // The helpers are used by position (0 for general, 1 for custom, 2 for targets), so
            // the list must hold at least three.
            List<UIHelper> helpers = CheckAllPropertiesUIHelper.CreatePageHelpers(check);
            WizardPage[] pages = { pageGeneral, pageCustom, pageTargets };
            for (int i = 0; i < pages.Length; i++)
            {
                // The controls are copied to an array first, because disposing a control removes
                // it from the collection being enumerated.
                foreach (Control old in pages[i].Controls.Cast<Control>().ToArray())
                    old.Dispose();
                Control ui = (Control)helpers[i].GetUI();
                ui.Dock = DockStyle.Fill;
                pages[i].Controls.Add(ui);
                pageHelpers[pages[i]] = helpers[i];
            }
        }

        /// <summary>
        /// Keeps the wizard on the page while the values of its step have errors, and tells them.
        /// </summary>
        private bool Refuse(PageEventArgs e, WizardPage page)
        {
            UIHelper helper;
            if (!pageHelpers.TryGetValue(page, out helper))
                return false;
            // GetErrors returns the model's error text; null or empty means the step may be left.
            string errors = OKCancelForm.GetErrors(helper.ObjectModel);
            if (string.IsNullOrEmpty(errors))
                return false;
            // Pointing e.Page back at this page keeps the wizard on it instead of moving on.
            e.Page = page;
            MsgBox.Show(errors, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return true;
        }
    }
}
