using ODBCModuleWrapper;

namespace DLib.Misc
{
    /// <summary>
    /// The SQL server client of the event database: its data goes through the ODBC module, whose
    /// preserved (pooled) connections StopDataPreserveThread closes when the service stops.
    /// </summary>
    public static class SQLServerCli
    {
        public static void StopDataPreserveThread()
        {
            DBAccessWr.StopDataPreserve();
        }
    }
}
