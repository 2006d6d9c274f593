/*
 * A WinForms control that shows the non-folder children of the main page's selected tree folder as
 * rows with name, state and description, and sends user actions to commands owned by the parent
 * main page. PopulateList rebuilds every row from MainPage.TreeSelectedFolder, AddItem and
 * RemoveItem change one row, and the PropertiesRoot.AllPropertiesChanged handler rebinds the row
 * whose Id matches. Context menu items, double-click, Enter and Delete all run commands looked up
 * by Guid in MainPage.Commands, passing a MainPageCommandArgs with models, the list view and this
 * control. Every selection change is copied into MainPage.ListViewSelectedItems, which the menu
 * and Delete paths read back when they run a command.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonUtils;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Commands;
using CalvaTro.UI.ToolStrips;
using landetro.NSM.WinForms.Controls;
using Images = landetro.NSM.WinForms.Properties.Resources;

namespace landetro.NSM.WinForms._MainPage
{
   public class MonitoringListView : UserControl, IMonitoringListViewMarker, IMainPageProvider
    {
        /// <summary>
        /// Created once by ToolStripItemClickHandler and shared by every bound menu item.
        /// </summary>
        private EventHandler toolStripItemClickHandler;
        private IContainer components;
        private ImageList imageList;
        private ContextMenuStrip contextMenuStrip;
        private BindableToolStripMenuItem newCheckToolStripMenuItem;
        private BindableToolStripMenuItem disableCheckToolStripMenuItem;
        private BindableToolStripMenuItem enableCheckToolStripMenuItem;
        private BindableToolStripSeparator beforePropertiesToolStripSeparator;
        private BindableToolStripMenuItem deleteToolStripMenuItem;
        private BindableToolStripMenuItem propertiesToolStripMenuItem;
        public ListView listView;
        private ColumnHeader name;
        /// <summary>
        /// Kept across PopulateList calls, so the chosen column and order survive a reload; it
        /// starts at column 0 with Order at SortOrder's default, None.
        /// </summary>
        private LVColumnSorter sorter = new LVColumnSorter();

        #region private class LViewItem : ListViewItem
        /// <summary>
        /// One row per AllProperties model; the model's Id is kept on the row so other code can
        /// find the row by Id after its model is replaced.
        /// </summary>
        private class LViewItem : ListViewItem
        {
            /// <summary>
            /// Created lazily and reused, so RefreshText can clear SubItems and add the same two
            /// objects back.
            /// </summary>
            private ListViewItem.ListViewSubItem stateSubItem;
            private ListViewItem.ListViewSubItem descriptionsSubItem;

            public LViewItem(AllProperties model)
            {
                SetModel(model);
            }

            public Guid Id { get; private set; }
            
            /// <summary>
            /// With a null model the Id stays Guid.Empty, and RefreshText shows an empty name, the
            /// "Disabled" state and the gray icon.
            /// </summary>
            public void SetModel(AllProperties allProperties)
            {
                Id = Guid.Empty;
                Model = allProperties;
                if (Model != null)
                {
                    Id = Model.Id;
                }
                
                RefreshText();
            }

            public void RefreshText()
            {
                string name = string.Empty;
                string desc = string.Empty;
                string state = "Disabled".Translate();
                string imageKey = "CHECK_DISABLE";
                
                // Clearing drops the old state and description sub-items, so repeated refreshes do
                // not add more columns' worth of text.
                SubItems.Clear();
                
                if (General != null)
                {
                    name = General.Name;
                    desc = General.Description;
                    state = General.Enable ? "Enabled".Translate() : "Disabled".Translate();
                    imageKey = General.Enable ? "CHECK" : "CHECK_DISABLE";
                }

                Text = name;
                DescriptionSubItem.Text = desc;
                StateSubItem.Text = state;

                ImageKey = imageKey;
                // State goes in before Description so that sub-item 1 is State and 2 is
                // Description, matching the column order set in CreateColums; the sorter indexes
                // SubItems by column index.
                SubItems.AddRange(new[] { StateSubItem, DescriptionSubItem });
            }

            public ListViewItem.ListViewSubItem StateSubItem
            {
                get { return stateSubItem ?? (stateSubItem = new ListViewItem.ListViewSubItem()); }
            }

            public ListViewItem.ListViewSubItem DescriptionSubItem
            {
                get { return descriptionsSubItem ?? (descriptionsSubItem = new ListViewItem.ListViewSubItem()); }
            }

            private GeneralPropeties General
            {
                get
                {
                    if (Model == null)
                        return null;
                    return Model.GeneralPropeties;
                }
            }

            public AllProperties Model { get; private set; }
        }
        #endregion

        #region private class LVColumnSorter : IComparer

        /// <summary>
        /// Sorter for ListView.ListViewItemSorter, comparing the text of the sub-item at SortColumn
        /// without regard to case.
        /// </summary>
        private class LVColumnSorter : IComparer
        {
            private int columnToSort;
            private SortOrder orderOfSort;
            private readonly CaseInsensitiveComparer objectCompare = new CaseInsensitiveComparer();

            public int Compare(object x, object y)
            {
                var listviewX = (ListViewItem)x;
                var listviewY = (ListViewItem)y;

                // Sub-item index equals column index, so column 1 compares state text: "Disabled"
                // sorts before "Enabled" when ascending.
                int compareResult = objectCompare.Compare(listviewX.SubItems[columnToSort].Text, listviewY.SubItems[columnToSort].Text);

                if (orderOfSort == SortOrder.Ascending)
                    return compareResult;

                if (orderOfSort == SortOrder.Descending)
                    return (-compareResult);

                // With Order None, its starting value, every pair compares equal, so sorting sets
                // no order.
                return 0;
            }

            public int SortColumn
            {
                get { return columnToSort; }
                set { columnToSort = value; }
            }

            public SortOrder Order
            {
                get { return orderOfSort; }
                set { orderOfSort = value; }
            }

            public LVColumnSorter()
            {
            }
        }

        #endregion

        /// <summary>
        /// InitializeComponent must run first because it creates the fields used below, and
        /// MainPage must be set before CreateToolStripBinding, which reads MainPage.Commands.
        /// </summary>
        public MonitoringListView(MonitoringMainPageNew parent)
        {
            InitializeComponent();

            MainPage = parent;
            listView.View = View.Details;
            listView.FullRowSelect = true;
            listView.Dock = DockStyle.Fill;

            // Replaces the designer image stream with keyed images. The order of addition sets
            // their indexes: SORT_ASC is 0 and SORT_DESC is 1, which listView_ColumnClick relies
            // on. "CHECK" and "CHECK_DISABLE" are the keys LViewItem.RefreshText assigns.
            imageList.Images.Clear();
            imageList.Images.Add("SORT_ASC", global::landetro.NSM.WinForms.Properties.Resources.asc);
            imageList.Images.Add("SORT_DESC", global::landetro.NSM.WinForms.Properties.Resources.desc);
            imageList.Images.Add("CHECK", global::landetro.NSM.WinForms.Properties.Resources._16_Monitoring_checks);
            imageList.Images.Add("FOLDER", global::landetro.NSM.WinForms.Properties.Resources.small_folder);
            imageList.Images.Add("CHECK_DISABLE", global::landetro.NSM.WFEx.MakeGray(global::landetro.NSM.WinForms.Properties.Resources._16_Monitoring_checks));
            // CreateColums calls listView.Clear, which also removes the single designer column
            // before adding the three real ones.
            CreateColums();

            listView.SmallImageList = imageList;
            listView.Enter += listView_Enter;
            listView.ColumnClick += listView_ColumnClick;
            listView.ItemSelectionChanged += listView_ItemSelectionChanged;
            contextMenuStrip.Renderer = new ContextMenuStripRenderer();
            listView.DoubleClick += listView_DoubleClick;
            listView.KeyDown += listView_KeyDown;
            CreateToolStripBinding(newCheckToolStripMenuItem, NewCommands.NEW_CHECK_CMD);
            CreateToolStripBinding(deleteToolStripMenuItem, NewCommands.DELETE_ITEM_CMD);
            CreateToolStripBinding(propertiesToolStripMenuItem, NewCommands.PROPERTIES_ITEM_CMD);
            CreateToolStripBinding(disableCheckToolStripMenuItem, NewCommands.DISABLE_CHECK_CMD);
            CreateToolStripBinding(enableCheckToolStripMenuItem, NewCommands.ENABLE_CHECK_CMD);
            
            PropertiesRoot.AllPropertiesChanged += AllPropertiesListViewUI_AllPropertiesChanged;
        }


        /// <summary>
        /// Items that do not implement IBindableComponent are skipped. The click handler is removed
        /// before being added, so binding the same item twice leaves one handler. Tag holds the
        /// command so toolStripItem_Click can find it.
        /// </summary>
        private void CreateToolStripBinding(ToolStripItem toolStripItem, Guid id)
        {
            var bindableComponent = toolStripItem as IBindableComponent;
            if (bindableComponent == null)
                return;
            toolStripItem.Click -= ToolStripItemClickHandler;
            toolStripItem.Click += ToolStripItemClickHandler;

            var cmd = MainPage.Commands[id];
            toolStripItem.Tag = cmd;
            toolStripItem.Image = cmd.Image;
            toolStripItem.ImageTransparentColor = cmd.ImageTransparentColor;

            var menuItem = toolStripItem as ToolStripMenuItem;
            if (menuItem != null)
                menuItem.ShortcutKeys = cmd.ShortcutKeys;

            // The item only shows the command's state (Mono's modal dialogs switch the window's
            // items off and on, which must not reach the command).
            bindableComponent.DataBindings.Add("Enabled", 
                cmd.CommandBindingSource, 
                Ex.N(() => cmd.IsEnable), false, DataSourceUpdateMode.Never);

            // Separators only follow the command's enabled state; they have no text or tooltip to
            // bind.
            if (bindableComponent is BindableToolStripSeparator)
                return;

            // Text and ToolTipText follow the command's Caption and ToolTip through
            // CommandBindingSource, so the menu changes when the command changes.
            bindableComponent.DataBindings.Add("Text",
                cmd.CommandBindingSource,
                Ex.N(() => cmd.Caption), false, DataSourceUpdateMode.OnPropertyChanged);

            bindableComponent.DataBindings.Add("ToolTipText",
                cmd.CommandBindingSource,
                Ex.N(() => cmd.ToolTip), false, DataSourceUpdateMode.OnPropertyChanged);
        }



        private EventHandler ToolStripItemClickHandler
        {
            get { return toolStripItemClickHandler ?? (toolStripItemClickHandler = toolStripItem_Click); }
        }

        /// <summary>
        /// Runs the command stored in the clicked item's Tag against the main page's current
        /// selection. The finally block resets the cursor also when the Tag holds no command or
        /// Execute throws.
        /// </summary>
        private void toolStripItem_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                
                var clickedToolStripItem = sender as ToolStripItem;
                var cmd = clickedToolStripItem.Tag as BindableCommand;

                if (cmd == null)
                    return;

                // Tag carries the list view and Tag2 this control, the same shape the double-click
                // and keyboard paths use.
                cmd.Execute(new MainPageCommandArgs(MainPage.ListViewSelectedItems)
                {
                    Tag = listView,
                    Tag2 = this
                });
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        
        
        #region -----------------------   ListView  ------------------------

        /// <summary>
        /// The handler is unhooked while the command runs and hooked again in finally, so a
        /// DoubleClick raised during Execute is not handled again.
        /// </summary>
        private void listView_DoubleClick(object sender, EventArgs e)
        {
            var lView = (sender as ListView);
            try
            {
                lView.DoubleClick -= listView_DoubleClick;
                this.Cursor = Cursors.WaitCursor;

                // Zero or several selected rows do nothing, and the early return still runs the
                // finally block.
                if (lView.SelectedItems.Count != 1)
                    return;

                // Opens properties for this one row's model only, not for
                // MainPage.ListViewSelectedItems.
                var item = lView.SelectedItems[0] as LViewItem;
                var model = item.Model;

                MainPage.Commands[NewCommands.PROPERTIES_ITEM_CMD]
                    .Execute(new MainPageCommandArgs(new[] { model })
                    {
                        Tag = listView,
                        Tag2 = this
                    });
            }
            finally
            {
                this.Cursor = Cursors.Default;
                lView.DoubleClick += listView_DoubleClick;
            }
        }

        /// <summary>
        /// Uses the same unhook and rehook pattern as listView_DoubleClick. KeyData includes
        /// modifiers, so Shift+Delete or Ctrl+Return match no case.
        /// </summary>
        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            var lView = (sender as ListView);
            try
            {
                lView.KeyDown -= listView_KeyDown;
                this.Cursor = Cursors.WaitCursor;
                var key = e.KeyData;
                switch (key)
                {
                    case Keys.Return:
                        // Return behaves like double-click and needs exactly one selected row.
                        if (lView.SelectedItems.Count != 1)
                            return;

                        var item = lView.SelectedItems[0] as LViewItem;
                        var model = item.Model;

                        MainPage.Commands[NewCommands.PROPERTIES_ITEM_CMD]
                            .Execute(new MainPageCommandArgs(new[] { model })
                            {
                                Tag = listView,
                                Tag2 = this
                            });

                        break;

                    case Keys.Delete:
                        // Delete acts on the whole selection held by the main page, which may be
                        // several rows.
                        MainPage.Commands[NewCommands.DELETE_ITEM_CMD].Execute(new MainPageCommandArgs(MainPage.ListViewSelectedItems)
                        {
                            Tag = listView,
                            Tag2 = this
                        });
                        break;

                    default:
                        break;

                }

                

            }
            finally
            {
                this.Cursor = Cursors.Default;
                lView.KeyDown += listView_KeyDown;
            }
        }

        #endregion



        /// <summary>
        /// Rebinds the first row whose Id equals the changed model's Id. A null model has the Id
        /// Guid.Empty, so it matches a row built from a null model. The loop stops after the first
        /// match, or after the first exception, which is logged.
        /// </summary>
        void AllPropertiesListViewUI_AllPropertiesChanged(object sender, AllPropertiesChangedEventArgs e)
        {
            foreach (LViewItem item in listView.Items)
            {
                try
                {
                    Guid id = Guid.Empty;
                    if (e.Model != null)
                    {
                        id = e.Model.Id;
                    }
                    if (item.Id != id)
                        continue;
                    item.SetModel(e.Model);
                    break;
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("[MonitoringListView].[AllPropertiesListViewUI_AllPropertiesChanged]: {0}", ex.ToString());
                    break;
                }
            }
        }


        #region ----------------------  Focus ------------------
        private void listView_Enter(object sender, EventArgs e)
        {
            MainPage.FocusedControl = this;
        }
        #endregion

        #region ----- ListView SelectedItemsChanged ----
        /// <summary>
        /// Rebuilds the whole selection on every change, so with three rows selected the main page
        /// gets all three models. Publishing in finally hands over whatever was collected even if
        /// the loop throws.
        /// </summary>
        private void listView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            var selectedItems = new List<AllProperties>();

            try
            {
                foreach (LViewItem item in listView.SelectedItems)
                {
                    selectedItems.Add(item.Model);
                }
            }
            finally
            {
                MainPage.ListViewSelectedItems = selectedItems.ToArray();
            }
        }

        #endregion

        #region Form contacts method
        private void listView_GotFocus(object sender, EventArgs e)
        {
            MainPage.FocusedControl = this;
        }

        #endregion

        public MonitoringMainPageNew MainPage { get; private set; }



        /// <summary>
        /// The sorter is detached while rows are cleared and added, then attached again with a
        /// single Sort in finally. This also runs when no folder is selected and the list stays
        /// empty.
        /// </summary>
        public void PopulateList()
        {
            try
            {
                listView.BeginUpdate();
                listView.ListViewItemSorter = null;

                listView.Items.Clear();

                var currFolder = this.MainPage.TreeSelectedFolder;
                if (currFolder == null)
                    return;

                foreach (var child in currFolder.Children)
                {
                    // Passing false keeps a reload from changing the selection one row at a time.
                    AddItem(child,false);
                }

            }
            finally
            {
                listView.ListViewItemSorter = sorter;
                listView.Sort();
                listView.EndUpdate();
            }
        }


        /// <summary>
        /// A null child and folders are ignored. With select true, every other row is deselected
        /// and the new row selected; each change raises ItemSelectionChanged, which updates
        /// MainPage.ListViewSelectedItems.
        /// </summary>
        public void AddItem(AllProperties child,bool select=true)
        {
            if (child == null)
                return;

            if (child is FolderAllProperties)
                return;

            var lvItem = new LViewItem(child);
            listView.Items.Add(lvItem);
            if (select)
            {
                foreach (LViewItem item in listView.SelectedItems)
                {
                    item.Selected = false;
                }
                lvItem.Selected = true;
            }
        }

        /// <summary>
        /// Removes only the first row whose Id matches; a child with no row does nothing, and
        /// exceptions are logged, not thrown.
        /// </summary>
        public void RemoveItem(AllProperties child)
        {
            try
            {
                if (child == null)
                    return;

                if (child is FolderAllProperties)
                    return;

                LViewItem lvItemToRemove = null;

                foreach (LViewItem item in listView.Items)
                {
                    if (item.Id != child.Id)
                        continue;
                    lvItemToRemove = item;
                    break;
                }

                if (lvItemToRemove != null)
                {
                    listView.Items.Remove(lvItemToRemove);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("[MonitoringListView].[RemoveItem] {0}", ex.ToString());
            }
        }

        #region --------- SETUP ListView's Colums --------
        /// <summary>
        /// Column indexes 0, 1 and 2 are Name, State and Description, in the same order as each
        /// row's sub-items; widths are in pixels.
        /// </summary>
        private void CreateColums()
        {
            listView.Clear();

            listView.Columns.Add(new ColumnHeader { Text = "Name".Translate(), Width = 350 });
            listView.Columns.Add(new ColumnHeader { Text = "State".Translate(), Width = 100 });
            listView.Columns.Add(new ColumnHeader { Text = "Description".Translate(), Width = 1000 });

        }


        #endregion

        /// <summary>
        /// Clicking the sorted column flips its order, and any other column starts ascending. From
        /// the start (column 0, None), a click on column 0 gives Ascending, because None is not
        /// Ascending; a click on column 2 sets column 2 Ascending, and a second click sets
        /// Descending.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            try
            {
                listView.ColumnClick -= listView_ColumnClick;
                if (e.Column == sorter.SortColumn)
                    sorter.Order = (sorter.Order == SortOrder.Ascending) ? SortOrder.Descending : SortOrder.Ascending;
                else
                {
                    sorter.SortColumn = e.Column;
                    sorter.Order = SortOrder.Ascending;
                }

                listView.Sort();
               
                ListViewUtils.ClearHeaderImages(listView);
                // Passes index 0 for ascending and 1 for descending, the positions of SORT_ASC and
                // SORT_DESC added in the constructor.
                ListViewUtils.SetHeaderImage(listView.Columns[e.Column], (sorter.Order == SortOrder.Ascending) ? 0 : 1);
            }
            finally
            {
                listView.ColumnClick += listView_ColumnClick;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposing the container also disposes the image list and context menu, which were
            // created with it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The image stream and column set here are replaced by the constructor, and the menu
        /// captions are replaced by the command bindings.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(MonitoringListView));
            imageList = new ImageList(components);
            contextMenuStrip = new ContextMenuStrip(components);
            newCheckToolStripMenuItem = new BindableToolStripMenuItem();
            disableCheckToolStripMenuItem = new BindableToolStripMenuItem();
            enableCheckToolStripMenuItem = new BindableToolStripMenuItem();
            beforePropertiesToolStripSeparator = new BindableToolStripSeparator();
            deleteToolStripMenuItem = new BindableToolStripMenuItem();
            propertiesToolStripMenuItem = new BindableToolStripMenuItem();
            listView = new ListView();
            name = new ColumnHeader();
            contextMenuStrip.SuspendLayout();
            this.SuspendLayout();

            imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = Color.Transparent;
            imageList.Images.SetKeyName(0, "esm.ico");

            contextMenuStrip.Items.AddRange(new ToolStripItem[]
            {
                newCheckToolStripMenuItem,
                disableCheckToolStripMenuItem,
                enableCheckToolStripMenuItem,
                beforePropertiesToolStripSeparator,
                deleteToolStripMenuItem,
                propertiesToolStripMenuItem
            });
            contextMenuStrip.Name = "contextMenuStrip1";
            contextMenuStrip.Size = new Size(147, 120);

            newCheckToolStripMenuItem.Name = "newCheckToolStripMenuItem";
            newCheckToolStripMenuItem.Size = new Size(146, 22);
            newCheckToolStripMenuItem.Text = "New Check";

            disableCheckToolStripMenuItem.Name = "disableCheckToolStripMenuItem";
            disableCheckToolStripMenuItem.Size = new Size(146, 22);
            disableCheckToolStripMenuItem.Text = "Disable check";

            enableCheckToolStripMenuItem.Name = "enableCheckToolStripMenuItem";
            enableCheckToolStripMenuItem.Size = new Size(146, 22);
            enableCheckToolStripMenuItem.Text = "Enable check";

            beforePropertiesToolStripSeparator.Name = "beforePropertiesToolStripSeparator";
            beforePropertiesToolStripSeparator.Size = new Size(143, 6);

            deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            deleteToolStripMenuItem.Size = new Size(146, 22);
            deleteToolStripMenuItem.Text = "Delete";

            propertiesToolStripMenuItem.Font = new Font("Segoe UI", 9F, FontStyle.Bold);
            propertiesToolStripMenuItem.Name = "propertiesToolStripMenuItem";
            propertiesToolStripMenuItem.Size = new Size(146, 22);
            propertiesToolStripMenuItem.Text = "Properties";

            listView.Columns.AddRange(new ColumnHeader[] { name });
            listView.ContextMenuStrip = contextMenuStrip;
            listView.FullRowSelect = true;
            listView.HideSelection = false;
            listView.Location = new Point(53, 49);
            listView.Margin = new Padding(3, 3, 3, 30);
            listView.Name = "listView";
            listView.ShowItemToolTips = true;
            listView.Size = new Size(246, 155);
            listView.SmallImageList = imageList;
            listView.TabIndex = 3;
            listView.UseCompatibleStateImageBehavior = false;

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(listView);
            this.Name = "MonitoringListView";
            this.Size = new Size(537, 332);
            contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
