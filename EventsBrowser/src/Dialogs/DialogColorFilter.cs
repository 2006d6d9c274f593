/*
 * Lists the colour filters held in FilteringConfig in a virtual ListView ordered by priority, and
 * lets the user add, edit, delete and reorder them. Initialize copies the filter pairs into
 * listSortedPriority when the page loads; every row the ListView draws is read back from that list
 * by index. Each edit changes FilteringConfig.BrowserFilters and FilteringConfig.ColorMaps at
 * once, keyed by the filter Id string, and enables Apply. Apply and OK raise the Apply event for
 * subscribers, while Cancel reloads both collections so that those in-memory changes are thrown
 * away.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using CommonUtils.PropertyPage;

using selmcrmi.FilteringConfig;



namespace EventsBrowser.Dialogs
{
    public partial class DialogColorFilter : PropertyPageBase
    {

        public DialogColorFilter()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Filter pairs sorted by ascending Priority; row N of the ListView is element N. The pairs
        /// are copies, but the Filter objects are the same instances as in BrowserFilters.
        /// </summary>
        private List<KeyValuePair<string, Filter>> listSortedPriority;

        /// <summary>
        /// Column list handed to the condition dialog on add and edit; set it before those dialogs
        /// open.
        /// </summary>
        private List<ColumnInfo> mappedColumnsList;

        private void DialogColorFilter_Load(object sender, EventArgs e)
        {
            Initialize();
           
        }

        private void Initialize()
        {
            // Sort a copy of the pairs so the dictionary's own order is left alone.
            listSortedPriority = new List<KeyValuePair<string, Filter>>(FilteringConfig.BrowserFilters);
            listSortedPriority.Sort(CompareFilters);

            // A virtual list shows only as many rows as VirtualListSize, so it has to follow the
            // list's Count after every add or delete.
            listView.VirtualListSize = listSortedPriority.Count;
            listView.MultiSelect = false;
        }

        private void UpdateState()
        {
            // Each button's test narrows the one before: Add is always on, Delete needs a
            // selection, and Edit, Up and Down need exactly one.
            bool enabled = true;
            this.btnAdd.Enabled = enabled;

            enabled &= this.listView.SelectedIndices.Count > 0;
            this.btnDelete.Enabled = this.listView.SelectedIndices.Count > 0;

            enabled &= this.listView.SelectedIndices.Count == 1;
            this.btnEdit.Enabled = enabled;
            // The && short-circuits, so SelectedIndices[0] is read only when exactly one row is
            // selected. Up is off on the first row and Down on the last.
            this.btnUp.Enabled = enabled && this.listView.SelectedIndices[0] != 0;
            this.btnDown.Enabled = enabled && this.listView.SelectedIndices[0] != this.listView.VirtualListSize - 1;
        }

        /// <summary>
        /// Orders by Priority alone, so filters with equal priority have no set order after
        /// List.Sort, which is not stable.
        /// </summary>
        private int CompareFilters(KeyValuePair<string, Filter> x, KeyValuePair<string, Filter> y)
        {
            if (x.Value.Priority == y.Value.Priority)
            {
                return 0;
            }
            else if (x.Value.Priority < y.Value.Priority)
            {
                return -1;
            }
            else
            {
                return 1;
            }
        }

        private void ListViewSelectItem(int index, bool select)
        {
            try
            {
                // Clearing first leaves at most one row selected. With select false the result is
                // an empty selection, and an index out of range also just clears it.
                this.listView.SelectedIndices.Clear();

                if (index >= 0 && index < this.listView.VirtualListSize)
                {
                    if (select)
                    {
                        this.listView.SelectedIndices.Add(index);
                        // Scrolls the virtual list so the row that was moved stays in view.
                        this.listView.EnsureVisible(index);
                    }
                    else
                    {
                        this.listView.SelectedIndices.Remove(index);
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError(ex.Message);
            }
        }

        #region Events

        public delegate void ApplyEventHandler();

        private ApplyEventHandler applyHandlers;

        public event ApplyEventHandler Apply
        {
            add
            {
                ApplyEventHandler current;
                ApplyEventHandler expected;

                current = this.applyHandlers;

                // Lock-free add. If another thread swaps applyHandlers between the read and CompareExchange,
                // the returned value differs from expected and the combine is retried against the
                // newer delegate.
                do
                {
                    expected = current;
                    ApplyEventHandler completeDelegate = (ApplyEventHandler)Delegate.Combine(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref applyHandlers, completeDelegate, expected);
                }
                while (current != expected);
            }
            remove
            {
                ApplyEventHandler current;
                ApplyEventHandler expected;

                current = this.applyHandlers;
                // Same compare-and-swap retry as add; Delegate.Remove returns the list unchanged
                // when value is not subscribed.
                do
                {
                    expected = current;
                    ApplyEventHandler completeDelegate = (ApplyEventHandler)Delegate.Remove(expected, value);
                    current = System.Threading.Interlocked.CompareExchange(ref applyHandlers, completeDelegate, expected);
                }
                while (current != expected);
            }
        }

        private void OnApply()
        {
            // With no subscribers the field is null, so the call is skipped.
            if (this.applyHandlers != null)
            {
                this.applyHandlers();
            }
        }

        #endregion


        #region Virtual List Methods

        private void DeleteFilters()
        {
            if (this.listView.SelectedIndices.Count > 0)
            {
                // Only the first selected index is used; MultiSelect is off, so there is at most
                // one.
                KeyValuePair<string, Filter> selectedPair = this.listSortedPriority[this.listView.SelectedIndices[0]];

                FilteringConfig.BrowserFilters.Remove(selectedPair.Key);
                // The colour map shares the filter's key and must be removed with it, or an orphan
                // colour is left behind.
                FilteringConfig.ColorMaps.Remove(selectedPair.Key);

                this.listSortedPriority.Remove(selectedPair);
            }

            // Renumber after deleting so priorities stay 1..n with no gap; deleting priority 2 of
            // 1,2,3 leaves 1,2.
            UpdatePriorityFilters();
            this.listView.VirtualListSize = this.listSortedPriority.Count;
            this.listView.Refresh();
        }

        private void UpdatePriorityFilters()
        {
            // Priority is the row position plus one, for example rows 0,1,2 get 1,2,3.
            for (int index = 0; index < this.listSortedPriority.Count; index++)
            {
                KeyValuePair<string, Filter> pair = this.listSortedPriority[index];

                if (FilteringConfig.BrowserFilters.ContainsKey(pair.Key))
                {
                    FilteringConfig.BrowserFilters[pair.Key].Priority = index + 1;
                }

                // Since the pair holds the same Filter object as the dictionary, this often writes
                // the same value a second time; it still covers pairs whose key has left the
                // dictionary.
                pair.Value.Priority = index + 1;
            }
        }

        /// <summary>
        /// Swaps the two filters' priorities and re-sorts, so the rows trade places. For example
        /// rows 1 and 2 with priorities 2 and 3 become 3 and 2, and after the sort they appear in
        /// reverse.
        /// </summary>
        private void InterchangeFilters(int firstIndex, int secondIndex)
        {
            KeyValuePair<string, Filter> firstPair, secondPair;
            firstPair = listSortedPriority[firstIndex];
            secondPair = listSortedPriority[secondIndex];

            int firstPriority = firstPair.Value.Priority;

            firstPair.Value.Priority = secondPair.Value.Priority;
            secondPair.Value.Priority = firstPriority;

            if (FilteringConfig.BrowserFilters.ContainsKey(firstPair.Key))
            {
                FilteringConfig.BrowserFilters[firstPair.Key].Priority = firstPair.Value.Priority;
            }

            if (FilteringConfig.BrowserFilters.ContainsKey(secondPair.Key))
            {
                FilteringConfig.BrowserFilters[secondPair.Key].Priority = secondPair.Value.Priority;
            }

            this.listSortedPriority.Sort(CompareFilters);
            this.listView.Refresh();
        }

        private void MoveFilterUp()
        {
            // Callers rely on UpdateState, which enables Up only for a single selection that is
            // not row 0, so selectedItem - 1 is at least 0.
            int selectedItem = this.listView.SelectedIndices[0];

            this.InterchangeFilters(selectedItem, selectedItem - 1);
            // Selection follows the moved filter to its new row, and UpdateState then re-checks Up
            // and Down for that row.
            this.ListViewSelectItem(selectedItem - 1, true);
            this.UpdateState();
        }

        private void MoveFilterDown()
        {
            int selectedItem = this.listView.SelectedIndices[0];

            // Down is enabled only when the row is not the last one, so selectedItem + 1 stays
            // inside the list.
            this.InterchangeFilters(selectedItem, selectedItem + 1);
            this.ListViewSelectItem(selectedItem + 1, true);
           
            this.UpdateState();
        }

        private void AddFilter()
        {
            DialogColorFilterCondition dialogAddColor = new DialogColorFilterCondition();
            dialogAddColor.ColumnsList = this.MappedColumnsList;
            dialogAddColor.IsEdit = false;
            
            Filter newFilter = new Filter();
            // A new filter goes at the end: with 3 filters it gets priority 4, which is why it can
            // be appended without a re-sort.
            newFilter.Priority = this.listSortedPriority.Count + 1;

            dialogAddColor.FilterColor = newFilter;
            

            if (dialogAddColor.ShowDialog() == DialogResult.OK)
            {
                // Keys are the filter Id as text; the same key is used in ColorMaps and as the
                // map's FilterName, and it links the three together.
                FilteringConfig.BrowserFilters.Add(dialogAddColor.FilterColor.Id.ToString(), dialogAddColor.FilterColor);

                ColorMap colorMap = new ColorMap();
                colorMap.Color = dialogAddColor.ColorToInt;
                colorMap.FilterName = dialogAddColor.FilterColor.Id.ToString();

                FilteringConfig.ColorMaps.Add(dialogAddColor.FilterColor.Id.ToString(), colorMap);
                listSortedPriority.Add(new KeyValuePair<string, Filter>(dialogAddColor.FilterColor.Id.ToString(), dialogAddColor.FilterColor));

                this.listView.VirtualListSize = this.listSortedPriority.Count;
                this.listView.Refresh();
            }
        }

        private void EditFilter()
        {
            DialogColorFilterCondition dialogEditColor = new DialogColorFilterCondition();
            dialogEditColor.ColumnsList = this.MappedColumnsList;
            dialogEditColor.IsEdit = true;

            // The dialog edits a clone, so Cancel in the condition dialog leaves the stored filter
            // untouched.
            KeyValuePair<string, Filter> pair = this.listSortedPriority[this.listView.SelectedIndices[0]];

            Filter oldFilter = pair.Value;
             
            dialogEditColor.FilterColor = EventsBrowser.Data.FiltersUtils.CloneFilter(oldFilter);
           
            if (dialogEditColor.ShowDialog() == DialogResult.OK)
            {
                // Remove the old entries before adding the new ones, because the edited clone may
                // carry the same Id and Dictionary.Add throws on a duplicate key.
                FilteringConfig.BrowserFilters.Remove(oldFilter.Id.ToString());
                FilteringConfig.ColorMaps.Remove(oldFilter.Id.ToString());
                
                FilteringConfig.BrowserFilters.Add(dialogEditColor.FilterColor.Id.ToString(), dialogEditColor.FilterColor);

                ColorMap colorMap = new ColorMap();
                colorMap.Color = dialogEditColor.ColorToInt;
                colorMap.FilterName = dialogEditColor.FilterColor.Id.ToString();

                FilteringConfig.ColorMaps.Add(dialogEditColor.FilterColor.Id.ToString(), colorMap);

                this.listSortedPriority.Remove(pair);
                this.listSortedPriority.Add(new KeyValuePair<string, Filter>(dialogEditColor.FilterColor.Id.ToString(), dialogEditColor.FilterColor));
                // Re-sort because the edited pair was appended at the end instead of at its
                // priority position.
                this.listSortedPriority.Sort(CompareFilters);

                this.listView.VirtualListSize = this.listSortedPriority.Count;
                this.listView.Refresh();
            }
        }

        private bool ContainsFilter(string columnName)
        {
            return false;
        }

        #endregion

        public List<ColumnInfo> MappedColumnsList
        {
            get
            {
                return mappedColumnsList;
            }
            set
            {
                mappedColumnsList = value;
            }
        }


       
        #region GUI events

        /// <summary>
        /// e.Item is always assigned, even for an index out of range or after an exception, because
        /// a virtual ListView throws if the handler leaves it null.
        /// </summary>
        private void listView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            ListViewItem item = new ListViewItem();

            try
            {
                if (e.ItemIndex >= 0
                    && e.ItemIndex < this.listSortedPriority.Count)
                {
                    KeyValuePair<string, Filter> pair = this.listSortedPriority[e.ItemIndex];

                    item.SubItems[0].Text = pair.Value.Name;
                    // The second subitem fills the Priority column.
                    item.SubItems.Add(pair.Value.Priority.ToString());

                    if (FilteringConfig.ColorMaps.ContainsKey(listSortedPriority[e.ItemIndex].Key))
                    {
                        // The stored colour is a packed 32-bit ARGB value; filters with no colour
                        // map keep the default text colour.
                        item.ForeColor = System.Drawing.Color.FromArgb(FilteringConfig.ColorMaps[listSortedPriority[e.ItemIndex].Key].Color);
                    }

                }

            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exeption: {0}", ex.Message);
            }

            e.Item = item;
        }

        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.UpdateState();
        }

        private void listView_DoubleClick(object sender, EventArgs e)
        {
            // Edit the selected record
            this.EditFilter();
            // Enabling Apply marks that there are changes that have not been applied yet;
            // btnOK_Click uses this flag.
            btnApply.Enabled = true;
        }

        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Checked so that the Delete key obeys the same rule as the Delete button.
                if (this.btnDelete.Enabled)
                {
                    // Remove the select record
                    this.DeleteFilters();
                    btnApply.Enabled = true;
                }
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // Remove the select record
            this.DeleteFilters();
            btnApply.Enabled = true;
            this.UpdateState();

        }

        private void btnUp_Click(object sender, EventArgs e)
        {
            this.MoveFilterUp();
            btnApply.Enabled = true;
        }

        private void btnDown_Click(object sender, EventArgs e)
        {
            this.MoveFilterDown();
            btnApply.Enabled = true;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            this.AddFilter();
            btnApply.Enabled = true;
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            // Edit the selected record
            this.EditFilter();
            btnApply.Enabled = true;
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Turn Apply off first, so a later OK does not raise Apply again for changes already
            // applied.
            btnApply.Enabled = false;
            this.OnApply();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {

            // OK raises Apply only when there are pending changes, which is when btnApply is still
            // enabled.
            if (btnApply.Enabled == true)
            {
                this.OnApply();
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {

            //reload colorFilters
            FilteringConfig.LoadFilters();
            // Edits went straight into FilteringConfig, so Cancel reloads filters and colour maps
            // to drop them, whether or not they were applied.
            FilteringConfig.LoadColorMaps();
        }

        #endregion
    }
}
