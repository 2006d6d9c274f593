using System.Windows.Forms;
using ConfigAutoDiscoveryCredentials.Properties;
using System.Drawing;

namespace ConfigAutoDiscoveryCredentials
{
    partial class DADiscoveryCredentials
    {
        ///<summary>
        ///Required designer variable.
        ///</summary>
        private System.ComponentModel.IContainer components = null;

        private TabPage tabPageGeneral;
        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader1;
        private Label label1;
        private TextBox txtBoxPass;
        private Label label3;
        private TextBox txtBoxUsername;
        private Label label2;
        private CommonUtils.PropertyPage.NoteControl noteControl2;

        ///<summary>
        /// Clean up any resources being used.
        ///</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        ///<summary>
        /// Required method for Designer support - do not modify
        ///the contents of this method with the code editor.
        ///</summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DADiscoveryCredentials));
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.noteControl2 = new CommonUtils.PropertyPage.NoteControl();
            this.txtBoxPass = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txtBoxUsername = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.propertyPageHeader1 = new CommonUtils.PropertyPage.PropertyPageHeader();
            this.tabProperties.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabProperties
            // 
            this.tabProperties.Controls.Add(this.tabPageGeneral);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.noteControl2);
            this.tabPageGeneral.Controls.Add(this.txtBoxPass);
            this.tabPageGeneral.Controls.Add(this.label3);
            this.tabPageGeneral.Controls.Add(this.txtBoxUsername);
            this.tabPageGeneral.Controls.Add(this.label2);
            this.tabPageGeneral.Controls.Add(this.label1);
            this.tabPageGeneral.Controls.Add(this.propertyPageHeader1);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageGeneral.Size = new System.Drawing.Size(373, 335);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "General";
            this.tabPageGeneral.UseVisualStyleBackColor = true;
            this.tabPageGeneral.Click += new System.EventHandler(this.tabPageGeneral_Click);
            // 
            // noteControl2
            // 
            this.noteControl2.Image = ((System.Drawing.Image)(resources.GetObject("noteControl2.Image")));
            this.noteControl2.Location = new System.Drawing.Point(9, 278);
            this.noteControl2.Name = "noteControl2";
            this.noteControl2.Size = new System.Drawing.Size(353, 46);
            this.noteControl2.TabIndex = 56;
            this.noteControl2.Title = "These may be the same as the service credentials(default), but this is not mandat" +
    "ory.";
            this.noteControl2.Visible = false;
            // 
            // txtBoxPass
            // 
            this.txtBoxPass.Location = new System.Drawing.Point(93, 106);
            this.txtBoxPass.Name = "txtBoxPass";
            this.txtBoxPass.Size = new System.Drawing.Size(230, 20);
            this.txtBoxPass.TabIndex = 6;
            this.txtBoxPass.UseSystemPasswordChar = true;
            this.txtBoxPass.TextChanged += new System.EventHandler(this.txtBoxPass_TextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(31, 109);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(56, 13);
            this.label3.TabIndex = 5;
            this.label3.Text = "Password:";
            // 
            // txtBoxUsername
            // 
            this.txtBoxUsername.Location = new System.Drawing.Point(95, 80);
            this.txtBoxUsername.Name = "txtBoxUsername";
            this.txtBoxUsername.Size = new System.Drawing.Size(228, 20);
            this.txtBoxUsername.TabIndex = 4;
            this.txtBoxUsername.TextChanged += new System.EventHandler(this.txtBoxUsername_TextChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(31, 83);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(58, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "&Username:";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(6, 58);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(364, 28);
            this.label1.TabIndex = 2;
            this.label1.Text = "Specify the credentials used to collect information from network computers.";
            // 
            // propertyPageHeader1
            // 
            this.propertyPageHeader1.Dock = System.Windows.Forms.DockStyle.Top;
            this.propertyPageHeader1.Image = global::ConfigAutoDiscoveryCredentials.Properties.Resources.keymgr_100_1;
            this.propertyPageHeader1.Location = new System.Drawing.Point(3, 3);
            this.propertyPageHeader1.Name = "propertyPageHeader1";
            this.propertyPageHeader1.Size = new System.Drawing.Size(367, 52);
            this.propertyPageHeader1.TabIndex = 1;
            this.propertyPageHeader1.TabStop = false;
            this.propertyPageHeader1.Title = "Configure credentials used in auto-discovery";
            // 
            // DADiscoveryCredentials
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(399, 408);
            this.Name = "DADiscoveryCredentials";
            this.Text = "Auto-discovery Credentials";
            this.SaveData += new CommonUtils.PropertyPage.PropertyPageBase.SaveDataDelegate(this.DADiscoveryCredentials_SaveData);
            this.ValidateData += new CommonUtils.PropertyPage.PropertyPageBase.ValidateDataDelegate(this.DADiscoveryCredentials_ValidateData);
            this.Load += new System.EventHandler(this.DADiscoveryCredentials_Load);
            this.tabProperties.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageGeneral.PerformLayout();
            this.ResumeLayout(false);

        }
    }

}
