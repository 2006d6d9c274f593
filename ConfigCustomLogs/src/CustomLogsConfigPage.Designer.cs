namespace ConfigCustomLogs
{
    partial class CustomLogsConfigPage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomLogsConfigPage));
            this.navCommonTasks = new CalvaTro.UI.ActionsNavigationPanel();
            this.actionEditCustomLogs = new CalvaTro.UI.ActionLinkLabel();
            this.actionQuickLaunch = new CalvaTro.UI.ActionLinkLabel();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.editCustomLogsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.taskPadItem = new CalvaTro.UI.TaskPadItem();
            this.taskPadHeaderNoLine1 = new CommonUtils.TaskPadHeaderNoLine();
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.navHelp = new CalvaTro.UI_Controls.ActionsNavigationPanelEx();
            this.actionLinkHelp = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkFAQ = new CalvaTro.UI.ActionLinkLabel();
            this.navigationControl.SuspendLayout();
            this.panelPageContent.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            this.navigationControl.Controls.Add(this.navCommonTasks);
            this.navigationControl.Controls.Add(this.navHelp);
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.navHelp, 0);
            this.navigationControl.Controls.SetChildIndex(this.navCommonTasks, 0);
            // 
            // panelPageContent
            // 
            this.panelPageContent.Controls.Add(this.taskPadItem);
            this.panelPageContent.Controls.Add(this.taskPadHeaderNoLine1);
            this.panelPageContent.Controls.Add(this.headerPanelBorder);
            resources.ApplyResources(this.panelPageContent, "panelPageContent");
            // 
            // splitter
            // 
            resources.ApplyResources(this.splitter, "splitter");
            // 
            // navCommonTasks
            // 
            this.navCommonTasks.ActionsList.Add(this.actionEditCustomLogs);
            this.navCommonTasks.ActionsList.Add(this.actionQuickLaunch);
            this.navCommonTasks.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navCommonTasks, "navCommonTasks");
            this.navCommonTasks.Name = "navCommonTasks";
            this.navCommonTasks.Title = "Common Tasks:";
            // 
            // actionEditCustomLogs
            // 
            resources.ApplyResources(this.actionEditCustomLogs, "actionEditCustomLogs");
            this.actionEditCustomLogs.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionEditCustomLogs.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditCustomLogs.Name = "actionEditCustomLogs";
            this.actionEditCustomLogs.StartsGroup = false;
            this.actionEditCustomLogs.TabStop = true;
            this.actionEditCustomLogs.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionEditCustomLogs.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lblEditCustomActions_LinkClicked);
            // 
            // actionQuickLaunch
            // 
            resources.ApplyResources(this.actionQuickLaunch, "actionQuickLaunch");
            this.actionQuickLaunch.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionQuickLaunch.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.Name = "actionQuickLaunch";
            this.actionQuickLaunch.StartsGroup = true;
            this.actionQuickLaunch.TabStop = true;
            this.actionQuickLaunch.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionQuickLaunch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionQuickLaunch_LinkClicked);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editCustomLogsToolStripMenuItem});
            this.contextMenuStrip.Name = "contextMenuStrip";
            resources.ApplyResources(this.contextMenuStrip, "contextMenuStrip");
            // 
            // editCustomLogsToolStripMenuItem
            // 
            this.editCustomLogsToolStripMenuItem.Name = "editCustomLogsToolStripMenuItem";
            resources.ApplyResources(this.editCustomLogsToolStripMenuItem, "editCustomLogsToolStripMenuItem");
            this.editCustomLogsToolStripMenuItem.Click += new System.EventHandler(this.editCustomLogsToolStripMenuItem_Click);
            // 
            // taskPadItem
            // 
            this.taskPadItem.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.taskPadItem, "taskPadItem");
            this.taskPadItem.DescriptionColor = System.Drawing.Color.Black;
            this.taskPadItem.DescriptionFont = new System.Drawing.Font("Verdana", 8F);
            this.taskPadItem.HotTrack = false;
            this.taskPadItem.ImageMain = global::ConfigCustomLogs.Properties.Resources.EventLog32;
            this.taskPadItem.MaximumDescriptionWidth = 800;
            this.taskPadItem.MinimumSize = new System.Drawing.Size(100, 50);
            this.taskPadItem.Name = "taskPadItem";
            this.taskPadItem.TitleColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(102)))), ((int)(((byte)(204)))));
            this.taskPadItem.TitleFont = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Bold);
            this.taskPadItem.Clicked += new CalvaTro.UI.TaskPadItem.ClickedDelegate(this.taskPadItem_Clicked);
            // 
            // taskPadHeaderNoLine1
            // 
            this.taskPadHeaderNoLine1.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.taskPadHeaderNoLine1, "taskPadHeaderNoLine1");
            this.taskPadHeaderNoLine1.Name = "taskPadHeaderNoLine1";
            this.taskPadHeaderNoLine1.TabStop = false;
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.headerPanelBorder, "headerPanelBorder");
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            // 
            // navHelp
            // 
            this.navHelp.ActionsList.Add(this.actionLinkHelp);
            this.navHelp.ActionsList.Add(this.actionLinkFAQ);
            this.navHelp.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navHelp, "navHelp");
            this.navHelp.Image = ((System.Drawing.Image)(resources.GetObject("navHelp.Image")));
            this.navHelp.Name = "navHelp";
            this.navHelp.TabStop = false;
            this.navHelp.Title = "Help:";
            // 
            // actionLinkHelp
            // 
            resources.ApplyResources(this.actionLinkHelp, "actionLinkHelp");
            this.actionLinkHelp.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkHelp.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkHelp.Name = "actionLinkHelp";
            this.actionLinkHelp.StartsGroup = false;
            this.actionLinkHelp.TabStop = true;
            this.actionLinkHelp.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkHelp_LinkClicked);
            // 
            // actionLinkFAQ
            // 
            resources.ApplyResources(this.actionLinkFAQ, "actionLinkFAQ");
            this.actionLinkFAQ.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkFAQ.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFAQ.Name = "actionLinkFAQ";
            this.actionLinkFAQ.StartsGroup = false;
            this.actionLinkFAQ.TabStop = true;
            this.actionLinkFAQ.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkFAQ.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkFAQ_LinkClicked);
            // 
            // CustomLogsConfigPage
            // 
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Name = "CustomLogsConfigPage";
            resources.ApplyResources(this, "$this");
            this.Controls.SetChildIndex(this.navigationControl, 0);
            this.Controls.SetChildIndex(this.splitter, 0);
            this.Controls.SetChildIndex(this.panelPageContent, 0);
            this.navigationControl.ResumeLayout(false);
            this.panelPageContent.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private CalvaTro.UI.ActionsNavigationPanel navCommonTasks;
        private CalvaTro.UI.ActionLinkLabel actionEditCustomLogs;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem editCustomLogsToolStripMenuItem;
        private CalvaTro.UI.TaskPadItem taskPadItem;
        private CommonUtils.TaskPadHeaderNoLine taskPadHeaderNoLine1;
        private CommonUtils.Panels.HeaderPanelBorder headerPanelBorder;
        private CalvaTro.UI.ActionLinkLabel actionQuickLaunch;
        private CalvaTro.UI_Controls.ActionsNavigationPanelEx navHelp;
        private CalvaTro.UI.ActionLinkLabel actionLinkHelp;
        private CalvaTro.UI.ActionLinkLabel actionLinkFAQ;
    }
}
