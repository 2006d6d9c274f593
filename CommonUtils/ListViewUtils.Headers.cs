using System.Windows.Forms;

namespace CommonUtils
{
    /// <summary>
    /// The sort mark in a list view's column headers: an image of the list's small image list.
    /// </summary>
    public static partial class ListViewUtils
    {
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
