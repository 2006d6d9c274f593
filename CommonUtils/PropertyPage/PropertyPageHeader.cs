/*
 * Builds a fixed header from a picture, a title label and a bottom line laid out in the
 * constructor, and passes the image, its scaling mode and the title text straight through to those
 * child controls.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils.PropertyPage
{
    /// <summary>
    /// The band at the top of a property page: an image and a bold title beside it, with a line
    /// underneath.
    /// </summary>
    public class PropertyPageHeader : UserControl
    {
        private PictureBox picture = new PictureBox();
        private Label labelTitle = new Label();
        private Label line = new Label();

        public PropertyPageHeader()
        {
            picture.Location = new Point(6, 6);
            picture.Size = new Size(32, 32);
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            labelTitle.Location = new Point(46, 6);
            // Sized from the width the control has before its final size is set; the right anchor
            // then keeps the label's right edge 6 pixels in from the control's edge (46 + Width -
            // 52) as the control resizes.
            labelTitle.Size = new Size(Width - 52, 32);
            labelTitle.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            labelTitle.TextAlign = ContentAlignment.MiddleLeft;
            labelTitle.Font = new Font(Font, FontStyle.Bold);
            line.BorderStyle = BorderStyle.Fixed3D;
            line.Height = 2;
            line.Dock = DockStyle.Bottom;
            Controls.Add(picture);
            Controls.Add(labelTitle);
            Controls.Add(line);
            Size = new Size(367, 52);
        }

        public Image Image
        {
            get { return picture.Image; }
            set { picture.Image = value; }
        }

        public void SetPictureBoxSizeMode(PictureBoxSizeMode mode)
        {
            picture.SizeMode = mode;
        }

        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }
    }
}
