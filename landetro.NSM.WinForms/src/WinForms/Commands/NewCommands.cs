/*
 * Builds the main page's fixed set of tree and list commands, each a BindableCommand keyed by a
 * Guid and wrapping an Action<object> that expects a MainPageCommandArgs. CreateCommands must run
 * first: it creates every command and stores it in the dictionary that the indexer, SetTexts and
 * SetVisibleOrEnable read, then calls both of those with no selection. Most actions share one
 * shape: a success flag starts false, the work runs in a try, and the finally passes the flag and
 * the original argument to CommandEndCallback. Commands that change the configuration tree save
 * PropertiesRoot.Instance, notify the main page helper and write audit records. SetVisibleOrEnable
 * recomputes command flags from the user's rights, the selection and the sender.
 */
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Models;
using System;
using System.Collections.Generic;

namespace landetro.NSM.WinForms.Commands
{
    /// <summary>
    /// Argument object passed to each command's Execute. SelectedItems holds the params array as
    /// given, Tag carries the TreeView for expand and collapse, and Tag2 an optional
    /// IMainPageProvider for the new-check command. CommandEndCallback receives the success flag
    /// and the whole argument object.
    /// </summary>
    public class MainPageCommandArgs
    {
        public MainPageCommandArgs(params AllProperties[] selectedItems)
        {
            SelectedItems = selectedItems;
        }
        public AllProperties[] SelectedItems { get; private set; }
        public object Tag { get; set; }

        public object Tag2 { get; set; }
        public CommandEndCallbackHandler CommandEndCallback { get; set; }
    }
    public class NewCommands : Disposable
    {
        /// <summary>
        /// Keys are the static IDs below, which Guid.NewGuid creates fresh on every run, so they
        /// identify commands only within the running process.
        /// </summary>
        readonly Dictionary<Guid, BindableCommand> Commands = new Dictionary<Guid, BindableCommand>();

        /// <summary> Commands ID </summary>
        public readonly static Guid NEW_FOLDER_CMD = Guid.NewGuid();

        /// <summary> Commands ID </summary>
        public readonly static Guid NEW_ROOT_FOLDER_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid NEW_CHECK_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid DELETE_ITEM_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid PROPERTIES_ITEM_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid ENABLE_ALL_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid DISABLE_ALL_CMD = Guid.NewGuid();

        /// <summary> Commands ID </summary>
        public readonly static Guid DISABLE_CHECK_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid ENABLE_CHECK_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid EXPAND_ALL_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid COLLAPSE_ALL_CMD = Guid.NewGuid();
        /// <summary> Commands ID </summary>
        public readonly static Guid SHOW_QL_CONSOLE = Guid.NewGuid();



        /// <summary>
        /// Throws KeyNotFoundException for any ID not yet registered by CreateCommands.
        /// </summary>
        public BindableCommand this[Guid value]
        {
            get
            {
                return Commands[value];
            }
        }

        /// <summary>
        /// Every action captures mainPageHelper so it can raise node notifications after changing
        /// the tree. Calling this again builds new command objects that replace the earlier ones in
        /// the dictionary.
        /// </summary>
        public void CreateCommands(landetro.NSM.WinForms._MainPage.MonitoringMainPageNew mainPageHelper)
        {

            List<BindableCommand> commands = new List<BindableCommand>();
            // EXPAND_ALL_CMD
            Action<object> action = (a) =>
            {
                // The argument is read as MainPageCommandArgs whose Tag is the TreeView; when Tag
                // is not a TreeView the action returns early, and the finally still reports
                // success as false.
                var args = a as MainPageCommandArgs;
                var treeView = args.Tag as System.Windows.Forms.TreeView;
                bool success = false;
                try
                {
                    if (treeView == null)
                        return;
                    treeView.ExpandAll();
                    success = true;
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(new BindableCommand(EXPAND_ALL_CMD, action));

            // COLLAPSE_ALL_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                var treeView = args.Tag as System.Windows.Forms.TreeView;
                bool success = false;
                try
                {
                    if (treeView == null)
                        return;
                    treeView.CollapseAll();
                    success = true;
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(new BindableCommand(COLLAPSE_ALL_CMD, action));

            /// NEW_ROOT_FOLDER_CMD
            action = (a) =>
            {
                // Unlike the other tree commands, this action ignores its argument and invokes no
                // CommandEndCallback.
                var allProperties = new FolderAllProperties { IsNewAndRootFolder = true };
                var helper = WFEx.GetUIHelper(allProperties);
                if (System.Windows.Forms.DialogResult.OK != WFEx.ShowOKCancelForm(
                    helper, null, 416, 436))
                    return;
                // The folder is attached only after OK, so a cancelled dialog leaves the tree
                // untouched. The notification passes null as the parent, matching the addition
                // directly under PropertiesRoot.Instance.
                PropertiesRoot.Instance.AddChildren(allProperties);
                PropertiesRoot.Instance.Save();
                mainPageHelper.RaiseNodesNotification(null, allProperties, _MainPage.MonitoringMainPageNew.NodeOperationTypes.Added);
            };
            commands.Add(
                new BindableCommand(NEW_ROOT_FOLDER_CMD, action) { Image = ShortKeysResources.newfolder, ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.MButton | System.Windows.Forms.Keys.Back | System.Windows.Forms.Keys.Insert | System.Windows.Forms.Keys.Control }
            );

            /// NEW_FOLDER_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    // Only the first selected item is used as the parent; any further items are
                    // ignored.
                    if (args.SelectedItems == null || args.SelectedItems.Length == 0)
                        return;
                    var selectedItem = args.SelectedItems[0];
                    // A null first entry selects PropertiesRoot.Instance as the parent, so an
                    // array whose first element is null creates a top-level folder.
                    var parentFolder = selectedItem == null ?
                        (AllProperties)PropertiesRoot.Instance :
                        selectedItem;
                    var allProperties = new FolderAllProperties();
                    var helper = WFEx.GetUIHelper(allProperties);
                    if (System.Windows.Forms.DialogResult.OK != WFEx.ShowOKCancelForm(helper, null, 416, 436))
                        return;
                    // success is set only after add, save, notification and audit all complete; an
                    // exception in any of them leaves it false, and the exception still propagates
                    // after the callback runs.
                    parentFolder.AddChildren(allProperties);
                    PropertiesRoot.Instance.Save();
                    mainPageHelper.RaiseNodesNotification(parentFolder, allProperties, _MainPage.MonitoringMainPageNew.NodeOperationTypes.Added);
                    EventsManagerAudit.Audit.LogInfoDB(3, "Configuration - Active Monitoring - Created folder: " + allProperties.GeneralPropeties.Name);
                    success = true;
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(NEW_FOLDER_CMD, action) { Image = ShortKeysResources.newfolder, ShortcutKeys = System.Windows.Forms.Keys.MButton | System.Windows.Forms.Keys.Back | System.Windows.Forms.Keys.Insert | System.Windows.Forms.Keys.Alt }
            );

            /// NEW_CHECK_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    // A provider in Tag2 takes priority, and its tree's selected folder becomes
                    // the parent. Without one, exactly one selected item is required, and it must
                    // be a FolderAllProperties, or the as-cast yields null and the action returns.
                    var provider = args.Tag2 as _MainPage.IMainPageProvider;
                    AllProperties selectedItem = null;
                    if (provider == null)
                    {
                        if (args.SelectedItems != null && args.SelectedItems.Length == 1)
                            selectedItem = args.SelectedItems[0] as FolderAllProperties;
                    }
                    else
                        selectedItem = provider.MainPage.TreeSelectedFolder;
                    // The cast to Object forces a reference null test, bypassing any == operator
                    // that AllProperties may define.
                    if ((Object)selectedItem == null)
                        return;
                    var model = new NewCheckWizardModel();
                    var helper = new NewCheckWizardUIHelper(model, selectedItem as FolderAllProperties);
                    if (System.Windows.Forms.DialogResult.OK != WFEx.ShowDialog(helper))
                        return;
                    // The wizard can close with OK yet yield no properties object; that case
                    // returns with success still false.
                    AllProperties allProperties = helper.SelectedAllProperties;
                    if ((Object)allProperties == null)
                        return;
                    selectedItem.AddChildren(allProperties);
                    landetro.NSM.Properties.PropertiesRoot.Instance.Save();
                    mainPageHelper.RaiseNodesNotification(selectedItem, allProperties, _MainPage.MonitoringMainPageNew.NodeOperationTypes.Added);
                    // success is set last, so a failure at any step reports false.
                    EventsManagerAudit.Audit.LogInfoDB(3, "Configuration - Active Monitoring - Created check: " + allProperties.GeneralPropeties.Name);
                    success = true;
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(NEW_CHECK_CMD, action) { Image = Images._16_Monitoring_checks, ShortcutKeys = System.Windows.Forms.Keys.Insert }
            );

            //DELETE_ITEM_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    var selectedItems = args.SelectedItems;
                    if (selectedItems == null)
                        return;
                    if (selectedItems.Length == 0)
                        return;
                    var firstItem = selectedItems[0];
                    // The question comes from the first item only. A mixed selection is worded by
                    // its first element.
                    bool isFolder = firstItem is FolderAllProperties;
                    string itemName = firstItem.GeneralPropeties.Name;
                    string question;
                    // Example: two selected items whose first is a folder get the plural folder
                    // question, even if the second is a check.
                    if (selectedItems.Length == 1)
                    {
                        question = Ex.Translate("Are you sure you want to delete the selected check?");
                        if (isFolder)
                            question = Ex.Translate("Are you sure you want to delete the selected folder and all subitems?");
                    }
                    else
                    {
                        question = Ex.Translate("Are you sure you want to delete the selected checks?");
                        if (isFolder)
                            question = Ex.Translate("Are you sure you want to delete the selected folders and all subitems?");
                    }
                    // Anything but Yes returns before any deletion, with success false.
                    if (System.Windows.Forms.DialogResult.Yes != CommonUtils.MsgBox.Show(question, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question))
                        return;
                    try
                    {
                        // Each item is removed, saved, announced and audited on its own. success
                        // becomes true after the first completed item, so with three items where
                        // the second throws, the first stays deleted and saved, the third is not
                        // attempted, the exception is logged and the callback still reports true.
                        foreach (var selectedItem in selectedItems)
                        {
                            // The parent is looked up for each item from PropertiesRoot rather
                            // than taken from the selection.
                            var parent = landetro.NSM.Properties.PropertiesRoot.Instance.FindParent(selectedItem);
                            parent.RemoveChildren(selectedItem);
                            landetro.NSM.Properties.PropertiesRoot.Instance.Save();
                            mainPageHelper.RaiseNodesNotification(parent, selectedItem, _MainPage.MonitoringMainPageNew.NodeOperationTypes.Removed);
                            if (selectedItem is FolderAllProperties)
                                EventsManagerAudit.Audit.LogInfoDB(4, "Configuration - Active Monitoring - Deleted folder and all checks - Folder name: " + selectedItem.GeneralPropeties.Name);
                            else
                                EventsManagerAudit.Audit.LogInfoDB(4, "Configuration - Active Monitoring - Deleted check: " + selectedItem.GeneralPropeties.Name);
                            success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogException(ex);
                    }
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(DELETE_ITEM_CMD, action)
                {
                    Image = ShortKeysResources.deleteMS,
                    ShortcutKeys = System.Windows.Forms.Keys.Delete
                }
            );

            //PROPERTIES_ITEM_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    if (args.SelectedItems == null || args.SelectedItems.Length == 0)
                        return;
                    var selectedItem = args.SelectedItems[0];
                    if ((Object)selectedItem == null)
                        return;
                    // The item's state is captured before the dialog so RestoreState can roll the
                    // object back when the dialog is not confirmed with OK.
                    var oldstatus = Ex.As<IPersistentState>(selectedItem).SaveState();
                    var helper = WFEx.GetUIHelper(selectedItem);
                    if (System.Windows.Forms.DialogResult.OK == WFEx.ShowOKCancelForm(helper, null, 416, 436))
                    {
                        landetro.NSM.Properties.PropertiesRoot.Instance.Save();
                        PropertiesRoot.OnAllPropertiesChanged(selectedItem);
                        // Folder and check audits are told apart by comparing the helper's title
                        // string exactly.
                        if (helper.Title == "Folder properties")
                            EventsManagerAudit.Audit.LogInfoDB(5, "Configuration - Active Monitoring - Edit folder: " + selectedItem.GeneralPropeties.Name);
                        else
                            EventsManagerAudit.Audit.LogInfoDB(5, "Configuration - Active Monitoring - Edit check: " + selectedItem.GeneralPropeties.Name);
                    }
                    else
                        Ex.As<IPersistentState>(selectedItem).RestoreState(oldstatus);
                    // success is true for both OK and cancel; only an exception or an empty
                    // selection leaves it false.
                    success = true;
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(PROPERTIES_ITEM_CMD, action)
                {
                    Image = ShortKeysResources.propertiesMS,
                }
            );

            //ENABLE_ALL_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    var selectedItems = args.SelectedItems;
                    if (selectedItems == null)
                        return;
                    if (selectedItems.Length == 0)
                        return;
                    try
                    {
                        // Each selected item goes through EnableDisableAll with true; this command
                        // writes no audit record.
                        foreach (var selectedItem in selectedItems)
                        {
                            landetro.NSM.Properties.PropertiesRoot.Instance.EnableDisableAll(selectedItem, true);
                        }
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogException(ex);
                    }
                    // Save runs after the inner catch, so changes made before a logged exception
                    // are still saved, while success stays false.
                    landetro.NSM.Properties.PropertiesRoot.Instance.Save();
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(ENABLE_ALL_CMD, action) { Image = ShortKeysResources.enable_all }
            );

            //DISABLE_ALL_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    var selectedItems = args.SelectedItems;
                    if (selectedItems == null)
                        return;
                    if (selectedItems.Length == 0)
                        return;
                    try
                    {
                        foreach (var selectedItem in selectedItems)
                        {
                            landetro.NSM.Properties.PropertiesRoot.Instance.EnableDisableAll(selectedItem, false);
                            // One identical audit entry is written for each selected item.
                            EventsManagerAudit.Audit.LogInfoDB(5, "Configuration - Active Monitoring - Disabled all checks");
                        }
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogException(ex);
                    }
                    landetro.NSM.Properties.PropertiesRoot.Instance.Save();
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(DISABLE_ALL_CMD, action) { Image = ShortKeysResources.disable_all }
            );

            //ENABLE_CHECK_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    var selectedItems = args.SelectedItems;
                    if (selectedItems == null)
                        return;
                    if (selectedItems.Length == 0)
                        return;
                    try
                    {
                        foreach (var selectedItem in selectedItems)
                        {
                            landetro.NSM.Properties.PropertiesRoot.Instance.EnableDisable(selectedItem, true);
                            EventsManagerAudit.Audit.LogInfoDB(5, "Configuration - Active Monitoring - Enabled check: " + selectedItem.GeneralPropeties.Name);
                        }
                        // Refreshes command states after the flags change; the null sender means
                        // the list-view branches of SetVisibleOrEnable do not apply.
                        SetVisibleOrEnable(null, selectedItems);
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogException(ex);
                    }
                    landetro.NSM.Properties.PropertiesRoot.Instance.Save();
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(ENABLE_CHECK_CMD, action) { Image = ShortKeysResources.enable_icon }
            );

            //DISABLE_CHECK_CMD
            action = (a) =>
            {
                var args = a as MainPageCommandArgs;
                bool success = false;
                try
                {
                    var selectedItems = args.SelectedItems;
                    if (selectedItems == null)
                        return;
                    if (selectedItems.Length == 0)
                        return;
                    try
                    {
                        foreach (var selectedItem in selectedItems)
                        {
                            landetro.NSM.Properties.PropertiesRoot.Instance.EnableDisable(selectedItem, false);
                            EventsManagerAudit.Audit.LogInfoDB(5, "Configuration - Active Monitoring - Disabled check: " + selectedItem.GeneralPropeties.Name);
                        }
                        SetVisibleOrEnable(null, selectedItems);
                        success = true;
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogException(ex);
                    }
                    landetro.NSM.Properties.PropertiesRoot.Instance.Save();
                }
                finally
                {
                    if (args != null && args.CommandEndCallback != null)
                        args.CommandEndCallback(success, a);
                }
            };
            commands.Add(
                new BindableCommand(DISABLE_CHECK_CMD, action) { Image = ShortKeysResources.disable }
            );

            //SHOW_QL_CONSOLE
            action = (a) =>
            {
                // Ignores its argument and never calls a CommandEndCallback.
                _MainPage.MonitoringMainPageNew.FrameworkApp.SendRequest("MainPageCommands", "idComputers", "select", false, "initWizard");
            };
            commands.Add(
                new BindableCommand(SHOW_QL_CONSOLE, action)
            );


            foreach (var item in commands)
            {
                // Indexer assignment replaces an existing entry with the same ID instead of
                // throwing.
                Commands[item.ID] = item;
            }

            // With no sender and no selection, expand and collapse depend on the root's children,
            // Enable check and Disable check end visible but disabled, the other tree commands are
            // hidden, and the root-folder and console commands keep their constructor state.
            SetTexts(null, null);
            SetVisibleOrEnable(null, null);
        }

        public void SetTexts(object sender, AllProperties item)
        {
            var checkSelected = item is ICheckAllProperties;

            /// EXPAND_ALL_CMD
            var command = Commands[EXPAND_ALL_CMD];
            command.Caption = Ex.Translate("Expand all");
            // Description and ToolTip copy the translated caption. Because the setters ignore
            // unchanged values, calling SetTexts again raises no events unless a translation
            // differs.
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            /// COLLAPSE_ALL_CMD
            command = Commands[COLLAPSE_ALL_CMD];
            command.Caption = Ex.Translate("Collapse all");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            /// NEW_ROOT_FOLDER_CMD
            command = Commands[NEW_ROOT_FOLDER_CMD];
            command.Caption = Ex.Translate("Create root folder");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            /// NEW_FOLDER_CMD
            command = Commands[NEW_FOLDER_CMD];
            command.Caption = Ex.Translate("Create new folder");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            /// NEW_CHECK_CMD
            command = Commands[NEW_CHECK_CMD];
            command.Caption = Ex.Translate("Create new check");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            //DELETE_ITEM_CMD
            command = Commands[DELETE_ITEM_CMD];
            command.Caption = Ex.Translate("Delete");
            if (item != null)
                command.Caption = Ex.Translate("Delete");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            //PROPERTIES_ITEM_CMD
            command = Commands[PROPERTIES_ITEM_CMD];
            command.Caption = Ex.Translate("Properties");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            //ENABLE_ALL_CMD
            command = Commands[ENABLE_ALL_CMD];
            command.Caption = Ex.Translate("Enable all checks");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            //DISABLE_ALL_CMD
            command = Commands[DISABLE_ALL_CMD];
            command.Caption = Ex.Translate("Disable all checks");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            //DISABLE_CHECK_CMD
            command = Commands[DISABLE_CHECK_CMD];
            command.Caption = Ex.Translate("Disable check");
            if (checkSelected)
                command.Caption = Ex.Translate("Disable check");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            //ENABLE_CHECK_CMD
            command = Commands[ENABLE_CHECK_CMD];
            command.Caption = Ex.Translate("Enable check");
            if (checkSelected)
                command.Caption = Ex.Translate("Enable check");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;

            //SHOW_QL_CONSOLE
            command = Commands[SHOW_QL_CONSOLE];
            command.Caption = Ex.Translate("Open Quick Launch Console...");
            command.Description = command.Caption;
            command.ToolTip = command.Caption;
        }

        /// <summary>
        /// Sets IsVisible and IsEnable for every command except NEW_ROOT_FOLDER_CMD and
        /// SHOW_QL_CONSOLE, which keep their constructor state. The sender matters only when it
        /// implements IMonitoringListViewMarker. A one-element items array counts as a single
        /// selected item.
        /// </summary>
        public void SetVisibleOrEnable(object sender, AllProperties[] items)
        {
            selmcrmi.Authentication.Rights right = _MainPage.MonitoringMainPageNew.UserRight;
            var fullRights = selmcrmi.Authentication.Rights.Read | selmcrmi.Authentication.Rights.Write;
            // Full rights need both the Read and the Write bit. For example, a right of Read alone
            // gives (Read & (Read|Write)) == Read, which differs from the mask, so isFullRights is
            // false.
            bool isFullRights = ((right & fullRights) == fullRights);

            var fromListView = sender is _MainPage.IMonitoringListViewMarker;
            var itemsAreSelected = items != null && items.Length > 0;

            /// EXPAND_ALL_CMD
            var command = Commands[EXPAND_ALL_CMD];
            // Expand and collapse appear only when the root has at least one child.
            command.IsVisible = PropertiesRoot.Instance.Children.Count > 0;
            command.IsEnable = PropertiesRoot.Instance.Children.Count > 0;
            /// COLLAPSE_ALL_CMD
            command = Commands[COLLAPSE_ALL_CMD];
            command.IsVisible = PropertiesRoot.Instance.Children.Count > 0;
            command.IsEnable = PropertiesRoot.Instance.Children.Count > 0;

            AllProperties item = null;
            // item stays null for no selection and for two or more items, so checkSelected and
            // folderSelected describe a single selection only.
            if (items != null && items.Length == 1)
                item = items[0];
            var checkSelected = item is ICheckAllProperties;
            var folderSelected = item is FolderAllProperties;

            /// NEW_FOLDER_CMD
            command = Commands[NEW_FOLDER_CMD];
            // Each command is first reset to hidden and disabled, so only the branches below can
            // show it.
            command.IsVisible = false;
            command.IsEnable = false;
            if (folderSelected)
            {
                command.IsVisible = true;
                // A single folder shows the command, but only full rights enable it.
                command.IsEnable = isFullRights;
            }

            /// NEW_CHECK_CMD
            command = Commands[NEW_CHECK_CMD];
            command.IsVisible = false;
            command.IsEnable = false;
            // New check is offered from the list view whatever is selected, or for a single
            // selected folder, and it is enabled without any rights check.
            if (fromListView)
            {
                command.IsVisible = true;
                command.IsEnable = true;
            }
            else if (folderSelected)
            {
                command.IsVisible = true;
                command.IsEnable = true;
            }

            //DELETE_ITEM_CMD
            command = Commands[DELETE_ITEM_CMD];
            command.IsVisible = itemsAreSelected;
            command.IsEnable = itemsAreSelected;
            // A single item hides Delete only when it lies in the Exchange folder and its Id is
            // among the default checks. For several items, any one inside the Exchange folder
            // hides it.
            if (item != null)
            {
                if (PropertiesRoot.IsInExchangeFolder(item))
                    if (PropertiesRoot.DefaultsChecks.Find(item.Id) != null)
                    {
                        command.IsVisible = false;
                        command.IsEnable = false;
                    }
            }
            else
            {
                if (items != null)
                {
                    foreach (var selectedItem in items)
                    {
                        if (PropertiesRoot.IsInExchangeFolder(selectedItem))
                        {
                            command.IsVisible = false;
                            command.IsEnable = false;
                            break;
                        }
                    }
                }
            }

            //PROPERTIES_ITEM_CMD
            command = Commands[PROPERTIES_ITEM_CMD];
            command.IsVisible = false;
            command.IsEnable = false;
            // In the list view only a single check shows Properties; elsewhere a single folder or
            // a single check does.
            if (fromListView)
            {
                if (checkSelected)
                {
                    command.IsVisible = true;
                    command.IsEnable = true;
                }
            }
            else if (folderSelected || checkSelected)
            {
                command.IsVisible = true;
                command.IsEnable = true;
            }

            //ENABLE_ALL_CMD
            command = Commands[ENABLE_ALL_CMD];
            command.IsVisible = false;
            command.IsEnable = false;
            // Shown for one selected folder or for two or more items of any kind; a single check
            // hides it, and only full rights enable it.
            if (item != null)
            {
                if (item is FolderAllProperties)
                {
                    command.IsVisible = true;
                    command.IsEnable = isFullRights;
                }
            }
            else
            {
                if (itemsAreSelected)
                {
                    if (items.Length > 1)
                    {
                        command.IsVisible = true;
                        command.IsEnable = isFullRights;
                    }
                }
            }

            //DISABLE_ALL_CMD
            command = Commands[DISABLE_ALL_CMD];
            command.IsVisible = false;
            command.IsEnable = false;
            if (item != null)
            {
                if (item is FolderAllProperties)
                {
                    command.IsVisible = true;
                    command.IsEnable = isFullRights;
                }
            }
            else
            {
                if (itemsAreSelected)
                {
                    if (items.Length > 1)
                    {
                        command.IsVisible = true;
                        command.IsEnable = isFullRights;
                    }
                }
            }

            //ENABLE_CHECK_CMD
            command = Commands[ENABLE_CHECK_CMD];
            command.IsVisible = false;
            command.IsEnable = false;
            // The caption is reset on every call because the branch below may have switched it to
            // the Enable all text on an earlier call; Description and ToolTip keep the text from
            // SetTexts.
            command.Caption = Ex.Translate("Enable check");
            if (checkSelected)
            {
                // For a single check the command shows only while the check is disabled. Enable
                // false gives visible and, with full rights, enabled; Enable true leaves it hidden
                // and disabled.
                command.IsVisible = !item.GeneralPropeties.Enable;
                if (!item.GeneralPropeties.Enable)
                    command.IsEnable = isFullRights;
            }
            else
            {
                // Without a single check it stays visible, and it is enabled, captioned Enable
                // all, only from the list view with a selection and full rights.
                command.IsVisible = true;
                if (fromListView && itemsAreSelected != false)
                {
                    command.Caption = Ex.Translate("Enable all");
                    command.IsEnable = isFullRights;
                }
                else
                    command.IsEnable = false;
            }

            //DISABLE_CHECK_CMD
            command = Commands[DISABLE_CHECK_CMD];
            command.IsVisible = false;
            command.IsEnable = false;
            command.Caption = Ex.Translate("Disable check");
            if (checkSelected)
            {
                // Mirror of the enable case: shown only while the single check is enabled, and
                // enabled then only with full rights.
                command.IsVisible = item.GeneralPropeties.Enable;
                if (item.GeneralPropeties.Enable)
                    command.IsEnable = isFullRights;
            }
            else
            {
                // Visible but disabled outside the list view or when nothing is selected.
                command.IsVisible = true;
                if (fromListView)
                {
                    if (itemsAreSelected)
                    {
                        command.Caption = Ex.Translate("Disable all");
                        command.IsEnable = isFullRights;
                    }
                    else
                        command.IsEnable = false;
                }
                else
                    command.IsEnable = false;
            }
        }

        protected override void CleanUp()
        {

        }

    }
}
