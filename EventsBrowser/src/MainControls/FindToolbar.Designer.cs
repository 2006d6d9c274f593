namespace EventsBrowser.MainControls
{
    partial class FindToolbar
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStrip toolStripFind;
        private System.Windows.Forms.ToolStripLabel toolStripLabel3;
        private System.Windows.Forms.ToolStripLabel lblLookFor;
        private System.Windows.Forms.ToolStripComboBox cbLookFor;
        private System.Windows.Forms.ToolStripLabel lblColumn;
        private System.Windows.Forms.ToolStripComboBox cbColumn;
        private System.Windows.Forms.ToolStripButton btnFind;
        private System.Windows.Forms.ToolStripButton btnClose;
        private System.Windows.Forms.ToolStripDropDownButton mnuOptions;
        private System.Windows.Forms.ToolStripMenuItem mnuMatchWholeWord;
        private System.Windows.Forms.ToolStripMenuItem mnuResetFilterCondition;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FindToolbar));
            this.toolStripFind = new System.Windows.Forms.ToolStrip();
            this.toolStripLabel3 = new System.Windows.Forms.ToolStripLabel();
            this.lblLookFor = new System.Windows.Forms.ToolStripLabel();
            this.cbLookFor = new System.Windows.Forms.ToolStripComboBox();
            this.lblColumn = new System.Windows.Forms.ToolStripLabel();
            this.cbColumn = new System.Windows.Forms.ToolStripComboBox();
            this.btnFind = new System.Windows.Forms.ToolStripButton();
            this.btnClose = new System.Windows.Forms.ToolStripButton();
            this.mnuOptions = new System.Windows.Forms.ToolStripDropDownButton();
            this.mnuMatchWholeWord = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuResetFilterCondition = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripFind.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripFind
            // 
            this.toolStripFind.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripFind.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel3,
            this.lblLookFor,
            this.cbLookFor,
            this.lblColumn,
            this.cbColumn,
            this.btnFind,
            this.btnClose,
            this.mnuOptions});
            resources.ApplyResources(this.toolStripFind, "toolStripFind");
            this.toolStripFind.Name = "toolStripFind";
            // 
            // toolStripLabel3
            // 
            this.toolStripLabel3.Name = "toolStripLabel3";
            resources.ApplyResources(this.toolStripLabel3, "toolStripLabel3");
            // 
            // lblLookFor
            // 
            this.lblLookFor.Name = "lblLookFor";
            resources.ApplyResources(this.lblLookFor, "lblLookFor");
            // 
            // cbLookFor
            // 
            this.cbLookFor.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
            this.cbLookFor.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
            this.cbLookFor.Name = "cbLookFor";
            resources.ApplyResources(this.cbLookFor, "cbLookFor");
            this.cbLookFor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.cbLookFor.TextChanged += new System.EventHandler(this.cbLookFor_TextChanged);
            // 
            // lblColumn
            // 
            this.lblColumn.Name = "lblColumn";
            resources.ApplyResources(this.lblColumn, "lblColumn");
            // 
            // cbColumn
            // 
            this.cbColumn.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbColumn.Name = "cbColumn";
            resources.ApplyResources(this.cbColumn, "cbColumn");
            this.cbColumn.SelectedIndexChanged += new System.EventHandler(this.cbColumn_SelectedIndexChanged);
            this.cbColumn.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            // 
            // btnFind
            // 
            resources.ApplyResources(this.btnFind, "btnFind");
            this.btnFind.Name = "btnFind";
            this.btnFind.Click += new System.EventHandler(this.btnFind_Click);
            // 
            // btnClose
            // 
            this.btnClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            resources.ApplyResources(this.btnClose, "btnClose");
            this.btnClose.Name = "btnClose";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // mnuOptions
            // 
            this.mnuOptions.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.mnuOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.mnuOptions.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMatchWholeWord,
            this.mnuResetFilterCondition});
            resources.ApplyResources(this.mnuOptions, "mnuOptions");
            this.mnuOptions.Name = "mnuOptions";
            // 
            // mnuMatchWholeWord
            // 
            this.mnuMatchWholeWord.CheckOnClick = true;
            this.mnuMatchWholeWord.Name = "mnuMatchWholeWord";
            resources.ApplyResources(this.mnuMatchWholeWord, "mnuMatchWholeWord");
            // 
            // mnuResetFilterCondition
            // 
            this.mnuResetFilterCondition.CheckOnClick = true;
            this.mnuResetFilterCondition.Name = "mnuResetFilterCondition";
            resources.ApplyResources(this.mnuResetFilterCondition, "mnuResetFilterCondition");
            // 
            // FindToolbar
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolStripFind);
            this.Name = "FindToolbar";
            this.Load += new System.EventHandler(this.FindToolbar_Load);
            this.VisibleChanged += new System.EventHandler(this.FindToolbar_VisibleChanged);
            this.toolStripFind.ResumeLayout(false);
            this.toolStripFind.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
