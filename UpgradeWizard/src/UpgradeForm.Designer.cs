namespace UpgradeWizard
{
    partial class UpgradeForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpgradeForm));
            this.label1 = new System.Windows.Forms.Label();
            this.tbPath = new System.Windows.Forms.TextBox();
            this.btnBrowse = new System.Windows.Forms.Button();
            this.gbSettings = new System.Windows.Forms.GroupBox();
            this.cbQueries = new System.Windows.Forms.CheckBox();
            this.cbRules = new System.Windows.Forms.CheckBox();
            this.gbData = new System.Windows.Forms.GroupBox();
            this.cbBackupDatabase = new System.Windows.Forms.CheckBox();
            this.cbMainDatabase = new System.Windows.Forms.CheckBox();
            this.btnImport = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gbSettings.SuspendLayout();
            this.gbData.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(127, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Previous installation path:";
            // 
            // tbPath
            // 
            this.tbPath.Location = new System.Drawing.Point(15, 25);
            this.tbPath.Name = "tbPath";
            this.tbPath.ReadOnly = true;
            this.tbPath.Size = new System.Drawing.Size(392, 20);
            this.tbPath.TabIndex = 1;
            this.tbPath.TextChanged += new System.EventHandler(this.tbPath_TextChanged);
            // 
            // btnBrowse
            // 
            this.btnBrowse.Location = new System.Drawing.Point(413, 23);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(41, 23);
            this.btnBrowse.TabIndex = 2;
            this.btnBrowse.Text = "...";
            this.btnBrowse.UseVisualStyleBackColor = true;
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // gbSettings
            // 
            this.gbSettings.Controls.Add(this.cbQueries);
            this.gbSettings.Controls.Add(this.cbRules);
            this.gbSettings.Enabled = false;
            this.gbSettings.Location = new System.Drawing.Point(15, 51);
            this.gbSettings.Name = "gbSettings";
            this.gbSettings.Size = new System.Drawing.Size(439, 65);
            this.gbSettings.TabIndex = 3;
            this.gbSettings.TabStop = false;
            this.gbSettings.Text = "Settings to import";
            // 
            // cbQueries
            // 
            this.cbQueries.AutoSize = true;
            this.cbQueries.Location = new System.Drawing.Point(6, 42);
            this.cbQueries.Name = "cbQueries";
            this.cbQueries.Size = new System.Drawing.Size(139, 17);
            this.cbQueries.TabIndex = 1;
            this.cbQueries.Text = "Events Browser Queries";
            this.cbQueries.UseVisualStyleBackColor = true;
            // 
            // cbRules
            // 
            this.cbRules.AutoSize = true;
            this.cbRules.Location = new System.Drawing.Point(6, 19);
            this.cbRules.Name = "cbRules";
            this.cbRules.Size = new System.Drawing.Size(139, 17);
            this.cbRules.TabIndex = 0;
            this.cbRules.Text = "Event Processing Rules";
            this.cbRules.UseVisualStyleBackColor = true;
            // 
            // gbData
            // 
            this.gbData.Controls.Add(this.cbBackupDatabase);
            this.gbData.Controls.Add(this.cbMainDatabase);
            this.gbData.Enabled = false;
            this.gbData.Location = new System.Drawing.Point(15, 122);
            this.gbData.Name = "gbData";
            this.gbData.Size = new System.Drawing.Size(439, 67);
            this.gbData.TabIndex = 4;
            this.gbData.TabStop = false;
            this.gbData.Text = "Data to import";
            // 
            // cbBackupDatabase
            // 
            this.cbBackupDatabase.AutoSize = true;
            this.cbBackupDatabase.Location = new System.Drawing.Point(6, 42);
            this.cbBackupDatabase.Name = "cbBackupDatabase";
            this.cbBackupDatabase.Size = new System.Drawing.Size(112, 17);
            this.cbBackupDatabase.TabIndex = 1;
            this.cbBackupDatabase.Text = "Backup Database";
            this.cbBackupDatabase.UseVisualStyleBackColor = true;
            // 
            // cbMainDatabase
            // 
            this.cbMainDatabase.AutoSize = true;
            this.cbMainDatabase.Location = new System.Drawing.Point(6, 19);
            this.cbMainDatabase.Name = "cbMainDatabase";
            this.cbMainDatabase.Size = new System.Drawing.Size(98, 17);
            this.cbMainDatabase.TabIndex = 0;
            this.cbMainDatabase.Text = "Main Database";
            this.cbMainDatabase.UseVisualStyleBackColor = true;
            // 
            // btnImport
            // 
            this.btnImport.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnImport.Location = new System.Drawing.Point(12, 195);
            this.btnImport.Name = "btnImport";
            this.btnImport.Size = new System.Drawing.Size(75, 23);
            this.btnImport.TabIndex = 5;
            this.btnImport.Text = "Import";
            this.btnImport.UseVisualStyleBackColor = true;
            this.btnImport.Click += new System.EventHandler(this.btnImport_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(379, 195);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Skip import";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // UpgradeForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(466, 228);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnImport);
            this.Controls.Add(this.gbData);
            this.Controls.Add(this.gbSettings);
            this.Controls.Add(this.btnBrowse);
            this.Controls.Add(this.tbPath);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpgradeForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Upgrade to EventsManager 2012";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpgradeForm_FormClosing);
            this.Load += new System.EventHandler(this.UpgradeForm_Load);
            this.gbSettings.ResumeLayout(false);
            this.gbSettings.PerformLayout();
            this.gbData.ResumeLayout(false);
            this.gbData.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbPath;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.GroupBox gbSettings;
        private System.Windows.Forms.CheckBox cbQueries;
        private System.Windows.Forms.CheckBox cbRules;
        private System.Windows.Forms.GroupBox gbData;
        private System.Windows.Forms.CheckBox cbBackupDatabase;
        private System.Windows.Forms.CheckBox cbMainDatabase;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnCancel;
    }
}
