/*
 * Wraps a native row pointer, exposes it through GetRowInterface, and disposes it through the same
 * Dispose_eh/DisposeUnmanaged pattern. It also clamps date and time structures in place.
 */
using System;

namespace ODBCModuleWrapper
{
    public unsafe partial class ODBCRowWr : IDisposable
    {
        private IODBCRow* m_pRow = null;

        public IODBCRow * GetRowInterface()
        {
            return m_pRow;
        }

        #region Fix functions
        // fix an incorrect timestamp value
        private void FixTimestamp(STimeStamp* timeStamp)
        {
            // Only lower bounds are raised, and larger values pass unchanged. For example, year
            // 1975, month 0, day 0 becomes 1980-01-01, while day 31 stays 31 in any month.
            if (timeStamp->year < 1980)
                timeStamp->year = 1980;

            if (timeStamp->month < 1)
                timeStamp->month = 1;

            if (timeStamp->day < 1)
                timeStamp->day = 1;
        }

        // fix an incorrect time value
        public void FixTime(STime* time)
        {
            // Only upper bounds are lowered. For example, 25:60:75 becomes 23:59:59.
            if (time->hour > 23)
                time->hour = 23;

            if (time->minute > 59)
                time->minute = 59;

            if (time->second > 59)
                time->second = 59;
        }
        #endregion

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
