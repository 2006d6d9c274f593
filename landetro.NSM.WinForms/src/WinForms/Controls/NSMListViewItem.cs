/*
 * Adds a typed view of the model to NSMListViewItem: the constructor passes the item to the base,
 * and Model returns ObjectModel cast to T, or null when it is not a T.
 */
using System.Diagnostics.Contracts;
using System.Linq.Expressions;
using System.Windows.Forms;
using Aga.Controls.Tree;
using landetro.NSM.Interfaces;
using landetro.NSM.UIElements;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.WinForms.Controls
{
    public abstract class NSMListViewItem<T> : NSMListViewItem where T : class
    {
        public NSMListViewItem(T item)
            : base(item)
        {
        }

        public T Model { get { return ObjectModel as T; } }
    }
}
