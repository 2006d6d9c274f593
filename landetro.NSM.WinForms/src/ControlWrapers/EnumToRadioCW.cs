/*
 * Shows the values of enum T as radio buttons on the inner EnumPanel and keeps the checked button
 * in step with an int-valued model property. A change to EnumPanel.EnumValue runs Callback, which
 * checks the button whose Tag equals the value. When a button is checked, the handler copies its
 * Tag into EnumValue and writes it by reflection to PropertyName on BaseClass. The equality checks
 * in EnumValue and SetParentValue stop the two directions from echoing each other.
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
    public class EnumToRadioCW<T> : UIControlWrapper<EnumToRadioCW<T>.EnumPanel>
    {
        public EnumToRadioCW(UIHelper uiHelper, Expression<Func<object>> propertyExpression)
            : base(uiHelper, propertyExpression)
        {
        }

        public override string BindingPropertyName
        {
            get { return "EnumValue"; }
        }

        EnumItem[] enumItems { get; set; }

        public override void CustomInit()
        {
            TheControl.Callback = SourcePropertyChanged;
            // The panel starts at zero size with no padding because CustomInit then grows it from
            // the buttons it adds.
            TheControl.Width = 0;
            TheControl.Height = 0;
            TheControl.Padding = new Padding();

            var enumType = typeof (T);
            enumItems = WFEx.ToEnumItems(enumType);
            int maxWidth = 0;
            int maxHeight = 0;

            foreach (var item in enumItems)
            {
                // Docking to the top with no margin stacks the buttons vertically and tightly.
                var rb = new RadioButton { AutoSize = true, Dock = DockStyle.Top, Margin = new Padding() };
                // The Tag holds the enum value as an int, and the handlers unbox it with a hard
                // cast.
                rb.Tag = item.Value;
                rb.Text = item.Display;
                rb.CheckedChanged += rb_CheckedChanged;
                TheControl.Height += rb.Height;
                TheControl.Width = Math.Max(TheControl.Width, TextRenderer.MeasureText(rb.Text, rb.Font).Width);
                TheControl.Controls.Add(rb);
                // These totals add up every button's size. For example, three buttons that each
                // report 100 by 24 give 300 by 72.
                maxWidth += rb.Width;
                maxHeight += rb.Height;
            }

            // The totals replace the sizes built up inside the loop, so the panel ends up as wide
            // as all the buttons together and as tall as all of them.
            TheControl.Width = maxWidth;
            TheControl.Height = maxHeight;
        }

        /// <summary>
        /// Fires for a button losing the check as well as for one gaining it. Each time, it scans
        /// all the buttons and takes the value of any that is checked. Only the sender's handler is
        /// detached, so changes made to other buttons still raise their own handlers.
        /// </summary>
        void rb_CheckedChanged(object sender, EventArgs e)
        {
            var rb = sender as RadioButton;
            try
            {
                rb.CheckedChanged -= rb_CheckedChanged;
                // The RadioButton cast in foreach relies on CustomInit adding nothing but radio
                // buttons to the panel.
                foreach (RadioButton rb2 in TheControl.Controls)
                {
                    if (rb2.Checked)
                    {
                        var val = (int)rb2.Tag;
                        TheControl.EnumValue = val;

                        SetParentValue(val, BaseClass);
                    }
                }
            }
            finally
            {
                rb.CheckedChanged += rb_CheckedChanged;
            }
        }

        /// <summary>
        /// Uses the same reflection write as the combo wrapper. It is skipped when the property
        /// name is blank or the value already matches, and any error is logged and shown in a
        /// message box.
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
        /// Checks the button whose Tag equals newValue and unchecks the others; a value with no
        /// button leaves every button unchecked. Each Checked change raises rb_CheckedChanged,
        /// which writes the same value back, and the equality checks end it there.
        /// </summary>
        private void SourcePropertyChanged(int newValue)
        {
            foreach (var ctrl in TheControl.Controls)
            {
                var rb = ctrl as RadioButton;
                var val = (int)rb.Tag;
                rb.Checked = val == newValue;
            }
        }

        /// <summary>
        /// A Panel counterpart to EnumCombo: it has a bindable int EnumValue that holds -1 until
        /// set, and a Callback that runs on a real change.
        /// </summary>
        public class EnumPanel : Panel
        {
            public Action<int> Callback { get; set; }
            int _enumValue = -1;
            public EnumPanel()
            {
            }

            [Bindable(true, BindingDirection.TwoWay)]
            public int EnumValue
            {
                get { return _enumValue; }
                set
                {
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
