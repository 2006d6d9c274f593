namespace Configurations
{
    partial class ConfigurationsPage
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationsPage));
            this.navConfigurations = new CalvaTro.UI.TreeNavigationPanel();
            this.imageList = new System.Windows.Forms.ImageList(this.components);
            this.navigationControl.SuspendLayout();
            this.SuspendLayout();
            // navigationControl
            this.navigationControl.Controls.Add(this.navConfigurations);
            resources.ApplyResources(this.navigationControl, "navigationControl");
            this.navigationControl.Controls.SetChildIndex(this.panelPlaceHolder, 0);
            this.navigationControl.Controls.SetChildIndex(this.navConfigurations, 0);
            // panelPageContent
            resources.ApplyResources(this.panelPageContent, "panelPageContent");
            // panelPlaceHolder
            resources.ApplyResources(this.panelPlaceHolder, "panelPlaceHolder");
            // splitter
            resources.ApplyResources(this.splitter, "splitter");
            // navConfigurations
            this.navConfigurations.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.navConfigurations, "navConfigurations");
            this.navConfigurations.HotTracking = true;
            this.navConfigurations.Images = this.imageList;
            this.navConfigurations.LabelEdit = false;
            this.navConfigurations.Name = "navConfigurations";
            this.navConfigurations.NodeSorter = null;
            this.navConfigurations.SelectedNode = null;
            this.navConfigurations.ShowLines = true;
            this.navConfigurations.ShowRootLines = true;
            this.navConfigurations.Title = "Configurations:";
            this.navConfigurations.TreeContextMenu = null;
            this.navConfigurations.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.navConfigurations_AfterSelect);
            // imageList
            this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            this.imageList.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList.Images.SetKeyName(0, "");
            this.imageList.Images.SetKeyName(1, "");
            this.imageList.Images.SetKeyName(2, "");
            this.imageList.Images.SetKeyName(3, "");
            this.imageList.Images.SetKeyName(4, "");
            this.imageList.Images.SetKeyName(5, "");
            this.imageList.Images.SetKeyName(6, "");
            this.imageList.Images.SetKeyName(7, "keymgr.gif");
            // ConfigurationsPage
            this.Caption = "C&onfigurations";
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ID = "idConfigurations";
            this.Name = "ConfigurationsPage";
            resources.ApplyResources(this, "$this");
            this.SplitterPosition = 240;
            this.Load += new System.EventHandler(this.ConfigurationsPage_Load);
            this.navigationControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private CalvaTro.UI.TreeNavigationPanel navConfigurations;
        private System.Windows.Forms.ImageList imageList;
    }
}
