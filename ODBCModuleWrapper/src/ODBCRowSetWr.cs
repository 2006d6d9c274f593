/*
 * Wraps a native row-set pointer, hands the raw pointer out through GetIRowSet, and lets Detach
 * drop it. Disposal follows the same pattern as the other wrappers: Dispose_eh when disposing,
 * otherwise DisposeUnmanaged, and finalization is then suppressed.
 */
using System;

namespace ODBCModuleWrapper
{
    public unsafe partial class ODBCRowSetWr : IDisposable
    {
        private IODBCRowSet* m_pRowSet;

        public void Detach()
        {
            // Only clears the field and calls nothing native, so GetIRowSet returns null
            // afterwards.
            m_pRowSet = null;
        }

        public IODBCRowSet * GetIRowSet()
        {
            return m_pRowSet;
        }

        #region IDisposable Members

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing) { Dispose_eh(); }
            else {
                DisposeUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
