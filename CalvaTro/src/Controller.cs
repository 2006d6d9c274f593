using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using CalvaTro.Data;
using CalvaTro.Services;
using CalvaTro.UI;
using GarreNo;

namespace CalvaTro
{
    /// <summary>
    /// The framework behind the main window (IFramework). It reads toolcfg_frameworkConfig.xml
    /// from the product's data folder:
    /// &lt;Settings&gt;&lt;Configuration&gt;
    ///   &lt;Pages&gt;&lt;Module dll="x.dll" id="idX" caption="X" icon="resource name" parent="id"/&gt;&lt;/Pages&gt;
    ///   &lt;PageParts&gt;&lt;Module dll="y.dll" id="idY" parent="id of the page that shows it"/&gt;&lt;/PageParts&gt;
    ///   &lt;MenuItems&gt;&lt;MenuItem id caption parent action="Select|Call|Execute|Exit" moduleId parameters beginGroup shortcut/&gt;&lt;/MenuItems&gt;
    /// &lt;/Configuration&gt;&lt;Preload&gt;&lt;dll&gt;x.dll&lt;/dll&gt;&lt;/Preload&gt;&lt;/Settings&gt;
    /// A page or page part is loaded from its DLL in the home folder when it is first needed, and
    /// its id is the id the configuration gives it. Everything a page asks of the framework from
    /// another thread runs on the main window's thread.
    /// </summary>
    public class Controller : IFramework
    {
        private IProductInformation productInformation;
        private ServicesManager servicesManager = new ServicesManager();
        private FrmMain mainForm;
        private ResourceManager resourceManager;
        private IAppInitializer appInitializer;
        private Settings settings;
        private Dictionary<string, PageControl> loadedPages = new Dictionary<string, PageControl>();
        private Dictionary<string, object> sharedObjects = new Dictionary<string, object>();
        private Dictionary<string, ToolStripItem> menuItems = new Dictionary<string, ToolStripItem>();

        public Controller(IProductInformation productInfo)
        {
            productInformation = productInfo;
            servicesManager.RegisterService(typeof(CheckForUpdatesService));
        }

        public ServicesManager ServicesManager
        {
            get { return servicesManager; }
        }

        public IAppInitializer AppInitializer
        {
            get { return appInitializer; }
        }

        /// <summary>
        /// Loads the framework configuration and hands the main window its pages. False when the
        /// configuration can't be loaded (DataLoaderService logs why).
        /// </summary>
        internal bool Initialize(FrmMain form, ResourceManager resources, IAppInitializer initializer)
        {
            mainForm = form;
            resourceManager = resources;
            appInitializer = initializer;
            string file = productInformation.DataPath + "\\toolcfg_frameworkConfig.xml";
            if (!new DataLoaderService().LoadData(file, out settings))
                return false;
            mainForm.pagesControl.Framework = this;
            return true;
        }

        /// <summary>
        /// Adds the configured menu items to the main menu, each under its parent item.
        /// </summary>
        internal void BuildMainMenu()
        {
            if (settings.Configuration.MenuItems == null)
                return;
            foreach (SettingsConfigurationMenuItem item in settings.Configuration.MenuItems)
            {
                ToolStripMenuItem menuItem = new ToolStripMenuItem(item.caption);
                menuItem.Name = item.id;
                menuItem.Tag = item;
                if (!string.IsNullOrEmpty(item.shortcut))
                    menuItem.ShortcutKeys = (Keys)new KeysConverter().ConvertFromInvariantString(item.shortcut);
                menuItem.Click += new EventHandler(MenuItem_Click);
                ToolStripItemCollection items = mainForm.MainMenuStrip.Items;
                ToolStripItem parent;
                if (!string.IsNullOrEmpty(item.parent) && menuItems.TryGetValue(item.parent, out parent))
                    items = ((ToolStripMenuItem)parent).DropDownItems;
                if (item.beginGroup == 1 && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                items.Add(menuItem);
                menuItems[item.id] = menuItem;
            }
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            SettingsConfigurationMenuItem item = (SettingsConfigurationMenuItem)((ToolStripItem)sender).Tag;
            MenuActionType action = MenuActionType.None;
            if (!string.IsNullOrEmpty(item.action))
                action = (MenuActionType)Enum.Parse(typeof(MenuActionType), item.action, true);
            switch (action)
            {
                case MenuActionType.Select:
                    BringToFront(item.moduleId);
                    break;
                case MenuActionType.Call:
                    SendRequest(item.id, item.moduleId, item.parameters, true);
                    break;
                case MenuActionType.Execute:
                    Process.Start(item.parameters);
                    break;
                case MenuActionType.Exit:
                    mainForm.Close();
                    break;
            }
        }

        /// <summary>
        /// The pages whose parent is parentId (null: the tabs of the main window), in the order of
        /// the configuration.
        /// </summary>
        internal List<BasicPageData> GetPages(string parentId)
        {
            List<BasicPageData> pages = new List<BasicPageData>();
            foreach (SettingsConfigurationModule module in settings.Configuration.Pages)
            {
                if (string.IsNullOrEmpty(module.parent) ? string.IsNullOrEmpty(parentId) : module.parent == parentId)
                    pages.Add(new BasicPageData(module.id, module.caption, LoadIcon(module.icon)));
            }
            return pages;
        }

        /// <summary>
        /// The page with the given id, loaded on first use; null when it is not configured or its
        /// DLL can't be loaded.
        /// </summary>
        internal PageControl FindPage(string id)
        {
            return GetPagePart(id);
        }

        public PageControl GetPagePart(string id)
        {
            PageControl page;
            if (id == null)
                return null;
            if (loadedPages.TryGetValue(id, out page))
                return page;
            SettingsConfigurationModule module = FindModule(id);
            if (module == null)
                return null;
            page = new PluginLoaderService().LoadPlugin(Path.Combine(productInformation.HomePath, module.dll));
            if (page != null)
            {
                page.ID = module.id;
                page.Framework = this;
                page.MainPageId = module.parent;
                SettingsConfigurationModule mainPage = FindModule(module.parent);
                page.MainPageCaption = mainPage == null ? null : mainPage.caption;
                loadedPages[id] = page;
            }
            return page;
        }

        private SettingsConfigurationModule FindModule(string id)
        {
            foreach (SettingsConfigurationModule[] modules in new SettingsConfigurationModule[][] { settings == null ? null : settings.Configuration.Pages, settings == null ? null : settings.Configuration.PageParts })
            {
                if (modules == null)
                    continue;
                foreach (SettingsConfigurationModule module in modules)
                {
                    if (module.id == id)
                        return module;
                }
            }
            return null;
        }

        /// <summary>
        /// Shows a page: its tab, or for a page part the tab of its page with the part selected.
        /// </summary>
        private void BringToFront(string id)
        {
            PageControl page = GetPagePart(id);
            if (page == null)
                return;
            if (string.IsNullOrEmpty(page.MainPageId))
            {
                mainForm.SelectPage(id);
            }
            else
            {
                mainForm.SelectPage(page.MainPageId);
                PageControl mainPage = GetPagePart(page.MainPageId);
                if (mainPage != null)
                    mainPage.SelectPagePart(id);
            }
        }

        internal void UnloadPages()
        {
            foreach (PageControl page in loadedPages.Values)
                page.Dispose();
            loadedPages.Clear();
        }

        /// <summary>
        /// A text of the product's resources, or null when it has none of that name.
        /// </summary>
        internal string LoadString(string name)
        {
            try
            {
                return resourceManager == null ? null : resourceManager.GetString(name);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }

        private Icon LoadIcon(string name)
        {
            if (string.IsNullOrEmpty(name) || resourceManager == null)
                return null;
            return resourceManager.GetObject(name) as Icon;
        }

        /// <summary>
        /// Runs the call on the main window's thread.
        /// </summary>
        private object OnMainThread(Func<object> call)
        {
            if (mainForm != null && mainForm.InvokeRequired)
                return mainForm.Invoke(call);
            return call();
        }

        public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, params object[] list)
        {
            return SendRequest(senderId, recipientId, method, bringToFront, true, list);
        }

        /// <summary>
        /// Hands the request to the recipient's OnRequest and returns its result; an Exception
        /// when the recipient is not loaded (and loadPlugin is false), not configured, or fails.
        /// </summary>
        public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, bool loadPlugin, params object[] list)
        {
            return OnMainThread(delegate
            {
                try
                {
                    PageControl page;
                    if (!loadedPages.TryGetValue(recipientId, out page) && loadPlugin)
                        page = GetPagePart(recipientId);
                    if (page == null)
                    {
                        LANDETROLog.LogInfo("Request {0} from {1}: no page {2}", method, senderId, recipientId);
                        return new InvalidOperationException("No page " + recipientId);
                    }
                    if (bringToFront)
                        BringToFront(recipientId);
                    return page.OnRequest(senderId, method, list);
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Request {0} from {1} to {2} failed: {3}", method, senderId, recipientId, ex);
                    return ex;
                }
            });
        }

        /// <summary>
        /// Hands the request to every loaded page.
        /// </summary>
        public void BroadcastRequest(string senderId, string method, params object[] list)
        {
            OnMainThread(delegate
            {
                foreach (PageControl page in new List<PageControl>(loadedPages.Values))
                {
                    try
                    {
                        page.OnRequest(senderId, method, list);
                    }
                    catch (Exception ex)
                    {
                        LANDETROLog.LogError("Request {0} from {1} to {2} failed: {3}", method, senderId, page.ID, ex);
                    }
                }
                return null;
            });
        }

        public void SetStatusBar(string text, int progress, bool marquee)
        {
            OnMainThread(delegate { mainForm.SetStatus(text, progress, marquee); return null; });
        }

        public void SetStatusBarEx(string text, byte section)
        {
            OnMainThread(delegate { mainForm.SetStatusEx(text, section); return null; });
        }

        public void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler handler)
        {
            OnMainThread(delegate { mainForm.ShowBottomNoteBar(text, type, handler); return null; });
        }

        public void HideBottomNoteBar()
        {
            OnMainThread(delegate { mainForm.HideBottomNoteBar(); return null; });
        }

        public void GetBottomNoteBarInfo(out bool Visible, out string Text, out BottomNoteType Type)
        {
            object[] info = (object[])OnMainThread(delegate
            {
                bool visible;
                string text;
                BottomNoteType type;
                mainForm.GetBottomNoteBarInfo(out visible, out text, out type);
                return new object[] { visible, text, type };
            });
            Visible = (bool)info[0];
            Text = (string)info[1];
            Type = (BottomNoteType)info[2];
        }

        public void SetSharedObject(string key, object value)
        {
            lock (sharedObjects)
                sharedObjects[key] = value;
        }

        /// <summary>
        /// The object shared under the key, or null.
        /// </summary>
        public object GetSharedObject(string key)
        {
            object value;
            lock (sharedObjects)
                return sharedObjects.TryGetValue(key, out value) ? value : null;
        }

        public void SetMenuItemState(string id, bool enabled, bool visible)
        {
            OnMainThread(delegate
            {
                ToolStripItem item;
                if (menuItems.TryGetValue(id, out item))
                {
                    item.Enabled = enabled;
                    item.Visible = visible;
                }
                return null;
            });
        }

        public void SetStatusBarSaveImage(bool visible)
        {
            OnMainThread(delegate { mainForm.SetStatusSaveImage(visible); return null; });
        }

        /// <summary>
        /// The title is the product's short name (FormApplication finds a running copy by it).
        /// </summary>
        public void RefreshMainFormTitle()
        {
            OnMainThread(delegate { mainForm.Text = productInformation.ShortName; return null; });
        }
    }
}
