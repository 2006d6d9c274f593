/*
 * Handles events for a page that shows computers and database servers in groups under a navigation
 * tree, plus the list views, menus, guide panels and licensing actions around them. The virtual
 * list views build each row on demand from computersList and sqlServersList. Type-ahead search
 * stores the typed text in computerToFind or sqlServerToFind, which the predicate methods then
 * read. Property dialogs call the save handlers, which persist through crmiComputersManager or
 * SQLServerAuditSettingsMgr, update tree nodes or list rows, and write audit entries. The reset
 * scan and computer deletion run on background workers whose completed handlers restore the
 * navigation control and cursor and rebuild the lists, while cbGroupType's index (0 computers, 1
 * database servers) picks the list, tree, sort and create action that apply.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;

using CalvaTro;
using CalvaTro.UI;

using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.SQLServerAudit;
using selmcrmi.ServiceState;


using CommonUtils;
using System.Diagnostics;
using EventsManagerAudit;
using Computers.Properties;

namespace Computers
{
	public partial class ComputersPage : PageControl
	{
		/*Methods*/
		#region Methods

		#region Computers List
		private void lvComputers_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// The drag payload is a List<Guid> of computer Ids, read from computersList by
			// selected index, so the virtual rows must stay in the same order as computersList for
			// the Ids to match what the user picked.
			List<Guid> computerIds = new List<Guid>();
			foreach (int i in lvComputers.SelectedIndices)
			{
				computerIds.Add(computersList[i].Id);
			}
			// DoDragDrop returns only when the drag ends; the drop target must accept a List<Guid>
			// and the Move effect.
			lvComputers.DoDragDrop(computerIds, DragDropEffects.Move);
		}


		/// <summary>
		/// Runs when the user types while the virtual list has focus; the list cannot search its
		/// own items in virtual mode, so the index is supplied here.
		/// </summary>
		private void lvComputers_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
		{
			if (e.IsTextSearch)
			{
				// The typed text goes into a field because Predicate<ComputerInfo> takes only the
				// item; FindComputer compares each computer against computerToFind.
				computerToFind = e.Text;
				// Searches from StartIndex to the end first, then wraps to the start if nothing
				// matched. Example: typing "web" with StartIndex 10 and the only match at row 3
				// gives -1 on the first search and 3 on the second.
				e.Index = computersList.FindIndex(e.StartIndex, new Predicate<ComputerInfo>(FindComputer));
				if (e.Index == -1)
					e.Index = computersList.FindIndex(new Predicate<ComputerInfo>(FindComputer));
			}
		}

		#endregion

		#region Database Servers List

		/// <summary>
		/// Any selection change re-evaluates which action links are enabled for the current
		/// selection.
		/// </summary>
		private void lvDatabaseServers_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateActionsList();
		}

		/// <summary>
		/// Builds each database server row on demand from sqlServersList; the subitems must be
		/// added in column order: state, authentication, settings source, databases, minimum audit.
		/// </summary>
		private void lvDatabaseServers_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
		{
			// A blank item is assigned before anything else so the list still gets a non-null item
			// when the index is out of range or an exception is caught; virtual mode rejects a
			// null item.
			e.Item = new ListViewItem();
			try
			{
				if (e.ItemIndex >= 0 && e.ItemIndex < sqlServersList.Count)
				{
					SQLServerInfo server = sqlServersList[e.ItemIndex];
					// The parent group, found by server name, decides whether the row is treated
					// as SQL Server or as the other server type, which changes the icon, the auth
					// label and the last columns.
					SQLGroupInfo group = sqlServerSettings.LookupGroupByServerName(server.Name);

					e.Item.Text = server.Name;
					//Server Icon
					if (group != null)
					{
						// Within each icon pair the enabled server uses the first index and the
						// disabled server the second, e.g. an enabled SQL Server gets 8 and a
						// disabled one gets 9.
						if (group.SqlServerType == (int)SqlServerType.SqlServer)
						{
							e.Item.ImageIndex = server.Enabled ? 8 : 9;
						}
						else
						{
							e.Item.ImageIndex = server.Enabled ? 11 : 12;
						}
					}
					else
					{
						if (group.SqlServerType == (int)SqlServerType.SqlServer)
						{
							e.Item.ImageIndex = server.Enabled ? 8 : 9;
						}
						else
						{
							e.Item.ImageIndex = server.Enabled ? 11 : 12;
						}
					}

					//Server State
					if (server.Enabled)
						e.Item.SubItems.Add(Properties.Resources.Enabled);
					else
						e.Item.SubItems.Add(Properties.Resources.Disabled);

					//Server Authentication
					if (server.InheritCredentials)
						e.Item.SubItems.Add(Properties.Resources.InheritedFromParentGroup);
					else
					{
						// With its own credentials, SQL authentication is labelled by the group's
						// server type, otherwise Windows authentication is shown.
						if (server.SQLServerAuth)
						{
							if (group.SqlServerType == (int)SqlServerType.SqlServer)
								e.Item.SubItems.Add(Properties.Resources.SQLServerAuth);
							else
								e.Item.SubItems.Add(Properties.Resources.OracleServerAuth);
						}
						else
							e.Item.SubItems.Add(Properties.Resources.WinAuth);
					}

					//Source of the SQl Server settings
					if (group.SqlServerType == (int)SqlServerType.SqlServer)
					{
						// Settings source and database names only apply to SQL Server groups;
						// other types show "N/A" in those two columns.
						if (server.InheritSettings)
							e.Item.SubItems.Add(Properties.Resources.InheritedFromParentGroup);
						else
							e.Item.SubItems.Add(Properties.Resources.SpecifiedServer);
					}
					else
						e.Item.SubItems.Add("N/A");

					//Databases
					if (group.SqlServerType == (int)SqlServerType.SqlServer)
						e.Item.SubItems.Add(GetSQLServerDatabaseNames(server));
					else
						e.Item.SubItems.Add("N/A");

					//Minimum Audit
					e.Item.SubItems.Add(GetSQLServerColumnText(server));
				}
			}
			catch (Exception ex)
			{
				// Errors are only logged, so the row keeps the text and subitems added before the
				// failure.
				LANDETROLog.LogError(ex.Message, null);
			}
		}

		/// <summary>
		/// The database server list reuses the computer action handlers, passing the list as sender
		/// and null event args.
		/// </summary>
		private void lvDatabaseServers_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			//Delete
			if (e.KeyCode == Keys.Delete)
			{
				actionDeleteComputer_LinkClicked(sender, null);
			}
			else if (e.KeyCode == Keys.Enter)
			{
				actionEditComputer_LinkClicked(sender, null);
			}
			else if (e.KeyCode == Keys.A && e.Control)
			{
				// Ctrl+A selects every virtual row one index at a time, from 0 up to
				// VirtualListSize - 1.
				for (int i = 0; i < lvDatabaseServers.VirtualListSize; i++)
					lvDatabaseServers.SelectedIndices.Add(i);
			}
		}

		/// <summary>
		/// Leaving the list also refreshes the action links, since the selection no longer drives
		/// them once focus has moved.
		/// </summary>
		private void lvDatabaseServers_Leave(object sender, System.EventArgs e)
		{
			UpdateActionsList();
		}

		private void lvDatabaseServers_DoubleClick(object sender, EventArgs e)
		{
			// Double-click follows the same rule as the edit link, so it does nothing while that
			// link is disabled.
			if (actionEditComputer.Enabled)
			{
				actionEditComputer_LinkClicked(sender, null);
			}
		}

		private void lvDatabaseServers_ItemDrag(object sender, ItemDragEventArgs e)
		{
			// Unlike the computer drag, this payload is a List<int> of row indices, so the
			// receiver has to resolve them against sqlServersList before that list changes.
			List<int> list = new List<int>();
			foreach (int i in lvDatabaseServers.SelectedIndices)
			{
				list.Add(i);
			}

			lvDatabaseServers.DoDragDrop(list, DragDropEffects.Move);
		}


		/// <summary>
		/// Same wrap-around search as the computer list: from StartIndex first, then from 0, with
		/// FindSQLServer reading sqlServerToFind.
		/// </summary>
		private void lvDatabaseServers_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
		{
			if (e.IsTextSearch)
			{
				sqlServerToFind = e.Text;
				e.Index = sqlServersList.FindIndex(e.StartIndex, new Predicate<SQLServerInfo>(FindSQLServer));
				if (e.Index == -1)
					e.Index = sqlServersList.FindIndex(new Predicate<SQLServerInfo>(FindSQLServer));
			}
		}

		#endregion

		#region Save Group data
		/// <summary>
		/// Called by the group property dialog on save; isNewGroup decides between updating the
		/// stored group and its tree node, or adding a group and a new node.
		/// </summary>
		private void dlgGroupProperties_OnSaveData(bool isNewGroup, CommonUtils.PropertyPage.PropertyPageBase sender)
		{
			LANDETROLog.LogInfo("Saving computer group data...", null);

			// The dialog's data object is cast with "as", so it is null when the dialog holds a
			// different type.
			ComputerGroupInfo group = sender.DataObject as ComputerGroupInfo;
			TreeNode newNode;

			if (!isNewGroup)
			{
				//Get and store current selected node
				TreeNode node = FindGroupNode(group);

				// update event sources group
				crmiComputersManager.UpdateGroup(group);

				// When FindGroupNode finds no node, the currently selected tree node is used
				// instead.
				if (node == null)
					node = navGroups.SelectedNode;

				node.Text = group.Name;
				node.Tag = group;
				// Any nonzero DomainSyncFlags gives the domain-sync icon whatever the Enabled
				// state; otherwise the icon shows enabled or disabled.
				if (group.DomainSyncFlags != 0)
					node.ImageIndex = (int)PageImages.ImageComputersGroupXDomain;
				else
					node.ImageIndex = group.Enabled ? (int)PageImages.ComputersGroupEnabled : (int)PageImages.ComputersGroupDisabled;
				// The selected image is set to the same index so the icon does not change when the
				// node is selected.
				node.SelectedImageIndex = node.ImageIndex;

				UpdateDescription(group.Description);
				UpdateGroupName(node);
				//Write Event
				EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditUpdateComputerGroup, group.Name);
				// Each save is audited three ways: a formatted info entry, a database entry with
				// the Update event type, and an operation log entry.
				EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Update,
				string.Format(Properties.Resources.AuditUpdateComputerGroup, group.Name));
				EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Event source group created", group.Name);
			}
			else
			{
				// After AddGroup the group is reloaded by name, and that stored copy replaces the
				// dialog's object, so later saves from the same dialog act on the stored group;
				// this relies on the name finding the group just added.
				crmiComputersManager.AddGroup(group);
				group = crmiComputersManager.GetGroupByName(group.Name);
				sender.DataObject = group;

				// New computer groups are always added under the first root node and then
				// selected.
				newNode = AddComputerGroupToTree(group, navGroups.Nodes[0]);
				navGroups.SelectedNode = newNode;

				// The tree is resized within its minimum and maximum so the new node's text fits.
				navGroups.AutoResize(GetTreeMinSize(), GetTreeMaxSize());
				//Write Event
				EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditAddComputerGroup, group.Name);
				EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Add,
				string.Format(Properties.Resources.AuditAddComputerGroup, group.Name));
				EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Event source group edit properties", group.Name);
			}

			LANDETROLog.LogInfo("Saving done.", null);
		}

		/// <summary>
		/// Called by the database group dialog on save; a group is persisted by saving the whole
		/// sqlServerSettings object it belongs to.
		/// </summary>
		private void dlgDatabaseServerGroupProperties_OnSaveData(bool isNewGroup, CommonUtils.PropertyPage.PropertyPageBase sender)
		{
			LANDETROLog.LogInfo("Saving database server group data...", null);

			SQLGroupInfo group = sender.DataObject as SQLGroupInfo;
			TreeNode newNode;

			if (!isNewGroup)
			{
				//Get and store current selected node
				TreeNode node = FindGroupNode(group);

				// update database server group
				SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);

				// By this point the settings have been saved; only the node's text, icon and tag
				// are refreshed from the edited group.
				node.Text = group.Name;
				// The icon pair is chosen by server type, then by Enabled.
				if (group.SqlServerType == (int)SqlServerType.SqlServer)
					node.ImageIndex = group.Enabled ? (int)PageImages.MsSqlGroupEnabled : (int)PageImages.MsSqlGroupDisabled;
				else
					node.ImageIndex = group.Enabled ? (int)PageImages.OracleGroupEnabled : (int)PageImages.OracleGroupDisabled;

				node.SelectedImageIndex = node.ImageIndex;
				node.Tag = group;

				UpdateDescription(group.Description);
				UpdateGroupName(node);
				//Write Event
				EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditUpdateDbServerGroup, group.Name);
				EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Update,
				string.Format(Properties.Resources.AuditUpdateDbServerGroup, group.Name));
				EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Database group created", group.Name);
			}
			else
			{
				// A new group is appended to sqlServerSettings.Groups before the whole settings
				// object is saved, so the save includes it.
				sqlServerSettings.Groups.Add(group);
				SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
				sender.DataObject = group;

				newNode = null;
				// SQL Server groups go under root node 0 and all other types under root node 1.
				if (group.SqlServerType == (int)SqlServerType.SqlServer)
					newNode = AddDatabaseServerGroupToTree(group, navGroups.Nodes[0]);
				else
					newNode = AddDatabaseServerGroupToTree(group, navGroups.Nodes[1]);
				navGroups.SelectedNode = newNode;

				navGroups.AutoResize(GetTreeMinSize(), GetTreeMaxSize());
				//Write Event
				EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditAddDbServerGroup, group.Name);
				EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Add,
				string.Format(Properties.Resources.AuditAddDbServerGroup, group.Name));
				EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Database group edit properties", group.Name);
			}

			LANDETROLog.LogInfo("Saving done.", null);
		}
		#endregion

		#region Save Computers or Databases Servers
		private void dlgComputerProperties_OnSaveData(bool isNew, CommonUtils.PropertyPage.PropertyPageBase sender)
		{
			LANDETROLog.LogInfo("Saving computer '{0}' properties", (sender.DataObject as ComputerInfo).Name);

			try
			{
				ComputerInfo computer = sender.DataObject as ComputerInfo;
				// The edited computer is persisted first; the virtual list is then repainted so
				// its rows are retrieved again with the new data.
				crmiComputersManager.UpdateComputer(computer);
				//Remake Items
				lvComputers.Refresh();
				//Write Event
				EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditUpdateComputer, computer.Name);
				EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Update,
				string.Format(Properties.Resources.AuditUpdateComputer, computer.Name));
				EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Edit computer properties", computer.Name);
			}
			catch (Exception ex)
			{
				// On failure only an error is logged; no audit entry is written, because the audit
				// calls follow the update inside the try.
				LANDETROLog.LogError("Failed to update computer data " + ex.Message, null);
			}
		}

		private void dlgSQLServerProperties_OnSaveData(bool isNew, CommonUtils.PropertyPage.PropertyPageBase sender)
		{
			LANDETROLog.LogInfo("Saving SQL Server '{0}' properties", (sender.DataObject as SQLServerInfo).Name);

			try
			{
				SQLServerInfo server = sender.DataObject as SQLServerInfo;
				// The server object itself is not passed; only sqlServerSettings is saved, so the
				// dialog's edits persist only if its server object belongs to that settings
				// object.
				SQLServerAuditSettingsMgr.SaveSettings(sqlServerSettings);
				//Remake Items
				lvDatabaseServers.Refresh();
				//Write Event
				EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditUpdateSqlServer, server.Name);
				EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Update,
				string.Format(Properties.Resources.AuditUpdateSqlServer, server.Name));
			}
			catch (Exception ex)
			{
				LANDETROLog.LogError("Failed to update SQL Server data " + ex.Message, null);
			}

		}
		#endregion

		/// <summary>
		/// Runs on the worker thread with the group passed to RunWorkerAsync; the true flag asks
		/// ScanNow for the reset variant.
		/// </summary>
		private void backgroundWorkerResetScan_DoWork(object sender, DoWorkEventArgs e)
		{
			ScanNow(e.Argument as ComputerGroupInfo, true);
		}


		/// <summary>
		/// Runs back on the UI thread and undoes the disabled navigation and wait cursor set by
		/// menuGroupResetAndScan_Click.
		/// </summary>
		private void backgroundWorkerResetScan_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			LANDETROLog.LogInfo("The reset worker thread completed.", null);
			navigationControl.Enabled = true;
			this.UseWaitCursor = false;
		}

		private void backgroundWorkerDeleteComputers_DoWork(object sender, DoWorkEventArgs e)
		{
			try
			{
				// Names are gathered as each computer is deleted so the completed handler can
				// audit them through e.Result.
				string compNames = "";
				List<ComputerInfo> deletedComputerList = e.Argument as List<ComputerInfo>;
				for (int i = 0; i < deletedComputerList.Count; i++)
				{
					crmiComputersManager.DeleteComputer(deletedComputerList[i].Id);
					// Progress is reported after each deletion as i * 100 / Count, using integer
					// division. Example: 4 computers report 0, 25, 50 and 75. The worker needs
					// WorkerReportsProgress enabled for this call to be allowed.
					backgroundWorkerDeleteComputers.ReportProgress(i * 100 / deletedComputerList.Count);
					compNames = compNames + ", " + deletedComputerList[i].Name;
				}
				// The string is built as ", a, b"; trimming commas removes the leading one and
				// leaves " a, b".
				e.Result = compNames.Trim(",".ToCharArray());
			}
			catch (Exception ex)
			{
				// On an exception e.Result is never set, so the completed handler receives a null
				// result.
				LANDETROLog.LogError(ex.Message, null);
			}
		}

		/// <summary>
		/// Runs on the UI thread after deletion, tells other parts that the computer list changed,
		/// and re-enables the page.
		/// </summary>
		private void backgroundWorkerDeleteComputers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			try
			{
				// notify all that the list of computers has changed
				NotifyComputerListChange();

				navigationControl.Enabled = true;
				this.UseWaitCursor = false;
				// With a group node selected, only that group's list is rebuilt; with the main
				// node selected, the whole tree and the all-computers list are rebuilt.
				if (!isMainNodeSelected)
				{
					BuildComputersList(navGroups.SelectedNode.Tag as ComputerGroupInfo);
					lvComputers.ResumeLayout();
				}
				else
				{
					BuildComputerGroupsTree();
					BuildAllComputersList();
					lvAllComputers.ResumeLayout();
				}
				UpdateActionsList();
				LANDETROLog.LogInfo("Deleting done.", null);
				// The joined names from DoWork fill the audit message.
				EventsManagerAudit.Audit.LogInfo(Properties.Resources.AuditDeleteComputer, e.Result as string);
				EventsManagerAudit.Audit.LogInfoDB((int)EventsManagerAudit.EventType.Delete,
				string.Format(Properties.Resources.AuditDeleteComputer, e.Result as string));
				// The operation log entry puts the group name first and swaps the commas in the
				// name list for semicolons.
				EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Event sources deleted",
				(navGroups.SelectedNode.Tag as ComputerGroupInfo).Name +
				":" + e.Result.ToString().Replace(",", ";"));
			}
			catch (Exception ex)
			{
				LANDETROLog.LogError(ex.Message, null);
				lvComputers.ResumeLayout();
			}
		}

		/// <summary>
		/// Runs on the UI thread, so the status bar can be updated directly.
		/// </summary>
		private void backgroundWorkerDeleteComputers_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			Framework.SetStatusBar(Properties.Resources.PleaseWait, e.ProgressPercentage, false);
		}

		/// <summary>
		/// Replaces the shared sqlServerSettings field from the worker thread, so UI code reading
		/// it must wait for the worker to complete.
		/// </summary>
		private void backgroundWorkerLoadSQLSettings_DoWork(object sender, DoWorkEventArgs e)
		{
			sqlServerSettings = SQLServerAuditSettingsMgr.LoadSettings();
		}

		#region Sort computer groups
		/// <summary>
		/// Starts in-place renaming; navGroups_BeforeLabelEdit cancels the edit for the main nodes.
		/// </summary>
		private void menuGroupRename_Click(object sender, EventArgs e)
		{
			if (navGroups.SelectedNode != null)
			{
				navGroups.SelectedNode.BeginEdit();
			}
		}

		#endregion

		#region Scanning
		private void menuGroupScanNow_Click(object sender, EventArgs e)
		{
			if (navGroups.SelectedNode != null)
			{
				// Runs the scan directly on the UI thread with the reset flag off, unlike Reset
				// and Scan, which uses a worker.
				ScanNow(navGroups.SelectedNode.Tag as ComputerGroupInfo, false);
			}
		}

		private void menuGroupResetAndScan_Click(object sender, EventArgs e)
		{
			if (navGroups.SelectedNode != null)
			{
				// The group is read on the UI thread and passed as the worker's argument, because
				// DoWork must not touch controls.
				ComputerGroupInfo groupInfo = navGroups.SelectedNode.Tag as ComputerGroupInfo;
				// Navigation stays disabled until backgroundWorkerResetScan_RunWorkerCompleted
				// turns it back on.
				navigationControl.Enabled = false;
				this.UseWaitCursor = true;

				backgroundWorkerResetScan.RunWorkerAsync(groupInfo);
			}
		}

		private void menuComputerScanNow_Click(object sender, EventArgs e)
		{
			ScanNowComputers();
		}

		private void menuComputerResetAndScan_Click(object sender, EventArgs e)
		{
			ResetAndScanNowComputers();
		}


		#endregion

		#region Sorting
		private void sortByNameToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Toggles the check state, saves it as the string "1" or "0", then re-sorts the tree
			// for the current group type.
			sortByNameToolStripMenuItem.Checked = !sortByNameToolStripMenuItem.Checked;
			//Store the change
			if (sortByNameToolStripMenuItem.Checked)
				NSESMSettings.NSAdvancedSettings.NSComputers.O_Computers.SortGroup = "1";
			else
				NSESMSettings.NSAdvancedSettings.NSComputers.O_Computers.SortGroup = "0";
			// Index 0 sorts computer groups and 1 sorts database server groups; any other index
			// changes only the stored setting.
			switch (cbGroupType.SelectedIndex)
			{
				case 0:	//Computers
					SortComputerGroups();
					break;
				case 1:	//Database Servers
					SortDatabaseServerGroups();
					break;
				default:
					break;
			}
		}
		#endregion

		#region CB Combo
		/// <summary>
		/// Owner-draws each combo entry with its icon; indices other than 0 and 1 fall back to
		/// image 0.
		/// </summary>
		private void cbGroupType_DrawItem(object sender, DrawItemEventArgs e)
		{
			e.DrawBackground();
			e.DrawFocusRectangle();

			int imgIndex = 0;

			if (e.Index == 0)
			{
				imgIndex = (int)IconIndexes.ComputerGeneric;
			}
			else if (e.Index == 1)
			{
				imgIndex = (int)IconIndexes.DatabaseServerGeneric;
			}

			//Draw Image
			if (imageList.Images.Count > imgIndex)
			{
				// The text starts one pixel after the icon's width; with 16-pixel images it begins
				// at Left + 17.
				e.Graphics.DrawImage(imageList.Images[imgIndex], e.Bounds.Left, e.Bounds.Top);
				e.Graphics.DrawString(cbGroupType.Items[e.Index].ToString(),
					cbGroupType.Font, new SolidBrush(e.ForeColor),
					new RectangleF(e.Bounds.Left + imageList.ImageSize.Width + 1,
					e.Bounds.Top + 1,
					e.Bounds.Width,
					e.Bounds.Height));
			}
			else
			{
				// When the image list lacks the index, only the text is drawn, using the window
				// text colour.
				e.Graphics.DrawString(cbGroupType.Items[e.Index].ToString(), cbGroupType.Font,
				System.Drawing.SystemBrushes.WindowText, e.Bounds);
			}
		}

		private void cbGroupType_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateIcon();
			Framework.SetStatusBar("", -1, false);
			// cbSelection is set before the tree reload below so code run during the reload can
			// tell the change came from the combo.
			this.cbSelection = true;
			// The four cases combine the group type with whether that type's main node is
			// selected, and show the matching list view.
			if (cbGroupType.SelectedIndex == 0 && !isMainNodeSelected)
			{
				pageHeader.Title = Resources.ComputersGroups;
				lvComputers.Visible = true;
				lvDatabaseServers.Visible = false;
				lvAllSqlServers.Visible = false;
			}
			else if (cbGroupType.SelectedIndex == 0 && isMainNodeSelected)
			{
				pageHeader.Title = Resources.ComputersGroups;
				lvAllComputers.Visible = true;
				lvComputers.Visible = false;
				lvDatabaseServers.Visible = false;
				lvAllSqlServers.Visible = false;
			}
			else if (cbGroupType.SelectedIndex == 1 && !isMainNodeSqlSelected)
			{
				pageHeader.Title = Resources.DatabaseServersGroups;
				lvComputers.Visible = false;
				lvAllComputers.Visible = false;
				lvAllSqlServers.Visible = false;
				lvDatabaseServers.Visible = true;
			}
			else if (cbGroupType.SelectedIndex == 1 && isMainNodeSqlSelected)
			{
				pageHeader.Title = Resources.DatabaseServersGroups;
				lvComputers.Visible = false;
				lvAllComputers.Visible = false;
				lvDatabaseServers.Visible = false;
				lvAllSqlServers.Visible = true;
			}
			LoadGroupsTree();
			UpdateLeftView();

			// With no tree nodes there is nothing to select, so the right view is reset with null.
			if (navGroups.Nodes.Count == 0)
			{
				UpdateRightView(null);
			}
		}

		#endregion

		#region QSD
		private void menuCreateGroup_Click(object sender, EventArgs e)
		{
			// Creates a group of the type selected in the combo; other indices do nothing.
			switch (cbGroupType.SelectedIndex)
			{
				case 0:		//Computers
					AddNewComputerGroup();
					break;
				case 1:		//Database Servers
					AddNewDatabaseServerGroup();
					break;
				default:
					break;
			}
		}

		private void qsdMinimizedButton1_buttonClick(object sender, EventArgs e)
		{
			ShowInitializationDialog();
		}

		private void quickGuide_closeControl(object sender, EventArgs e)
		{
			// Hiding the guide panel and sending it back lets the list views show again.
			panelGuide.Visible = false;
			panelGuide.SendToBack();
		}
		#endregion

		#region Quick guide

		private void actQuickGuide_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			// show quick guide for sources
			quickGuide.Description = Properties.Resources.QGuideConfigSourcesDescription;
			quickGuide.Title = Properties.Resources.QGuideConfigSourcesTitle;
			// The guide navigates only when the path is non-empty and the file exists; otherwise
			// it keeps its previous page.
			if (qGuideConfigSourcesPath != "" && System.IO.File.Exists(qGuideConfigSourcesPath))
				quickGuide.NavigateTo = qGuideConfigSourcesPath;
			// Both selections are cleared so no item stays selected while the guide is shown.
			lvComputers.SelectedIndices.Clear();
			lvDatabaseServers.SelectedIndices.Clear();
			panelGuide.Visible = true;
			panelGuide.BringToFront();
			//Write Event
			EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Event source quick guide opened", "");
		}
		#endregion

		#region Lock Main Nodes

		private void navGroups_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
		{
			// The main node of each type cannot be renamed; either check alone cancels the edit.
			if (cbGroupType.SelectedIndex == 0 && isMainNodeSelected)
				e.CancelEdit = true;
			if (cbGroupType.SelectedIndex == 1 && isMainNodeSqlSelected)
				e.CancelEdit = true;
		}		
		#endregion

		#region Help
		private void qsdMinimizedButton1_helpClick(object sender, System.EventArgs e)
		{
			try
			{
				// Any error while opening help is swallowed.
				LaunchHelp(helpTopicGeneral);
			}
			catch
			{
				//Do nothing
			}
		}
		#endregion

		#region headerPanel
		private void headerPanelBorder_ShowQLConsoleClick(object sender, System.EventArgs e)
		{
			ShowInitializationDialog();
		}

		private void headerPanelBorder_ShowHelpClick(object sender, System.EventArgs e)
		{
			try
			{
				LaunchHelp(helpTopicGeneral);
			}
			catch
			{
				//Do nothing
			}
		}

		private void actionQuickLaunch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			headerPanelBorder_ShowQLConsoleClick(sender, new EventArgs());
		}

		private void actionLinkFAQ_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// A null faqLink means the help topics are not loaded yet; an empty link after loading
			// means there is no FAQ, and nothing opens.
			if (this.faqLink == null)
				LoadHelpTopics();
			if (!string.IsNullOrEmpty(faqLink))
				System.Diagnostics.Process.Start(faqLink);
		}
		#endregion

		#region Inherit Licence
		private void menuComputerInheritLicensingType_Click(object sender, EventArgs e)
		{
			ChangeSelectedComputersLicenseType();
		}

		/// <summary>
		/// Switches the selected computers to inherit the license type from their group, after
		/// checking the new server or workstation totals against the license limits.
		/// </summary>
		private void ChangeSelectedComputersLicenseType()
		{
			int initServerType = 0;
			int selServersCount = 0; //Selected Servers Count
			foreach (int i in lvComputers.SelectedIndices)
			{
				// Each computer is reloaded from the manager before it is checked, so the decision
				// uses stored values rather than the list's cached copy.
				computersList[i] = crmiComputersManager.GetComputerById(computersList[i].Id);
				// Only the remainder modulo 0x10000 is compared. Example: 0x20003 % 0x10000 = 3.
				initServerType = computersList[i].MachineFunctionalType % 0x10000;
				// A server-type machine that inherits, or a computer that neither inherits nor is
				// a server, is pinned explicitly as a server and saved.
				if ((initServerType == (int)ComputerTypes.IsServer && computersList[i].InheritIsServer)
					|| (!computersList[i].InheritIsServer && !computersList[i].IsServer))
				{
					computersList[i].InheritIsServer = false;
					computersList[i].IsServer = true;
					crmiComputersManager.UpdateComputer(computersList[i]);
				}
				// selServersCount counts selected computers whose functional type is the server
				// type; it is subtracted from the projected totals below.
				if (initServerType == (int)ComputerTypes.IsServer)
					selServersCount++;
			}

			// Get group info
			ComputerGroupInfo group = this.navGroups.SelectedNode.Tag as ComputerGroupInfo;

			if (crmiComputersManager == null)
				crmiComputersManager = new ComputersManager();

			// count is the number of selected computers whose explicit setting differs from the
			// group's, i.e. those whose license type would change.
			int count = 0;
			foreach (int i in lvComputers.SelectedIndices)
			{
				computersList[i] = crmiComputersManager.GetComputerById(computersList[i].Id);
				if (!computersList[i].InheritIsServer && computersList[i].IsServer != group.IsServer)
				{
					count++;
				}
			}

			Licensing lic = new Licensing();
			General.LicenseValidator validator = new General.LicenseValidator(lic.LicenseKey);
			if (group.IsServer)
			{
				// Projected servers = ServersCount + count - selServersCount. Example: 8 + 3 - 1 =
				// 10 against 9 allowed stops here, and the message reports 8 + 3 - 9 = 2.
				if (ComputerTypes.ServersCount + count - selServersCount > validator.ServersAllowed)
				{
					MsgBox.Show(String.Format(Resources.LicenseGroupSvrExceed, (ComputerTypes.ServersCount + count - validator.ServersAllowed).ToString()), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				// Machines whose functional type is the server type keep their explicit setting;
				// all others are switched to inherit.
				foreach (int i in lvComputers.SelectedIndices)
				{
					computersList[i] = crmiComputersManager.GetComputerById(computersList[i].Id);
					initServerType = computersList[i].MachineFunctionalType % 0x10000;
					if (initServerType != (int)ComputerTypes.IsServer)
					{
						computersList[i].InheritIsServer = true;
						crmiComputersManager.UpdateComputer(computersList[i]);
					}
				}
				lvComputers.Refresh();
			}
			else
			{
				// count2 counts computers that stay explicit because they have SQL Server
				// settings, so the user can be told how many were skipped.
				int count2 = 0;
				if (ComputerTypes.WorkstationsCount + count - selServersCount > validator.WorkstationsAllowed)
				{
					MsgBox.Show(String.Format(Resources.LicenseWksExceedMsg, (ComputerTypes.WorkstationsCount + count - validator.WorkstationsAllowed).ToString()), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
					return;
				}
				foreach (int i in lvComputers.SelectedIndices)
				{
					computersList[i] = crmiComputersManager.GetComputerById(computersList[i].Id);
					// Only computers that do not already inherit are considered; those with SQL
					// Server settings are skipped and counted.
					if (!computersList[i].InheritIsServer)
					{
						if (HasSqlServerSettings(computersList[i]))
						{
							count2++;
							continue;
						}
						initServerType = computersList[i].MachineFunctionalType % 0x10000;
						if (initServerType != (int)ComputerTypes.IsServer)
						{
							computersList[i].InheritIsServer = true;
							crmiComputersManager.UpdateComputer(computersList[i]);
						}
					}
				}
				lvComputers.Refresh();

				if (count2 > 0)
					MsgBox.Show(String.Format(Resources.LicenseWizardSql, count2.ToString()), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
		}
		#endregion
		/// <summary>
		/// Polls for changes to synchronized groups and rebuilds the selected group's list when the
		/// global change time moves past the last one seen.
		/// </summary>
		private void timerRefreshComputers_Tick(object sender, EventArgs e)
		{
			if (navGroups.SelectedNode != null &&
				navGroups.SelectedNode.Tag != null &&
				navGroups.SelectedNode.Tag is ComputerGroupInfo)
			{
				ComputerGroupInfo group = navGroups.SelectedNode.Tag as ComputerGroupInfo;
				// Only groups with a sync type other than None are refreshed, and only when
				// ConfigMgr reports a change newer than m_lastChange.
				if (group.SyncType != (int)EventSourcesSyncType.None &&
					m_lastChange < ConfigMgr.LastEventSourcesChange)
				{
					NotifyComputerListChange();
					BuildComputersList(group);
					// The change time is stored after the rebuild so the same change is not
					// processed again on the next tick.
					m_lastChange = ConfigMgr.LastEventSourcesChange;
				}
			}
		}

		#region NETWORK SEARCH

		private void actionLinkNetworkSearch_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			DlgNewNetworkScan.CrmiComputers = crmiComputersManager;
			// The dialog is editable only when both of the two lowest bits of the rights value are
			// set: 3 or 7 pass, 1 or 2 make it read-only, and then the dialog is not shown at all.
			DlgNewNetworkScan.IsReadOnly = !(((int)userRights.GetRightPolicy("EventSources.Computers") & 3) == 3);
			if (!DlgNewNetworkScan.IsReadOnly && DlgNewNetworkScan.ShowDialog() == DialogResult.OK)
			{
				crmiComputersManager.GetGroup(DlgNewNetworkScan.GroupId);
				LANDETROLog.LogInfo("Flushing settings...", null);
				// Settings are flushed before the reset file is written and the tree is rebuilt,
				// so both see the scan's saved results.
				ConfigMgr.FlushSettings();
				LANDETROLog.LogInfo("Settings flushed.", null);

				// The reset file is written only when the scan returned at least one computer.
				if (DlgNewNetworkScan.ComputersIds.Count > 0)
				{
					// Writing the reset file is tried once on the UI thread; a failure is logged.
					if (WriteResetFile(DlgNewNetworkScan.ComputersIds, true) != true)
					{
						LANDETROLog.LogError("Failed to write the reset file.", null);
					}
				}
				
				BuildComputerGroupsTree();
				BuildAllComputersList();

				// notify all that the list of computers has changed
				NotifyComputerListChange();

				if (pluginSelected)
				{
					// After the rebuild, the first root node is selected when a plugin is
					// selected.
					navGroups.SelectedNode = navGroups.Nodes[0];
				}
				
				// The sync event is set on a separate thread so the UI thread is not blocked; it
				// is a foreground thread by default, so it keeps the process alive until it ends.
				Thread syncThread = new Thread(SetSyncronizationEvtThread);
				syncThread.Start();
			}
		}
		#endregion

		private void navGroups_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
		}

		private void backgroundWorkerSyncComputers_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
		}

		private void actionLinkPostInstall_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// Clears both selections and brings the guide panel to the front before loading the
			// post-install guide text.
			lvComputers.SelectedIndices.Clear();
			lvDatabaseServers.SelectedIndices.Clear();
			panelGuide.Visible = true;
			panelGuide.BringToFront();
			//Write Event
			EventsManagerAudit.AuditOperation.LogInfo("Computer Page : Post installation quick guide opened", "");

			// show quick guide for sources
			quickGuide.Description = Resources.QGuidePostInstallDescription;
			quickGuide.Title = Resources.QGuidePostInstallTitle;

			// As with the sources guide, navigation happens only for a non-empty path to an
			// existing file.
			if (qGuidePostInstallPath != "" && System.IO.File.Exists(qGuidePostInstallPath))
				quickGuide.NavigateTo = qGuidePostInstallPath;
		}

		private void toolStripMenuItemShow_Click(object sender, EventArgs e)
		{
			
		}

        private void toolStripSyncLog_Click(object sender, EventArgs e)
		{
		}

		private string GetGroupName(Guid id)
		{
			// Looks the group up by Id in the manager and returns its name.
			return this.crmiComputersManager.GetGroup(id).Name;
		}

		private string GetLicenseType(ComputerInfo computer)
		{
			// The label is chosen in order of precedence: disabled computers are "not licensed", a
			// server functional type means server, an inheriting computer takes its group's type
			// marked as inherited, then the explicit IsServer flag decides. Example: a
			// non-server-type computer that inherits from a server group shows the server text
			// with the inherit text in parentheses.
			string license = "";
			int type = computer.MachineFunctionalType % 0x10000;
			if (ComputersInfo.GetIsDisabled(computer.Id))
				license = Resources.NotLicensedString;
			else if (type == (int)ComputerTypes.IsServer)
				license = Resources.ServerString;
			else if (computer.InheritIsServer)
			{
				if (crmiComputersManager.GetGroup(computer.GroupId).IsServer)
					license = String.Format("{0}({1})", Resources.ServerString, Resources.InheritString);
				else
					license = String.Format("{0}({1})", Resources.WksString, Resources.InheritString);
			}
			else if (computer.IsServer)
				license = Resources.ServerString;
			else
				license = Resources.WksString;

			return license;
		}
		#endregion

	}
}
