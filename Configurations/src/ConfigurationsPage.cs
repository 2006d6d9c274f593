/*
 * Builds a navigation tree of configuration sections and shows the page part for whichever node is
 * selected. On load, AddNode fills the tree, storing each node's string id in its Tag and in a
 * dictionary keyed by that id. A selection, whether made by the user or through SelectPagePart,
 * reaches the AfterSelect handler. That handler asks Framework for the page part with the node's
 * id, makes it the active part and takes over its context menu.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalvaTro;
using CalvaTro.UI;

namespace Configurations
{
    [Page()]
    public partial class ConfigurationsPage : CompositePageControl
    {
        /// <summary>
        /// Maps each section id to its tree node; ids must be unique, since Dictionary.Add throws
        /// on a duplicate.
        /// </summary>
        private Dictionary<string, TreeNode> nodes;

        public ConfigurationsPage()
        {
            InitializeComponent();
            navConfigurations.Images = this.imageList;
            // Must exist before Load runs BuildConfigurationsTree, which adds to it.
            nodes = new Dictionary<string, TreeNode>();
        }

        private void ConfigurationsPage_Load(object sender, EventArgs e)
        {
            BuildConfigurationsTree();
        }

        private void BuildConfigurationsTree()
        {

            // The image index is a position in imageList; for example 7 is the image keyed
            // "keymgr.gif".
            AddNode(null, Properties.Resources.DefaultClassificationActions, 0, "idConfigDefaults");
            TreeNode node;
            node = AddNode(null, Properties.Resources.UsersAndGroups, 1, "idConfigUsersAndGroups");
            AddNode(node, Properties.Resources.Groups, 2, "idConfigGroups");
            AddNode(node, Properties.Resources.Users, 3, "idConfigUsers");
            // Expanded only after its children are added.
            node.Expand();
            node = AddNode(null, Properties.Resources.ConsoleSecurity, 0, "idConfigConsoleSecurityAuditOpt");
            AddNode(node, Properties.Resources.SecurityOptions, 7, "idConfigSecurityOptions");
            
            // add the anonymization node
            AddNode(node,Properties.Resources.Anonymization, 7, "idConfigAnonym");            

            AddNode(node, Properties.Resources.AuditOptions, 6, "idConfigAudit");
            AddNode(node, Properties.Resources.AutodiscoveryCred, 7, "idConfigADiscovery");
            node.Expand();
            AddNode(null, Properties.Resources.AlertingOptions, 4, "idConfigAlerts");
            AddNode(null, Properties.Resources.SyslogServerOptions, 0, "idConfigSyslog");
            AddNode(null, Properties.Resources.SNMPTrapsOptions, 0, "idConfigSNMPTraps");
            AddNode(null, Properties.Resources.PerformanceOptions, 0, "idConfigPerformance");
            AddNode(null, Properties.Resources.DatabaseBackend, 5, "idConfigDatabase");
            AddNode(null, Properties.Resources.DatabaseOperations, 5, "idConfigEntMaintenace");
            AddNode(null, Properties.Resources.CustomEventLogs, 0, "idConfigCustomLogs");
            AddNode(null, Properties.Resources.AutoUpdateOptions, 0, "idConfigUpdater");
            // Starts with the first root node, the default classification actions, selected.
            navConfigurations.SelectedNode = navConfigurations.Nodes[0];
        }

        private TreeNode AddNode(TreeNode parent, string text, int imageIdx, string id)
        {
            TreeNode newNode;
            if (parent == null)
                newNode = navConfigurations.Nodes.Add(text);
            else
                newNode = parent.Nodes.Add(text);

            newNode.ImageIndex = imageIdx;
            // Uses the same image when selected, so the icon does not change on selection.
            newNode.SelectedImageIndex = newNode.ImageIndex;

            // AfterSelect reads this id back to look up the page part.
            newNode.Tag = id;
            nodes.Add(id, newNode);
            return newNode;
        }

        public override void SelectPagePart(string id)
        {
            // Unknown ids are ignored instead of throwing.
            if (nodes.ContainsKey(id))
                this.navConfigurations.SelectedNode = nodes[id];
        }

        private void navConfigurations_AfterSelect(object sender, TreeViewEventArgs e)
        {
            string id = (string)e.Node.Tag;
            PageControl page = Framework.GetPagePart(id);
            ActivePagePart = page;

            // With no page part for this id, the context menu is cleared so the previous part's
            // menu does not stay on the tree.
            if (page == null)
            {
                navConfigurations.ContextMenuStrip = null;
                return;
            }

            navConfigurations.ContextMenuStrip = page.ContextMenuStrip;
        }
    }
}
