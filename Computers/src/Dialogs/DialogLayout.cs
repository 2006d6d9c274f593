/*
 * Builds the dialogs of this assembly in code. Each Add method creates one control with the given
 * name, text, position and width at a fixed height, hooks the optional handler, adds the control
 * to the parent and returns it for the caller to keep. MakeDialog turns a form into a fixed,
 * centred dialog with OK and Cancel and routes OK through a callback. The dialogs use that
 * callback both to validate and to copy out their values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Computers.Dialogs
{
    /// <summary>
    /// Places the controls of the page's small dialogs, which are laid out in code: each call adds
    /// one control to the parent at the given place and returns it.
    /// </summary>
    internal static class DialogLayout
    {
        public static Label AddLabel(Control parent, string text, int x, int y, int width)
        {
            // Labels are moved 3 pixels down so their text lines up with a 20-pixel box placed at
            // the same y.
            Label label = new Label { Text = text, Location = new Point(x, y + 3), Size = new Size(width, 18) };
            parent.Controls.Add(label);
            return label;
        }

        public static TextBox AddTextBox(Control parent, string name, int x, int y, int width, EventHandler changed)
        {
            TextBox box = new TextBox { Name = name, Location = new Point(x, y), Size = new Size(width, 20) };
            // A null handler is allowed and hooks nothing.
            if (changed != null)
                box.TextChanged += changed;
            parent.Controls.Add(box);
            return box;
        }

        public static CheckBox AddCheckBox(Control parent, string name, string text, int x, int y, int width, EventHandler changed)
        {
            CheckBox box = new CheckBox { Name = name, Text = text, Location = new Point(x, y), Size = new Size(width, 20) };
            if (changed != null)
                box.CheckedChanged += changed;
            parent.Controls.Add(box);
            return box;
        }

        public static RadioButton AddRadioButton(Control parent, string name, string text, int x, int y, int width, EventHandler changed)
        {
            RadioButton button = new RadioButton { Name = name, Text = text, Location = new Point(x, y), Size = new Size(width, 20) };
            if (changed != null)
                button.CheckedChanged += changed;
            parent.Controls.Add(button);
            return button;
        }

        public static Button AddButton(Control parent, string name, string text, int x, int y, EventHandler click)
        {
            // Every button has the fixed size 75 by 23.
            Button button = new Button { Name = name, Text = text, Location = new Point(x, y), Size = new Size(75, 23) };
            if (click != null)
                button.Click += click;
            parent.Controls.Add(button);
            return button;
        }

        /// <summary>
        /// A fixed dialog with OK and Cancel at the bottom right; OK (the accept button) closes it
        /// with DialogResult.OK when ok returns true.
        /// </summary>
        public static Button MakeDialog(Form form, string text, int width, int height, Func<bool> ok)
        {
            form.Text = text;
            form.ClientSize = new Size(width, height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            // The buttons sit 32 pixels above the bottom, with OK 166 and Cancel 85 from the right
            // edge; in a 420-wide dialog that puts them at x 254 and 335.
            Button btnOK = AddButton(form, "btnOK", "OK", width - 166, height - 32, delegate
            {
                // OK has no DialogResult of its own, so the form stays open when ok returns false.
                // Setting the form's DialogResult closes a modal dialog.
                if (ok())
                    form.DialogResult = DialogResult.OK;
            });
            Button btnCancel = AddButton(form, "btnCancel", "Cancel", width - 85, height - 32, null);
            // Cancel closes the dialog without calling ok.
            btnCancel.DialogResult = DialogResult.Cancel;
            form.AcceptButton = btnOK;
            form.CancelButton = btnCancel;
            // Returned so a caller can disable OK, as the sync dialog does when it is read-only.
            return btnOK;
        }
    }
}
