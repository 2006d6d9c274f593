/*
 * Holds a native database-access object behind IDisposable. The constructor gets the pointer from
 * NativeMethods.CreateDbAccess, and every release path passes it to NativeMethods.ReleaseDbAccess
 * and then nulls the field, so one instance releases at most once. StopDataPreserve is a static
 * pass-through to native code and needs no instance.
 */
using System;

namespace ODBCModuleWrapper
{
    public unsafe partial class DBAccessWr : IDisposable
    {
        /// <summary>
        /// Null means no native object is held, either because creation returned null or because it
        /// was already released.
        /// </summary>
        private IDBAccess* m_pDbAccess = null;

        public DBAccessWr()
        {
            m_pDbAccess = NativeMethods.CreateDbAccess();
        }

        private void Dispose_eh()
        {
            if (m_pDbAccess != null)
            {
                NativeMethods.ReleaseDbAccess(m_pDbAccess);
                m_pDbAccess = null;
            }
        }

        private void Dispose_f()
        {
            if (m_pDbAccess != null)
            {
                NativeMethods.ReleaseDbAccess(m_pDbAccess);
                m_pDbAccess = null;
            }
        }

        public static void StopDataPreserve()
        {
            NativeMethods.StopDataPreserve();
        }

        #region IDisposable Members

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            // Both branches release the same way: disposing true does it inline, and false goes
            // through Dispose_f.
            if (disposing)
            {
                if (m_pDbAccess != null)
                {
                    NativeMethods.ReleaseDbAccess(m_pDbAccess);
                    m_pDbAccess = null;
                }
            }
            else
            {
                Dispose_f();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // Runs after the release, so the runtime skips finalizing an object whose pointer is
            // already gone.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
