// Stand-in for PresentationControls.CheckBoxComboBox (a combo box whose drop-down lists its items
// with check boxes), which no package registry serves: the members the monitoring dashboard (035)
// calls. Each item of Items has a check box item in CheckBoxItems; the drop-down is a checked
// list of them, its box shows the checked items' texts. Compiled into landetro.NSM.WinForms.dll.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace PresentationControls
{
    public class CheckBoxProperties
    {
        public Color ForeColor { get; set; }
    }

    public class CheckBoxComboBoxItem
    {
        private readonly CheckBoxComboBox owner;
        private bool isChecked;

        internal CheckBoxComboBoxItem(CheckBoxComboBox owner, object comboBoxItem)
        {
            this.owner = owner;
            ComboBoxItem = comboBoxItem;
        }

        /// <summary>
        /// The item of the combo box's Items this check box stands for.
        /// </summary>
        public object ComboBoxItem { get; private set; }

        public string Text
        {
            get { return Convert.ToString(ComboBoxItem); }
        }

        /// <summary>
        /// A change raises the combo box's CheckBoxCheckedChanged with this item as sender.
        /// </summary>
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                owner.OnCheckBoxCheckedChanged(this);
            }
        }

        public override string ToString()
        {
            return Text;
        }
    }

    public class CheckBoxComboBoxItemList : List<CheckBoxComboBoxItem>
    {
        public CheckBoxComboBoxItem this[string text]
        {
            get { return this.FirstOrDefault(i => i.Text == text); }
        }
    }

    public class CheckBoxComboBox : ComboBox
    {
        private readonly CheckBoxComboBoxItemList checkBoxItems = new CheckBoxComboBoxItemList();
        private ToolStripDropDown popup;

        public event EventHandler CheckBoxCheckedChanged;
        public event EventHandler OnPopupClosed;

        public CheckBoxComboBox()
        {
            CheckBoxProperties = new CheckBoxProperties();
        }

        public CheckBoxProperties CheckBoxProperties { get; set; }

        public string DisplayMemberSingleItem { get; set; }

        /// <summary>
        /// One check box item per item of Items, in the same order; items added to Items since the
        /// last call get an unchecked one.
        /// </summary>
        public CheckBoxComboBoxItemList CheckBoxItems
        {
            get
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    if (i < checkBoxItems.Count && ReferenceEquals(checkBoxItems[i].ComboBoxItem, Items[i]))
                        continue;
                    if (i < checkBoxItems.Count)
                        checkBoxItems.RemoveRange(i, checkBoxItems.Count - i);
                    checkBoxItems.Add(new CheckBoxComboBoxItem(this, Items[i]));
                }
                if (checkBoxItems.Count > Items.Count)
                    checkBoxItems.RemoveRange(Items.Count, checkBoxItems.Count - Items.Count);
                return checkBoxItems;
            }
        }

        internal void OnCheckBoxCheckedChanged(CheckBoxComboBoxItem item)
        {
            EventHandler handler = CheckBoxCheckedChanged;
            if (handler != null)
                handler(item, EventArgs.Empty);
            Text = string.Join(", ", checkBoxItems.Where(i => i.Checked).Select(i => i.Text).ToArray());
        }

        /// <summary>
        /// The drop-down is the list of check boxes; closing it raises OnPopupClosed.
        /// </summary>
        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            BeginInvoke(new MethodInvoker(ShowPopup));
        }

        private void ShowPopup()
        {
            DroppedDown = false;
            if (popup != null)
                return;
            CheckedListBox list = new CheckedListBox { CheckOnClick = true, BorderStyle = BorderStyle.None, IntegralHeight = false };
            foreach (CheckBoxComboBoxItem item in CheckBoxItems)
                list.Items.Add(item, item.Checked);
            list.Size = new Size(Math.Max(Width, 120), Math.Min(20 * Math.Max(list.Items.Count, 1) + 4, 300));
            list.ItemCheck += (sender, e) =>
            {
                ((CheckBoxComboBoxItem)list.Items[e.Index]).Checked = e.NewValue == CheckState.Checked;
                // Handlers may check or uncheck other items: the list shows their states again.
                BeginInvoke(new MethodInvoker(() =>
                {
                    for (int i = 0; i < list.Items.Count; i++)
                        if (list.GetItemChecked(i) != ((CheckBoxComboBoxItem)list.Items[i]).Checked)
                            list.SetItemChecked(i, ((CheckBoxComboBoxItem)list.Items[i]).Checked);
                }));
            };
            popup = new ToolStripDropDown { Padding = Padding.Empty, AutoSize = true };
            popup.Items.Add(new ToolStripControlHost(list) { Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = false, Size = list.Size });
            popup.Closed += (sender, e) =>
            {
                popup.Dispose();
                popup = null;
                EventHandler handler = OnPopupClosed;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            };
            popup.Show(this, new Point(0, Height));
            list.Focus();
        }
    }
}
