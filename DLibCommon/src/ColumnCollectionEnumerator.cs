/*
 * Walks a ColumnCollection through its virtual columns first, then switches to its standard
 * columns. It keeps only one underlying list enumerator at a time, and Reset starts over with the
 * virtual list. Changing either list during the walk makes the underlying List<T> enumerator throw
 * on MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DLibCommon
{
    [Serializable]
    public class ColumnCollectionEnumerator<T> : IEnumerator<T>
    {
        ColumnCollection<T> columnCollection;
        IEnumerator<T> enumerator;
        bool isVirtualEnumerator;

        public ColumnCollectionEnumerator(ColumnCollection<T> collection)
        {
            columnCollection = collection;
            Reset();
        }

        #region IEnumerator<T> Members

        T IEnumerator<T>.Current
        {
            get { return enumerator.Current; }
        }

        #endregion

        #region IEnumerator Members
        public object Current
        {
            get
            {
                return enumerator.Current;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {           
        }

        #endregion

        #region IEnumerator Members

        public bool MoveNext()
        {
            bool result = enumerator.MoveNext();
            if (!result && isVirtualEnumerator)
            {
                isVirtualEnumerator = false;
                // Switches only once, when the virtual list runs out. The first standard element
                // is fetched in the same call, so no false end is reported between the two lists.
                enumerator = (IEnumerator<T>)columnCollection.StandardColumns.GetEnumerator();
                result = enumerator.MoveNext();
            }
            return result;
        }

        public void Reset()
        {
            isVirtualEnumerator = true;
            // List<T>.Enumerator is a struct. Casting it to the interface boxes it, so the stored
            // reference keeps its position between MoveNext calls.
            enumerator = (IEnumerator<T>)columnCollection.VirtualColumns.GetEnumerator();
        }

        #endregion
    }
}
