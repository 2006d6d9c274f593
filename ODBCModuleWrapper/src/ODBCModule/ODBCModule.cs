using System;
using System.Runtime.InteropServices;

namespace ODBCModule
{
    // The ODBC module's objects, which the wrappers hold by pointer. Each pointer is the handle
    // of the managed object that does the work over System.Data.Odbc: an OdbcConnection
    // (IDBAccess), the DataTable of a query's records (IODBCRecordSet), the list of fetched rows
    // (IODBCRowSet) and a DataRow (IODBCRow).
    public struct IDBAccess { }
    public struct IODBCRecordSet { }
    public struct IODBCRowSet { }
    public struct IODBCRow { }

    public struct STime
    {
        public ushort hour;
        public ushort minute;
        public ushort second;
    }

    public struct STimeStamp
    {
        public short year;
        public ushort month;
        public ushort day;
        public ushort hour;
        public ushort minute;
        public ushort second;
        public uint fraction;
    }

    public static unsafe class NativeMethods
    {
        public static IDBAccess* CreateDbAccess()
        {
            return (IDBAccess*)Alloc(new System.Data.Odbc.OdbcConnection());
        }

        public static void ReleaseDbAccess(IDBAccess* dbAccess)
        {
            Release(dbAccess);
        }

        /// <summary>
        /// Closes the pooled connections that are kept open for reuse.
        /// </summary>
        public static void StopDataPreserve()
        {
            System.Data.Odbc.OdbcConnection.ReleaseObjectPool();
        }

        public static void* Alloc(object target)
        {
            return (void*)GCHandle.ToIntPtr(GCHandle.Alloc(target));
        }

        public static T Object<T>(void* handle)
        {
            return (T)GCHandle.FromIntPtr((IntPtr)handle).Target;
        }

        /// <summary>
        /// Frees the handle, disposing of its object.
        /// </summary>
        public static void Release(void* handle)
        {
            GCHandle gcHandle = GCHandle.FromIntPtr((IntPtr)handle);
            IDisposable target = gcHandle.Target as IDisposable;
            gcHandle.Free();
            if (target != null)
                target.Dispose();
        }
    }
}
