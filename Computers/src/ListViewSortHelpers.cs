/*
 * Two comparers order strings, ascending when the sort order value is 0 and descending for any
 * other value by swapping the operands; one compares ListView items by the text of one subitem
 * column, the other compares plain strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Computers
{
    public class MyListViewSorter : IComparer
    {
        private int _columnIndex;
        private int _sortOrder;

        public MyListViewSorter(int columnIndex, int sortOrder)
        {
            _columnIndex = columnIndex;
            _sortOrder = sortOrder;
        }

        /// <summary>
        /// Texts are compared with string.CompareTo, which uses the current culture, and both items
        /// need a subitem at _columnIndex.
        /// </summary>
        public int Compare(object x, object y)
        {
            ListViewItem item1 = x as ListViewItem;
            ListViewItem item2 = y as ListViewItem;
            if (_sortOrder == 0)
            {
                return item1.SubItems[_columnIndex].Text.CompareTo(item2.SubItems[_columnIndex].Text);
            }
            else
            {
                return item2.SubItems[_columnIndex].Text.CompareTo(item1.SubItems[_columnIndex].Text);
            }
        }
    }

    public class MyStringListSorter : IComparer<string>
    {
        private int _sortOrder;

        public MyStringListSorter(int sortOrder)
        {
            _sortOrder = sortOrder;
        }

        /// <summary>
        /// For example, with order 1, comparing "a" with "b" returns "b".CompareTo("a"), a positive
        /// value, so "b" sorts first.
        /// </summary>
        public int Compare(string x, string y)
        {
            if (_sortOrder == 0)
            {
                return x.CompareTo(y);
            }
            else
            {
                return y.CompareTo(x);
            }
        }
    }
}
