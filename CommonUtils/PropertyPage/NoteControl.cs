/*
 * Sets a 16-pixel picture, zoomed to fit, at the top left and a text label 22 pixels to its right,
 * and exposes them through Image and Title.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils.PropertyPage
{
    /// <summary>
    /// A note on a property page: a small image and the note's text beside it.
    /// </summary>
    public class NoteControl : UserControl
    {
        private PictureBox picture = new PictureBox();
        private Label labelTitle = new Label();

        public NoteControl()
        {
            picture.Location = new Point(0, 0);
            picture.Size = new Size(16, 16);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            labelTitle.Location = new Point(22, 0);
            // The label takes the control's width minus the picture's 22-pixel column; for
            // example, a 150-wide control gives a 128-wide label, and the anchors let it grow with
            // the control.
            labelTitle.Size = new Size(Width - 22, Height);
            labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(picture);
            Controls.Add(labelTitle);
        }

        public Image Image
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }

        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }
    }
}
