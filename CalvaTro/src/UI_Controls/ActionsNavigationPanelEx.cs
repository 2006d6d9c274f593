/*
 * Places a 16 by 16 zoomed picture inside the inherited title label and exposes it through Image.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CalvaTro.UI;

namespace CalvaTro.UI_Controls
{
    /// <summary>
    /// An actions panel whose title carries an image on its left.
    /// </summary>
    [ToolboxItem(false)]
    public class ActionsNavigationPanelEx : ActionsNavigationPanel
    {
        private PictureBox pictureTitle = new PictureBox();

        public ActionsNavigationPanelEx()
        {
            // The picture covers x 4 to 20 of the label, and the 24-pixel left padding below keeps
            // the title text 4 pixels clear of it.
            pictureTitle.Location = new Point(4, 3);
            pictureTitle.Size = new Size(16, 16);
            pictureTitle.SizeMode = PictureBoxSizeMode.Zoom;
            labelTitle.Controls.Add(pictureTitle);
            labelTitle.Padding = new Padding(24, 0, 0, 0);
        }

        public Image Image
        {
            get { return pictureTitle.Image; }
            set { pictureTitle.Image = value; }
        }
    }
}
