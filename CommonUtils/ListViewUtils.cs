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
    }
}
