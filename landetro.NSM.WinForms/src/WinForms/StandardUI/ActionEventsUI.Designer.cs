using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    partial class ActionEventsUI
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.LinkLabel seeDefaultProcessingLinkLabel;
        private System.Windows.Forms.LinkLabel clickHereToLoadSample;
     

       

       
        private System.Windows.Forms.CheckBox inheritCheckBox;
        private System.Windows.Forms.Label inheritLabel;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel inheritPanel;
        private System.Windows.Forms.Panel mainPanel;
        private System.Windows.Forms.Label generateAuditEventsLabel;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder generateAuditEventsCheckBox;
        private UIElements.EnumToComboControl failedSeverityCombo;
        private System.Windows.Forms.Label generateLabel;
        private System.Windows.Forms.Label successSeverityLabel;
        private System.Windows.Forms.Label failedSeverityLabel;
        private UIElements.EnumToComboControl triggerTypeEnumToComboControl;
        private UIElements.EnumToRadioControl WhenCheckFailsRunEveryEToR;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder everyMessagesTextBox;
        private System.Windows.Forms.Label messagesLabel;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder everyMinutesTextBox;
        private System.Windows.Forms.Label minutesLabel;
        private UIElements.EnumToComboControl successSeverityCombo;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.seeDefaultProcessingLinkLabel = new System.Windows.Forms.LinkLabel();
            this.clickHereToLoadSample = new System.Windows.Forms.LinkLabel();
            this.inheritCheckBox = new System.Windows.Forms.CheckBox();
            this.inheritLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.generateAuditEventsLabel = new System.Windows.Forms.Label();
            this.generateAuditEventsCheckBox = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.failedSeverityCombo = new landetro.NSM.UIElements.EnumToComboControl();
            this.generateLabel = new System.Windows.Forms.Label();
            this.successSeverityLabel = new System.Windows.Forms.Label();
            this.failedSeverityLabel = new System.Windows.Forms.Label();
            this.triggerTypeEnumToComboControl = new landetro.NSM.UIElements.EnumToComboControl();
            this.WhenCheckFailsRunEveryEToR = new landetro.NSM.UIElements.EnumToRadioControl();
            this.everyMessagesTextBox = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.messagesLabel = new System.Windows.Forms.Label();
            this.everyMinutesTextBox = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.minutesLabel = new System.Windows.Forms.Label();
            this.successSeverityCombo = new landetro.NSM.UIElements.EnumToComboControl();
            this.inheritPanel = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).BeginInit();
            this.panel1.SuspendLayout();
            this.mainPanel.SuspendLayout();
            this.WhenCheckFailsRunEveryEToR.SuspendLayout();
            this.inheritPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // seeDefaultProcessingLinkLabel
            // 
            this.seeDefaultProcessingLinkLabel.Location = new System.Drawing.Point(11, 352);
            this.seeDefaultProcessingLinkLabel.Name = "seeDefaultProcessingLinkLabel";
            this.seeDefaultProcessingLinkLabel.Size = new System.Drawing.Size(348, 36);
            this.seeDefaultProcessingLinkLabel.TabIndex = 28;
            this.seeDefaultProcessingLinkLabel.TabStop = true;
            this.seeDefaultProcessingLinkLabel.Text = "linkLabel1";
            // 
            // clickHereToLoadSample
            // 
            this.clickHereToLoadSample.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.clickHereToLoadSample.AutoSize = true;
            this.clickHereToLoadSample.Location = new System.Drawing.Point(5, 304);
            this.clickHereToLoadSample.Name = "clickHereToLoadSample";
            this.clickHereToLoadSample.Size = new System.Drawing.Size(128, 13);
            this.clickHereToLoadSample.TabIndex = 41;
            this.clickHereToLoadSample.TabStop = true;
            this.clickHereToLoadSample.Text = "click here to load defaults";
            // 
            // inheritCheckBox
            // 
            this.inheritCheckBox.AutoSize = true;
            this.inheritCheckBox.Location = new System.Drawing.Point(108, 4);
            this.inheritCheckBox.Name = "inheritCheckBox";
            this.inheritCheckBox.Size = new System.Drawing.Size(15, 14);
            this.inheritCheckBox.TabIndex = 45;
            this.inheritCheckBox.UseVisualStyleBackColor = true;
            // 
            // inheritLabel
            // 
            this.inheritLabel.AutoSize = true;
            this.inheritLabel.Location = new System.Drawing.Point(6, 4);
            this.inheritLabel.Name = "inheritLabel";
            this.inheritLabel.Size = new System.Drawing.Size(95, 13);
            this.inheritLabel.TabIndex = 47;
            this.inheritLabel.Text = "Inherit from parent:";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.mainPanel);
            this.panel1.Controls.Add(this.inheritPanel);
            this.panel1.Location = new System.Drawing.Point(0, 49);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(373, 252);
            this.panel1.TabIndex = 48;
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.generateAuditEventsLabel);
            this.mainPanel.Controls.Add(this.generateAuditEventsCheckBox);
            this.mainPanel.Controls.Add(this.failedSeverityCombo);
            this.mainPanel.Controls.Add(this.generateLabel);
            this.mainPanel.Controls.Add(this.successSeverityLabel);
            this.mainPanel.Controls.Add(this.failedSeverityLabel);
            this.mainPanel.Controls.Add(this.triggerTypeEnumToComboControl);
            this.mainPanel.Controls.Add(this.WhenCheckFailsRunEveryEToR);
            this.mainPanel.Controls.Add(this.successSeverityCombo);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 21);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(373, 231);
            this.mainPanel.TabIndex = 48;
            // 
            // generateAuditEventsLabel
            // 
            this.generateAuditEventsLabel.Location = new System.Drawing.Point(33, 143);
            this.generateAuditEventsLabel.Name = "generateAuditEventsLabel";
            this.generateAuditEventsLabel.Size = new System.Drawing.Size(319, 33);
            this.generateAuditEventsLabel.TabIndex = 49;
            this.generateAuditEventsLabel.Text = "xxxxx minutes as long as the check continues failing";
            // 
            // generateAuditEventsCheckBox
            // 
            this.generateAuditEventsCheckBox.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.generateAuditEventsCheckBox.Location = new System.Drawing.Point(9, 143);
            this.generateAuditEventsCheckBox.Name = "generateAuditEventsCheckBox";
            this.generateAuditEventsCheckBox.Size = new System.Drawing.Size(20, 20);
            this.generateAuditEventsCheckBox.TabIndex = 48;
            // 
            // failedSeverityCombo
            // 
            this.failedSeverityCombo.EnumValue = -1;
            this.failedSeverityCombo.FormattingEnabled = true;
            this.failedSeverityCombo.Location = new System.Drawing.Point(106, 180);
            this.failedSeverityCombo.Name = "failedSeverityCombo";
            this.failedSeverityCombo.Size = new System.Drawing.Size(250, 21);
            this.failedSeverityCombo.TabIndex = 46;
            // 
            // generateLabel
            // 
            this.generateLabel.Location = new System.Drawing.Point(6, 3);
            this.generateLabel.Name = "generateLabel";
            this.generateLabel.Size = new System.Drawing.Size(351, 21);
            this.generateLabel.TabIndex = 41;
            this.generateLabel.Text = "label1";
            this.generateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // successSeverityLabel
            // 
            this.successSeverityLabel.AutoSize = true;
            this.successSeverityLabel.Location = new System.Drawing.Point(6, 206);
            this.successSeverityLabel.Name = "successSeverityLabel";
            this.successSeverityLabel.Size = new System.Drawing.Size(90, 13);
            this.successSeverityLabel.TabIndex = 44;
            this.successSeverityLabel.Text = "Success severity:";
            this.successSeverityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // failedSeverityLabel
            // 
            this.failedSeverityLabel.AutoSize = true;
            this.failedSeverityLabel.Location = new System.Drawing.Point(6, 183);
            this.failedSeverityLabel.Name = "failedSeverityLabel";
            this.failedSeverityLabel.Size = new System.Drawing.Size(77, 13);
            this.failedSeverityLabel.TabIndex = 43;
            this.failedSeverityLabel.Text = "Failed severity:";
            this.failedSeverityLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // triggerTypeEnumToComboControl
            // 
            this.triggerTypeEnumToComboControl.EnumValue = -1;
            this.triggerTypeEnumToComboControl.FormattingEnabled = true;
            this.triggerTypeEnumToComboControl.Location = new System.Drawing.Point(8, 26);
            this.triggerTypeEnumToComboControl.Name = "triggerTypeEnumToComboControl";
            this.triggerTypeEnumToComboControl.Size = new System.Drawing.Size(348, 21);
            this.triggerTypeEnumToComboControl.TabIndex = 45;
            // 
            // WhenCheckFailsRunEveryEToR
            // 
            this.WhenCheckFailsRunEveryEToR.Controls.Add(this.everyMessagesTextBox);
            this.WhenCheckFailsRunEveryEToR.Controls.Add(this.messagesLabel);
            this.WhenCheckFailsRunEveryEToR.Controls.Add(this.everyMinutesTextBox);
            this.WhenCheckFailsRunEveryEToR.Controls.Add(this.minutesLabel);
            this.WhenCheckFailsRunEveryEToR.EnumValue = -1;
            this.WhenCheckFailsRunEveryEToR.Location = new System.Drawing.Point(8, 51);
            this.WhenCheckFailsRunEveryEToR.Name = "WhenCheckFailsRunEveryEToR";
            this.WhenCheckFailsRunEveryEToR.Size = new System.Drawing.Size(359, 89);
            this.WhenCheckFailsRunEveryEToR.TabIndex = 42;
            // 
            // everyMessagesTextBox
            // 
            this.everyMessagesTextBox.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.everyMessagesTextBox.Location = new System.Drawing.Point(77, 62);
            this.everyMessagesTextBox.Name = "everyMessagesTextBox";
            this.everyMessagesTextBox.Size = new System.Drawing.Size(59, 20);
            this.everyMessagesTextBox.TabIndex = 38;
            // 
            // messagesLabel
            // 
            this.messagesLabel.Location = new System.Drawing.Point(140, 64);
            this.messagesLabel.Name = "messagesLabel";
            this.messagesLabel.Size = new System.Drawing.Size(215, 15);
            this.messagesLabel.TabIndex = 37;
            this.messagesLabel.Text = "xxxxx minutes as";
            this.messagesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // everyMinutesTextBox
            // 
            this.everyMinutesTextBox.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.everyMinutesTextBox.Location = new System.Drawing.Point(77, 40);
            this.everyMinutesTextBox.Name = "everyMinutesTextBox";
            this.everyMinutesTextBox.Size = new System.Drawing.Size(59, 20);
            this.everyMinutesTextBox.TabIndex = 36;
            this.everyMinutesTextBox.Load += new System.EventHandler(this.everyMinutesTextBox_Load);
            // 
            // minutesLabel
            // 
            this.minutesLabel.Location = new System.Drawing.Point(140, 40);
            this.minutesLabel.Name = "minutesLabel";
            this.minutesLabel.Size = new System.Drawing.Size(215, 20);
            this.minutesLabel.TabIndex = 5;
            this.minutesLabel.Text = "xxxxx minutes as";
            this.minutesLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // successSeverityCombo
            // 
            this.successSeverityCombo.EnumValue = -1;
            this.successSeverityCombo.FormattingEnabled = true;
            this.successSeverityCombo.Location = new System.Drawing.Point(106, 203);
            this.successSeverityCombo.Name = "successSeverityCombo";
            this.successSeverityCombo.Size = new System.Drawing.Size(250, 21);
            this.successSeverityCombo.TabIndex = 47;
            // 
            // inheritPanel
            // 
            this.inheritPanel.Controls.Add(this.inheritLabel);
            this.inheritPanel.Controls.Add(this.inheritCheckBox);
            this.inheritPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.inheritPanel.Location = new System.Drawing.Point(0, 0);
            this.inheritPanel.Name = "inheritPanel";
            this.inheritPanel.Size = new System.Drawing.Size(373, 21);
            this.inheritPanel.TabIndex = 49;
            // 
            // ActionEventsUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.clickHereToLoadSample);
            this.Controls.Add(this.seeDefaultProcessingLinkLabel);
            this.Name = "ActionEventsUI";
            this.Controls.SetChildIndex(this.seeDefaultProcessingLinkLabel, 0);
            this.Controls.SetChildIndex(this.clickHereToLoadSample, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).EndInit();
            this.panel1.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.WhenCheckFailsRunEveryEToR.ResumeLayout(false);
            this.inheritPanel.ResumeLayout(false);
            this.inheritPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
