/*
 * Binds the list box's SelectedValue both ways to one property of an owner object, found by name
 * through reflection. Init subscribes to the owner's PropertyChanged, so a change of that property
 * selects the matching item, and SelectedIndexChanged writes the selected value back to the owner.
 * Values on both sides are compared by their ToString text, which lets an int 5 match a string "5"
 * and stops each side from echoing the other's change. The selection handler is attached only by
 * SetDataSource, so until it has run, selection changes are not written back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using landetro.NSM.Interfaces;

namespace landetro.NSM.WinForms.Controls
{
    public class ListBoxEx : ListBox
    {
        public ListBoxEx()
            : base()
        {
        }
        public string ModelPropertyName
        {
            get;
            private set;
        }
        public IExNotifyPropertyChanged Owner
        {
            get;
            private set;
        }
        public void Init(IExNotifyPropertyChanged owner, Expression<Func<object>> modelPropertyName)
        {
            this.ModelPropertyName = Ex.N(modelPropertyName);
            // Detaches from a previous owner so that a repeated Init does not leave the control
            // reacting to two models.
            if (Owner != null)
            {
                // remove old
                Owner.PropertyChanged -= Owner_PropertyChanged;
            }
            Owner = owner;
            // owner must not be null; subscribing to an event on null throws.
            Owner.PropertyChanged += Owner_PropertyChanged;
        }

        private void Owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the bound property matters; notifications for other names are ignored.
            if (e.PropertyName != ModelPropertyName)
            {
                return;
            }
            var value = GetOwnerValue();
            SetControlValue(value);
        }

        public void SetDataSource(System.Collections.IList dataSource, string valueMember, string displayMamber)
        {
            // The handler is detached while rebinding so that selection changes caused by the
            // binding are not written to the owner.
            this.SelectedIndexChanged -= ListBoxEx_SelectedIndexChanged;

            // DataSource is cleared before the members change so they are not applied to the old
            // list; when the members are unchanged, the list is simply replaced.
            if (this.ValueMember != valueMember || this.DisplayMember != displayMamber)
            {
                this.DataSource = null;
                this.ValueMember = valueMember;
                this.DisplayMember = displayMamber;
            }

            this.DataSource = dataSource;
            // Once the new items are loaded, the owner's current value picks the selection.
            SetControlValue(GetOwnerValue());
            this.SelectedIndexChanged += ListBoxEx_SelectedIndexChanged;
        }

        private void ListBoxEx_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // Detached during the write because setting the owner's property raises
                // PropertyChanged, which calls SetControlValue and could change the selection
                // again; finally reattaches it even if the setter throws.
                this.SelectedIndexChanged -= ListBoxEx_SelectedIndexChanged;
                SetOwnerValue(SelectedValue);
            }
            finally
            {
                this.SelectedIndexChanged += ListBoxEx_SelectedIndexChanged;
            }
        }

        private object GetOwnerValue()
        {
            if (Owner == null)
            {
                return null;
            }

            if (string.IsNullOrWhiteSpace(ModelPropertyName))
            {
                return null;
            }

            // NonPublic lets the binding target private or protected properties too; a missing
            // property yields null rather than an error.
            var bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            var ownerType = Owner.GetType();
            var propertyInfo = ownerType.GetProperty(ModelPropertyName, bf);
            if (propertyInfo == null)
            {
                return null;
            }
            return propertyInfo.GetValue(Owner, null);
        }
        private void SetOwnerValue(object value)
        {
            if (Owner == null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(ModelPropertyName))
            {
                return;
            }

            var ownerValue = GetOwnerValue();
            var ownerValueString = string.Empty;
            if (ownerValue != null)
            {
                ownerValueString = ownerValue.ToString();
            }

            var valueString = string.Empty;
            if (value != null)
            {
                valueString = value.ToString();
            }

            // Equal text means there is nothing to do: for example, when the owner holds 5 and the
            // list selects "5", the setter is not called and no PropertyChanged follows.
            if (valueString == ownerValueString)
            {
                return;
            }

            var bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            var ownerType = Owner.GetType();
            var propertyInfo = ownerType.GetProperty(ModelPropertyName, bf);
            if (propertyInfo == null)
            {
                return;
            }
            // The selected value is passed as is; PropertyInfo.SetValue throws ArgumentException
            // if its type does not fit the property.
            propertyInfo.SetValue(Owner, value, null);
        }

        public void SetControlValue(object value)
        {
            // Owner events may fire on another thread, so the call is repeated on the UI thread
            // through Invoke, which blocks until it is done.
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetControlValue(value)));
                return;
            }
            var dataSource = DataSource as System.Collections.IList;
            if (dataSource == null)
            {
                // Without a list data source there is nothing to match against, so the first item
                // is selected when any exist.
                if (Items.Count > 0)
                {
                    SelectedIndex = 0;
                }
                return;
            }

            var valueString = string.Empty;
            if (value != null)
            {
                valueString = value.ToString();
            }

            var controlValue = GetControlValue();
            var controlValueString = string.Empty;
            if (controlValue != null)
            {
                controlValueString = controlValue.ToString();
            }

            if (controlValueString == valueString)
            {
                return;
            }


            var memberName = this.ValueMember;
            var bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            PropertyInfo memberPropertyInfo = null;
            for (var i = 0; i < dataSource.Count; i++)
            {
                var dsValue = dataSource[i];

                // The property is looked up once on the first item and reused, so all items are
                // expected to share that item's type.
                if (memberPropertyInfo == null)
                {
                    memberPropertyInfo = dsValue.GetType().GetProperty(memberName, bf);
                }

                var memberValue = memberPropertyInfo.GetValue(dsValue, null);
                var memberValueString = string.Empty;
                if (memberValue != null)
                {
                    memberValueString = memberValue.ToString();
                }

                if (memberValueString != valueString)
                {
                    continue;
                }

                // For example, items with Id 1, 2, 3 and a value of 2 select index 1. If the
                // selection handler is attached, this writes the value back to the owner, where
                // the text comparison stops it.
                this.SelectedIndex = i;
                return;
            }

            // No item matches, so the owner is given the control's current selection instead.
            SetOwnerValue(this.SelectedValue);
        }

        public object GetControlValue()
        {
            return SelectedValue;
        }
        /// <summary>
        /// Matches by string value like SetControlValue, but for a ComboBox: an empty or missing
        /// list clears the selection, and no match selects the first item.
        /// </summary>
        static void SetComboValue(ComboBox control, string value)
        {
            var memberName = control.ValueMember;
            var dataSource = control.DataSource as System.Collections.IList;
            if (dataSource == null || dataSource.Count == 0)
            {
                control.SelectedItem = null;
                control.SelectedValue = string.Empty;
                return;
            }

            var bf = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            PropertyInfo memberPropertyInfo = null;
            foreach (var dsValue in dataSource)
            {
                if (memberPropertyInfo == null)
                {
                    memberPropertyInfo = dsValue.GetType().GetProperty(memberName, bf);
                }
                string stringValue = string.Empty;
                var memberValue = memberPropertyInfo.GetValue(dsValue, null);
                if (memberValue != null)
                {
                    stringValue = memberValue.ToString();
                }

                if (stringValue != value)
                {
                    continue;
                }

                control.SelectedItem = dsValue;
                return;
            }

            control.SelectedItem = dataSource[0];
        }
    }
}
