namespace ConfigUpdater
{
    partial class DConfig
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DConfig));
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.cbUpdatePeriod = new System.Windows.Forms.ComboBox();
            this.pnlControls = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.ckSendAlerts = new System.Windows.Forms.CheckBox();
            this.ckShowMsgs = new System.Windows.Forms.CheckBox();
            this.rbUpdNotify = new System.Windows.Forms.RadioButton();
            this.rbUpdAutomatically = new System.Windows.Forms.RadioButton();
            this.ckCheckForUpdates = new System.Windows.Forms.CheckBox();
            this.btUpdate = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.bwRunUpdater = new System.ComponentModel.BackgroundWorker();
            this.propertyPageHeader1 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabProperties.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.pnlControls.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPage1);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.propertyPageHeader1);
            this.tabPage1.Controls.Add(this.cbUpdatePeriod);
            this.tabPage1.Controls.Add(this.pnlControls);
            this.tabPage1.Controls.Add(this.ckCheckForUpdates);
            this.tabPage1.Controls.Add(this.btUpdate);
            this.tabPage1.Controls.Add(this.label1);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // cbUpdatePeriod
            // 
            this.cbUpdatePeriod.FormattingEnabled = true;
            this.cbUpdatePeriod.Items.AddRange(new object[] {
            resources.GetString("cbUpdatePeriod.Items"),
            resources.GetString("cbUpdatePeriod.Items1")});
            resources.ApplyResources(this.cbUpdatePeriod, "cbUpdatePeriod");
            this.cbUpdatePeriod.Name = "cbUpdatePeriod";
            this.cbUpdatePeriod.SelectedIndexChanged += new System.EventHandler(this.cbUpdatePeriod_SelectedIndexChanged);
            // 
            // pnlControls
            // 
            this.pnlControls.Controls.Add(this.label3);
            this.pnlControls.Controls.Add(this.label2);
            this.pnlControls.Controls.Add(this.ckSendAlerts);
            this.pnlControls.Controls.Add(this.ckShowMsgs);
            this.pnlControls.Controls.Add(this.rbUpdNotify);
            this.pnlControls.Controls.Add(this.rbUpdAutomatically);
            resources.ApplyResources(this.pnlControls, "pnlControls");
            this.pnlControls.Name = "pnlControls";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ckSendAlerts
            // 
            resources.ApplyResources(this.ckSendAlerts, "ckSendAlerts");
            this.ckSendAlerts.Name = "ckSendAlerts";
            this.ckSendAlerts.UseVisualStyleBackColor = true;
            this.ckSendAlerts.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // ckShowMsgs
            // 
            resources.ApplyResources(this.ckShowMsgs, "ckShowMsgs");
            this.ckShowMsgs.Name = "ckShowMsgs";
            this.ckShowMsgs.UseVisualStyleBackColor = true;
            this.ckShowMsgs.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // rbUpdNotify
            // 
            resources.ApplyResources(this.rbUpdNotify, "rbUpdNotify");
            this.rbUpdNotify.Name = "rbUpdNotify";
            this.rbUpdNotify.TabStop = true;
            this.rbUpdNotify.UseVisualStyleBackColor = true;
            this.rbUpdNotify.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // rbUpdAutomatically
            // 
            resources.ApplyResources(this.rbUpdAutomatically, "rbUpdAutomatically");
            this.rbUpdAutomatically.Name = "rbUpdAutomatically";
            this.rbUpdAutomatically.TabStop = true;
            this.rbUpdAutomatically.UseVisualStyleBackColor = true;
            this.rbUpdAutomatically.CheckedChanged += new System.EventHandler(this.OnChange);
            // 
            // ckCheckForUpdates
            // 
            resources.ApplyResources(this.ckCheckForUpdates, "ckCheckForUpdates");
            this.ckCheckForUpdates.Name = "ckCheckForUpdates";
            this.ckCheckForUpdates.UseVisualStyleBackColor = true;
            this.ckCheckForUpdates.CheckedChanged += new System.EventHandler(this.ckCheckForUpdates_CheckedChanged);
            // 
            // btUpdate
            // 
            resources.ApplyResources(this.btUpdate, "btUpdate");
            this.btUpdate.Name = "btUpdate";
            this.btUpdate.UseVisualStyleBackColor = true;
            this.btUpdate.Click += new System.EventHandler(this.btUpdate_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // bwRunUpdater
            // 
            this.bwRunUpdater.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bwRunUpdater_DoWork);
            this.bwRunUpdater.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bwRunUpdater_RunWorkerCompleted);
            // 
            // propertyPageHeader1
            // 
            resources.ApplyResources(this.propertyPageHeader1, "propertyPageHeader1");
            this.propertyPageHeader1.Image = global::ConfigUpdater.Properties.Resources.Logging32;
            this.propertyPageHeader1.Name = "propertyPageHeader1";
            this.propertyPageHeader1.TabStop = false;
            // 
            // DConfig
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Name = "DConfig";
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DConfig_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DConfig_ValidateData);
            this.Load += new System.EventHandler(this.DConfig_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.pnlControls.ResumeLayout(false);
            this.pnlControls.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.ComboBox cbUpdatePeriod;
        private System.Windows.Forms.Panel pnlControls;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox ckSendAlerts;
        private System.Windows.Forms.CheckBox ckShowMsgs;
        private System.Windows.Forms.RadioButton rbUpdNotify;
        private System.Windows.Forms.RadioButton rbUpdAutomatically;
        private System.Windows.Forms.CheckBox ckCheckForUpdates;
        private System.Windows.Forms.Button btUpdate;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.BackgroundWorker bwRunUpdater;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader1;
    }
}
