using System;
using System.Globalization;
using System.Windows.Forms;

namespace CommonUtils
{
    /// <summary>
    /// The kind of input a MultipleControl shows; the second names stand for the same kinds.
    /// </summary>
    public enum ControlType
    {
        TextBox,
        ComboBox,
        DateTimePicker,
        MonthCalendar,

        txtControl = TextBox,
        cmbCustomControl = ComboBox,
        cmbTime = DateTimePicker,
        cmbDate = MonthCalendar
    }

    /// <summary>
    /// One value typed or chosen in the input SelectedControl names: a text box, a list of Items,
    /// a date and time or a date. Value is the text of the input ("" when empty); dates read
    /// "yyyy-MM-dd HH:mm:ss" and "yyyy-MM-dd".
    /// </summary>
    public class MultipleControl : UserControl
    {
        private readonly TextBox textBox = new TextBox();
        private readonly ComboBox comboBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Custom };
        private ControlType selectedControl;

        public MultipleControl()
        {
            foreach (Control control in new Control[] { textBox, comboBox, picker })
            {
                control.Dock = DockStyle.Fill;
                Controls.Add(control);
            }
            Height = textBox.Height;
            SelectedControl = ControlType.TextBox;
        }

        public ControlType SelectedControl
        {
            get { return selectedControl; }
            set
            {
                selectedControl = value;
                textBox.Visible = value == ControlType.TextBox;
                comboBox.Visible = value == ControlType.ComboBox;
                picker.Visible = value == ControlType.DateTimePicker || value == ControlType.MonthCalendar;
                picker.CustomFormat = value == ControlType.MonthCalendar ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss";
            }
        }

        public ComboBox.ObjectCollection Items
        {
            get { return comboBox.Items; }
        }

        public int SelectedIndex
        {
            get { return comboBox.SelectedIndex; }
            set { comboBox.SelectedIndex = value; }
        }

        /// <summary>
        /// Setting null clears every input.
        /// </summary>
        public string Value
        {
            get
            {
                switch (selectedControl)
                {
                    case ControlType.ComboBox:
                        return comboBox.Text;
                    case ControlType.DateTimePicker:
                    case ControlType.MonthCalendar:
                        return picker.Value.ToString(picker.CustomFormat, CultureInfo.InvariantCulture);
                    default:
                        return textBox.Text;
                }
            }
            set
            {
                textBox.Text = value ?? "";
                comboBox.SelectedIndex = value == null ? -1 : comboBox.FindStringExact(value);
                DateTime date;
                if (value != null && DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    picker.Value = date;
            }
        }
    }
}
