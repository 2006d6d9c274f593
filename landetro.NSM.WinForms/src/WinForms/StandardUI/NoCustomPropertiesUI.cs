/*
 * Property page for checks with no settings of their own: it adds to the base page a label,
 * translated at construction, saying that only the names of the target computers are needed.
 */
using System.ComponentModel;
using System.Windows.Forms;

using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    public class NoCustomPropertiesUI : CustomPropertiesBaseUI
    {
        public NoCustomPropertiesUI()
        {
            // This runs after the base constructor and adds the label at child index 0, in front
            // of the base page's controls.
            InitializeComponent();

            TextLabel.Text = Ex.Translate("This check only requires the name of the target computers.");
        }

        #region Visual Studion
        #region Visual Studio
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label TextLabel;
        #endregion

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
            this.TextLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // TextLabel
            // 
            this.TextLabel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
                        | System.Windows.Forms.AnchorStyles.Left
                        | System.Windows.Forms.AnchorStyles.Right;
            this.TextLabel.Location = new System.Drawing.Point(9, 55);
            this.TextLabel.Name = "TextLabel";
            this.TextLabel.Size = new System.Drawing.Size(356, 149);
            this.TextLabel.TabIndex = 10;
            this.TextLabel.Text = "label1";
            // 
            // NoCustomPropertiesUI
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.TextLabel);
            this.Name = "NoCustomPropertiesUI";
            this.Controls.SetChildIndex(this.TextLabel, 0);
            ((System.ComponentModel.ISupportInitialize)(this.ModelErrorProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.uiBindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
