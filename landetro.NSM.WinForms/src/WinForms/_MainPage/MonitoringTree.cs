/*
 * Shows the folder hierarchy from PropertiesRoot as a tree and routes user actions on it to the
 * commands held by MonitoringMainPageNew. RefreshTree rebuilds every node from
 * PropertiesRoot.Instance, filtered by MainPage.CanAddFolder. AddItem, RemoveItem and the
 * AllPropertiesChanged handler change single nodes, found by Id. Context-menu items are bound to
 * commands by Guid, and each item's Tag holds its command. The current selection is pushed to
 * MainPage.TreeSelectedFolder, and menu clicks read it back as their command argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Forms;
using CalvaTro.UI.ToolStrips;
using landetro.NSM.WinForms.Commands;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.Properties;

namespace landetro.NSM.WinForms._MainPage
{
	public partial class MonitoringTree : UserControl, IMonitoringTreeMarker, IMainPageProvider
	{
		/// <summary>
		/// Tree node carrying a folder model. Id, Text and ToolTipText are copies taken in
		/// SetModel, so they change only when SetModel runs again.
		/// </summary>
		class TNode : TreeNode
		{
			public TNode(FolderAllProperties model)
			{
				SetModel(model);
			}

			/// <summary>
			/// With a null model the node keeps its earlier Id and text. General reads Model
			/// directly, so it needs a non-null model.
			/// </summary>
			public void SetModel(FolderAllProperties model)
			{
				this.Model = model;
				if (Model != null)
				{
					this.Id = Model.Id;
					this.Text = General.Name;
					ToolTipText = General.Description;
				}
			}

			public Guid Id { get; private set; }
			public GeneralPropeties General { get { return Model.GeneralPropeties; } }
			public FolderAllProperties Model { get; private set; }
		}	// class TNode

		/// <summary>
		/// Kept in a field so CreateToolStripBinding can detach and attach the same delegate.
		/// </summary>
		readonly EventHandler ToolStripItemClickHandler;

		public MonitoringTree(MonitoringMainPageNew parent)
		{
			InitializeComponent();
			MainPage = parent;

			tree.Dock = DockStyle.Fill;
			imageList.Images.Add("FOLDER", Images.small_folder);
			tree.ImageList = imageList;
			tree.ImageKey = "FOLDER";
			contextMenuStrip.Renderer = new ContextMenuStripRenderer();
			tree.Enter += tree_Enter;
			tree.ContextMenuStrip = contextMenuStrip;

			tree.DoubleClick += Tree_DoubleClick;
			tree.KeyDown += Tree_KeyDown;
			ToolStripItemClickHandler = toolStripItem_Click;

			// Each binding looks its command up in MainPage.Commands, so these calls must come
			// after MainPage is assigned.
			CreateToolStripBinding(addRootFolderToolStripMenuItem, NewCommands.NEW_ROOT_FOLDER_CMD);
			CreateToolStripBinding(newFolderToolStripMenuItem, NewCommands.NEW_FOLDER_CMD);
			CreateToolStripBinding(newMonitorCheckToolStripMenuItem, NewCommands.NEW_CHECK_CMD);
			CreateToolStripBinding(deleteToolStripMenuItem, NewCommands.DELETE_ITEM_CMD);
			CreateToolStripBinding(propertiesToolStripMenuItem, NewCommands.PROPERTIES_ITEM_CMD);
			CreateToolStripBinding(enableAllChecksToolStripMenuItem, NewCommands.ENABLE_ALL_CMD);
			CreateToolStripBinding(disableAllChecksToolStripMenuItem, NewCommands.DISABLE_ALL_CMD);
			CreateToolStripBinding(expandAllToolStripMenuItem, NewCommands.EXPAND_ALL_CMD);
			CreateToolStripBinding(collapseAllToolStripMenuItem, NewCommands.COLLAPSE_ALL_CMD);

			// Keeps node captions and tooltips in step when a folder's properties are replaced
			// elsewhere.
			PropertiesRoot.AllPropertiesChanged += PropertiesRoot_AllPropertiesChanged;
		}

		#region Events
		void Tree_DoubleClick(object sender, EventArgs e)
		{
			TreeView view = sender as TreeView;
			try
			{
				Cursor = Cursors.WaitCursor;
				// Detached while the command runs, so a double-click raised during Execute does
				// not start it again. The finally block restores it.
				view.DoubleClick -= Tree_DoubleClick;

				TNode node = view.SelectedNode as TNode;
				if (node == null)
				{
					return;
				}
				var properties = MainPage.Commands[NewCommands.PROPERTIES_ITEM_CMD];
				properties.Execute(new MainPageCommandArgs(
					node.Model
				)
				{ Tag = tree, Tag2 = this });
			}
			finally
			{
				Cursor = Cursors.Default;
				view.DoubleClick += Tree_DoubleClick;
			}
		}

		void Tree_KeyDown(object sender, KeyEventArgs e)
		{
			TreeView view = sender as TreeView;
			view.KeyDown -= Tree_KeyDown;
			try
			{
				Cursor = Cursors.WaitCursor;
				TNode node = view.SelectedNode as TNode;

				if (node == null)
				{
					return;
				}
				// KeyData includes modifiers, so only plain Return and Delete match. Shift+Delete
				// gives Keys.Delete | Keys.Shift and does nothing.
				switch (e.KeyData)
				{
					case Keys.Return:
						var properties = MainPage.Commands[NewCommands.PROPERTIES_ITEM_CMD];
						properties.Execute(new MainPageCommandArgs(
							node.Model
						)
						{ Tag = tree, Tag2 = this });
						break;
					case Keys.Delete:
						var delete = MainPage.Commands[NewCommands.DELETE_ITEM_CMD];
						delete.Execute(new MainPageCommandArgs(
							node.Model
						)
						{ Tag = tree, Tag2 = this });
						break;
				}
			}
			finally
			{
				view.KeyDown += Tree_KeyDown;
				Cursor = Cursors.Default;
			}
		}

		void PropertiesRoot_AllPropertiesChanged(object sender, AllPropertiesChangedEventArgs e)
		{
			// Changes to anything other than a folder leave the tree untouched.
			var folder = e.Model as FolderAllProperties;
			if (folder == null)
			{
				return;
			}
			// Declared as null first so the lambda can call itself recursively.
			Func<TNode, FolderAllProperties, bool> updateNode = null;
			// Depth-first search by Id. It replaces the model of the first matching node and
			// returns true so the remaining search stops.
			updateNode = (TNode node, FolderAllProperties model) =>
			{
				var id = model.Id;
				if (node.Id == id)
				{
					node.SetModel(model);
					return true;
				}
				foreach (TNode child in node.Nodes)
				{
					if (updateNode(child, model))
					{
						return true;
					}
				}
				return false;
			};
			foreach (TNode root in tree.Nodes)
			{
				if (updateNode(root, folder))
				{
					break;
				}
			}
		}

		/// <summary>
		/// Shared handler for every bound menu item. The command comes from the item's Tag, and the
		/// argument is MainPage.TreeSelectedFolder, which is null when nothing is selected.
		/// </summary>
		void toolStripItem_Click(object sender, EventArgs e)
		{
			try
			{
				Cursor = Cursors.WaitCursor;
				var item = sender as ToolStripItem;
				BindableCommand cmd = item.Tag as BindableCommand;
				if (cmd == null)
				{
					return;
				}
				cmd.Execute(new MainPageCommandArgs(MainPage.TreeSelectedFolder
					)
				{ Tag = tree, Tag2 = this });
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}
		#endregion

		#region Methods
		void CreateToolStripBinding(ToolStripItem toolStripItem, Guid id)
		{
			// Items that are not IBindableComponent get no command, handler or bindings.
			IBindableComponent bindable = toolStripItem as IBindableComponent;
			if (bindable == null)
			{
				return;
			}

			// Removing first keeps a single subscription if the same item is bound twice.
			toolStripItem.Click -= ToolStripItemClickHandler;
			toolStripItem.Click += ToolStripItemClickHandler;
			var cmd = MainPage.Commands[id];
			toolStripItem.Tag = cmd;
			toolStripItem.Image = cmd.Image;
			toolStripItem.ImageTransparentColor = cmd.ImageTransparentColor;
			ToolStripMenuItem menuItem = toolStripItem as ToolStripMenuItem;
			if (menuItem != null)
			{
				menuItem.ShortcutKeys = cmd.ShortcutKeys;
			}

			// Is Enabled; the item only shows the command's state (Mono's modal dialogs switch
			// the window's items off and on, which must not reach the command).
			bindable.DataBindings.Add(
				"Enabled",
				cmd.CommandBindingSource,
				Ex.N(() => cmd.IsEnable),
				false,
				DataSourceUpdateMode.Never);

			// Separators stop here with only the Enabled binding and image.
			if (bindable is BindableToolStripSeparator)
			{
				return;
			}
			// Text
			bindable.DataBindings.Add(
				"Text",
				cmd.CommandBindingSource,
				Ex.N(() => cmd.Caption),
				false,
				DataSourceUpdateMode.OnPropertyChanged);

			// Tooltip
			bindable.DataBindings.Add(
				"ToolTipText",
				cmd.CommandBindingSource,
				Ex.N(() => cmd.ToolTip),
				false,
				DataSourceUpdateMode.OnPropertyChanged);
		}

		void tree_Enter(object sender, EventArgs e)
		{
			// Records this tree as the page's focused control whenever the tree gains focus.
			MainPage.FocusedControl = this;
		}

		public MonitoringMainPageNew MainPage { get; private set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The first build happens on load, and that is also when tree_AfterSelect is first
			// attached.
			RefreshTree();
		}

		void tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			AfterSelect();
		}

		/// <summary>
		/// Sends the selected folder to MainPage, or null if nothing is selected. Called on each
		/// selection and once after every rebuild.
		/// </summary>
		void AfterSelect()
		{
			TNode node = tree.SelectedNode as TNode;
			FolderAllProperties folder = null;
			if (node != null)
			{
				folder = node.Model;
			}
			MainPage.TreeSelectedFolder = folder;
			MainPage.FocusedControl = this;
		}

		public void RefreshTree()
		{
			try
			{
				// Detached during the rebuild so Clear and Add do not report selections one by
				// one. The finally block reports the end state once.
				tree.AfterSelect -= tree_AfterSelect;
				tree.BeginUpdate();
				tree.Nodes.Clear();
				// Adds one folder and then, recursively, its children. Non-folder items and
				// folders refused by CanAddFolder are dropped together with their whole subtree.
				Action<Tuple<TreeNodeCollection, AllProperties>> updateTree = null;
				updateTree = arg =>
				{
					// An exception is logged and stops only the current branch; nodes already
					// added remain.
					try
					{
						TreeNodeCollection parentNodes = arg.Item1;
						var folder = arg.Item2 as FolderAllProperties;
						if (folder == null)
						{
							return;
						}
						string name = folder.GeneralPropeties.Name;
						if (!MainPage.CanAddFolder(folder))
						{
							return;
						}
						TNode node = new TNode(folder);
						parentNodes.Add(node);
						foreach (AllProperties child in folder.Children)
						{
							var next = new Tuple<TreeNodeCollection, AllProperties>(node.Nodes, child);
							updateTree(next);
						}
					}
					catch (Exception e)
					{
						LANDETROLog.LogError("[RefreshTree][2] {0}", e.ToString());
					}
				};
				var propertiesRoot = PropertiesRoot.Instance;
				foreach (AllProperties child in propertiesRoot.Children)
				{
					// Each root has its own try block, so one failing root does not stop the
					// others. Roots are checked by CanAddFolder here and again inside updateTree.
					try
					{
						var folder = child as FolderAllProperties;
						if (!MainPage.CanAddFolder(folder))
						{
							continue;
						}
						var args = new Tuple<TreeNodeCollection, AllProperties>(tree.Nodes, child);
						updateTree(args);
					}
					catch (Exception e)
					{
						LANDETROLog.LogError("[RefreshTree][2] {0}", e.ToString());
					}
				}
			}
			finally
			{
				// Runs even after an exception: it expands everything, selects the first root if
				// there is one, and reports the selection. With no roots there is no selection, so
				// TreeSelectedFolder becomes null.
				tree.ExpandAll();
				if (tree.Nodes.Count != 0)
				{
					tree.SelectedNode = tree.Nodes[0];
				}
				AfterSelect();
				tree.AfterSelect += tree_AfterSelect;
				tree.EndUpdate();
			}
		}

		public void AddItem(FolderAllProperties parent, FolderAllProperties item)
		{
			if (item == null)
			{
				return;
			}
			try
			{
				TreeNodeCollection collection = tree.Nodes;
				// When parent is null or its node is not found, the item becomes a root node.
				if (parent != null)
				{
					TNode parentNode = FindNode(parent.Id);
					if (parentNode != null)
					{
						collection = parentNode.Nodes;
					}
				}
				TNode newNode = new TNode(item);
				collection.Add(newNode);
				newNode.EnsureVisible();
				// Once tree_AfterSelect is attached, this selection updates
				// MainPage.TreeSelectedFolder.
				tree.SelectedNode = newNode;
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("[MonitoringTree].[Add]: {0}", e.ToString());
			}
		}

		public void RemoveItem(FolderAllProperties item)
		{
			if (item == null)
			{
				return;
			}
			try
			{
				// Removing the node also removes its whole subtree. An Id that is not in the tree
				// is ignored.
				TNode foundNode = FindNode(item.Id);
				if (foundNode != null)
				{
					TreeNodeCollection collection = tree.Nodes;
					if (foundNode.Parent != null)
					{
						collection = foundNode.Parent.Nodes;
					}
					collection.Remove(foundNode);
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("[MonitoringTree].[Add]: {0}", e.ToString());
			}
		}

		/// <summary>
		/// Pre-order depth-first search that returns the first node with the Id, or null. Find does
		/// the same below a given collection.
		/// </summary>
		TNode FindNode(Guid id)
		{
			foreach (TNode node in tree.Nodes)
			{
				if (node.Id == id)
				{
					return node;
				}
				var found = Find(node.Nodes, id);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		TNode Find(TreeNodeCollection collection, Guid id)
		{
			foreach (TNode node in collection)
			{
				if (node.Id == id)
				{
					return node;
				}
				var found = Find(node.Nodes, id);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}
		#endregion
		#region Control Flow
		/// <summary>
		/// Wired by InitializeComponent before CreateToolStripBinding adds the shared handler, so a
		/// click runs this first and then the bound command.
		/// </summary>
		void expandAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			tree.ExpandAll();
		}

		void collapseAllToolStripMenuItem_Click(object sender, EventArgs e)
		{
			tree.CollapseAll();
		}
		#endregion
	}
}
