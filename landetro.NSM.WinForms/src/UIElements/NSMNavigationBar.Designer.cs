namespace landetro.NSM.UIElements
{
    partial class NSMNavigationBar
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NSMNavigationBar));
            this.toolStripComboBoxValues = new System.Windows.Forms.ToolStripComboBox();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.btnFirst = new System.Windows.Forms.ToolStripButton();
            this.btnPreviouse = new System.Windows.Forms.ToolStripButton();
            this.separator1 = new System.Windows.Forms.ToolStripSeparator();
            this.lblPage = new System.Windows.Forms.ToolStripLabel();
            this.edPage = new System.Windows.Forms.ToolStripTextBox();
            this.lblOf = new System.Windows.Forms.ToolStripLabel();
            this.lblTotalPagesNo = new System.Windows.Forms.ToolStripLabel();
            this.separator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnNext = new System.Windows.Forms.ToolStripButton();
            this.btnLast = new System.Windows.Forms.ToolStripButton();
            this.separator3 = new System.Windows.Forms.ToolStripSeparator();
            this.btnStopQuery = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.progressBarQueryExecution = new System.Windows.Forms.ToolStripProgressBar();
            this.btnClickForDetails = new System.Windows.Forms.ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripComboBoxValues
            // 
            this.toolStripComboBoxValues.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.toolStripComboBoxValues.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.toolStripComboBoxValues.Items.AddRange(new object[] {
            "0 seconds(disabled)",
            "30 seconds",
            "1 minute",
            "5 minutes",
            "10 minutes",
            "15 minutes",
            "30 minutes"});
            this.toolStripComboBoxValues.Name = "toolStripComboBoxValues";
            this.toolStripComboBoxValues.Size = new System.Drawing.Size(121, 23);
            // 
            // toolStrip
            // 
            this.toolStrip.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnFirst,
            this.btnPreviouse,
            this.separator1,
            this.lblPage,
            this.edPage,
            this.lblOf,
            this.lblTotalPagesNo,
            this.separator2,
            this.btnNext,
            this.btnLast,
            this.separator3,
            this.btnStopQuery,
            this.toolStripSeparator1,
            this.progressBarQueryExecution,
            this.btnClickForDetails});
            this.toolStrip.Location = new System.Drawing.Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStrip.Size = new System.Drawing.Size(696, 30);
            this.toolStrip.TabIndex = 0;
            this.toolStrip.Text = "toolStrip";
            // 
            // btnFirst
            // 
            this.btnFirst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnFirst.Image = ((System.Drawing.Image)(resources.GetObject("btnFirst.Image")));
            this.btnFirst.Name = "btnFirst";
            this.btnFirst.RightToLeftAutoMirrorImage = true;
            this.btnFirst.Size = new System.Drawing.Size(23, 27);
            this.btnFirst.Text = "Move first";
            this.btnFirst.Click += new System.EventHandler(this.btnFirst_Click);
            // 
            // btnPreviouse
            // 
            this.btnPreviouse.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnPreviouse.Image = ((System.Drawing.Image)(resources.GetObject("btnPreviouse.Image")));
            this.btnPreviouse.Name = "btnPreviouse";
            this.btnPreviouse.RightToLeftAutoMirrorImage = true;
            this.btnPreviouse.Size = new System.Drawing.Size(23, 27);
            this.btnPreviouse.Text = "Move previous";
            this.btnPreviouse.Click += new System.EventHandler(this.btnPreviouse_Click);
            // 
            // separator1
            // 
            this.separator1.Name = "separator1";
            this.separator1.Size = new System.Drawing.Size(6, 30);
            // 
            // lblPage
            // 
            this.lblPage.Name = "lblPage";
            this.lblPage.Size = new System.Drawing.Size(36, 27);
            this.lblPage.Text = " Page";
            this.lblPage.ToolTipText = "Total number of items";
            // 
            // edPage
            // 
            this.edPage.AccessibleName = "Position";
            this.edPage.AutoSize = false;
            this.edPage.MaxLength = 8;
            this.edPage.Name = "edPage";
            this.edPage.Size = new System.Drawing.Size(50, 21);
            this.edPage.Text = "0";
            this.edPage.ToolTipText = "Current position";
            this.edPage.Leave += new System.EventHandler(this.edPage_Leave);
            this.edPage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.edPage_KeyDown);
            // 
            // lblOf
            // 
            this.lblOf.Name = "lblOf";
            this.lblOf.Size = new System.Drawing.Size(18, 27);
            this.lblOf.Text = "of";
            this.lblOf.ToolTipText = "Total number of pages";
            // 
            // lblTotalPagesNo
            // 
            this.lblTotalPagesNo.Name = "lblTotalPagesNo";
            this.lblTotalPagesNo.Size = new System.Drawing.Size(13, 27);
            this.lblTotalPagesNo.Text = "0";
            this.lblTotalPagesNo.ToolTipText = "Total number of pages";
            // 
            // separator2
            // 
            this.separator2.Name = "separator2";
            this.separator2.Size = new System.Drawing.Size(6, 30);
            // 
            // btnNext
            // 
            this.btnNext.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNext.Image = ((System.Drawing.Image)(resources.GetObject("btnNext.Image")));
            this.btnNext.Name = "btnNext";
            this.btnNext.RightToLeftAutoMirrorImage = true;
            this.btnNext.Size = new System.Drawing.Size(23, 27);
            this.btnNext.Text = "Move next";
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnLast
            // 
            this.btnLast.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnLast.Image = ((System.Drawing.Image)(resources.GetObject("btnLast.Image")));
            this.btnLast.Name = "btnLast";
            this.btnLast.RightToLeftAutoMirrorImage = true;
            this.btnLast.Size = new System.Drawing.Size(23, 27);
            this.btnLast.Text = "Move last";
            this.btnLast.Click += new System.EventHandler(this.btnLast_Click);
            // 
            // separator3
            // 
            this.separator3.Name = "separator3";
            this.separator3.Size = new System.Drawing.Size(6, 30);
            // 
            // btnStopQuery
            // 
            this.btnStopQuery.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnStopQuery.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnStopQuery.Name = "btnStopQuery";
            this.btnStopQuery.Size = new System.Drawing.Size(23, 27);
            this.btnStopQuery.Text = "Stop Query";
            this.btnStopQuery.Click += new System.EventHandler(this.btnStopQuery_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 30);
            // 
            // progressBarQueryExecution
            // 
            this.progressBarQueryExecution.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.progressBarQueryExecution.Margin = new System.Windows.Forms.Padding(1, 3, 20, 2);
            this.progressBarQueryExecution.Name = "progressBarQueryExecution";
            this.progressBarQueryExecution.Size = new System.Drawing.Size(100, 25);
            // 
            // btnClickForDetails
            // 
            this.btnClickForDetails.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnClickForDetails.ForeColor = System.Drawing.SystemColors.ControlText;
            this.btnClickForDetails.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClickForDetails.Name = "btnClickForDetails";
            this.btnClickForDetails.Size = new System.Drawing.Size(113, 27);
            this.btnClickForDetails.Text = "Query in execution.";
            this.btnClickForDetails.Click += new System.EventHandler(this.btnClickForDetails_Click);
            // 
            // NSMNavigationBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStrip);
            this.Name = "NSMNavigationBar";
            this.Size = new System.Drawing.Size(696, 30);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ToolStripComboBox toolStripComboBoxValues;
        private System.Windows.Forms.ToolStrip toolStrip;
        private System.Windows.Forms.ToolStripButton btnFirst;
        private System.Windows.Forms.ToolStripButton btnPreviouse;
        private System.Windows.Forms.ToolStripSeparator separator1;
        private System.Windows.Forms.ToolStripLabel lblPage;
        private System.Windows.Forms.ToolStripTextBox edPage;
        private System.Windows.Forms.ToolStripLabel lblOf;
        private System.Windows.Forms.ToolStripLabel lblTotalPagesNo;
        private System.Windows.Forms.ToolStripSeparator separator2;
        private System.Windows.Forms.ToolStripButton btnNext;
        private System.Windows.Forms.ToolStripButton btnLast;
        private System.Windows.Forms.ToolStripSeparator separator3;
        private System.Windows.Forms.ToolStripButton btnStopQuery;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripProgressBar progressBarQueryExecution;
        private System.Windows.Forms.ToolStripButton btnClickForDetails;
    }
}
