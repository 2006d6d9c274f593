/*
 * Hosts the Custom Logs configuration page, whose editing actions (task pad item, Common Tasks
 * link, context menu item, and a "select" request carrying "properties") all open the same
 * properties dialog through EditCustomLogs. That dialog reads the user-rights policy cached in
 * userRights, which OnSelect or OnRequest must fetch from the framework's shared objects before
 * any editing action runs. After the dialog saves, a refresh request goes to the browser page.
 * Help file, help topic and FAQ link are read lazily from an XML file on the first help or FAQ
 * click.
 */
using System;
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.UI;
using CalvaTro.UI_Controls;
using CommonUtils;
using CommonUtils.Panels;
using CalvaTro.UI.ToolStrips;
using System.Xml;

namespace ConfigCustomLogs
{
    [PagePart]
    public partial class CustomLogsConfigPage : PageControl
    {
        /// <summary>
        /// Fetched from the framework in OnSelect and OnRequest; EditCustomLogs dereferences it
        /// without a null check.
        /// </summary>
        private UserRightsPolicy userRights;
        /// <summary>
        /// Null means the topics are not loaded yet; after a successful load a missing node gives
        /// an empty string, so loading runs again only while the XML load keeps failing.
        /// </summary>
        private System.String helpTopicGeneral = null;
        private System.String helpFile;
        private System.String faqLink;

        public CustomLogsConfigPage()
            : base() 
        {

            InitializeComponent();

            


            //Apply ContextMenuStrip custom renderer
            contextMenuStrip.Renderer = new ContextMenuStripRenderer();
        }

        private void EditCustomLogs()
        {
            // The dialog is read-only unless the Writable bit is set in the policy; a policy with
            // only the read bit gives 0 after the mask, which differs from Writable, so IsReadOnly
            // is true.
            DCustomLogsProperties dlgProperties = new DCustomLogsProperties();

            //Modification rights has READONLY and WRITE policies
            dlgProperties.IsReadOnly = (userRights.GetRightPolicy("Options.DatabaseBackend") & 
                                            PolicyStatus.Writable) 
                                            != PolicyStatus.Writable ;
            
            //Refresh list after item properties are saved
            dlgProperties.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(dlgProperties_SaveData);

            //Show properties dialog
            dlgProperties.ShowDialog();
        }

        /// <summary>
        /// Both arguments are ignored; every save, new item or not, triggers the same refresh.
        /// </summary>
        private void dlgProperties_SaveData(bool isNew, CommonUtils.PropertyPage.PropertyPageBase sender)
        {
            //Reload the list
            this.Framework.SendRequest("idConfigCustomLogs", "idWinBrowser", "refreshCustomLogs", false, null);

        }

        //Help launch method
        private void LaunchHelp(System.String topicId)
        {
            // A numeric string such as "1200" opens by topic ID; a string that fails to parse,
            // such as "intro.htm", is passed as a keyword instead.
            bool isTopicId = true;

            try
            {
                Convert.ToInt32(topicId);
            }
            catch
            {
                isTopicId = false;
            }

            if (isTopicId == true)
                Help.ShowHelp(this, helpFile, HelpNavigator.TopicId, topicId);
            else
                Help.ShowHelp(this, helpFile, topicId);
        }

        private void LoadHelpTopics()
        {

            selmcrmi.GlobalConfig globalConfig = new selmcrmi.GlobalConfig();
            // helpFile below appends the XML value directly to HomeFolder, so that value must
            // carry its own separator.
            String fileName = globalConfig.DataFolder + "\\" + "toolcfg_helpTopics.xml";

            XmlDocument xmlDoc = new XmlDocument();

            //Try to load the xml file
            try
            {
                // If Load throws, none of the three fields are assigned, so callers see null and
                // retry on the next click.
                xmlDoc.Load(fileName);
                helpFile = globalConfig.HomeFolder + GetHelpTopicValue(xmlDoc, "HelpFile");
                helpTopicGeneral = GetHelpTopicValue(xmlDoc, "CustomEventlogsTopicId");
                faqLink = GetHelpTopicValue(xmlDoc, "FaqLink");
            }
            catch (Exception excp)
            {
                Logger.LANDETROLog.LogError(excp.Message);
            }
        }

        private String GetHelpTopicValue(XmlDocument xmlDoc, String name)
        {
            // Only the first matching child of the HelpTopics root is used.
            XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);

            if (node != null)
            {
                return node.InnerText;
            }

            //return an emtpy string if the node was not found
            return String.Empty;
        }

        /// <summary>
        /// Rights are fetched here too, because a request can arrive before the page has been
        /// selected; any other method or argument is ignored and the result is always null.
        /// </summary>
        public override object OnRequest(string senderId, string method, params object[] list)
        {
            if (method == "select")
                if (list.Length > 0 && list[0] is string)
                {
                    string item = list[0] as string;

                    if (item == "properties")
                    {
                        userRights = (UserRightsPolicy)this.Framework.GetSharedObject("loginUserRightsPolicy");
                        EditCustomLogs();
                    }
                }

            return null;
        }

        public override void OnSelect()
        {
            userRights = (UserRightsPolicy)this.Framework.GetSharedObject("loginUserRightsPolicy");  

            //Audit this module selection
            EventsManagerAudit.AuditOperation.LogInfo("Custom Logs: module selected", "");

            //Call parent method
            base.OnSelect();
        }

        public override void OnLeave()
        {
            //Audit this module deselection
            EventsManagerAudit.AuditOperation.LogInfo("Custom Logs: module unselected", "");

            //Call parent method
            base.OnLeave();
        }

        private void lblEditCustomActions_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            EditCustomLogs();
        }

        private void taskPadItem_Clicked()
        {
            EditCustomLogs();
        }

        private void editCustomLogsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            EditCustomLogs();
        }

        private void qsdMinimizedButton_buttonClick(object sender, EventArgs e)
        {
            // Same request as the Quick Launch header button: asks the computers page to select
            // itself and start its wizard.
            this.Framework.SendRequest("idConfigCustomLogs", "idComputers", "select", false, "initWizard");
        }

        private void headerPanelBorder_ShowQLConsoleClick(object sender, EventArgs e)
        {
             this.Framework.SendRequest("idConfigCustomLogs", "idComputers", "select", false, "initWizard");
        }

        private void actionQuickLaunch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The Quick Launch link reuses the header handler so both send the identical request.
            headerPanelBorder_ShowQLConsoleClick(sender, new EventArgs());
        }

        private void headerPanelBorder_ShowHelpClick(object sender, EventArgs e)
        {
            // Any failure while loading or showing help is swallowed, so the click simply does
            // nothing.
            try
            {
                //Make sure help topics are loaded
                if (helpTopicGeneral == null)
                    LoadHelpTopics();

                LaunchHelp(helpTopicGeneral);

            }
            catch
            {
                return;
            }
        }

        private void actionLinkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            headerPanelBorder_ShowHelpClick(sender, new EventArgs());
        }

        private void actionLinkFAQ_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // An empty string from a missing FaqLink node is not null, so the file is not
            // reloaded, and the check below leaves without opening anything.
            if (faqLink == null)
                LoadHelpTopics();

            if (String.IsNullOrEmpty(faqLink))
                return;

            //Open Selm FAQ corresponding web page
            System.Diagnostics.Process.Start(faqLink);
        }
        
    }
}
