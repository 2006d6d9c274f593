using System;
using System.Data;
using System.Data.SqlServerCe;

namespace EvtMgrs
{
    /// <summary>
    /// A class to wrap a DataTable for batch updates/inserts
    /// </summary>
    class GraphicsCacheObject
    {
        /// <summary>
        /// Holds only new rows added since the last save, with the schema of the target table.
        /// </summary>
        protected DataTable dataTable = null;
        protected readonly string tableName = "";
        protected readonly string selectCommand = "";

        public GraphicsCacheObject(string _tableName, SqlCeConnection conn)
        {
            tableName = _tableName;
            selectCommand = "SELECT * FROM " + _tableName;
            try
            {
                SqlCeDataAdapter da = new SqlCeDataAdapter(selectCommand, conn);
                this.dataTable = new DataTable();
                // Loads only the schema (columns, keys); no rows are read, so the table starts
                // empty.
                da.FillSchema(this.dataTable, SchemaType.Source);
                LANDETROLog.LogInfo("Created cache object for table {0}", tableName);
                return;
            }
            catch (Exception e)
            {
                // On failure dataTable stays null; AddRow then returns null and SaveData returns
                // false.
                LANDETROLog.LogError( "ERROR: unexpected error initializing cache object for table {2} {0}, {1}", e.Message, ((e.InnerException != null) ? e.InnerException.Message : ""), tableName);
  
                return;
            }

        }
        public bool SaveData(SqlCeConnection conn, SqlCeTransaction tx)
        {

            if (conn == null)
            {
                return false;
            }

            try
            {
                // Locking on this keeps AddRow from adding rows, and callers from filling them,
                // while a save is writing or replacing the table.
                lock (this)
                {
                    if (this.dataTable == null)
                    {
                        LANDETROLog.LogError("SaveData - null table.");
                        return false;

                    }
                    if (this.dataTable.Rows.Count > 0)
                    {
                        SqlCeDataAdapter da = new SqlCeDataAdapter(this.selectCommand, conn);
                        SqlCeCommandBuilder builder = new SqlCeCommandBuilder(da);
                        // Only inserts are set up, matching rows that were only ever added; the
                        // transaction is passed so the write commits or rolls back with the
                        // caller's transaction.
                        da.InsertCommand = builder.GetInsertCommand();
                        da.InsertCommand.Transaction = tx;
                        da.Update(dataTable);
                        // Replaces the saved rows with a fresh empty table so the next save does
                        // not insert them again. If Update throws, the old rows are kept and the
                        // next save retries them.
                        dataTable = new DataTable();
                        da.FillSchema(dataTable, SchemaType.Source);
                    }
                    return true;
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "Error saving data for table {0}, exception - Type: {1}, Message: {2}, Inner exception {3}", tableName, e.GetType(), e.Message, (e.InnerException != null) ? e.InnerException.Message : "");

                return false;
            }
        }

        /// <summary>
        /// The row is already in the batch when it is returned; the caller fills its columns while
        /// it holds the lock on this object, and they are written at the next SaveData.
        /// </summary>
        public DataRow AddRow()
        {
            try
            {
                lock (this)
                {
                    if (this.dataTable != null)
                    {
                        DataRow row = dataTable.NewRow();
                        dataTable.Rows.Add(row);
                        return row;
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: unexpected error adding row to table {2} {0}, {1}", e.Message, (e.InnerException != null) ? e.InnerException.Message : "", tableName);
 
            }

            return null;
        }
    }//end GraphicsCacheObject
}
