/*
 * Fills a check-box tree from DbStructureInfo when the window handle is created, and keeps a list
 * of wanted log names that stands in for the node checks until then. Setting CheckedLogs or
 * CheckedLogsIds stores names, and ApplyChecks ticks each log node whose text matches one,
 * ignoring case. RefreshTree rebuilds the nodes and applies the stored names again. The loading
 * flag is raised around every fill or check done in code, so OnAfterCheck neither cascades nor
 * raises AfterCheck for those changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using selmcrmi.DbStructure;

namespace CommonUtils
{
    /// <summary>
    /// The event logs the database knows (DbStructureInfo: the Windows event logs, then the custom
    /// logs), one check box each under a node per kind. CheckedLogs are the names of the checked
    /// logs (setting it checks the logs of those names, in any case), CheckedLogsIds their ids.
    /// AfterLoading tells that the tree was filled, so that the logs to check can be set.
    /// </summary>
    public class LogsCheckTreeView : TreeView
    {
        /// <summary>
        /// The wanted names, not read back from the nodes; before the handle exists they are the
        /// only record of the checks, and they may include names that no node has.
        /// </summary>
        private List<string> checkedLogs = new List<string>();
        private bool loading;

        public LogsCheckTreeView()
        {
            CheckBoxes = true;
        }

        public event EventHandler AfterLoading;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<string> CheckedLogs
        {
            get
            {
                List<string> names = new List<string>();
                foreach (LogTableInfo log in CheckedInfos())
                    names.Add(log.LogName);
                // Without a handle, a copy of the stored names is returned, so a caller cannot
                // change them through the result.
                return IsHandleCreated ? names : new List<string>(checkedLogs);
            }
            set
            {
                // Copied so that later changes to the caller's list leave the checks alone; null
                // clears every check.
                checkedLogs = value != null ? new List<string>(value) : new List<string>();
                ApplyChecks();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public List<Guid> CheckedLogsIds
        {
            get
            {
                List<Guid> ids = new List<Guid>();
                foreach (LogTableInfo log in CheckedInfos())
                    ids.Add(log.Id);
                return ids;
            }
            set
            {
                // Unlike CheckedLogs, null here leaves the current checks as they are.
                if (value == null)
                    return;
                List<string> names = new List<string>();
                foreach (Guid id in value)
                    names.Add(DbStructureInfo.GetLogTableInfoById(id).LogName);
                CheckedLogs = names;
            }
        }

        /// <summary>
        /// Offers "Check all" and "Uncheck all" on a right click.
        /// </summary>
        public bool ShowContextMenu
        {
            get { return ContextMenuStrip != null; }
            set
            {
                if (!value)
                {
                    ContextMenuStrip = null;
                    return;
                }
                ContextMenuStrip = new ContextMenuStrip();
                ContextMenuStrip.Items.Add("Check all", null, delegate { SetAll(true); });
                ContextMenuStrip.Items.Add("Uncheck all", null, delegate { SetAll(false); });
            }
        }

        public bool ShowVirtualLogs { get; set; }

        public bool IsVirtualLogChecked { get; set; }

        /// <summary>
        /// Reads the logs again, keeping the checks.
        /// </summary>
        public void RefreshTree()
        {
            // Once the handle exists, the current checks are read from the nodes, so the rebuild
            // below keeps what the user ticked.
            if (IsHandleCreated)
                checkedLogs = CheckedLogs;
            loading = true;
            BeginUpdate();
            Nodes.Clear();
            AddLogs("Windows event logs", LogType.EventLog);
            AddLogs("Custom event logs", LogType.ltCustom);
            ExpandAll();
            EndUpdate();
            loading = false;
            ApplyChecks();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The first fill happens here, so AfterLoading handlers find the nodes in place and
            // can set the checks.
            RefreshTree();
            if (AfterLoading != null)
                AfterLoading(this, EventArgs.Empty);
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            // Changes made by ApplyChecks or by the cascade below stop here, so they never reach
            // base.OnAfterCheck.
            if (loading)
                return;
            // A kind's node checks or unchecks all its logs.
            if (e.Node.Tag == null)
            {
                // With loading raised, each child's check returns early, so AfterCheck handlers
                // get a single event for the kind's node rather than one per log.
                loading = true;
                foreach (TreeNode log in e.Node.Nodes)
                    log.Checked = e.Node.Checked;
                loading = false;
            }
            base.OnAfterCheck(e);
        }

        private void AddLogs(string caption, LogType type)
        {
            TreeNode kind = Nodes.Add(caption);
            List<LogTableInfo> logs = DbStructureInfo.GetLogTablesInfo(type);
            // Sorted by name, ignoring case; for example, "application" comes before "Security".
            logs.Sort((a, b) => string.Compare(a.LogName, b.LogName, StringComparison.OrdinalIgnoreCase));
            foreach (LogTableInfo log in logs)
                kind.Nodes.Add(new TreeNode(log.LogName) { Tag = log });
        }

        private void ApplyChecks()
        {
            loading = true;
            foreach (TreeNode kind in Nodes)
            {
                foreach (TreeNode log in kind.Nodes)
                    log.Checked = checkedLogs.Exists(name => string.Compare(name, log.Text, true) == 0);
            }
            loading = false;
        }

        private void SetAll(bool check)
        {
            // Checking a kind's node goes through OnAfterCheck's cascade, which ticks or clears
            // all of its logs.
            foreach (TreeNode kind in Nodes)
                kind.Checked = check;
        }

        private List<LogTableInfo> CheckedInfos()
        {
            List<LogTableInfo> infos = new List<LogTableInfo>();
            foreach (TreeNode kind in Nodes)
            {
                foreach (TreeNode log in kind.Nodes)
                {
                    if (log.Checked)
                        infos.Add((LogTableInfo)log.Tag);
                }
            }
            return infos;
        }
    }
}
