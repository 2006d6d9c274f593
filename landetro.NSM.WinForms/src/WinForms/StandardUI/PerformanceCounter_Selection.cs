/*
 * Lets the user pick a performance category, counter and instance on the local or a remote
 * computer, and shows their help text. Bind fills the placeholders with editors tied to model
 * properties. OnLoad starts a thread whose RefreshAll call moves back to the UI thread through
 * Invoke, loads categories, counters, instances and the description, and only then subscribes to
 * the model's PropertyChanged. After that, a PerformanceCategory change reloads counters,
 * instances and the description, and a PerformanceCounter change reloads instances and the
 * description. Each query first opens the remote machine's C$ share through ConnectToFolder and
 * closes it again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using landetro.NSM.Engine;
using CommonUtils;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.Helpers;

namespace landetro.NSM.WinForms.StandardUI
{
    /// <summary>
    /// The user interface used to select a performance counter
    /// </summary>    
    public partial class PerformanceCounter_Selection : BaseUI
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PerformanceCounter_Selection"/> class.
        /// </summary>        
        public PerformanceCounter_Selection()
        {
            // InitializeComponent must run first because it creates the labels and the button
            // whose texts are replaced below.
            InitializeComponent();

            this.performanceObjectLabel.Text = "Performance object:".Translate();
            this.performanceCounterLabel.Text = "Performance counter:".Translate();
            this.performanceInstanceLabel.Text = "Performance instance:".Translate();
            this.descriptionLabel.Text = "Selected performance counter description:".Translate();
            this.refreshButton.Text = "Refresh".Translate();
        }

        #endregion

        /// <summary>
        /// Binds the model element to UI elements
        /// </summary>
        /// <param name="uiHelper">Class that assists the validation and binding</param>
        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);

            // The object model is expected to be a PerformanceCounter_CustomProperties; with any
            // other type the as cast yields null and the next line throws a
            // NullReferenceException.
            PerformanceCounter_CustomProperties model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);

            // An empty or whitespace computer name becomes ".", which ConnectToFolder treats as
            // the local machine, so the computer box shows a value instead of a blank.
            if (string.IsNullOrWhiteSpace(model.ConfigurationComputer))
            {
                model.ConfigurationComputer = ".";
            }

            WatermarkTextBox computer = uiHelper.MapControl<WatermarkTextBox>(computerNamePlaceHolder,
                () => model.ConfigurationComputer);
            computer.WatermarkText = "computer".Translate();

            WatermarkTextBox user = uiHelper.MapControl<WatermarkTextBox>(userPlaceHolder,
                () => model.ConfigurationUser);
            user.WatermarkText = "user".Translate();

            WatermarkTextBox pwd = uiHelper.MapControl<WatermarkTextBox>(passwordPlaceHolder,
                () => model.ConfigurationPassword);
            pwd.WatermarkText = "password".Translate();
            // Masks the typed password in the bound text box.
            pwd.PasswordChar = '*';

            // The category, counter and instance editors are mapped without an expression and
            // bound through Init instead; their item lists stay empty until the Refresh methods
            // call SetDataSource.
            ComboBoxEx categoryCombo = uiHelper.MapControl<ComboBoxEx>(categoryPlaceHolder, null);            
            categoryCombo.Init(model, () => model.PerformanceCategory);

            ListBoxEx counterList = uiHelper.MapControl<ListBoxEx>(counterPlaceHolder, null);            
            counterList.Init(model, () => model.PerformanceCounter);

            ListBoxEx instanceList = uiHelper.MapControl<ListBoxEx>(performanceInstancePlaceHolder, null);            
            instanceList.Init(model, () => model.PerformanceCounterInstance);

            // The description box is read-only; its text comes only from UpdateDescription writing
            // PerformanceCounterDescription on the model.
            TextBox performanceCounterDescriptionTB = uiHelper.MapControl<TextBox>(descriptionPlaceHolder,
                () => model.PerformanceCounterDescription);
            performanceCounterDescriptionTB.Multiline = true;
            performanceCounterDescriptionTB.ReadOnly = true;
            performanceCounterDescriptionTB.ScrollBars = ScrollBars.Vertical;
            performanceCounterDescriptionTB.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.ControlLightLight);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Starting a thread lets OnLoad return at once; RefreshAll then marshals itself back
            // with Invoke, so the queries still run on the UI thread while the worker thread
            // waits.
            System.Threading.ThreadStart refreshAllStart = new System.Threading.ThreadStart(this.RefreshAll);
            System.Threading.Thread refreshThread = new System.Threading.Thread(refreshAllStart);
            refreshThread.Start();
        }

        private void refreshButton_Click(object sender, EventArgs e)
        {
            // Called without @throw, so a failure shows a message box instead of leaving the
            // handler.
            this.RefreshCategories();

            // Raising a PerformanceCategory change makes propertyChanged_PropertyChanged reload
            // counters, instances and the description, which happens only after RefreshAll has
            // subscribed it.
            PerformanceCounter_CustomProperties model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);
            (model as IExNotifyPropertyChanged).RaisePropertyChanged(Ex.N(() => model.PerformanceCategory));
        }

        private void RefreshAll()
        {
            // When called from the worker thread started in OnLoad, Invoke reruns this method on
            // the UI thread and waits; the return stops a second run on the worker thread.
            if (this.InvokeRequired)
            {
                Action refreshAll = this.RefreshAll;
                this.Invoke(refreshAll);
                return;
            }

            // Lets pending window messages such as painting be handled before the slow queries
            // start.
            Application.DoEvents();

            // The click handler is detached during the first load so a Refresh click handled by
            // the DoEvents calls inside the refresh methods cannot start a nested refresh.
            this.refreshButton.Click -= this.refreshButton_Click;
            try
            {
                // Passing true makes a category failure reach the catch below, which then skips
                // counters, instances and description and shows one message.
                this.RefreshCategories(true);
                this.RefreshCounters();
                this.RefreshInstances();
                this.UpdateDescription();
            }
            catch (Exception ex)
            {
                MsgBox.Show(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // The handler is reattached whether the load succeeded or failed.
            this.refreshButton.Click += this.refreshButton_Click;

            // Subscribing only here means the cascading refreshes start after the first full load.
            var model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);
            (model as IExNotifyPropertyChanged).PropertyChanged += this.propertyChanged_PropertyChanged;
        }

        private void propertyChanged_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The handler unsubscribes itself while working so the model changes it causes, such
            // as the description written by UpdateDescription, do not re-enter it; the finally
            // block resubscribes even when a refresh throws.
            IExNotifyPropertyChanged self = (sender as IExNotifyPropertyChanged);
            try
            {
                self.PropertyChanged -= this.propertyChanged_PropertyChanged;

                var model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);
                // The two checks are independent: a category change reloads everything below it,
                // while a counter change leaves the counter list as it is and reloads only
                // instances and the description.
                if (e.PropertyName.OR(() => model.PerformanceCategory))
                {
                    this.RefreshCounters();
                    this.RefreshInstances();
                    this.UpdateDescription();
                }

                if (e.PropertyName.OR(() => model.PerformanceCounter))
                {
                    this.RefreshInstances();
                    this.UpdateDescription();
                }
            }
            finally
            {
                self.PropertyChanged += this.propertyChanged_PropertyChanged;
            }
        }

        /// <summary>
        /// Returns the admin share path it connected to for a remote host, or an empty string for
        /// the local host so callers know there is nothing to disconnect. For example, host
        /// "server" gives "\\server\C$", while "", "." or the current machine's own name give "".
        /// </summary>
        private string ConnectToFolder(string host, string user, string password)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                host = ".";
            }

            // The host counts as local when it is "." or when Ex.IsCurrentHost accepts it.
            bool currentHostWillBeInvokedByMe = (host == ".");
            currentHostWillBeInvokedByMe = currentHostWillBeInvokedByMe || Ex.IsCurrentHost(host);

            if (currentHostWillBeInvokedByMe)
            {
                host = ".";
            }

            if (!currentHostWillBeInvokedByMe)
            {
                string folder = @"\\{0}\C$";
                folder = string.Format(folder, host);
                // Connects to the share with the given user and password before any performance
                // counter query runs against that host.
                ConnectToFolderManager_obsolete.Instance.ConnectToFolder(folder, user, password);

                return folder;
            }

            return string.Empty;
        }

        private void RefreshCategories(bool @throw = false)
        {
            if (this.InvokeRequired)
            {
                Action<bool> refreshCategories = this.RefreshCategories;
                this.Invoke(refreshCategories, new object[] { @throw });
                return;
            }

            // Enabled state and cursor are captured so the finally block can restore them after
            // the wait cursor.
            bool wasEnabled = this.Enabled;

            var previousCursor = this.Cursor;
            this.Cursor = Cursors.WaitCursor;

            string server2Disconnect = string.Empty;

            try
            {
                ComboBoxEx categoryCombo =  (this.categoryPlaceHolder.TheControl as ComboBoxEx);
                PerformanceCounter_CustomProperties model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);                

                string computer = model.ConfigurationComputer;
                server2Disconnect = this.ConnectToFolder(computer, model.ConfigurationUser, model.ConfigurationPassword);

                List<PerformanceCounterCategory> categories = new List<PerformanceCounterCategory>();
                // Queries the categories of the machine named in ConfigurationComputer, which may
                // be "."; the share opened above remains connected for the whole query.
                categories.AddRange(PerformanceCounterCategory.GetCategories(computer));
                // Ordinal comparison sorts by character code, so it is case-sensitive and "Zeta"
                // comes before "alpha".
                Comparison<PerformanceCounterCategory> comparison = (a, b) =>
                {
                    return String.CompareOrdinal(a.CategoryName, b.CategoryName);
                };
                categories.Sort(comparison);

                // CategoryName serves as both display and value member, so the model's
                // PerformanceCategory holds the category name.
                categoryCombo.SetDataSource(categories, "CategoryName", "CategoryName"); 

            }
            catch (Exception ex)
            {
                if (@throw)
                {
                    throw;
                }

                MsgBox.Show(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // A failed disconnect is only logged, so the cursor and Enabled state below are
                // still restored.
                try
                {
                    if (!string.IsNullOrWhiteSpace(server2Disconnect))
                    {
                        ConnectToFolderManager_obsolete.Instance.DisconectFromFolder(server2Disconnect);
                    }
                }
                catch(Exception ex)
                {
                    NSMLog.LogException(ex);
                }
                this.Cursor = previousCursor;

                this.Enabled = wasEnabled;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Has no catch of its own: an exception reaches the caller after the finally block has
        /// disconnected and restored the cursor.
        /// </summary>
        private void RefreshCounters()
        {
            if (this.InvokeRequired)
            {
                Action refreshCounters = this.RefreshCounters;
                this.Invoke(refreshCounters);
                return;
            }

            string server2Disconnect = string.Empty;
            var previousCursor = this.Cursor;
            bool wasEnabled = this.Enabled;
            
            try
            {
                this.Cursor = Cursors.WaitCursor;                

                PerformanceCounter_CustomProperties model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);
                server2Disconnect = this.ConnectToFolder(model.ConfigurationComputer, model.ConfigurationUser, model.ConfigurationPassword);

                ComboBox categoryCombo = (this.categoryPlaceHolder.TheControl as ComboBox);

                PerformanceCounterCategory selectedCategory = categoryCombo.SelectedItem as PerformanceCounterCategory;

                // Passing the counters to a dictionary because it discards the duplicated counters
                // Duplicated counters like: Page Faults/sec, Available KBytes, Pages/sec are found in some performance objects                
                Dictionary<string, PerformanceCounter> performanceCountersFilter = new Dictionary<string, PerformanceCounter>();                

                if (selectedCategory != null)
                {
                    // For a multi-instance category the counters of every instance are merged by
                    // name, the last instance winning; two instances that both offer "% Processor
                    // Time" yield a single entry.
                    if (selectedCategory.CategoryType == PerformanceCounterCategoryType.MultiInstance)
                    {
                        foreach (string instanceName in selectedCategory.GetInstanceNames())
                        {
                            foreach (PerformanceCounter item in selectedCategory.GetCounters(instanceName))
                            {
                                performanceCountersFilter[item.CounterName] = item;
                            }
                        }
                    }
                    else
                    {
                        // For single-instance categories a failure is only logged and leaves the
                        // list empty, whereas failures in the multi-instance branch above
                        // propagate.
                        try
                        {
                            foreach (PerformanceCounter item in selectedCategory.GetCounters())
                            {
                                performanceCountersFilter[item.CounterName] = item;
                            }
                        }
                        catch(Exception ex)
                        {
                            NSMLog.LogException(ex);
                        }
                    }
                }

                // With no category selected the dictionary is empty, so the counter list is
                // cleared.
                List<PerformanceCounter> itemList = new List<PerformanceCounter>(performanceCountersFilter.Values.ToArray());

                Comparison<PerformanceCounter> comparison = (a, b) =>
                {
                    return String.CompareOrdinal(a.CounterName, b.CounterName);
                };
                itemList.Sort(comparison);

                ListBoxEx counterList =  (this.counterPlaceHolder.TheControl as ListBoxEx);
                // CounterName serves as both display and value member, matching how the model's
                // PerformanceCounter is bound.
                counterList.SetDataSource(itemList, "CounterName", "CounterName");                
            }
            finally
            {
                try
                {
                    if (!string.IsNullOrWhiteSpace(server2Disconnect))
                    {
                        ConnectToFolderManager_obsolete.Instance.DisconectFromFolder(server2Disconnect);
                    }
                }
                catch(Exception ex)
                {
                    NSMLog.LogException(ex);
                }

                this.Cursor = previousCursor;
                this.Enabled = wasEnabled;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Loads instance names only for multi-instance categories; any other category, or no
        /// selection, gives an empty instance list.
        /// </summary>
        private void RefreshInstances()
        {
            if (this.InvokeRequired)
            {
                Action refreshInstances = this.RefreshInstances;
                this.Invoke(refreshInstances);
                return;
            }

            bool wasEnabled = this.Enabled;
            var previousCursor = this.Cursor;
            string server2Disconnect = string.Empty;
            try
            {
                this.Cursor = Cursors.WaitCursor;
                
                PerformanceCounter_CustomProperties model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);
                server2Disconnect = this.ConnectToFolder(model.ConfigurationComputer, model.ConfigurationUser, model.ConfigurationPassword);

                List<InstanceItem> itemList = new List<InstanceItem>();

                ComboBox categoryCombo = (this.categoryPlaceHolder.TheControl as ComboBox);                
                PerformanceCounterCategory selectedCategory = categoryCombo.SelectedItem as PerformanceCounterCategory;
               
                                
                if (selectedCategory != null &&
                    selectedCategory.CategoryType == PerformanceCounterCategoryType.MultiInstance)
                {                            
                    foreach (string instanceName in selectedCategory.GetInstanceNames())
                    {                      
                                // Each name is wrapped in an InstanceItem so the list box can bind
                                // it by property name; both properties hold the same instance
                                // name.
                                itemList.Add(new InstanceItem { ValueMember = instanceName, DisplayMember = instanceName });                                      
                    }
                }                

                ListBoxEx instanceList =  (this.performanceInstancePlaceHolder.TheControl as ListBoxEx);
                Comparison<InstanceItem> comparison = (a, b) =>
                {
                    return String.CompareOrdinal(a.DisplayMember, b.DisplayMember);
                };
                itemList.Sort(comparison);
                // ValueMember is used for both display and value, so the model's
                // PerformanceCounterInstance receives the instance name.
                instanceList.SetDataSource(itemList, "ValueMember", "ValueMember");   
            }
            finally
            {
                if (!string.IsNullOrWhiteSpace(server2Disconnect))
                {
                    ConnectToFolderManager_obsolete.Instance.DisconectFromFolder(server2Disconnect);
                }

                this.Cursor = previousCursor;
                this.Enabled = wasEnabled;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Has no InvokeRequired check; it is called from RefreshAll after that has moved to the UI
        /// thread, and from the property change handler.
        /// </summary>
        private void UpdateDescription()
        {
            string server2Disconnect = string.Empty;
            bool wasEnabled = this.Enabled;
            var previousCursor = this.Cursor;
            try
            {
                string descriptionText = string.Empty;

                PerformanceCounter_CustomProperties model = (this.Helper.ObjectModel as PerformanceCounter_CustomProperties);
                server2Disconnect = this.ConnectToFolder(model.ConfigurationComputer, model.ConfigurationUser, model.ConfigurationPassword);

                ComboBox categoryCombo = (this.categoryPlaceHolder.TheControl as ComboBox);
                ListBox counterList = (this.counterPlaceHolder.TheControl as ListBox);

                PerformanceCounterCategory selectedCategory = categoryCombo.SelectedItem as PerformanceCounterCategory;
                PerformanceCounter selectedCounter = counterList.SelectedItem as PerformanceCounter;


                // The text is the category help, a blank line, then the counter help; with neither
                // selected it stays empty, and with only a counter selected it is just the counter
                // help.
                if (selectedCategory != null)
                {
                    descriptionText = selectedCategory.CategoryHelp;
                    descriptionText += Environment.NewLine;
                    descriptionText += Environment.NewLine;
                }

                if (selectedCounter != null)
                {
                    descriptionText += selectedCounter.CounterHelp;
                }

                // Writing the model property updates the bound read-only text box; the property
                // change handler is unsubscribed at this point, so no further refresh is
                // triggered.
                model.PerformanceCounterDescription = descriptionText;
            }
            finally
            {
                if (!string.IsNullOrWhiteSpace(server2Disconnect))
                {
                    ConnectToFolderManager_obsolete.Instance.DisconectFromFolder(server2Disconnect);
                }
                this.Cursor = previousCursor;
                this.Enabled = wasEnabled;
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Plain holder for an instance name so the instance list box can bind to ValueMember by
        /// property name.
        /// </summary>
        public class InstanceItem
        {
            public string ValueMember { get; set; }
            public string DisplayMember { get; set; }
        }
    }
}
