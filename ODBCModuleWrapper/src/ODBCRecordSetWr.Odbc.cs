/*
 * Gives record-set access to a DataTable held behind the m_pRecordSet handle. The count comes from
 * its rows, CreateRowSet makes an empty row set, and Fetch fills a row set with a range of rows.
 */
using System.Collections.Generic;
using System.Data;

namespace ODBCModuleWrapper
{
    public unsafe partial class ODBCRecordSetWr
    {
        ~ODBCRecordSetWr()
        {
            Dispose(false);
        }

        private DataTable Table
        {
            get { return NativeMethods.Object<DataTable>(m_pRecordSet); }
        }

        public int GetRecordCount()
        {
            return Table.Rows.Count;
        }

        public ODBCRowSetWr CreateRowSet()
        {
            return new ODBCRowSetWr((IODBCRowSet*)NativeMethods.Alloc(new List<DataRow>()));
        }

        /// <summary>
        /// Puts the records first to last (from 0) into the row set; false when they are not all
        /// there.
        /// </summary>
        public bool Fetch(ODBCRowSetWr rowSet, int first, int last)
        {
            // Both ends are inclusive: with 10 records, Fetch(0, 9) succeeds and Fetch(5, 10)
            // returns false without touching the row set. If first is past last, the row set is
            // only emptied.
            if (first < 0 || last >= Table.Rows.Count)
                return false;
            List<DataRow> rows = NativeMethods.Object<List<DataRow>>(rowSet.GetIRowSet());
            rows.Clear();
            for (int i = first; i <= last; i++)
                rows.Add(Table.Rows[i]);
            return true;
        }

        private void DisposeUnmanaged()
        {
            if (m_pRecordSet != null)
            {
                NativeMethods.Release(m_pRecordSet);
                // Nulling the handle makes a second call do nothing.
                m_pRecordSet = null;
            }
        }
    }
}
