using System.Windows.Forms;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The properties of a folder or check (CheckAllPropertiesUIHelper,
    /// FolderAllPropertiesUIHelper), a tab per group of properties, each with its own editor.
    /// </summary>
    public class AllPropertiesUI : BaseUI
    {
        private readonly TabControl tabs = new TabControl { Name = "tabs", Dock = DockStyle.Fill };

        public AllPropertiesUI()
        {
            Controls.Add(tabs);
        }

        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);
            foreach (UIHelper helper in CheckAllPropertiesUIHelper.CreatePageHelpers((AllProperties)uiHelper.ObjectModel))
            {
                string caption = helper.TabPageCaption;
                TabPage page = new TabPage(string.IsNullOrEmpty(caption) ? helper.Title : caption);
                Control ui = (Control)helper.GetUI();
                ui.Dock = DockStyle.Fill;
                page.Controls.Add(ui);
                tabs.TabPages.Add(page);
            }
        }
    }
}
