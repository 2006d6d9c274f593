/*
 * Builds the note bar in code from a docked icon, label and button, and restyles them whenever
 * Type or IsClickable is set. Both events are raised with the note itself as sender.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI_Controls
{
    /// <summary>
    /// The note bar at the bottom of the main window: an icon for its Type, the note text and a
    /// close button. Clicking the text raises ClickAction while IsClickable; the close button
    /// raises Close.
    /// </summary>
    [ToolboxItem(false)]
    public class BottomNote : UserControl
    {
        private PictureBox pictureIcon = new PictureBox();
        private Label labelText = new Label();
        private Button buttonClose = new Button();
        private BottomNoteType type = BottomNoteType.Information;
        private bool isClickable;

        public event EventHandler ClickAction;
        public event EventHandler Close;

        public BottomNote()
        {
            this.SuspendLayout();
            pictureIcon.Dock = DockStyle.Left;
            pictureIcon.Width = 24;
            pictureIcon.SizeMode = PictureBoxSizeMode.CenterImage;
            buttonClose.Dock = DockStyle.Right;
            buttonClose.FlatStyle = FlatStyle.Flat;
            buttonClose.FlatAppearance.BorderSize = 0;
            buttonClose.Text = "x";
            buttonClose.Width = 24;
            // The note is passed as sender, not the button. Nothing happens when there is no
            // subscriber.
            buttonClose.Click += delegate(object sender, EventArgs e) { if (Close != null) Close(this, e); };
            labelText.Dock = DockStyle.Fill;
            labelText.TextAlign = ContentAlignment.MiddleLeft;
            // A click on the text is ignored while IsClickable is false.
            labelText.Click += delegate(object sender, EventArgs e) { if (isClickable && ClickAction != null) ClickAction(this, e); };
            // Docking runs from the last added control back. The icon and the button therefore
            // take their left and right strips first, and the label, added first, fills the space
            // between them.
            this.Controls.Add(labelText);
            this.Controls.Add(buttonClose);
            this.Controls.Add(pictureIcon);
            this.Height = 26;
            // Set through the property, not the field, so the information icon is in place from
            // the start.
            this.Type = BottomNoteType.Information;
            this.ResumeLayout(false);
        }

        public BottomNoteType Type
        {
            get { return type; }
            set
            {
                type = value;
                switch (type)
                {
                    // Both error kinds share the error icon. InformationBand and any value not
                    // listed fall to the information icon, and None shows no icon.
                    case BottomNoteType.Error:
                    case BottomNoteType.ErrorBand:
                        pictureIcon.Image = SystemIcons.Error.ToBitmap();
                        break;
                    case BottomNoteType.Warning:
                        pictureIcon.Image = SystemIcons.Warning.ToBitmap();
                        break;
                    case BottomNoteType.Help:
                        pictureIcon.Image = SystemIcons.Question.ToBitmap();
                        break;
                    case BottomNoteType.None:
                        pictureIcon.Image = null;
                        break;
                    default:
                        pictureIcon.Image = SystemIcons.Information.ToBitmap();
                        break;
                }
                // The bands stand out from the other notes by their colour.
                labelText.BackColor = type == BottomNoteType.ErrorBand ? Color.MistyRose
                    : type == BottomNoteType.InformationBand ? Color.LightSteelBlue : Color.Transparent;
            }
        }

        [Localizable(true)]
        public string NoteText
        {
            get { return labelText.Text; }
            set { labelText.Text = value; }
        }

        public bool IsClickable
        {
            get { return isClickable; }
            set
            {
                isClickable = value;
                labelText.Cursor = value ? Cursors.Hand : Cursors.Default;
                // Font(Font, FontStyle) replaces the whole style, so any other style the label's
                // font had is dropped, and a new Font is made on every set.
                labelText.Font = new Font(labelText.Font, value ? FontStyle.Underline : FontStyle.Regular);
            }
        }
    }
}
