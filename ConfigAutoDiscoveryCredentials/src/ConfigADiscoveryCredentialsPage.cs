/*
 * Page that opens the auto-discovery credentials dialog from four sources: the common-task link,
 * the task pad item, the context menu, and a "select" request carrying "properties". Before
 * opening the dialog, it reads the logged-in user's rights policy from the framework's shared
 * objects, and that policy decides whether the dialog is read-only. The help links load their help
 * file, topic id and FAQ address from an XML file in the data folder on first use.
 */
using System;
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.Data;
using CalvaTro.UI;
using CommonUtils;
using selmcrmi;

namespace ConfigAutoDiscoveryCredentials
{
    /// <summary>
    /// Inherits the PageControl to create the auto-discovery page 
    /// </summary>
    [PagePart()]
    public partial class ConfigADiscoveryCredentialsPage : PageControl
    {
        /// <summary>
        /// Set in OnSelect and in OnRequest; EditAutoDiscoverySettings reads it, so one of these
        /// must run before the dialog opens.
        /// </summary>
        private UserRightsPolicy userRights = null;

        public ConfigADiscoveryCredentialsPage()
        {
            this.InitializeComponent();
        }

        #region Configuration AD credentials methods - Events, Menu Actions, OnSelect, OnLeave

        private void actionLinkEditADCredentials_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditAutoDiscoverySettings();
        }

        public override void OnSelect()
        {
            Framework.SetStatusBar("", -1, false);
            userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
            base.OnSelect();
        }
        public override object OnRequest(string senderId, string method, params object[] list)
        {
            // Only a "select" whose first argument is the string "properties" does anything; every
            // request returns null.
            if (method == "select" && list.Length > 0 && list[0] is string)
            {
                string operation = list[0] as string;
                if (operation == "properties")
                {
                    // Rights are read again here so this path does not depend on OnSelect having
                    // run first.
                    userRights = (UserRightsPolicy)Framework.GetSharedObject("loginUserRightsPolicy");
                    EditAutoDiscoverySettings();
                }
            }
            return null;
        }

        public override void OnLeave()
        {
            base.OnLeave();
        }

        /// <summary>
        /// Open the dialog containing the auto-discovery credentials settings
        /// </summary>
        private void EditAutoDiscoverySettings()
        {
            DADiscoveryCredentials dlg = new DADiscoveryCredentials();
            // The dialog is editable only when both low bits of the policy value are set: 3 or 7
            // give editable, 1, 2 or 4 give read-only.
            dlg.IsReadOnly = (((int)userRights.GetRightPolicy("Options.Audit") & 3) != 3);
            dlg.ShowDialog();
        }

        #endregion

        #region General Events

        private void headerPanelBorder_ShowHelpClick(object sender, EventArgs e)
        {
            actionLink_HelpADC_LinkClicked(sender, null);
        }

        private void headerPanelBorder_ShowQLConsoleClick(object sender, EventArgs e)
        {
            Framework.SendRequest("idConfigADiscovery", "idComputers", "select", false, new object[] { "initWizard" });
        }

        private void taskPadItem_Clicked()
        {
            EditAutoDiscoverySettings();
        }

        #endregion

        #region Action Link Events

        private void actionLinkQuickLaunch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            headerPanelBorder_ShowQLConsoleClick(sender, new EventArgs());
        }

        #endregion

        #region Context Menus

        private void toolStripEditAD_Click(object sender, EventArgs e)
        {
            EditAutoDiscoverySettings();
        }

        #endregion

        #region Navigation Links

        private void actionLink_HelpADC_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Topics load on first use. If the XML file cannot be loaded, the fields stay null
                // and the load is retried on the next click. Any error while launching help is
                // swallowed.
                if (helpTopicGeneral == null)
                    LoadHelpTopics();

                LaunchHelp(helpTopicGeneral);
            }
            catch { }
        }

        private void actionLink_FAQ_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (faqLink == null)
                LoadHelpTopics();

            // A missing FaqLink node yields an empty string, so nothing is started.
            if (!string.IsNullOrEmpty(faqLink))
                System.Diagnostics.Process.Start(faqLink);
        }

        #endregion

        #region HelpTopics

        private string faqLink = null;

        private string helpTopicGeneral = null;

        private string helpFile = null;

        private void LaunchHelp(string topicId)
        {
            // A topic such as "120" opens by numeric topic id; a non-numeric value like "intro" is
            // passed as a keyword instead. Convert.ToInt32(null) returns 0, so a null topic takes
            // the numeric branch.
            bool topicIdIsInt = true;
            try
            {
                Convert.ToInt32(topicId);
            }
            catch
            {
                topicIdIsInt = false;
            }

            if (topicIdIsInt)
                Help.ShowHelp(this, helpFile, HelpNavigator.TopicId, topicId);
            else
                Help.ShowHelp(this, helpFile, topicId);
        }

        private string GetHelpTopicValue(System.Xml.XmlDocument xmlDoc, string name)
        {
            // Returns an empty string rather than null when the node is absent, so loaded fields
            // never trigger a reload.
            System.Xml.XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            if (node != null)
                return node.InnerText;
            else
                return "";
        }

        private void LoadHelpTopics()
        {
            GlobalConfig config = new GlobalConfig();
            string xmlPath = config.DataFolder + "\\toolcfg_helpTopics.xml";
            System.Xml.XmlDocument document = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities in the file are not fetched.
            document.XmlResolver = null;
            try
            {
                document.Load(xmlPath);

                // The value is appended to HomeFolder with no separator added.
                this.helpFile = config.HomeFolder + GetHelpTopicValue(document, "HelpFile");

                this.helpTopicGeneral = GetHelpTopicValue(document, "AutoDiscoveryTopicId");
                this.faqLink = GetHelpTopicValue(document, "FaqLink");
            }
            catch(Exception ex)
            {
                // Only the message is logged; the page keeps running without help topics.
                LANDETROLog.LogError(ex.Message);
            }
        }
        #endregion
    }
}
