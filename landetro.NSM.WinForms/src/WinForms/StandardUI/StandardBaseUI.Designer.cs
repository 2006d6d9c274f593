namespace landetro.NSM.WinForms.StandardUI
{
    partial class StandardBaseUI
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandardBaseUI));
            this.propertyPageHeader = new CommonUtils.PropertyPage.PropertyPageHeader();
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // propertyPageHeader
            // 
            this.propertyPageHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.propertyPageHeader.Image = ((System.Drawing.Image)(resources.GetObject("propertyPageHeader.Image")));
            this.propertyPageHeader.Location = new System.Drawing.Point(0, 0);
            this.propertyPageHeader.Name = "propertyPageHeader";
            this.propertyPageHeader.Size = new System.Drawing.Size(373, 52);
            this.propertyPageHeader.TabIndex = 6;
            this.propertyPageHeader.TabStop = false;
            this.propertyPageHeader.Title = "Create new Folder";
            // 
            // StandardBaseUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.Controls.Add(this.propertyPageHeader);
            this.MaximumSize = new System.Drawing.Size(373, 400);
            this.MinimumSize = new System.Drawing.Size(373, 400);
            this.Name = "StandardBaseUI";
            this.Size = new System.Drawing.Size(373, 400);
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private CommonUtils.PropertyPage.PropertyPageHeader propertyPageHeader;
    }
}
