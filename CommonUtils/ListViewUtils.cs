using System.Windows.Forms;

namespace CommonUtils
{
    public static class ListViewUtils
    {
        /// <summary>
        /// Gives a list view its row images, so that the rows drawn first have them.
        /// </summary>
        public static void Initialize(ListView listView, ImageList images)
        {
            listView.SmallImageList = images;
        }

        /// <summary>
        /// The sort mark in a list view's column header: an image of the list's small image list.
        /// </summary>
        public static void SetHeaderImage(ColumnHeader column, int imageIndex)
        {
            column.ImageIndex = imageIndex;
        }

        public static void ClearHeaderImages(ListView listView)
        {
            foreach (ColumnHeader column in listView.Columns)
                column.ImageIndex = -1;
        }
    }
}
