namespace CalvaTro.UI
{
    /// <summary>
    /// This is a very simple container that displays a title and allows collapsing and expanding.
    /// 
    /// It is used in the Administration Aplications within the Dashboard.
    /// </summary>
    partial class DashboardPanel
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
            this.pnlClient = new System.Windows.Forms.Panel();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripPlaceHolder = new System.Windows.Forms.ToolStripLabel();
            this.toolStripImage = new System.Windows.Forms.ToolStripLabel();
            this.toolStripTitle = new System.Windows.Forms.ToolStripLabel();
            this.toolStripExpand = new System.Windows.Forms.ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlClient
            // 
            this.pnlClient.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlClient.BackColor = System.Drawing.Color.White;
            this.pnlClient.Location = new System.Drawing.Point(4, 29);
            this.pnlClient.Name = "pnlClient";
            this.pnlClient.Size = new System.Drawing.Size(299, 204);
            this.pnlClient.TabIndex = 0;
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPlaceHolder,
            this.toolStripImage,
            this.toolStripTitle,
            this.toolStripExpand});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(307, 25);
            this.toolStrip.TabIndex = 1;
            this.toolStrip.Text = "toolStrip1";
            // 
            // toolStripPlaceHolder
            // 
            this.toolStripPlaceHolder.Name = "toolStripPlaceHolder";
            this.toolStripPlaceHolder.Size = new System.Drawing.Size(10, 22);
            this.toolStripPlaceHolder.Text = " ";
            // 
            // toolStripImage
            // 
            this.toolStripImage.Name = "toolStripImage";
            this.toolStripImage.Size = new System.Drawing.Size(0, 22);
            // 
            // toolStripTitle
            // 
            this.toolStripTitle.AutoSize = false;
            this.toolStripTitle.Name = "toolStripTitle";
            this.toolStripTitle.Size = new System.Drawing.Size(50, 22);
            this.toolStripTitle.Text = "<Title>";
            this.toolStripTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripExpand
            // 
            this.toolStripExpand.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripExpand.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripExpand.Image = global::CalvaTro.Properties.Resources.collapse16;
            this.toolStripExpand.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripExpand.Name = "toolStripExpand";
            this.toolStripExpand.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this.toolStripExpand.Size = new System.Drawing.Size(23, 22);
            this.toolStripExpand.Text = "Expand/Collapse";
            this.toolStripExpand.Click += new System.EventHandler(this.btnExpand_Click);
            // 
            // DashboardPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.pnlClient);
            this.DoubleBuffered = true;
            this.Name = "DashboardPanel";
            this.Size = new System.Drawing.Size(307, 237);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.DashboardPanel_Layout);
            this.Load += new System.EventHandler(this.DashboardPanel_Load);
            this.Resize += new System.EventHandler(this.DashboardPanel_Resize);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DashboardPanel_Paint);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region User Controls
        /// <summary>
        /// In this panel various controls can be added (buttons, etc).
        /// </summary>
        protected System.Windows.Forms.Panel pnlClient;
        private System.Windows.Forms.ToolStripLabel toolStripTitle;
        private System.Windows.Forms.ToolStripLabel toolStripPlaceHolder;
        private System.Windows.Forms.ToolStripButton toolStripExpand;
        private System.Windows.Forms.ToolStripLabel toolStripImage;
        protected System.Windows.Forms.ToolStrip toolStrip;
        #endregion
    }
}
