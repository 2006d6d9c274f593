namespace landetro.NSM.WinForms._MainPage
{
	partial class MonitoringTree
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
			components = new System.ComponentModel.Container();
			tree = new System.Windows.Forms.TreeView();
			contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
			newMonitorCheckToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			newFolderToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			toolStripMenuItem1 = new landetro.NSM.WinForms.Controls.BindableToolStripSeparator();
			disableAllChecksToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			enableAllChecksToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			afterNewToolStripSeparator = new landetro.NSM.WinForms.Controls.BindableToolStripSeparator();
			deleteToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			propertiesToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			addRootFolderToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			expandAllToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			collapseAllToolStripMenuItem = new landetro.NSM.WinForms.Controls.BindableToolStripMenuItem();
			imageList = new System.Windows.Forms.ImageList(components);
			contextMenuStrip.SuspendLayout();
			SuspendLayout();
			// 
			// tree
			// 
			tree.BorderStyle = System.Windows.Forms.BorderStyle.None;
			tree.FullRowSelect = true;
			tree.HideSelection = false;
			tree.Location = new System.Drawing.Point(36, 48);
			tree.Name = "tree";
			tree.ShowNodeToolTips = true;
			tree.Size = new System.Drawing.Size(165, 123);
			tree.TabIndex = 0;
			// 
			// contextMenuStrip
			// 
			contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { addRootFolderToolStripMenuItem, toolStripMenuItem2, newFolderToolStripMenuItem, newMonitorCheckToolStripMenuItem, toolStripMenuItem1, disableAllChecksToolStripMenuItem, enableAllChecksToolStripMenuItem, toolStripMenuItem3, expandAllToolStripMenuItem, collapseAllToolStripMenuItem, afterNewToolStripSeparator, deleteToolStripMenuItem, propertiesToolStripMenuItem });
			contextMenuStrip.Name = "contextMenuStrip1";
			contextMenuStrip.Size = new System.Drawing.Size(167, 248);
			// 
			// newMonitorCheckToolStripMenuItem
			// 
			newMonitorCheckToolStripMenuItem.Name = "newMonitorCheckToolStripMenuItem";
			newMonitorCheckToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			newMonitorCheckToolStripMenuItem.Text = "Monitor check";
			// 
			// newFolderToolStripMenuItem
			// 
			newFolderToolStripMenuItem.Name = "newFolderToolStripMenuItem";
			newFolderToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			newFolderToolStripMenuItem.Text = "Folder";
			// 
			// toolStripMenuItem1
			// 
			toolStripMenuItem1.Name = "toolStripMenuItem1";
			toolStripMenuItem1.Size = new System.Drawing.Size(163, 6);
			// 
			// disableAllChecksToolStripMenuItem
			// 
			disableAllChecksToolStripMenuItem.Name = "disableAllChecksToolStripMenuItem";
			disableAllChecksToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			disableAllChecksToolStripMenuItem.Text = "Disable all checks";
			// 
			// enableAllChecksToolStripMenuItem
			// 
			enableAllChecksToolStripMenuItem.Name = "enableAllChecksToolStripMenuItem";
			enableAllChecksToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			enableAllChecksToolStripMenuItem.Text = "Enable all checks";
			// 
			// afterNewToolStripSeparator
			// 
			afterNewToolStripSeparator.Name = "afterNewToolStripSeparator";
			afterNewToolStripSeparator.Size = new System.Drawing.Size(163, 6);
			// 
			// deleteToolStripMenuItem
			// 
			deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			deleteToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			deleteToolStripMenuItem.Text = "Delete";
			// 
			// propertiesToolStripMenuItem
			// 
			propertiesToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
			propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
			propertiesToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			propertiesToolStripMenuItem.Text = "Properties";
			// 
			// addRootFolderToolStripMenuItem
			// 
			addRootFolderToolStripMenuItem.Name = "addRootFolderToolStripMenuItem";
			addRootFolderToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			addRootFolderToolStripMenuItem.Text = "Add root folder";
			// 
			// toolStripMenuItem2
			// 
			toolStripMenuItem2.Name = "toolStripMenuItem2";
			toolStripMenuItem2.Size = new System.Drawing.Size(163, 6);
			// 
			// toolStripMenuItem3
			// 
			toolStripMenuItem3.Name = "toolStripMenuItem3";
			toolStripMenuItem3.Size = new System.Drawing.Size(163, 6);
			// 
			// expandAllToolStripMenuItem
			// 
			expandAllToolStripMenuItem.Name = "expandAllToolStripMenuItem";
			expandAllToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			expandAllToolStripMenuItem.Text = "Expand all";
			expandAllToolStripMenuItem.Click += new System.EventHandler(expandAllToolStripMenuItem_Click);
			// 
			// collapseAllToolStripMenuItem
			// 
			collapseAllToolStripMenuItem.Name = "collapseAllToolStripMenuItem";
			collapseAllToolStripMenuItem.Size = new System.Drawing.Size(166, 22);
			collapseAllToolStripMenuItem.Text = "Collapse all";
			collapseAllToolStripMenuItem.Click += new System.EventHandler(collapseAllToolStripMenuItem_Click);
			// 
			// imageList
			// 
			imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			imageList.ImageSize = new System.Drawing.Size(16, 16);
			imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// MonitoringTree
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(tree);
			Name = "MonitoringTree";
			Size = new System.Drawing.Size(324, 240);
			contextMenuStrip.ResumeLayout(false);
			ResumeLayout(false);
		}

		#endregion

		private System.Windows.Forms.TreeView tree;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private Controls.BindableToolStripMenuItem newMonitorCheckToolStripMenuItem;
		private Controls.BindableToolStripMenuItem newFolderToolStripMenuItem;
		private Controls.BindableToolStripMenuItem addRootFolderToolStripMenuItem;
		private Controls.BindableToolStripSeparator toolStripMenuItem1;
		private Controls.BindableToolStripMenuItem disableAllChecksToolStripMenuItem;
		private Controls.BindableToolStripMenuItem enableAllChecksToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private Controls.BindableToolStripMenuItem expandAllToolStripMenuItem;
		private Controls.BindableToolStripMenuItem collapseAllToolStripMenuItem;
		private Controls.BindableToolStripSeparator afterNewToolStripSeparator;
		private Controls.BindableToolStripMenuItem deleteToolStripMenuItem;
		private Controls.BindableToolStripMenuItem propertiesToolStripMenuItem;
		private System.Windows.Forms.ImageList imageList;
	}
}
