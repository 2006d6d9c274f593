using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EventsBrowser.Data;
using DLibCommon.Meta;
using DLibCommon.Row;
using selmcrmi.FilteringConfig;

namespace EventsBrowser.MainControls
{
    public partial class MainView : UserControl
    {
        

        #region Custom Delegate and Publishers

        public delegate void ColumnSortDelegate (ColumnInfo item, bool asc);
        public event ColumnSortDelegate ColumnSort;

        public event EventHandler AddColumn;
        
        /// <summary>
        /// SelectionChanged is only raised with a non-null row, together with the description type
        /// the events view reported for it.
        /// </summary>
        public delegate void SelectionChangedDelegate(DRow row, DescriptionType dessriptionType);
        public event SelectionChangedDelegate SelectionChanged;

        /// <summary>
        /// Notifies that the user requested to create a query
        /// </summary>
        public event EventHandler CreateQueryClicked;

        /// <summary>
        /// Notifies that the user requested to refresh the data list
        /// </summary>
        public event EventHandler RefreshListData;

        /// <summary>
        /// Notifies that the user requested to find events based on their description
        /// </summary>
        public event EventHandler FindEventsClicked;

        /// <summary>
        /// Notifies that the user changed the description colors
        /// </summary>
        public event EventHandler ColorsChanged;

        /// <summary>
        /// Returns a reference to the main events view
        /// </summary>
        public EventsMainView EvtMainView
        {
            get { return eventsMainView; }
        }

        /// <summary>
        /// Receives a value indicating whether the description field was clicked or not.
        /// Sets a value indicating whether the description field was clicked or not.
        /// </summary>
        public bool DescriptionFieldClicked
        {
            // Both click flags live in the events view. This control only passes reads and writes
            // through to it.
            get { return eventsMainView.DescriptionFieldClicked; }
            set { eventsMainView.DescriptionFieldClicked = value; }
        }

        /// <summary>
        /// Receives a value indicating whether the description value was clicked or not.
        /// Sets a value indicating whether the description value was clicked or not.
        /// </summary>
        public bool DescriptionValueClicked
        {
            get { return eventsMainView.DescriptionValueClicked; }
            set { eventsMainView.DescriptionValueClicked = value; }
        }

        /// <summary>
        /// A delegate that is invoked  when the users clicks the find rule button
        /// </summary>
        public event EventHandler FindRule;

        /// <summary>
        /// A delegate that is invoked  when the users clicks the create rule button
        /// </summary>
        public event EventHandler CreateRule;

        /// <summary>
        /// Raises the <see cref="FindRule"/> event.
        /// </summary>
        private void OnFindRule()
        {
            if (FindRule != null)
            {
                // The EventArgs passed is null, not EventArgs.Empty, so FindRule handlers must not
                // dereference their second argument. The same holds for the other EventHandler
                // events raised by this control.
                FindRule(this, null);
            }
        }

        /// <summary>
        /// Raises the <see cref="CreateRule"/> event.
        /// </summary>
        private void OnCreateRule()
        {
            if (CreateRule != null)
            {
                CreateRule(this, null);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Receives/sends the IListUtils to the main view. Used to filter events.
        /// </summary>
        public IListUtils ListUtils
        {
            // This property is write-only. The value is only handed on to the events view, where
            // it is used for filtering.
            set { eventsMainView.ListUtils = value; }
        }

        /// <summary>
        /// Receives the selected row.
        /// </summary>
        public DRow SelectedRow
        {
            get { return eventsMainView.SelectedRow; }
        }

        /// <summary>
        /// Receives the selected column.
        /// </summary>
        public selmcrmi.FilteringConfig.ColumnInfo SelectedColumn
        {
            get { return eventsMainView.SelectedColumn; }
        }

        /// <summary>
        /// Receives/sends the description type of the events.
        /// The setting updates the combo in the main view, since it does cascade the settings does not 
        /// fire the DescriptionType changed in the main view
        /// </summary>
        public DescriptionType DescriptionType
        {
            get { return eventsMainView.DescriptionType; }
            set { eventsMainView.DescriptionType = value; }
        }

        /// <summary>
        /// Sets the description type avoiding that it fires the DescriptionType changes in the main view
        /// </summary>
        /// <param name="newDescType">THe new desription type</param>
        public void SetDescriptionTypeNoCascade(DescriptionType newDescType)
        {
            // This assigns straight to the events view, exactly as the DescriptionType setter
            // does.
            eventsMainView.DescriptionType = newDescType;
        }

        /// <summary>
        /// Receives/sends the selected description column.
        /// </summary>
        public string SelectedDescColum
        {
            get { return eventsMainView.SelectedDescColumn; }
            set { eventsMainView.SelectedDescColumn = value; }
        }

        /// <summary>
        /// Receives/sends the selected description value.
        /// </summary>
        public string SelectedDescValue
        {
            get { return eventsMainView.SelectedDescValue; }
            set { eventsMainView.SelectedDescValue = value; }
        }

        /// <summary>
        /// Determines that the description tabs are available
        /// </summary>
        public void ShowDescriptionTabs(bool isWindowsEvent)
        {
            eventsMainView.ShowDescriptionTabs(isWindowsEvent);
        }

        /// <summary>
        /// Receives/sends the visibility of the customize view.
        /// </summary>
        public bool ShowCustomizeView
        {
            // This is the top settings strip. It starts hidden, and its Close event hides it
            // again, so showing it is always up to the hosting window.
            get { return pnlTop.Visible; }
            set { pnlTop.Visible = value; }
        }

        /// <summary>
        /// Receives/sends the value indicating whether the selected column has been changed
        /// </summary>
        public bool ColumnChanged
        {
            get { return eventsMainView.ColumnChanged; }
            set { eventsMainView.ColumnChanged = value; }
        }

        /// <summary>
        /// Returns the current column map
        /// </summary>
        public ColumnsMap CurrentColumnMap
        {
            get { return eventsMainView.CurrentColumnMap; }
        }

        #endregion

        /// <summary>
        /// Builds a main view
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Refreshes the data in the main (events) view
        /// </summary>
        /// <param name="data">Data to be displayed</param>
        public void RefreshData(List<DRow> data)
        {
            eventsMainView.RefreshData(data);
        }

        /// <summary>
        /// Refreshes the cache that holds colors based on description types
        /// </summary>
        /// <param name="colors">Fresh collection of colors</param>
        internal void RefreshColorsCache(List<Color> colors)
        {
            // Replaces the events view's color cache as a whole rather than merging with the
            // previous colors.
            eventsMainView.ColorCache = colors;
        }

        /// <summary>
        /// Updates the columns to be displayed
        /// </summary>
        /// <param name="cols">Columns to be displayed</param>
        internal void SetColumns(ColumnsMap cols)
        {
            ColumnsManager columnsManager = new ColumnsManager();

            // The events view receives the new map before CurrentColumnMap is read below. The
            // settings strip's mapped columns are then computed from whatever map the view holds
            // after this call, matched against the data manager's full column list.
            eventsMainView.SetColumns(cols);
            //update the columns
            customizeGeneralSettings.MappedColumns =
                columnsManager.GetMappedColumns(this.CurrentColumnMap.Columns, EventsBrowserMain.dataManager.Columns);
        }

        /// <summary>
        /// Reserved for enabling/disabling features while a query runs; currently has no effect
        /// </summary>
        /// <param name="queryrunning">An indication whether a query is running or not</param>
        public void SetStateControls(bool queryrunning)
        {
        }

        /// <summary>
        /// Updates the description fields
        /// </summary>
        /// <param name="description">Description to be updated</param>
        /// <param name="importance">Importance level of the event</param>
        /// <param name="title">Title of the event</param>
        internal void SetDescription(string description, int importance, string title, Color color, string log)
        {
            eventsMainView.SetDescription(description, importance, title, color, log);
        }

        /// <summary>
        /// Clears any sort icon in the column(s)
        /// </summary>
        internal void ClearSortedColumn()
        {
            eventsMainView.ClearSortColumn();
        }

        internal void SetXmlDescription(string xmlDescription)
        {
            eventsMainView.SetXMLDescription(xmlDescription);
        }

        #region Event handlers re-used/re-fired in the action logic main view

        private void eventsMainView_SelectionChanged(DRow row, DescriptionType desciptionType)
        {
            OnSelectionChanged(row, desciptionType);
        }


        /// <summary>
        /// Raises the <see cref="SelectionChanged"/> event.
        /// </summary>
        private void OnSelectionChanged(DRow row, DescriptionType descriptionType)
        {
            // Null rows are dropped here, so SelectionChanged subscribers always receive a
            // non-null row. A cleared selection raises nothing outward.
            if(SelectionChanged != null && row != null)
            {
                SelectionChanged(row, descriptionType);
            }
        }

        /// <summary>
        /// Raises the <see cref="FindEventsClicked"/> event.
        /// </summary>
        private void OnFindEventsClicked()
        {
            if (FindEventsClicked != null)
            {
                FindEventsClicked(this, null);
            }
        }

        private void eventsMainView_ColumnSort(ColumnInfo item, bool asc)
        {
            // Sort requests with no column are swallowed here, so ColumnSort handlers always get a
            // non-null item and can read it without checking.
            if (ColumnSort != null && item != null)
            {
                ColumnSort(item, asc);
            }
        }

        #endregion

        private void customizeView_Close(object sender, EventArgs e)
        {
            ShowCustomizeView = false;
        }

        public void LoadDescriptionPosition()
        {
           // Order matters. The stored setting is applied to the events view first, and the
           // settings strip then copies the view's value, so both show the same position after
           // loading.
           eventsMainView.DescriptionPosition = DescriptionSettings.DescriptionPosition;
           customizeGeneralSettings.DescriptionPosition = eventsMainView.DescriptionPosition;
        }

        private void customizeGeneralSettings_DescriptionChanged(object sender, EventArgs e)
        {
            // The choice is kept in DescriptionSettings as well as applied to the view. It only
            // reaches storage when SaveDescriptionPosition is called, and LoadDescriptionPosition
            // reads it back from there.
            DescriptionSettings.DescriptionPosition = customizeGeneralSettings.DescriptionPosition;
            eventsMainView.DescriptionPosition = customizeGeneralSettings.DescriptionPosition;
        }

        public void SaveDescriptionPosition()
        {
            // Persists the position last stored in DescriptionSettings, whether it came from
            // LoadDescriptionPosition or from a change in the settings strip.
            DescriptionSettings.SaveDescriptionPosition();
        }

        internal void SetCustomizeData(IList<DColInfo> columnList)
        {
            customizeGeneralSettings.Columns = columnList;
        }

        /// <summary>
        /// Raises the <see cref="ColorsChanged"/> event.
        /// </summary>
        private void OnColorsChanged()
        {
            if (ColorsChanged != null)
            {
                ColorsChanged(this, null);
            }
        }

        /// <summary>
        /// Raises the <see cref="CreateQueryClicked"/> event.
        /// </summary>
        private void OnCreateQueryClicked()
        {
            if (CreateQueryClicked != null)
            {
                CreateQueryClicked(this, null);
            }
        }

        /// <summary>
        /// Raises the <see cref="RefreshListData"/> event.
        /// </summary>
        private void OnRefreshDataClicked()
        {
            if (RefreshListData != null)
            {
                RefreshListData(this, null);
            }
        }

        /// <summary>
        /// A color change in the settings strip is raised outward only. The host is expected to
        /// rebuild the colors and pass them back through RefreshColorsCache.
        /// </summary>
        private void customizeGeneralSettings_ColorsChanged(object sender, EventArgs e)
        {
            OnColorsChanged();
        }

        internal void RefreshList()
        {
            this.eventsMainView.RefreshList();
        }

        private void eventsMainView_CreateQueryClicked(object sender, EventArgs e)
        {
            this.OnCreateQueryClicked();
        }

        private void eventsMainView_RefreshListData(object sender, EventArgs e)
        {
            this.OnRefreshDataClicked();
        }

        private void eventsMainView_FindEventsClicked(object sender, EventArgs e)
        {
            this.OnFindEventsClicked();
        }

        private void customizeGeneralSettings_Close(object sender, EventArgs e)
        {
            ShowCustomizeView = false;
        }

        private void eventsMainView_FindRule(object sender, EventArgs e)
        {
            OnFindRule();
        }

        internal void UpdateColorFilterValue(DRow row)
        {
            // Any failure while updating the color filter is logged with its message only and not
            // rethrown, so the caller carries on as if the update had succeeded.
            try
            {
                customizeGeneralSettings.UpdateColorFilterValue(row);
            }
            catch(Exception x)
            {
                LANDETROLog.LogInfo( x.Message );
            }
        }

        private void eventsMainView_CreateRule(object sender, EventArgs e)
        {
            OnCreateRule();
        }

        private void eventsMainView_AddColumn(object sender, EventArgs e)
        {
            this.AddColumn(sender, e);
        }

    }
}
