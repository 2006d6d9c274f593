/*
 * Reads and writes named fields of one DataRow behind the m_pRow handle, reading NULL as empty
 * text or zero, and releases the handle on disposal or finalization.
 */
using System;
using System.Data;

namespace ODBCModuleWrapper
{
    public unsafe partial class ODBCRowWr
    {
        public ODBCRowWr(IODBCRow* pRow)
        {
            m_pRow = pRow;
        }

        ~ODBCRowWr()
        {
            Dispose(false);
        }

        private DataRow Row
        {
            get { return NativeMethods.Object<DataRow>(m_pRow); }
        }

        /// <summary>
        /// The field's text; "" for NULL.
        /// </summary>
        public string GetStringField(string name)
        {
            // Convert.ToString of DBNull yields an empty string, which gives the NULL case.
            return Convert.ToString(Row[name]);
        }

        public void SetStringField(string value, string name)
        {
            // Arguments come value first, then name; the value replaces the field in the DataRow.
            Row[name] = value;
        }

        /// <summary>
        /// The field's number; 0 for NULL.
        /// </summary>
        public int GetIntField(string name)
        {
            // IsNull is tested first because Convert.ToInt32 throws on DBNull.
            return Row.IsNull(name) ? 0 : Convert.ToInt32(Row[name]);
        }

        public long GetInt64Field(string name)
        {
            return Row.IsNull(name) ? 0 : Convert.ToInt64(Row[name]);
        }

        public void SetInt64Field(long value, string name)
        {
            Row[name] = value;
        }

        private void Dispose_eh()
        {
            DisposeUnmanaged();
        }

        private void DisposeUnmanaged()
        {
            if (m_pRow != null)
            {
                NativeMethods.Release(m_pRow);
                // Nulling the handle makes a later call do nothing.
                m_pRow = null;
            }
        }
    }
}
