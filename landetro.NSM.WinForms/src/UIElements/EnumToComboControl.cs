/*
 * A self-contained enum drop-down that talks to its owner through reflection and PropertyChanged
 * rather than through a wrapper. Init fills the list from the enum type, subscribes to the owner's
 * PropertyChanged and shows the owner's current value. A change event for PropertyName then reads
 * the property and selects the matching item. When the selection changes, the handler stores the
 * item's value in EnumValue and writes it back to the owner. EnumItem is the entry type the list
 * binds to.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.UIElements
{
    /// <summary>
    /// A list entry whose Value is an int, so every value is read and compared as an int.
    /// </summary>
    public class EnumItem
    {
        public int Value { get; set; }
        public string Display { get; set; }
        public int Order { get; set; }
    }

    public class EnumToComboControl : ComboBox, IUniversalControl
    {
        private int _enumValue = -1;
        public EnumToComboControl() { }
        public string PropertyName { get; private set; }

        public void Init<T>(INotifyPropertyChanged owner, System.Linq.Expressions.Expression<Func<object>> propertyName)
        {
            Init(typeof(T), owner, propertyName);
        }

        /// <summary>
        /// Init may be called again: the previous owner is unsubscribed first so it stops driving
        /// this control. The new owner must not be null, because its event is subscribed at once.
        /// </summary>
        public void Init(Type enumType, INotifyPropertyChanged owner, System.Linq.Expressions.Expression<Func<object>> propertyName)
        {
            PropertyName = Ex.N(propertyName);

            if (Owner != null)
                Owner.PropertyChanged -= Owner_PropertyChanged;

            Owner = owner;
            Owner.PropertyChanged += Owner_PropertyChanged;

            // The handler is detached while DataSource is set, because filling the list selects
            // the first item and would otherwise write that item's value to the owner.
            SelectedIndexChanged -= Control_SelectedIndexChanged;
            var enumItems = WFEx.ToEnumItems(enumType);
            DropDownStyle = ComboBoxStyle.DropDownList;
            DataSource = enumItems;
            ValueMember = Ex.N(() => enumItems[0].Value);
            DisplayMember = Ex.N(() => enumItems[0].Display);
            SelectedIndexChanged += Control_SelectedIndexChanged;

            // Pulls the owner's current value once, so the list shows that value instead of the
            // first item. The resulting selection change reaches SetParentValue, which finds an
            // equal value and writes nothing.
            Owner_PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }

        private void Owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events for other properties are ignored. An event with a null or empty PropertyName
            // does not match either, so it is ignored too.
            if (string.Compare(e.PropertyName, this.PropertyName) != 0)
                return;

            if (Owner == null)
                return;

            var type = Owner.GetType();
            var prop = type.GetProperty(PropertyName);
            // The unboxing cast needs the owner's property to be an int or an int-based enum.
            int val = (int)prop.GetValue(Owner, null);

            ShowValue(val);
        }

        private void ShowValue(int newValue)
        {
            // First throws when no item carries newValue, so the owner must hold only values that
            // are in the list.
            SelectedItem = (DataSource as EnumItem[]).First(i => i.Value == newValue);
        }

        public INotifyPropertyChanged Owner
        {
            get;
            private set;
        }

        /// <summary>
        /// Detached while it runs, because the EnumValue setter reselects and could raise this
        /// event again. The finally block reattaches it even if a null SelectedItem throws.
        /// </summary>
        private void Control_SelectedIndexChanged(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            try
            {
                combo.SelectedIndexChanged -= Control_SelectedIndexChanged;
                var item = SelectedItem as EnumItem;
                var value = item.Value;
                EnumValue = value;
                SetParentValue(value, Owner);
            }
            finally
            {
                combo.SelectedIndexChanged += Control_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Writes by reflection only when the owner's value differs, which ends the loop that
        /// starts with a PropertyChanged from the owner. Any failure, such as a null owner or a
        /// missing property, is logged and shown in a message box.
        /// </summary>
        private void SetParentValue(int value, object parent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(PropertyName))
                    return;
                var type = parent.GetType();
                var prop = type.GetProperty(PropertyName);
                int origVal = (int)prop.GetValue(parent, null);
                if (origVal == value)
                    return;
                prop.SetValue(parent, value, null);
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// An equal value returns early. A new value selects its item through ShowValue; when that
        /// changes the index, SelectedIndexChanged runs and its handler writes the value to the
        /// owner.
        /// </summary>
        [Bindable(true, BindingDirection.TwoWay)]
        public int EnumValue
        {
            get { return _enumValue; }
            set
            {
                if (_enumValue == value)
                    return;
                _enumValue = value;
                ShowValue(value);
            }
        }

        public object ControlInstance
        {
            get { return this; }
        }

        public void ShowWaitCursor()
        {
            this.Cursor = Cursors.WaitCursor;
        }

        public void ShowDefaultCursor()
        {
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// These explicit implementations map IUniversalControl's Enabled and Visible onto the
        /// control's own properties.
        /// </summary>
        bool IUniversalControl.Enabled
        {
            get
            {
                return this.Enabled;
            }
            set
            {
                this.Enabled = value;
            }
        }

        bool IUniversalControl.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }
    }
}
