/*
 * A dashboard panel that shows monitoring results in a virtual-mode grid. It reloads them on a
 * worker thread about every 20 seconds and filters them by OS, computer, check name, check type
 * and a date range. LoadData fills tmpData under syncRoot. ApplyFilter, run on the UI thread,
 * moves each item into data (shown) or unfiltredData (hidden), and the grid reads cells from data
 * through CellValueNeeded. When a filter changes, FilterChanged merges both lists back into
 * tmpData and filters again without reloading. A 250 ms timer polls the anonymization setting and
 * swaps the grid for a notice label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using CommonUtils;
using Filtering;
using landetro.NSM.Attributes;
using landetro.NSM.Config;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Tasking;
using PresentationControls;
using selmcrmi;
using System.Threading;
using SqliteCacheRepositories.Model;
using SqliteCacheRepositories.Data;

namespace landetro.NSM.WinForms.UIs
{
    public partial class NSMDashboard : UserControl
    {
        /// <summary>
        /// timer_Tick compares whole elapsed seconds with this value: a refresh starts once more
        /// than 20 seconds have passed, that is at 21, and the countdown shows 20 minus the elapsed
        /// seconds.
        /// </summary>
        const int REFRESH_INTERVAL_SEC = 20;
        /// <summary>
        /// The anonymization state last applied to the UI. Anonymize compares the setting with it
        /// so that controls change only when the setting changes.
        /// </summary>
        bool isAnonymize = false;
        /// <summary>
        /// Set by the refresh button and by a load error. While it is true, timer_Tick does
        /// nothing, so no automatic reload happens.
        /// </summary>
        bool _isPause;
        /// <summary>
        /// The UTC time the countdown starts from. It is reset when a load ends, when filters
        /// change and when the user resumes from pause.
        /// </summary>
        DateTime lastRefresh = DateTime.UtcNow;

        /// <summary>
        /// Translated labels. Each All label is the first item, index 0, of its combo, and the date
        /// labels are the cbDate items; IsDateSelected and cbDate_TextChanged compare combo text
        /// with these exact strings.
        /// </summary>
        readonly string ALL_COMPUTERS = "All computers".Translate();
        readonly string ALL_NAMES = "All names".Translate();
        readonly string ALL_TYPES = "All types".Translate();
        readonly string ALL_OS = "All OS".Translate();
        readonly string LAST_24_HOURS = "Last 24 hours".Translate();
        readonly string LAST_7_DAYS = "Last 7 days".Translate();
        readonly string SPECIFIC_DATE = "Specific date".Translate();
      

        /// <summary>
        /// The worker currently loading. RefreshDataNow aborts any previous one before starting a
        /// new one, and LoadData clears the field when it finishes.
        /// </summary>
        Thread _loadDataThread;
        /// <summary>
        /// True while the worker is between clearing and refilling tmpData. ApplyFilter and
        /// FilterChanged return early meanwhile so they never use a half-filled list.
        /// </summary>
        bool _loading;

        readonly object syncRoot = new object();

        /// <summary>
        /// data holds the visible rows in grid-row order, unfiltredData holds the items the current
        /// filter hides, and tmpData is the staging list that ApplyFilter empties.
        /// </summary>
        readonly List<MonitoringDashboardItem> data = new List<MonitoringDashboardItem>();
        readonly List<MonitoringDashboardItem> unfiltredData = new List<MonitoringDashboardItem>();
        readonly List<MonitoringDashboardItem> tmpData = new List<MonitoringDashboardItem>();

        /// <summary>
        /// The last chosen range text, or a picked date as MM/dd/yy. dtPicker_Leave puts it back
        /// into cbDate when the calendar closes without a choice.
        /// </summary>
        string timeRange = string.Empty;

        public NSMDashboard()
        {
            InitializeComponent();
            // The designer gives the grid a fixed 369-pixel width; filling mainPanel stretches it
            // across the panel.
            dataGridView.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// Skips all work when the setting equals the applied state. If reading the setting throws,
        /// state stays false and the non-anonymized layout is applied. isAnonymize is updated in
        /// finally, so a failed UI change is not retried until the setting changes again. Only the
        /// label and the grid in mainPanel are toggled; the calendar is left as it is.
        /// </summary>
        private void Anonymize()
        {
            bool state = false;
            try 
	        {
                state = EncryptionSettings.AnonymizeData;
                if (isAnonymize == state)
                    return;
	        }
	        catch (Exception exc)
	        {
                NSMLog.LogException(exc);
	        }
            try
            {
                topPanel.Enabled = !state;
                refreshInfoLabel.Visible = !state;
                progressBar.Visible = !state;
                btnRefresh.Visible = !state;
                foreach (Control control in mainPanel.Controls)
                {
                    if (control == AnonymizeLabel)
                    {
                        control.Visible = state;
                    }
                    if (control == dataGridView)
                    {
                        control.Visible = !state;
                    }
                }
            }
            catch(Exception exc)
            {
                NSMLog.LogException(exc);
            }
            finally
            {
                isAnonymize = state;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Anonymize runs before init so the first layout already matches the setting; the
            // first LoadData then returns at once if anonymization is on.
            Anonymize();
            init();
        }

        private void init()
        {
            // In the designer no handlers are wired and no data is loaded.
            if (DesignMode)
                return;
            // The designer filled cbDate with untranslated texts; they are replaced below with the
            // translated fields that the date comparisons use.
            cbDate.Items.Clear();
            btnRefresh.Click += btnRefresh_Click;
            this.btnViewEvents.Text = "View events".Translate();
            this.osSpecificBoxComboBox.Items.Add(ALL_OS);
            this.cbComputer.Items.Add(ALL_COMPUTERS);
            this.checkNamesComboBox.Items.Add(ALL_NAMES);
            this.checkTypesComboBox.Items.Add(ALL_TYPES);
            // Index 0 of each combo is its All item. Checking it makes IsValueSelected let every
            // value through, so every filter starts open.
            this.osSpecificBoxComboBox.CheckBoxItems[0].Checked = true;
            this.cbComputer.CheckBoxItems[0].Checked = true;
            this.checkNamesComboBox.CheckBoxItems[0].Checked = true;
            this.checkTypesComboBox.CheckBoxItems[0].Checked = true;
            // Runs after the All items are added so that they stay at index 0 and the real values
            // follow them.
            this.InitCheckCombos();

            this.cbDate.Items.Clear();
            this.cbDate.Items.Add(LAST_24_HOURS);
            this.cbDate.Items.Add(LAST_7_DAYS);
            this.cbDate.Items.Add(SPECIFIC_DATE);

           
            // Set before the cbDate handlers are attached below, so this first selection neither
            // opens the calendar nor triggers a filter pass.
            this.cbDate.SelectedIndex = 0;

            dataGridView.AllowUserToAddRows = false;
            dataGridView.AllowUserToDeleteRows = false;
            dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView.ReadOnly = true;
            // In virtual mode the grid stores no rows: SetRowCountSync sets the count and
            // CellValueNeeded reads each value from data. Columns are rebuilt because the
            // CellValueNeeded switch selects by these column names.
            dataGridView.VirtualMode = true;
            dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGridView.Columns.Clear();

            this.CreateAndAddColumn<DataGridViewTextBoxColumn>("MachineType", "OS".Translate());
            this.CreateAndAddColumn<DataGridViewTextBoxColumn>("CheckName", "Name".Translate()).Width = 500;
            this.CreateAndAddColumn<DataGridViewTextBoxColumn>("ComputerName", "Computer".Translate());            
            this.CreateAndAddColumn<DataGridViewTextBoxColumn>("SucceedCount", "Succeed".Translate()).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.CreateAndAddColumn<DataGridViewTextBoxColumn>("FailedCount", "Failed".Translate()).DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            var generatedEventsColumn = this.CreateAndAddColumn<DataGridViewTextBoxColumn>("GeneratedEvents", "Generated Events".Translate());
            generatedEventsColumn.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            generatedEventsColumn.Width = 120;
            this.CreateAndAddColumn<DataGridViewTextBoxColumn>("Event_Date", "Date".Translate()).DefaultCellStyle.Format = "d";
            this.CreateAndAddColumn<DataGridViewTextBoxColumn>("CheckType", "Type".Translate()).Width = 800;

                       
            InitProgressSync(100);
            btnRefresh.Image = imageList.Images["StopRefresh"];
            
            anonimizationTimer.Interval = 250;
            anonimizationTimer.Enabled = true;
            anonimizationTimer.Tick += anonimizationTimer_Tick;

            
            // One tick per second updates the countdown label; the reload itself is gated by
            // REFRESH_INTERVAL_SEC.
            timer.Interval = 1000;
                        
            // Starts the first load before the Tick handler is attached. The worker stops the
            // timer while it loads and starts it again when it ends.
            RefreshDataNow();
            TimerStartSync(true);
            
            timer.Tick += timer_Tick;
            dataGridView.CellValueNeeded += dataGridView_CellValueNeeded;
            dataGridView.CellFormatting += dataGridView_CellFormatting;

            this.cbDate.SelectedIndexChanged += cbDate_SelectedIndexChanged;
            dtPicker.Leave += dtPicker_Leave;
            dtPicker.DateSelected += dtPicker_DateSelected;
            dtPicker.KeyUp += dtPicker_KeyUp;

            
            // Check changes only keep the All item exclusive; filtering runs when a popup closes
            // or Enter is pressed in a combo.
            this.osSpecificBoxComboBox.CheckBoxCheckedChanged += osSpecificBoxComboBox_CheckBoxCheckedChanged;
            this.cbComputer.CheckBoxCheckedChanged += cbComputer_CheckBoxCheckedChanged;
            this.checkNamesComboBox.CheckBoxCheckedChanged += checkNamesComboBox_CheckBoxCheckedChanged;
            this.checkTypesComboBox.CheckBoxCheckedChanged += checkTypesComboBox_CheckBoxCheckedChanged;
            this.osSpecificBoxComboBox.OnPopupClosed += combo_OnPopupClosed;
            this.cbComputer.OnPopupClosed += combo_OnPopupClosed;
            this.checkNamesComboBox.OnPopupClosed += combo_OnPopupClosed;
            this.checkTypesComboBox.OnPopupClosed += combo_OnPopupClosed;
            // Selecting a list item can raise both TextChanged and SelectedIndexChanged, so one
            // change may run the filter twice. cbDate_SelectedIndexChanged was attached earlier,
            // so it opens the calendar or updates timeRange before filtering.
            this.cbDate.TextChanged += cbDate_TextChanged;
            // Mono raises no TextChanged when the choice of the list changes.
            this.cbDate.SelectedIndexChanged += cbDate_TextChanged;
            this.osSpecificBoxComboBox.KeyUp += combo_KeyUp;
            this.cbComputer.KeyUp += combo_KeyUp;
            this.checkNamesComboBox.KeyUp += combo_KeyUp;
            this.checkTypesComboBox.KeyUp += combo_KeyUp;
            btnViewEvents.Click += btnViewEvents_Click;
        }

        /// <summary>
        /// The timer is disabled during Anonymize so ticks cannot overlap, and re-enabled in
        /// finally even if it throws.
        /// </summary>
        private void anonimizationTimer_Tick(object sender, EventArgs e)
        {
            System.Windows.Forms.Timer timer = sender as System.Windows.Forms.Timer;
            try
            {
                timer.Enabled = false;
                Anonymize();
            }
            finally
            {
                timer.Enabled = true;
            }
        }

        /// <summary>
        /// Builds one filter-line request per combo in a fixed order: OS family and check type use
        /// FE, computer and check name use CT. It reads the same four combos that ApplyFilter uses.
        /// </summary>
        public List<selmcrmi.FilteringConfig.FilterLine> GetFilter
        {
            get
            {
                List<selmcrmi.FilteringConfig.FilterLine> filterLines = new List<FilterLine>();

                WFEx.AddFilterLine(this.osSpecificBoxComboBox, "os family", filterLines, FieldOperator.FE);
                WFEx.AddFilterLine(this.cbComputer, "monitored machine", filterLines, FieldOperator.CT);
                WFEx.AddFilterLine(this.checkNamesComboBox, "check name", filterLines, FieldOperator.CT);
                WFEx.AddFilterLine(this.checkTypesComboBox, "check type", filterLines, FieldOperator.FE);

                return filterLines;
            }
        }

        /// <summary>
        /// Set by the host. A click without a handler logs an error, and any exception the handler
        /// throws is logged, not rethrown.
        /// </summary>
        public System.EventHandler ViewEventsClickHandler { get; set; }

        void btnViewEvents_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.ViewEventsClickHandler != null)
                {
                    ViewEventsClickHandler(this, EventArgs.Empty);
                }
                else
                {
                    NSMLog.LogError("ViewEventsClickHandler is null!");
                }
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
            }
        }

        /// <summary>
        /// Resuming resets lastRefresh, so the next automatic reload is a full interval away rather
        /// than immediate. Pausing shows "Pause", which stays because timer_Tick returns early
        /// while paused.
        /// </summary>
        void btnRefresh_Click(object sender, EventArgs e)
        {
            if (_isPause)
            {
                btnRefresh.Image = imageList.Images["StopRefresh"];
                lastRefresh = DateTime.UtcNow;
            }
            else
            {
                btnRefresh.Image = imageList.Images["StartRefresh"];
                refreshInfoLabel.Text = "Pause".Translate();
            }
            _isPause = !_isPause;
        }


        #region data loading
        /// <summary>
        /// LoadData calls this from its worker thread, so the call is sent synchronously to the UI
        /// thread that owns the timer.
        /// </summary>
        void TimerStartSync(bool start)
        {
            if (this.InvokeRequired)
            {
                Action<bool> timerStartSync = TimerStartSync;
                this.Invoke(timerStartSync, start);
                return;
            }

            if (start)
            {
                timer.Start();
            }
            else
            {
                timer.Stop();
            }
        }

        /// <summary>
        /// Example: with lastRefresh 12 seconds ago the label reads "Next update in 8 secs"; at
        /// exactly 20 seconds it reads 0; at 21 seconds a reload starts.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            if (_isPause)
                return;

            DateTime now = DateTime.UtcNow;
            TimeSpan ts = now - lastRefresh;
            int secs = (int)ts.TotalSeconds;

            if (secs > REFRESH_INTERVAL_SEC)
            {
                refreshInfoLabel.Text = "Updating".Translate();
                RefreshDataNow();
            }
            else
            {
                refreshInfoLabel.Text = string.Format("Next update in {0} secs".Translate(), Math.Max(0, REFRESH_INTERVAL_SEC - secs));
            }
        }

        /// <summary>
        /// Runs on the UI thread. The timer is stopped first so no tick can start another load;
        /// LoadData restarts it in its finally block.
        /// </summary>
        private void RefreshDataNow()
        {
            //stop timer
            timer.Stop();

            //stop prev. operation

            try
            {
                // An aborted earlier load ends in LoadData's ThreadAbortException handler. A
                // failure to abort is only logged, and a new worker starts anyway.
                _loadDataThread?.Abort();
            }
            catch (Exception exc)
            {
                NSMLog.LogException(exc);
            }
            _loadDataThread = null;

            ThreadStart ts = new ThreadStart(LoadData);
            _loadDataThread = new Thread(ts);
            _loadDataThread.Start();
        }

        /// <summary>
        /// Runs on a worker thread. Every exit, including the early return for anonymization,
        /// passes through finally, which restarts the timer and resets lastRefresh.
        /// </summary>
        public void LoadData()
        {            
            try
            {
                if (EncryptionSettings.AnonymizeData)
                    return;

                // Marks the load as running before tmpData is cleared, so the UI thread leaves
                // tmpData alone until it is refilled.
                lock (syncRoot)
                {
                    _loading = true;
                    tmpData.Clear();
                }

                this.TimerStartSync(false);
                this.InitProgressSync(100);

                var entries = MonitoringRepository.GetData();

                lock (syncRoot)
                {
                    // The data is added and the flag cleared in one lock, so ApplyFilter never
                    // sees the flag cleared over a partial list.
                    tmpData.AddRange(entries);
                    _loading = false;
                }
                ApplyFilter();
            }
            catch (ThreadAbortException)
            {
                //thread aborted
            }
            catch (ThreadStartException)
            {
                //Thread is aborted before thread really start...
            }
            catch (Exception exc)
            {
                // Any other failure pauses automatic refresh and shows the error state. The lambda
                // is declared null first so it can call itself through Invoke when it runs off the
                // UI thread.
                NSMLog.LogException(exc);
                _isPause = true;
                Action writeErrorMessage = null;
                writeErrorMessage = () =>
                {
                    if (this.InvokeRequired)
                        this.Invoke(writeErrorMessage);
                    else
                    {
                        btnRefresh.Image = imageList.Images["StartRefresh"];
                        refreshInfoLabel.Text = "Pause (error loading data)".Translate();
                    }
                };
                writeErrorMessage();
            }
            finally
            {
                // Runs after success, abort or error. It fills the progress bar, clears _loading,
                // in case an abort came while it was set, resets the countdown and restarts the
                // timer. The timer restarts even when paused; timer_Tick then does nothing.
                this.SetProgressSync(100);
                lock (syncRoot)
                {
                    _loading = false;
                    lastRefresh = DateTime.UtcNow;
                }
                this.TimerStartSync(true);
                _loadDataThread = null;
            }
        }

        /// <summary>
        /// Called from the worker or from FilterChanged, and always sent synchronously to the UI
        /// thread. Each item must pass all five tests to be shown; for example, a Linux item while
        /// only "Windows" is checked in the OS combo goes to unfiltredData.
        /// </summary>
        void ApplyFilter()
        {
            if (this.InvokeRequired)
            {
                Action asyncAction = ApplyFilter;
                this.Invoke(asyncAction);
            }
            else
            {
                lock (syncRoot)
                {
                    if (_loading)
                        return;

                    // The row count drops to 0 before the lists are cleared, so the grid does not
                    // ask for rows that no longer exist.
                    this.SetRowCountSync(0);
                    data.Clear();
                    unfiltredData.Clear();
                    // tmpData is copied and emptied, so after filtering every item is in exactly
                    // one of data and unfiltredData.
                    var tmp = tmpData.ToArray();
                    tmpData.Clear();

                    foreach (var item in tmp)
                    {
                        // These untranslated strings match the OS items that InitCheckCombos adds;
                        // IsValueSelected compares them ignoring case.
                        string os = "Windows";
                        if (item.IsLinux)
                            os = "Linux";

                        bool show = this.IsValueSelected(this.osSpecificBoxComboBox, os);
                        show = show && this.IsValueSelected(this.cbComputer, item.Computer);
                        show = show && this.IsValueSelected(this.checkNamesComboBox, item.CheckName);
                        show = show && this.IsValueSelected(this.checkTypesComboBox, item.CheckType);
                        show = show && this.IsDateSelected(this.cbDate, item);

                        if (show)
                        {
                            data.Add(item);
                        }
                        else
                        {
                            unfiltredData.Add(item);
                        }
                    }

                    this.SetRowCountSync(data.Count);
                }
            }
        }

        /// <summary>
        /// Cutoffs use local time cut down to the whole hour. Example: at 14:37 on day D, "Last 24
        /// hours" keeps items from 14:00 on day D-1 onward, and "Last 7 days" from 14:00 on day
        /// D-7. Any other text is read as MM/dd/yy. If it cannot be read, for example while the
        /// text is "Specific date", time is MinValue and every item passes. A read date becomes
        /// 12:00 that day, and only items whose Event_Date is exactly that moment pass.
        /// </summary>
        private bool IsDateSelected(ComboBox combo, MonitoringDashboardItem item)
        {


            var date = combo.Text;
            DateTime current = DateTime.Now;
            DateTime currentDateHour = new DateTime(current.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, 0, 0);
            DateTime itemDateHour;
            DateTime time;

            if (string.CompareOrdinal(date, LAST_24_HOURS) == 0)
            {//Last 24 Hours
                {
                    currentDateHour = currentDateHour.AddDays(-1);
                }

                return item.Event_Date >= currentDateHour;
            }


            if (string.CompareOrdinal(date, LAST_7_DAYS) == 0)
            {
                currentDateHour = currentDateHour.AddDays(-7);
                return item.Event_Date >= currentDateHour;
            }


            itemDateHour = item.Event_Date;
            DateTime.TryParseExact(date, "MM/dd/yy", CultureInfo.CurrentCulture, DateTimeStyles.None, out time);

            if (time == DateTime.MinValue)
                return true;

            time = new DateTime(time.Year, time.Month, time.Day);
            time = time.AddHours(12); 

            return itemDateHour == time;

        }

        /// <summary>
        /// An empty combo lets everything through, and so does a checked All item at index 0.
        /// Otherwise the value must match the text of a checked item, ignoring case. If nothing is
        /// checked the result is false, though NormalizeCombo rechecks index 0 in that case.
        /// </summary>
        bool IsValueSelected(CheckBoxComboBox combo, string value)
        {
            if (combo.CheckBoxItems.Count == 0)
                return true;

            for (int i = 0; i < combo.CheckBoxItems.Count; i++)
            {
                var item = combo.CheckBoxItems[i];
                if (item.Checked)
                {
                    if (i == 0)//all selceted
                    {
                        return true;
                    }
                    if (String.Compare((string)item.ComboBoxItem, value, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        return true; ;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The grid asks for each value by column name. Row indexes past data.Count are ignored,
        /// which covers a moment when the row count and data disagree. The OS column shows
        /// translated text, though filtering uses the untranslated names.
        /// </summary>
        private void dataGridView_CellValueNeeded(object sender, DataGridViewCellValueEventArgs e)
        {
            if (e.RowIndex >= data.Count)
                return;

            MonitoringDashboardItem item = data[e.RowIndex];
            try
            {
                switch (dataGridView.Columns[e.ColumnIndex].Name)
                {
                    case "CheckName":
                        e.Value = item.CheckName;
                        break;
                    case "ComputerName":
                        e.Value = item.Computer;
                        break;
                    case "SucceedCount":
                        e.Value = item.SucceedCount;
                        break;
                    case "FailedCount":
                        e.Value = item.FailedCount;
                        break;
                    case "CheckType":
                        e.Value = item.CheckType;
                        break;
                    case "Event_Date":
                        e.Value = item.Event_Date;
                        break;
                    case "MachineType":
                        e.Value = item.IsLinux ? "Linux".Translate() : "Windows".Translate();
                        break;
                    case "GeneratedEvents":
                        e.Value = item.GeneratedEvents;
                        break;
                }
            }
            catch (Exception exc)
            {
                LANDETROLog.LogError("[NSMDashboard].[dataGridView_CellValueNeeded] {0}", exc.ToString());
            }
        }

        /// <summary>
        /// Colours the whole row by its counts: no failures is dark green, even when both counts
        /// are 0; failures with no successes is red; mixed is orange. Example: 5/0 is green, 0/3 is
        /// red, 2/1 is orange.
        /// </summary>
        private void dataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            int rowIndex = e.RowIndex;
            if (rowIndex < 0 || rowIndex >= data.Count)
                return;
            int successResults = data[rowIndex].SucceedCount;
            int failedResults = data[rowIndex].FailedCount;

            if (failedResults == 0)
            {
                e.CellStyle.ForeColor = Color.DarkGreen;
            }
            else if (successResults == 0)
            {
                e.CellStyle.ForeColor = Color.Red;
            }
            else
            {
                e.CellStyle.ForeColor = Color.Orange;
            }

        }

        /// <summary>
        /// Sent to the UI thread when needed. Negative counts become 0, and Refresh repaints so
        /// cells are read again from the current data.
        /// </summary>
        void SetRowCountSync(int rowCount)
        {
            if (this.InvokeRequired)
            {
                Action<int> setrowcount = SetRowCountSync;
                this.Invoke(setrowcount, rowCount);
                return;
            }

            rowCount = Math.Max(0, rowCount); //do not allow negative rows count
            
            dataGridView.RowCount = rowCount;
            dataGridView.Refresh();
        }

        /// <summary>
        /// The value is set to 0 before the range, so it starts empty whatever the previous value
        /// was.
        /// </summary>
        void InitProgressSync(int maxSize)
        {
            if (progressBar.InvokeRequired)
            {
                Action<int> setminmaxvalues = InitProgressSync;
                progressBar.Invoke(setminmaxvalues, maxSize);
                return;
            }

            progressBar.Value = 0;
            progressBar.Minimum = 0;
            progressBar.Maximum = maxSize;
        }

        /// <summary>
        /// The value is capped at Maximum and never moves back. Example: with Maximum 100 and the
        /// bar at 60, a call with 40 leaves 60 and a call with 150 sets 100.
        /// </summary>
        void SetProgressSync(int value)
        {
            if (this.InvokeRequired)
            {
                Action<int> setvalue = SetProgressSync;
                this.Invoke(setvalue, value);
                return;
            }

            int val = Math.Min(progressBar.Maximum, value);
            val = Math.Max(val, progressBar.Value);
            progressBar.Value = val;
        }

        void SetDateLabelSync()
        {
            // date is also the out target of TryParseExact below; a failed parse leaves MinValue
            // there, but the label is then hidden.
            DateTime date = DateTime.UtcNow;
            var rangeText = cbDate.Text;

            // For "Last 24 hours" the TryParse is short-circuited, so date keeps UtcNow and the
            // label shows today's UTC date. A parsed specific date shows that date, and "Last 7
            // days" hides the label.
            if (rangeText.Equals("Last 24 hours".Translate()) || DateTime.TryParseExact(rangeText, "MM/dd/yy", CultureInfo.CurrentCulture, DateTimeStyles.None, out date))
            {
                lbDate.Visible = true;
                lbDate.Text = date.ToString(FormatUtils.FormatDate);
                return;
            }
            lbDate.Visible = false;
        }

        /// <summary>
        /// Fills the combos after their All items. Computer names come from the computer list, and
        /// names already in the combo are not added again. OS items are the untranslated "Windows"
        /// and "Linux" that ApplyFilter compares against.
        /// </summary>
        void InitCheckCombos()
        {
            //add all the compputers into the combo and remove the duplicates
            var currentValues = new object[cbComputer.Items.Count];
            cbComputer.Items.CopyTo(currentValues, 0);

            foreach (var item in ComputersManagerWrapper.GetAllComputers())
            {
                var computerName = item.Name;
                var existing = currentValues.FirstOrDefault(c => c.ToString() == computerName);

                if (existing == null)
                    cbComputer.Items.Add(computerName);

            }
            osSpecificBoxComboBox.Items.Add("Windows");
            osSpecificBoxComboBox.Items.Add("Linux");

            List<string> names = new List<string>();
            List<string> types = new List<string>();
            Action<AllProperties> recursiveCallback = null;
            // Walks the property tree: nodes that implement ICheckAllProperties add their name
            // and, if their custom-properties type has a CTAttribute, that attribute's
            // description. Other nodes are searched through their Children, and a check's own
            // children are not visited. The lambda is declared null first so it can call itself.
            recursiveCallback = (AllProperties item) =>
                {
                    if (item is ICheckAllProperties)
                    {
                        //add name                        
                        string name = item.GeneralPropeties.Name;
                        if (!names.Contains(name))
                        {
                            names.Add(name);
                        }

                        //add type
                        Type customPropertiesType = item.CustomPropertiesObject.GetType();
                        CTAttribute ctAttribute = customPropertiesType.FindFirstAttribute<CTAttribute>(true);
                        if (ctAttribute != null)
                        {
                            string typeDescription = ctAttribute.Description;
                            if (!types.Contains(typeDescription))
                            {
                                types.Add(typeDescription);
                            }
                        }
                    }
                    else
                    {
                        foreach (AllProperties child in item.Children)
                        {
                            recursiveCallback(child);
                        }
                    }
                };

            foreach (AllProperties item in PropertiesRoot.ServiceInstance.Children)
            {
                recursiveCallback(item);
            }

            // Sorting keeps each list alphabetical after the All item; Contains keeps values
            // already in a combo from appearing twice.
            names.Sort();
            types.Sort();

            foreach (var item in names)
            {
                if (!this.checkNamesComboBox.Items.Contains(item))
                {
                    this.checkNamesComboBox.Items.Add(item);
                }
            }

            foreach (var item in types)
            {
                if (!this.checkTypesComboBox.Items.Contains(item))
                {
                    this.checkTypesComboBox.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Creates T through its parameterless constructor. The Name is the key CellValueNeeded
        /// switches on, and the column is returned so callers can adjust width or style.
        /// </summary>
        private T CreateAndAddColumn<T>(string columnName, string headerText) where T : DataGridViewColumn
        {
            T column = Activator.CreateInstance(typeof(T)) as T;
            column.HeaderText = headerText;
            column.Name = columnName;
            column.ReadOnly = true;
            column.Resizable = DataGridViewTriState.True;
            column.SortMode = DataGridViewColumnSortMode.Automatic;

            dataGridView.Columns.Add(column);
            return column;
        }

        #endregion


        #region datefilter controls event
        /// <summary>
        /// "Specific date" raises the calendar above the grid and focuses it. Any other choice is
        /// remembered in timeRange and closes the calendar; in both cases the date label follows
        /// the new text.
        /// </summary>
        void cbDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (cbDate.Text.Equals("Specific date".Translate()))
            {
                dtPicker.Show();
                dtPicker.BringToFront();
                dtPicker.Focus();
            }
            else
            {
                timeRange = cbDate.Text;
                dtPicker.Hide();
            }

            SetDateLabelSync();
        }

        /// <summary>
        /// When focus leaves without a date chosen, the remembered range text is put back, which
        /// selects the matching item and applies it.
        /// </summary>
        void dtPicker_Leave(object sender, EventArgs e)
        {
            dtPicker.Hide();

            if (cbDate.Text.Equals("Specific date".Translate()))
            {
                cbDate.Text = timeRange;
            }
        }

        /// <summary>
        /// Dates later than now, or more than 14 days before now in UTC, are refused with a
        /// message. An accepted date is formatted MM/dd/yy with the current culture, the same way
        /// IsDateSelected reads it. It replaces any earlier picked date at index 3, so the list
        /// never holds more than four items, and selecting it triggers the label update and a
        /// filter pass.
        /// </summary>
        void dtPicker_DateSelected(object sender, DateRangeEventArgs e)
        {
            if (e.Start > DateTime.UtcNow || e.Start < DateTime.UtcNow.AddDays(-14))
            {
                var msg = string.Format("Please select a date within the last {0} days".Translate(), 7);
                MsgBox.Show(msg,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
            else
            {
                timeRange = string.Format("{0:MM/dd/yy}", e.Start);

                if (cbDate.Items.Count > 3)
                {
                    cbDate.Items.RemoveAt(3);
                }
                cbDate.Items.Add(this.timeRange);
                cbDate.SelectedIndex = 3;
                dtPicker.Hide();
            }
        }

        /// <summary>
        /// Escape only hides the calendar. The combo keeps "Specific date", so every item passes
        /// the date test.
        /// </summary>
        void dtPicker_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                dtPicker.Hide();
            }
        }

        #endregion

        #region checkbox combo event
        /// <summary>
        /// Each of the four handlers detaches itself while NormalizeCombo changes other items, so
        /// those changes do not call it again, and reattaches in finally. The sender is the item
        /// whose check changed.
        /// </summary>
        void osSpecificBoxComboBox_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                osSpecificBoxComboBox.CheckBoxCheckedChanged -= osSpecificBoxComboBox_CheckBoxCheckedChanged;
                var allSelceted = this.ALL_OS;
                var selectedItem = sender as CheckBoxComboBoxItem;
                var combo = this.osSpecificBoxComboBox;
                NormalizeCombo(combo, selectedItem, allSelceted);
            }
            finally
            {
                osSpecificBoxComboBox.CheckBoxCheckedChanged += osSpecificBoxComboBox_CheckBoxCheckedChanged;
            }
        }

        void checkNamesComboBox_CheckBoxCheckedChanged(object sender, EventArgs e)
        {

            try
            {
                checkNamesComboBox.CheckBoxCheckedChanged -= checkNamesComboBox_CheckBoxCheckedChanged;
                var allSelceted = this.ALL_NAMES;
                var selectedItem = sender as CheckBoxComboBoxItem;
                var combo = this.checkNamesComboBox;
                NormalizeCombo(combo, selectedItem, allSelceted);
            }
            finally
            {
                checkNamesComboBox.CheckBoxCheckedChanged += checkNamesComboBox_CheckBoxCheckedChanged;
            }
        }

        void cbComputer_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                cbComputer.CheckBoxCheckedChanged -= cbComputer_CheckBoxCheckedChanged;
                var allSelceted = this.ALL_COMPUTERS;
                var selectedItem = sender as CheckBoxComboBoxItem;
                var combo = this.cbComputer;
                NormalizeCombo(combo, selectedItem, allSelceted);
            }
            finally
            {
                cbComputer.CheckBoxCheckedChanged += cbComputer_CheckBoxCheckedChanged;
            }
        }

        void checkTypesComboBox_CheckBoxCheckedChanged(object sender, EventArgs e)
        {
            try
            {
                checkTypesComboBox.CheckBoxCheckedChanged -= checkTypesComboBox_CheckBoxCheckedChanged;
                var allSelceted = this.ALL_TYPES;
                var selectedItem = sender as CheckBoxComboBoxItem;
                var combo = this.checkTypesComboBox;
                NormalizeCombo(combo, selectedItem, allSelceted);
            }
            finally
            {
                checkTypesComboBox.CheckBoxCheckedChanged += checkTypesComboBox_CheckBoxCheckedChanged;
            }
        }

        /// <summary>
        /// Keeps the All item exclusive. Example: with All checked, checking "Linux" unchecks All;
        /// unchecking "Linux" then leaves nothing checked, so index 0 is checked again. Checking
        /// All unchecks every other item, and unchecking it alone with nothing else checked
        /// rechecks it.
        /// </summary>
        private static void NormalizeCombo(CheckBoxComboBox combo, CheckBoxComboBoxItem selectedItem, string allSelectedMarker)
        {
            //check box selection
            if (selectedItem.Text.Equals(allSelectedMarker))
            {
                if (selectedItem.Checked)//checked is being changed!
                {
                    //uncheck all the other options
                    foreach (CheckBoxComboBoxItem item in combo.CheckBoxItems)
                    {
                        item.Checked = item.Text.Equals(allSelectedMarker);
                    }
                }

            }
            else
            {
                if (selectedItem.Checked)
                {
                    //uncheck the All selected checkbox
                    if (combo.CheckBoxItems[allSelectedMarker].Checked)
                        combo.CheckBoxItems[allSelectedMarker].Checked = false;
                }
            }


            if (combo.CheckBoxItems.Count != 0 && combo.CheckBoxItems.FirstOrDefault(i => i.Checked == true) == null)
            {
                combo.CheckBoxItems[0].Checked = true;
            }
        }

        /// <summary>
        /// Runs on the UI thread and does nothing during a load, because that load applies the
        /// current filter when it ends. Both lists go back into tmpData, sorted by Id, so the row
        /// order after a change does not depend on the previous split. The timer stays stopped
        /// during the pass, and lastRefresh is reset so the next reload is a full interval away.
        /// </summary>
        private void FilterChanged()
        {
            lock (syncRoot)
            {
                if (_loading)
                    return;
            }
            try
            {
                this.dataGridView.UseWaitCursor = true;

                this.TimerStartSync(false);
                SetRowCountSync(0);
                tmpData.Clear();
                
                tmpData.AddRange(data.ToArray());                
                data.Clear();

                tmpData.AddRange(unfiltredData.ToArray());                
                unfiltredData.Clear();

                Comparison<MonitoringDashboardItem> c = new Comparison<MonitoringDashboardItem>((a, b) => a.Id.CompareTo(b.Id));
                tmpData.Sort(c);

                ApplyFilter();
            }
            finally
            {
                lastRefresh = DateTime.UtcNow;
                TimerStartSync(true);
                this.dataGridView.UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Enter applies the filter the same way closing the popup does.
        /// </summary>
        private void combo_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.combo_OnPopupClosed(sender, EventArgs.Empty);
            }
        }

        private void combo_OnPopupClosed(object sender, EventArgs e)
        {
            FilterChanged();
        }

        /// <summary>
        /// "Specific date" has no date yet; the filter runs only after a day is picked and its text
        /// becomes the combo text.
        /// </summary>
        private void cbDate_TextChanged(object sender, EventArgs e)
        {
            if (string.CompareOrdinal(cbDate.Text, SPECIFIC_DATE) == 0)
                return;

            FilterChanged();
        }
        #endregion
    }
}
