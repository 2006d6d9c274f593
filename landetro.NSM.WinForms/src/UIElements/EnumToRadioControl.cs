/*
 * A self-contained radio-button list for an enum, kept in step by reflection with an int-valued
 * property of an INotifyPropertyChanged owner. Init adds one button per enum item, subscribes to
 * the owner's PropertyChanged and then shows the owner's current value. Owner changes set
 * EnumValue, which checks the matching button. A user check sets EnumValue from the checked button
 * and writes it back to the owner. The equality checks in EnumValue and SetParentValue end the
 * echo between the two directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.UIElements
{
    public class EnumToRadioControl : Panel, IUniversalControl
    {
        private int _enumValue = -1;
        public EnumToRadioControl() { }
        public string PropertyName { get; private set; }
        public INotifyPropertyChanged Owner { get; private set; }

        /// <summary>
        /// The padding is stored before Init runs, because the button loop reads UserPadding as it
        /// creates each button.
        /// </summary>
        public void Init<T>(INotifyPropertyChanged owner, Expression<Func<object>> propertyName, Padding? padding)
        {
            UserPadding = padding;
            Init(typeof(T), owner, propertyName);
        }

        public void Init<T>(INotifyPropertyChanged owner, Expression<Func<object>> propertyName)
        {
            Init(typeof(T), owner, propertyName);
        }

        /// <summary>
        /// The owner must not be null; any previous owner is unsubscribed first, so only the latest
        /// owner drives the control.
        /// </summary>
        public void Init(Type enumType, INotifyPropertyChanged owner, Expression<Func<object>> propertyName)
        {
            PropertyName = Ex.N(propertyName);

            if (Owner != null)
                Owner.PropertyChanged -= Owner_PropertyChanged;

            Owner = owner;
            Owner.PropertyChanged += Owner_PropertyChanged;

            var items = WFEx.ToEnumItems(enumType);

            int totalHeight = 0;

            foreach (var item in items)
            {
                var rb = new RadioButton();
                rb.Dock = DockStyle.Top;

                rb.Height = 20;
                rb.AutoEllipsis = false;
                // With AutoCheck on, clicking a button checks it, and WinForms unchecks the other
                // radio buttons in the same panel.
                rb.AutoCheck = true;
                // The enum value is kept in Tag; the handlers and ShowValue read it back with
                // a hard int cast.
                rb.Tag = item.Value;

                // A null UserPadding leaves each button with its default Margin.
                if (UserPadding != null) rb.Margin = UserPadding.Value;

                rb.Text = item.Display;
                rb.CheckedChanged += rb_CheckedChanged;

                this.Controls.Add(rb);
                totalHeight += rb.Height;
            }

            // Reading the owner's value only after the buttons exist lets ShowValue find a button
            // to check. Since EnumValue starts at -1, an owner value of -1 leaves every button
            // unchecked.
            Owner_PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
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
        /// Set only by the padding overload of Init&lt;T&gt;; otherwise it keeps whatever value an
        /// earlier call gave it, or null.
        /// </summary>
        private Padding? UserPadding { get; set; }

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
        /// Fires for buttons losing the check as well as gaining it, and each time it takes the
        /// value of any checked button. Only the sender's handler is detached, so Checked changes
        /// on other buttons still raise their own handlers.
        /// </summary>
        private void rb_CheckedChanged(object sender, EventArgs e)
        {
            var rb = sender as RadioButton;
            try
            {
                rb.CheckedChanged -= rb_CheckedChanged;
                foreach (var rb2 in EnumRadioButtons())
                {
                    if (rb2.Checked)
                    {
                        var val = (int)rb2.Tag;
                        // EnumValue is set before the owner is written, so the owner's
                        // PropertyChanged, if raised, finds an equal value and stops.
                        EnumValue = (int)rb2.Tag;

                        SetParentValue(val, Owner);
                    }
                }
            }
            finally
            {
                rb.CheckedChanged += rb_CheckedChanged;
            }
        }

        [Bindable(true, BindingDirection.TwoWay)]
        public int EnumValue
        {
            get { return _enumValue; }
            set
            {
                if (_enumValue == value) return;
                _enumValue = value;
                ShowValue(value);
            }
        }

        /// <summary>
        /// Checks the button whose Tag equals newValue and unchecks every other. For example,
        /// newValue 2 with buttons tagged 0, 1 and 2 leaves only the button tagged 2 checked. A
        /// value that no button carries leaves them all unchecked.
        /// </summary>
        private void ShowValue(int newValue)
        {
            foreach (var ctrl in EnumRadioButtons())
            {
                var val = (int)ctrl.Tag;
                ctrl.Checked = val == newValue;
            }
        }

        private void Owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A null or empty PropertyName does not match the compare, so that event is ignored.
            if (string.Compare(e.PropertyName, this.PropertyName) != 0) return;
            if (Owner == null) return;
            var type = Owner.GetType();
            var prop = type.GetProperty(PropertyName);
            // The unboxing cast needs the owner's property to be an int or an int-based enum.
            int val = (int)prop.GetValue(Owner, null);
            EnumValue = val;
        }

        /// <summary>
        /// Yields only RadioButton children and skips any other control on the panel, so ShowValue
        /// and the handler read Tag only from radio buttons.
        /// </summary>
        public IEnumerable<RadioButton> EnumRadioButtons()
        {
            foreach (Control ctrl in this.Controls)
            {
                var rb = ctrl as RadioButton;
                if (rb != null) yield return rb;
            }
        }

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
