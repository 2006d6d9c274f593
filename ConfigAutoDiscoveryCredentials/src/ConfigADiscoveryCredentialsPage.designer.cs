namespace ConfigAutoDiscoveryCredentials
{
    partial class ConfigADiscoveryCredentialsPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigADiscoveryCredentialsPage));
            this.taskPadItem = new CalvaTro.UI.TaskPadItem();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripEditAD = new System.Windows.Forms.ToolStripMenuItem();
            this.taskPadHeaderNoLine1 = new CommonUtils.TaskPadHeaderNoLine();
            this.headerPanelBorder = new CommonUtils.Panels.HeaderPanelBorder();
            this.navHelp = new CalvaTro.UI_Controls.ActionsNavigationPanelEx();
            this.actionLink_HelpADC = new CalvaTro.UI.ActionLinkLabel();
            this.actionLink_FAQ = new CalvaTro.UI.ActionLinkLabel();
            this.navCommonTasks = new CalvaTro.UI.ActionsNavigationPanel();
            this.actionLinkEditADCredentials = new CalvaTro.UI.ActionLinkLabel();
            this.actionLinkQuickLaunch = new CalvaTro.UI.ActionLinkLabel();
            this.navigationControl.SuspendLayout();
            this.panelPageContent.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // navigationControl
            // 
            this.navigationControl.Controls.Add(this.navCommonTasks);
            this.navigationControl.Controls.Add(this.navHelp);
            this.navigationControl.Size = new System.Drawing.Size(232, 335);
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.navHelp, 0);
            this.navigationControl.Controls.SetChildIndex(this.navCommonTasks, 0);
            // 
            // splitter
            // 
            this.splitter.Size = new System.Drawing.Size(3, 335);
            // 
            // panelPageContent
            // 
            this.panelPageContent.Controls.Add(this.taskPadItem);
            this.panelPageContent.Controls.Add(this.taskPadHeaderNoLine1);
            this.panelPageContent.Controls.Add(this.headerPanelBorder);
            this.panelPageContent.Size = new System.Drawing.Size(565, 335);
            // 
            // taskPadItem
            // 
            this.taskPadItem.BackColor = System.Drawing.Color.White;
            this.taskPadItem.Description = "Here you can edit the default auto-discovery credentials";
            this.taskPadItem.DescriptionColor = System.Drawing.Color.Black;
            this.taskPadItem.DescriptionFont = new System.Drawing.Font("Verdana", 8F);
            this.taskPadItem.Dock = System.Windows.Forms.DockStyle.Top;
            this.taskPadItem.HotTrack = false;
            this.taskPadItem.ImageMain = global::ConfigAutoDiscoveryCredentials.Properties.Resources.keymgr_100_1;
            this.taskPadItem.Location = new System.Drawing.Point(0, 78);
            this.taskPadItem.MaximumDescriptionWidth = 800;
            this.taskPadItem.MinimumSize = new System.Drawing.Size(100, 50);
            this.taskPadItem.Name = "taskPadItem";
            this.taskPadItem.Padding = new System.Windows.Forms.Padding(13);
            this.taskPadItem.Size = new System.Drawing.Size(565, 58);
            this.taskPadItem.TabIndex = 26;
            this.taskPadItem.Title = "Edit auto-discovery credentials...";
            this.taskPadItem.TitleColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(102)))), ((int)(((byte)(204)))));
            this.taskPadItem.TitleFont = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Bold);
            this.taskPadItem.Clicked += new CalvaTro.UI.TaskPadItem.ClickedDelegate(this.taskPadItem_Clicked);
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripEditAD});
            this.contextMenuStrip.Name = "contextMenuStrip";
            this.contextMenuStrip.Size = new System.Drawing.Size(237, 26);
            // 
            // toolStripEditAD
            // 
            this.toolStripEditAD.Name = "toolStripEditAD";
            this.toolStripEditAD.Size = new System.Drawing.Size(236, 22);
            this.toolStripEditAD.Text = "&Edit auto-discovery credentials";
            this.toolStripEditAD.Click += new System.EventHandler(this.toolStripEditAD_Click);
            // 
            // taskPadHeaderNoLine1
            // 
            this.taskPadHeaderNoLine1.BackColor = System.Drawing.Color.White;
            this.taskPadHeaderNoLine1.Dock = System.Windows.Forms.DockStyle.Top;
            this.taskPadHeaderNoLine1.Location = new System.Drawing.Point(0, 28);
            this.taskPadHeaderNoLine1.Name = "taskPadHeaderNoLine1";
            this.taskPadHeaderNoLine1.Size = new System.Drawing.Size(565, 50);
            this.taskPadHeaderNoLine1.TabIndex = 25;
            this.taskPadHeaderNoLine1.TabStop = false;
            this.taskPadHeaderNoLine1.Title = "Auto-Discovery Credentials";
            // 
            // headerPanelBorder
            // 
            this.headerPanelBorder.BackColor = System.Drawing.Color.White;
            this.headerPanelBorder.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanelBorder.Location = new System.Drawing.Point(0, 0);
            this.headerPanelBorder.Name = "headerPanelBorder";
            this.headerPanelBorder.Size = new System.Drawing.Size(565, 28);
            this.headerPanelBorder.TabIndex = 24;
            this.headerPanelBorder.ShowQLConsoleClick += new System.EventHandler(this.headerPanelBorder_ShowQLConsoleClick);
            this.headerPanelBorder.ShowHelpClick += new System.EventHandler(this.headerPanelBorder_ShowHelpClick);
            // 
            // navHelp
            // 
            this.navHelp.ActionsList.Add(this.actionLink_HelpADC);
            this.navHelp.ActionsList.Add(this.actionLink_FAQ);
            this.navHelp.BackColor = System.Drawing.SystemColors.Window;
            this.navHelp.Dock = System.Windows.Forms.DockStyle.Top;
            this.navHelp.Image = ((System.Drawing.Image)(resources.GetObject("navHelp.Image")));
            this.navHelp.Location = new System.Drawing.Point(0, 8);
            this.navHelp.Name = "navHelp";
            this.navHelp.Size = new System.Drawing.Size(232, 96);
            this.navHelp.TabIndex = 7;
            this.navHelp.TabStop = false;
            this.navHelp.Title = "Help:";
            // 
            // actionLink_HelpADC
            // 
            this.actionLink_HelpADC.AutoSize = true;
            this.actionLink_HelpADC.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLink_HelpADC.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLink_HelpADC.Location = new System.Drawing.Point(10, 5);
            this.actionLink_HelpADC.Name = "actionLink_HelpADC";
            this.actionLink_HelpADC.Size = new System.Drawing.Size(178, 13);
            this.actionLink_HelpADC.StartsGroup = false;
            this.actionLink_HelpADC.TabIndex = 0;
            this.actionLink_HelpADC.TabStop = true;
            this.actionLink_HelpADC.Text = "Configure auto-discovery credentials";
            this.actionLink_HelpADC.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLink_HelpADC.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLink_HelpADC_LinkClicked);
            // 
            // actionLink_FAQ
            // 
            this.actionLink_FAQ.AutoSize = true;
            this.actionLink_FAQ.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLink_FAQ.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLink_FAQ.Location = new System.Drawing.Point(10, 20);
            this.actionLink_FAQ.Name = "actionLink_FAQ";
            this.actionLink_FAQ.Size = new System.Drawing.Size(28, 13);
            this.actionLink_FAQ.StartsGroup = false;
            this.actionLink_FAQ.TabIndex = 1;
            this.actionLink_FAQ.TabStop = true;
            this.actionLink_FAQ.Text = "FAQ";
            this.actionLink_FAQ.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLink_FAQ.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLink_FAQ_LinkClicked);
            // 
            // navCommonTasks
            // 
            this.navCommonTasks.ActionsList.Add(this.actionLinkEditADCredentials);
            this.navCommonTasks.ActionsList.Add(this.actionLinkQuickLaunch);
            this.navCommonTasks.BackColor = System.Drawing.SystemColors.Window;
            this.navCommonTasks.Dock = System.Windows.Forms.DockStyle.Top;
            this.navCommonTasks.Location = new System.Drawing.Point(0, 104);
            this.navCommonTasks.Name = "navCommonTasks";
            this.navCommonTasks.Size = new System.Drawing.Size(232, 87);
            this.navCommonTasks.TabIndex = 8;
            this.navCommonTasks.Title = "Common Tasks:";
            // 
            // actionLinkEditADCredentials
            // 
            this.actionLinkEditADCredentials.AutoSize = true;
            this.actionLinkEditADCredentials.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkEditADCredentials.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkEditADCredentials.Location = new System.Drawing.Point(10, 5);
            this.actionLinkEditADCredentials.Name = "actionLinkEditADCredentials";
            this.actionLinkEditADCredentials.Size = new System.Drawing.Size(157, 13);
            this.actionLinkEditADCredentials.StartsGroup = false;
            this.actionLinkEditADCredentials.TabIndex = 0;
            this.actionLinkEditADCredentials.TabStop = true;
            this.actionLinkEditADCredentials.Text = "Edit auto-discovery credentials..";
            this.actionLinkEditADCredentials.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkEditADCredentials.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkEditADCredentials_LinkClicked);
            // 
            // actionLinkQuickLaunch
            // 
            this.actionLinkQuickLaunch.AutoSize = true;
            this.actionLinkQuickLaunch.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
            this.actionLinkQuickLaunch.LinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkQuickLaunch.Location = new System.Drawing.Point(10, 20);
            this.actionLinkQuickLaunch.Name = "actionLinkQuickLaunch";
            this.actionLinkQuickLaunch.Size = new System.Drawing.Size(153, 13);
            this.actionLinkQuickLaunch.StartsGroup = false;
            this.actionLinkQuickLaunch.TabIndex = 1;
            this.actionLinkQuickLaunch.TabStop = true;
            this.actionLinkQuickLaunch.Text = "Open Quick Launch Console...";
            this.actionLinkQuickLaunch.VisitedLinkColor = System.Drawing.Color.RoyalBlue;
            this.actionLinkQuickLaunch.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.actionLinkQuickLaunch_LinkClicked);
            // 
            // ConfigADiscoveryCredentialsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.contextMenuStrip;
            this.Name = "ConfigADiscoveryCredentialsPage";
            this.Size = new System.Drawing.Size(800, 335);
            this.Controls.SetChildIndex(this.navigationControl, 0);
            this.Controls.SetChildIndex(this.splitter, 0);
            this.Controls.SetChildIndex(this.panelPageContent, 0);
            this.navigationControl.ResumeLayout(false);
            this.panelPageContent.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CalvaTro.UI_Controls.ActionsNavigationPanelEx navHelp;
        private CalvaTro.UI.ActionLinkLabel actionLink_HelpADC;
        private CalvaTro.UI.ActionLinkLabel actionLink_FAQ;
        private CalvaTro.UI.ActionsNavigationPanel navCommonTasks;
        private CalvaTro.UI.ActionLinkLabel actionLinkEditADCredentials;
        private CalvaTro.UI.ActionLinkLabel actionLinkQuickLaunch;
        private CommonUtils.Panels.HeaderPanelBorder headerPanelBorder;
        private CommonUtils.TaskPadHeaderNoLine taskPadHeaderNoLine1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem toolStripEditAD;
        private CalvaTro.UI.TaskPadItem taskPadItem;
    }
}
