using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace MiscUtils.FileSystem
{
    /// <summary>
    /// Picks a folder of another machine's file system (the database server's): a tree of its
    /// folders, read through IFileSystem as the nodes are opened.
    /// </summary>
    public class DBrowseForFolder : Form
    {
        private readonly IFileSystem m_fileSystem;
        private readonly TreeView m_tree = new TreeView();

        public DBrowseForFolder(IFileSystem fileSystem, string host)
        {
            m_fileSystem = fileSystem;
            Text = "Browse for folder on " + host;
            Width = 400;
            Height = 450;
            StartPosition = FormStartPosition.CenterParent;

            Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            m_tree.Dock = DockStyle.Fill;
            m_tree.BeforeExpand += (sender, e) => Fill(e.Node.Nodes, (string)e.Node.Tag);
            Controls.Add(m_tree);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;

            Fill(m_tree.Nodes, null);
        }

        /// <summary>
        /// The chosen folder; stays as it was set when the dialog is cancelled.
        /// </summary>
        public string SelectedPath { get; set; }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (DialogResult == DialogResult.OK && m_tree.SelectedNode != null)
                SelectedPath = (string)m_tree.SelectedNode.Tag;
            base.OnClosing(e);
        }

        // Each folder gets a placeholder child so that it can be opened; opening reads its folders.
        private void Fill(TreeNodeCollection nodes, string path)
        {
            nodes.Clear();
            foreach (string folder in m_fileSystem.GetSubFolders(path))
            {
                string name = Path.GetFileName(folder.TrimEnd('\\', '/'));
                TreeNode node = nodes.Add(name.Length > 0 ? name : folder);
                node.Tag = folder;
                node.Nodes.Add("");
            }
        }
    }
}
