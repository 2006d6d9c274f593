/*
 * Shows the values of enum T in a drop-down list and keeps the selection in step with an
 * int-valued model property. The inner EnumCombo exposes a bindable EnumValue, and its Callback
 * selects the matching list item whenever that value changes. When the user commits a choice, the
 * handler copies the item's value into EnumValue and writes it by reflection to the property named
 * PropertyName on BaseClass. EnumValue and SetParentValue both return early on an equal value,
 * which stops the two directions from echoing each other.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.UIElements;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class EnumToComboCW<T> : UIControlWrapper<EnumToComboCW<T>.EnumCombo>
    {
        public EnumToComboCW(UIHelper uiHelper, Expression<Func<object>> propertyExpression)
            : base(uiHelper, propertyExpression)
        {
        }

        public override string BindingPropertyName
        {
            get { return "EnumValue"; }
        }

        public override void CustomInit()
        {
            var ctrl = TheControl;
            TheControl.Callback = SourcePropertyChanged;
            // Only a choice the user commits is written to the model: filling the list and showing
            // the model's value select items too.
            ctrl.SelectionChangeCommitted += Control_SelectedIndexChanged;

            var enumType = typeof(T);
            var enumItems = WFEx.ToEnumItems(enumType);
            // DropDownList stops the user from typing text that matches no enum item.
            ctrl.DropDownStyle = ComboBoxStyle.DropDownList;
            ctrl.DataSource = enumItems;
            ctrl.ValueMember = Ex.N(() => enumItems[0].Value);
            ctrl.DisplayMember = Ex.N(() => enumItems[0].Display);
        }

        /// <summary>
        /// These expose the list's drop-down size, so callers can size it without reaching into the
        /// inner combo.
        /// </summary>
        public int ControlDropDownWidth
        {
            get
            {
                return TheControl.DropDownWidth;
            }
            set
            {
                TheControl.DropDownWidth = value;
            }
        }

        public int ControlDropDownHeight
        {
            get
            {
                return TheControl.DropDownHeight;
            }
            set
            {
                TheControl.DropDownHeight = value;
            }
        }

        /// <summary>
        /// Reads the current value by reflection and writes only when it differs, so the model is
        /// not set again when the user picks the value it already holds. Any failure is logged and
        /// shown in a message box rather than thrown, such as a null parent, a missing property or
        /// a value that does not unbox to int.
        /// </summary>
        private void SetParentValue(int value, object parent)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(PropertyName))
                    return;
                var type = parent.GetType();
                var prop = type.GetProperty(PropertyName);
                // The unboxing cast needs the model property to be an int or an int-based enum.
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

        private void SourcePropertyChanged(int newValue)
        {
            // First throws when no item carries newValue, so the model must hold only values that
            // appear in the list.
            TheControl.SelectedItem = (TheControl.DataSource as EnumItem[]).First(i => i.Value == newValue);
        }

        /// <summary>
        /// The handler is detached while it works so that selection changes raised by setting
        /// EnumValue, whose Callback reselects, do not re-enter it. The finally block reattaches it
        /// even if a null SelectedItem throws.
        /// </summary>
        private void Control_SelectedIndexChanged(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            try
            {
                combo.SelectionChangeCommitted -= Control_SelectedIndexChanged;
                var item = TheControl.SelectedItem as EnumItem;
                var value = item.Value;
                // EnumValue is recorded before the model is written, so a change that comes back
                // through the binding finds an equal value and stops there.
                TheControl.EnumValue = value;
                SetParentValue(value, BaseClass);
            }
            finally
            {
                combo.SelectionChangeCommitted += Control_SelectedIndexChanged;
            }
        }

        /// <summary>
        /// A ComboBox with an int EnumValue that data binding can read and write both ways;
        /// Callback lets the wrapper react when the value changes.
        /// </summary>
        public class EnumCombo : ComboBox
        {
            public Action<int> Callback { get; set; }
            /// <summary>
            /// -1 stands for no value yet. OnBindingContextChanged skips reselection while it
            /// holds, and the setter's equality check means that assigning -1 first runs no
            /// Callback.
            /// </summary>
            int _enumValue = -1;
            public EnumCombo()
            {
            }

            /// <summary>
            /// The list is filled when the combo gets its binding context, which may come after
            /// the binding gave it its value: that value's item is selected again.
            /// </summary>
            protected override void OnBindingContextChanged(EventArgs e)
            {
                base.OnBindingContextChanged(e);
                if (Callback != null && _enumValue != -1 && Items.Count > 0)
                    Callback(_enumValue);
            }

            [Bindable(true, BindingDirection.TwoWay)]
            public int EnumValue
            {
                get { return _enumValue; }
                set
                {
                    // An equal value returns early, so Callback runs only on a real change.
                    if (_enumValue == value)
                        return;
                    _enumValue = value;
                    if (Callback != null)
                        Callback(value);
                }
            }
        }
    }
}
