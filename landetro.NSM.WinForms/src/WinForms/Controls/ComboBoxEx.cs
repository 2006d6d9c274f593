/*
 * A drop-down-only combo box kept in step with one property of an owner object, which it reads and
 * writes by reflection. Init picks the owner and the property. Owner PropertyChanged events for
 * that property push its value into the combo through SetControlValue, and a user selection pushes
 * SelectedValue back through SetOwnerValue. Both sides compare values by their ToString text and
 * skip the write when the text already matches, which stops the two event paths from looping.
 * SetDataSource reads the owner value to choose the initial selection, so it reflects the model
 * only once Init has run.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Collections;
using System.Linq.Expressions;
using System.Reflection;

namespace landetro.NSM.WinForms.Controls
{
    public class ComboBoxEx : ComboBox
    {
        public ComboBoxEx()
        {
            this.DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public string ModelPropertyName { get; private set; }
        public Interfaces.IExNotifyPropertyChanged Owner { get; private set; }


        /// <summary>
        /// Calling again moves the subscription from the previous owner to the new one, so only one
        /// owner drives the combo at a time.
        /// </summary>
        public void Init(Interfaces.IExNotifyPropertyChanged owner, Expression<Func<object>> modelPropertyName)
        {
            ModelPropertyName = Ex.N(modelPropertyName);
            if (Owner != null)
            { 
                this.Owner.PropertyChanged -= Owner_PropertyChanged; 
            }

            this.Owner = owner;
            this.Owner.PropertyChanged += Owner_PropertyChanged;
        }

        void Owner_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != this.ModelPropertyName)
            {
                return;
            }

            object ownerValue = this.GetOwnerValue();
            this.SetControlValue(ownerValue);
        }

        /// <summary>
        /// SelectedIndexChanged is detached while the list is replaced, so selections made during
        /// binding are not written to the owner.
        /// </summary>
        public void SetDataSource(IList dataSource, string valueMember, string displayMamber)
        {        
            this.SelectedIndexChanged -= ComboBoxEx_SelectedIndexChanged;

            if (this.ValueMember != valueMember || this.DisplayMember != displayMamber)
            {
                // Clearing the data source first means the new value and display members are set
                // on an unbound combo before the list is attached.
                this.DataSource = null;
                this.ValueMember = valueMember;
                this.DisplayMember = displayMamber;
            }
            this.DataSource = dataSource;
            this.SetControlValue(this.GetOwnerValue());
            
            this.SelectedIndexChanged += ComboBoxEx_SelectedIndexChanged;
        }

        /// <summary>
        /// Detached during the write and restored in finally, so anything the owner's setter does
        /// to the selection does not re-enter this handler.
        /// </summary>
        void ComboBoxEx_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.SelectedIndexChanged -= ComboBoxEx_SelectedIndexChanged;
                this.SetOwnerValue(this.SelectedValue);
            }
            finally
            {
                this.SelectedIndexChanged += ComboBoxEx_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// Returns null when there is no owner, no property name, or no property of that name,
        /// public or not, on the owner's type.
        /// </summary>
        private object GetOwnerValue()
        {

            if (this.Owner == null)
            {
                return null;
            }
            if (string.IsNullOrWhiteSpace(this.ModelPropertyName))
            { 
                return null; 
            }

            BindingFlags bf = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

            Type ownerType = this.Owner.GetType();
            PropertyInfo propertyInfo = ownerType.GetProperty(this.ModelPropertyName, bf);
            if (propertyInfo == null)
            { 
                return null; 
            }
            return propertyInfo.GetValue(this.Owner, null);
        }

        private void SetOwnerValue(object value)
        {

            if (this.Owner == null) 
            {
                return; 
            }
            
            if (string.IsNullOrWhiteSpace(this.ModelPropertyName)) 
            { 
                return; 
            }

            object ownerValue = this.GetOwnerValue();
            string ownerValueString = string.Empty;
            if (ownerValue != null)
            {
                ownerValueString = ownerValue.ToString();
            }
            string valueString = string.Empty;
            if (value != null)
            {
                valueString = value.ToString();
            }

            // The comparison is on text: an owner value of 5 and a selected value of "5" count as
            // equal, and nothing is written. Null and an empty string also count as equal.
            if (valueString == ownerValueString)
            { 
                return; 
            }

            BindingFlags bf = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

            Type ownerType = this.Owner.GetType();
            PropertyInfo propertyInfo = ownerType.GetProperty(this.ModelPropertyName, bf);
            if (propertyInfo == null) 
            { 
                return; 
            }
            propertyInfo.SetValue(this.Owner, value, null);
        }

        public void SetControlValue(object value)
        {            
            // Marshals the call to the UI thread with Invoke, which blocks until the call
            // completes there.
            if (this.InvokeRequired)
            { 
                Action<object> setControlValue = SetControlValue;
                this.Invoke(setControlValue, value); 
                return; 
            }

            // Without an IList data source, selects the first item, or clears the selection with
            // -1 when there are no items.
            IList dataSource = this.DataSource as IList;
            if (dataSource == null)
            {
                this.SelectedIndex = this.Items.Count > 0 ? 0 : -1;
                return;
            }

            string valueString = string.Empty;
            if (value != null)
            {
                valueString = value.ToString();
            }

            object controlValue = this.GetControlValue();
            string controlValueString = string.Empty;
            if (controlValue != null)
            {
                controlValueString = controlValue.ToString();
            }
            if (controlValueString == valueString)
            {
                return;
            }

            string valueMember = this.ValueMember;
            BindingFlags bf = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            PropertyInfo propertyInfo = null;
            // The value member property is looked up once, from the first item, and reused for the
            // rest. With items whose Id values are 1, 2 and 3 and a value of "2", the loop stops
            // at i = 1 and selects that item. When the handler is attached, the
            // SelectedIndexChanged this raises writes back to the owner, finds equal text and
            // stops.
            for (int i=0;i<dataSource.Count;i++) 
            { 
                object item = dataSource[i];

                if (propertyInfo == null)
                {
                    propertyInfo = item.GetType().GetProperty(valueMember, bf);
                }
                object itemValue = propertyInfo.GetValue(item, null);

                string itemValueString = string.Empty;
                if (itemValue != null)
                {
                    itemValueString = itemValue.ToString();
                }

                if (itemValueString == valueString)
                {
                    this.SelectedIndex = i;
                    return;
                }
            }

            // When no item matches, the owner is given the combo's current selected value instead,
            // so the owner follows the control.
            this.SetOwnerValue(this.SelectedValue);
        }

        public object GetControlValue()
        {
            return this.SelectedValue;
        }

        private static void SetComboValue(ComboBox control, string value)
        {
            string valueMember = control.ValueMember;
            IList dataSource = control.DataSource as IList;
            if (dataSource == null || dataSource.Count == 0)
            {
                control.SelectedItem = null;
                control.SelectedValue = string.Empty;
                return;
            }
            BindingFlags bf = BindingFlags.Public | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;
            PropertyInfo propertyInfo = null;
            foreach (object item in dataSource)
            {
                if (propertyInfo == null)
                {
                    propertyInfo = item.GetType().GetProperty(valueMember, bf);
                }
                string itemValueString = string.Empty;
                object itemValue = propertyInfo.GetValue(item, null);
                if (itemValue != null)
                {
                    itemValueString = itemValue.ToString();
                }
                if (itemValueString == value)
                {
                    control.SelectedItem = item;
                    return;
                }
            }
            control.SelectedItem = dataSource[0];
        }
    }
}
