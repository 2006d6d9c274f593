/*
 * Wraps Collection<T> so that inserting, removing, replacing or clearing items raises the Change
 * event after the base class has applied the edit, letting listeners react to any content change.
 */
using System;
using System.Collections.ObjectModel;

namespace CalvaTro.UI
{
    public class CollectionEx<T> : Collection<T>
    {
        public event EventHandler Change;
        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            this.OnChange();
        }
        protected override void ClearItems()
        {
            base.ClearItems();
            this.OnChange();
        }
        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.OnChange();
        }
        protected override void SetItem(int index, T item)
        {
            base.SetItem(index, item);
            this.OnChange();
        }
        private void OnChange()
        {
            // Handlers receive null instead of an EventArgs instance, so they must not dereference
            // it.
            if (this.Change != null)
                this.Change(this, null);
        }
    }
}
