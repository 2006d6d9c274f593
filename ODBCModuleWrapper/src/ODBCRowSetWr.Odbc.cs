/*
 * Wraps a handle to the list of DataRows that a record set's Fetch fills, hands out rows by index
 * and releases the handle on disposal or finalization.
 */
using System.Collections.Generic;
using System.Data;

namespace ODBCModuleWrapper
{
    public unsafe partial class ODBCRowSetWr
    {
        public ODBCRowSetWr(IODBCRowSet* pRowSet)
        {
            m_pRowSet = pRowSet;
        }

        ~ODBCRowSetWr()
        {
            Dispose(false);
        }

        /// <summary>
        /// The fetched row at index (from 0).
        /// </summary>
        public ODBCRowWr GetRowAt(int index)
        {
            // Each call allocates a new handle, owned by the returned ODBCRowWr; an index outside
            // the fetched rows throws from the list.
            return new ODBCRowWr((IODBCRow*)NativeMethods.Alloc(NativeMethods.Object<List<DataRow>>(m_pRowSet)[index]));
        }

        private void Dispose_eh()
        {
            DisposeUnmanaged();
        }

        private void DisposeUnmanaged()
        {
            if (m_pRowSet != null)
            {
                NativeMethods.Release(m_pRowSet);
                m_pRowSet = null;
            }
        }
    }
}
