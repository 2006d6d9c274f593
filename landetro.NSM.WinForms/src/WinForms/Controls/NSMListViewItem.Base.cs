using System.Windows.Forms;

namespace landetro.NSM.WinForms.Controls
{
    /// <summary>
    /// A list-view item that keeps the object it shows.
    /// </summary>
    public abstract class NSMListViewItem : ListViewItem
    {
        protected NSMListViewItem(object item)
        {
            ObjectModel = item;
        }

        public object ObjectModel { get; private set; }
    }
}
