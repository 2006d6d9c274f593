/*
 * Wraps a native record-set pointer that the caller supplies. Dispose() calls Dispose(true) and
 * then suppresses finalization. Both branches of Dispose(bool) end in DisposeUnmanaged, and
 * disposing true reaches it through Dispose_eh.
 */
using System;

namespace ODBCModuleWrapper
{
    public unsafe partial class ODBCRecordSetWr : IDisposable
    {
        private IODBCRecordSet* m_pRecordSet = null;

        public ODBCRecordSetWr(IODBCRecordSet * pRecordSet)
        {
            // Stored as given, without a null check; this class never creates the record set
            // itself.
            m_pRecordSet = pRecordSet;
        }
        #region IDisposable Members

        private void Dispose_eh()
        {
            DisposeUnmanaged();
        }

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
