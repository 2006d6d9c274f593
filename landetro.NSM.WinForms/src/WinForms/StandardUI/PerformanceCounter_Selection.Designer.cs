namespace landetro.NSM.WinForms.StandardUI
{
    partial class PerformanceCounter_Selection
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.performanceObjectLabel = new System.Windows.Forms.Label();
            this.computerNamePlaceHolder = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.categoryPlaceHolder = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.counterPlaceHolder = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.performanceInstancePlaceHolder = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.performanceCounterLabel = new System.Windows.Forms.Label();
            this.performanceInstanceLabel = new System.Windows.Forms.Label();
            this.descriptionLabel = new System.Windows.Forms.Label();
            this.descriptionPlaceHolder = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.refreshButton = new System.Windows.Forms.Button();
            this.userPlaceHolder = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            this.passwordPlaceHolder = new landetro.NSM.WinForms.Controls.ControlPlaceHolder();
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // performanceObjectLabel
            // 
            this.performanceObjectLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.performanceObjectLabel.Location = new System.Drawing.Point(7, 49);
            this.performanceObjectLabel.Name = "performanceObjectLabel";
            this.performanceObjectLabel.Size = new System.Drawing.Size(102, 15);
            this.performanceObjectLabel.TabIndex = 8;
            this.performanceObjectLabel.Text = "Performance object:";
            // 
            // computerNamePlaceHolder
            // 
            this.computerNamePlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.computerNamePlaceHolder.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.computerNamePlaceHolder.Location = new System.Drawing.Point(10, 18);
            this.computerNamePlaceHolder.Name = "computerNamePlaceHolder";
            this.computerNamePlaceHolder.Size = new System.Drawing.Size(85, 20);
            this.computerNamePlaceHolder.TabIndex = 14;
            // 
            // categoryPlaceHolder
            // 
            this.categoryPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.categoryPlaceHolder.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.categoryPlaceHolder.Location = new System.Drawing.Point(115, 44);
            this.categoryPlaceHolder.Name = "categoryPlaceHolder";
            this.categoryPlaceHolder.Size = new System.Drawing.Size(248, 21);
            this.categoryPlaceHolder.TabIndex = 20;
            // 
            // counterPlaceHolder
            // 
            this.counterPlaceHolder.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.counterPlaceHolder.Location = new System.Drawing.Point(10, 86);
            this.counterPlaceHolder.Name = "counterPlaceHolder";
            this.counterPlaceHolder.Size = new System.Drawing.Size(171, 83);
            this.counterPlaceHolder.TabIndex = 21;
            // 
            // performanceInstancePlaceHolder
            // 
            this.performanceInstancePlaceHolder.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.performanceInstancePlaceHolder.Location = new System.Drawing.Point(192, 86);
            this.performanceInstancePlaceHolder.Name = "performanceInstancePlaceHolder";
            this.performanceInstancePlaceHolder.Size = new System.Drawing.Size(171, 83);
            this.performanceInstancePlaceHolder.TabIndex = 22;
            // 
            // performanceCounterLabel
            // 
            this.performanceCounterLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.performanceCounterLabel.Location = new System.Drawing.Point(7, 69);
            this.performanceCounterLabel.Name = "performanceCounterLabel";
            this.performanceCounterLabel.Size = new System.Drawing.Size(147, 14);
            this.performanceCounterLabel.TabIndex = 23;
            this.performanceCounterLabel.Text = "xPerformance Counter";
            // 
            // performanceInstanceLabel
            // 
            this.performanceInstanceLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.performanceInstanceLabel.Location = new System.Drawing.Point(191, 69);
            this.performanceInstanceLabel.Name = "performanceInstanceLabel";
            this.performanceInstanceLabel.Size = new System.Drawing.Size(147, 14);
            this.performanceInstanceLabel.TabIndex = 24;
            this.performanceInstanceLabel.Text = "xPerformance Instance";
            // 
            // descriptionLabel
            // 
            this.descriptionLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.descriptionLabel.Location = new System.Drawing.Point(8, 172);
            this.descriptionLabel.Name = "descriptionLabel";
            this.descriptionLabel.Size = new System.Drawing.Size(298, 14);
            this.descriptionLabel.TabIndex = 25;
            this.descriptionLabel.Text = "xSelected performance counter description";
            // 
            // descriptionPlaceHolder
            // 
            this.descriptionPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.descriptionPlaceHolder.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.descriptionPlaceHolder.Location = new System.Drawing.Point(12, 189);
            this.descriptionPlaceHolder.Name = "descriptionPlaceHolder";
            this.descriptionPlaceHolder.Size = new System.Drawing.Size(349, 115);
            this.descriptionPlaceHolder.TabIndex = 26;
            // 
            // refreshButton
            // 
            this.refreshButton.Location = new System.Drawing.Point(286, 16);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(79, 23);
            this.refreshButton.TabIndex = 27;
            this.refreshButton.Text = "Refresh";
            this.refreshButton.UseVisualStyleBackColor = true;
            // 
            // userPlaceHolder
            // 
            this.userPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.userPlaceHolder.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.userPlaceHolder.Location = new System.Drawing.Point(100, 18);
            this.userPlaceHolder.Name = "userPlaceHolder";
            this.userPlaceHolder.Size = new System.Drawing.Size(85, 20);
            this.userPlaceHolder.TabIndex = 28;
            // 
            // passwordPlaceHolder
            // 
            this.passwordPlaceHolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.passwordPlaceHolder.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.passwordPlaceHolder.Location = new System.Drawing.Point(190, 18);
            this.passwordPlaceHolder.Name = "passwordPlaceHolder";
            this.passwordPlaceHolder.Size = new System.Drawing.Size(85, 20);
            this.passwordPlaceHolder.TabIndex = 29;
            // 
            // PerformanceCounter_Selection
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.passwordPlaceHolder);
            this.Controls.Add(this.userPlaceHolder);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.descriptionPlaceHolder);
            this.Controls.Add(this.descriptionLabel);
            this.Controls.Add(this.performanceInstanceLabel);
            this.Controls.Add(this.performanceCounterLabel);
            this.Controls.Add(this.performanceInstancePlaceHolder);
            this.Controls.Add(this.counterPlaceHolder);
            this.Controls.Add(this.categoryPlaceHolder);
            this.Controls.Add(this.computerNamePlaceHolder);
            this.Controls.Add(this.performanceObjectLabel);
            this.MaximumSize = new System.Drawing.Size(373, 317);
            this.MinimumSize = new System.Drawing.Size(373, 317);
            this.Name = "PerformanceCounter_Selection";
            this.Size = new System.Drawing.Size(373, 317);
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label performanceObjectLabel;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder computerNamePlaceHolder;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder categoryPlaceHolder;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder counterPlaceHolder;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder performanceInstancePlaceHolder;
        private System.Windows.Forms.Label performanceCounterLabel;
        private System.Windows.Forms.Label performanceInstanceLabel;
        private System.Windows.Forms.Label descriptionLabel;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder descriptionPlaceHolder;
        private System.Windows.Forms.Button refreshButton;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder userPlaceHolder;
        private landetro.NSM.WinForms.Controls.ControlPlaceHolder passwordPlaceHolder;
    }
}
