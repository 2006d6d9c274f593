/*
 * Holds table columns in two lists and exposes them through one signed index: standard columns at
 * 0, 1, 2 and so on, and virtual columns at -1, -2 and so on. Index -k refers to VirtualColumns[k
 * - 1], and the indexer, Insert, RemoveAt, IndexOf and HasIndex all share that mapping. Count,
 * AbsCount and CopyTo cover only the standard columns. Contains, Remove, Clear, TotalCount and
 * enumeration cover both lists, and ColumnCollectionEnumerator yields the virtual columns first.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace DLibCommon
{
    [Serializable]
    public class ColumnCollection<T> : IList<T>
    {
        #region Constructors

        /// <summary>
        /// Both lists start empty; the list properties are settable, so callers can replace either
        /// list later.
        /// </summary>
        public ColumnCollection()
        {
            StandardColumns = new List<T>();
            VirtualColumns = new List<T>();
        }

        #endregion


        #region Public Properties

        public int AbsCount
        {
            get
            {
                return StandardColumns.Count;
            }
        }

        #endregion

        #region IList<T> Members

        /// <summary>
        /// Construieste indexul dupa cum urmeaza:
        /// [t1,t2,...,tn,c1,c2,...,cm]
        /// t1-tn sunt coloanele tabelei pentru care exista acest index
        /// c1-cm sunt coloanele calculate tot de catre tabela
        /// unde t - vine de la standard
        /// cu  c - vine de la virtual
        /// De asemenea 
        /// t1=0            c1=-1
        /// </summary>      
        /// <param name="index">Indexul calculat dupa formula de mai sus</param>
        /// <returns>Coloana ceruta sau null daca nu exista</returns>
        public T this[int index]
        {
            // A negative index past the last virtual column returns default(T), while a
            // non-negative index past the standard list lets List<T> throw
            // ArgumentOutOfRangeException. With two virtual columns, -1 and -2 resolve and -3
            // gives default(T).
            get
            {
                // daca index e negativ si a virtualcount e mai mare decat valoare lui negativ atunci e coloana cu indexare negativa
                if (index < 0 && VirtualColumns.Count > -(index + 1))
                {
                    return VirtualColumns[-(index + 1)];
                }
                else if (index >= 0)
                {
                    return StandardColumns[index];
                }
                return default(T);
            }
            // Setting never grows a list: either branch throws when the mapped slot does not
            // exist. New columns go in through Add, AddVirtual or Insert.
            set
            {
                if (index < 0)
                {
                    VirtualColumns[(-index) - 1] = value;
                }
                else
                {
                    StandardColumns[index] = value;
                }
            }
        }

        IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return new ColumnCollectionEnumerator<T>(this);
        }

        #endregion

        #region ICollection<T> Members
        public void Add(T item)
        {
            StandardColumns.Add(item);
        }

        public void AddVirtual(T item)
        {
            VirtualColumns.Add(item);
        }

        public void Clear()
        {
            VirtualColumns.Clear();
            StandardColumns.Clear();
        }

        public bool Contains(T item)
        {
            return VirtualColumns.Contains(item) || StandardColumns.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copiem doar coloanele standard, in acord cu Count
            StandardColumns.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return StandardColumns.Count; }
        }

        public List<T> StandardColumns { get; set; }

        public int TotalCount
        {
            get { return StandardColumns.Count + VirtualColumns.Count; }
        }

        public List<T> VirtualColumns { get; set; }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Searches the standard columns first and removes only the first match found in one list.
        /// </summary>
        public bool Remove(T item)
        {
            bool res = StandardColumns.Remove(item);
            if (!res)
                res = VirtualColumns.Remove(item);

            return res;
        }
        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<T> GetEnumerator()
        {
            return new ColumnCollectionEnumerator<T>(this);
        }

        #endregion

        /// <summary>
        /// True from -VirtualColumns.Count up to StandardColumns.Count - 1. With 3 standard and 2
        /// virtual columns, -2 through 2 pass, and -3 and 3 fail.
        /// </summary>
        public bool HasIndex(int index)
        {
            return index < StandardColumns.Count && index > -VirtualColumns.Count - 1;
        }

        /// <summary>
        /// A standard match wins. A virtual match at list position p is returned as -p - 1, so the
        /// first virtual column gives -1.
        /// </summary>
        public int IndexOf(T item)
        {
            int idx = StandardColumns.IndexOf(item);
            if (idx < 0)
            {
                idx = VirtualColumns.IndexOf(item);
                if (idx >= 0)
                    idx = -idx - 1;
            }
            return idx;
        }

        /// <summary>
        /// A negative index inserts into VirtualColumns at -index - 1. Insert(-1, x) makes x the
        /// first virtual column and moves the others one step more negative.
        /// </summary>
        public void Insert(int index, T item)
        {
            if (index < 0)
            {
                VirtualColumns.Insert(-index - 1, item);
            }
            else
            {
                StandardColumns.Insert(index, item);
            }
        }

        public void RemoveAt(int index)
        {
            if (index < 0)
            {
                VirtualColumns.RemoveAt(-index - 1);
            }
            else
            {
                StandardColumns.RemoveAt(index);
            }
        }

        /// <summary>
        /// Lowest valid index, which is 0 when there are no virtual columns.
        /// </summary>
        public int Min
        {
            get { return -VirtualColumns.Count; }
        }
    }
}
