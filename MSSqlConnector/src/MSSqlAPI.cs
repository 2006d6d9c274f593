using System;
using System.Collections.Generic;
using System.Linq;
using DLibCommon.Meta;

namespace MSSqlConnector
{
    /// <summary>
    /// API class that includes helper and connecting methods.
    /// </summary>
    public static class MSSqlAPI
    {
        /// <summary>
        /// The minimum version suppotrt.
        /// </summary>
        public const int SqlServerMinVersion = 10; //10.50.1617.0

        /// <summary>
        /// Connects to the server and checks some properties.
        /// </summary>
        /// <param name="connInfo">Connection information.</param>
        /// <param name="databaseName">Target database name.</param>
        /// <param name="tableName">Target table name.</param>
        /// <param name="message">Result message.</param>
        /// <param name="client">The SQLClient object.</param>
        /// <returns>True if the client was created, false otherwise.</returns>
        public static bool CreateMSSqlClient(ConnectionInfo connInfo, string databaseName, string tableName, out string message, out MSSqlClient client)
        {
            try
            {
                int majorVersion;
                MSSqlClient sqlClient = new MSSqlClient();
                sqlClient.ConnectionInfo = connInfo;
                sqlClient.DatabaseName = databaseName;
                sqlClient.TableName = tableName;

                client = sqlClient;

                if (client.ConnectToServer(out message) == false)
                {
                    client = null;
                    return false;
                }

                // The version is checked before anything that creates a database, so an older
                // server is rejected without changes being made.
                if (!client.GetMajorVersion(out majorVersion) ||
                     majorVersion < SqlServerMinVersion)
                {
                    client = null;
                    message = Res.SqlErrorUnsupportedVersion;
                    return false;
                }

                //Checks is there is a database with this name, if not, creates one.
                if (client.DatabaseExists(out message) == false)
                {
                    LANDETROLog.LogInfo("Database does not exists, attempting to create.");
                    // CreateDatabase gives no message of its own, so on failure the caller gets
                    // the "database does not exist" text.
                    if (client.CreateDatabase() == false)
                    {
                        client = null;
                        return false;
                    }
                }

                //Select the database for future use.
                if (client.UseDatabase(out message) == false)
                {
                    client = null;
                    return false;
                }

                // A missing table still returns true; the caller creates it afterwards and is told
                // so only through the message.
                if (client.TableExists())
                {
                    message = String.Format(Res.SqlMsgTableExists, tableName);
                }
                else
                {
                    message = String.Format(Res.SqlMgsTableDoesNotExists, tableName);
                }

                // The returned client holds an open connection with the database selected, and the
                // caller owns its disposal.
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                message = Res.SqlErrorUnspecified;
                client = null;
                return false;
            }
        }

        /// <summary>
        /// Converts a list of DLib columns to compatible Sql columns.
        /// </summary>
        /// <param name="dlibColumns">Source columns.</param>
        /// <param name="columnDefs">The resulting list.</param>
        /// <param name="addDescription">If a description column is needed.</param>
        /// <param name="excludeColumns">The names of columns to exclude.</param>
        /// <returns>True if all the columns were converted.</returns>
        public static bool ConvertColumnList(
            IList<DColInfo> dlibColumns,
            ref List<ColumnDefinition> columnDefs,
            bool addDescription = false,
            string[] excludeColumns = null)
        {
            // Items are appended to the caller's list, so entries already there are kept and may
            // be duplicated.
            if (columnDefs == null)
            {
                LANDETROLog.LogError("Null list received!");
                return false;
            }

            // Convert into a lowercase list for case insensitive comparisions.
            List<string> exColumns = new List<string>();
            // Exclusion names are lowercased so that matching ignores case.
            if (excludeColumns != null)
            {
                for (int i = 0; i < excludeColumns.Length; i++)
                {
                    exColumns.Add(excludeColumns[i].ToLowerInvariant());
                }
            }

            
            foreach (var column in dlibColumns)
            {
                //Skip creation of a column if its on the exclusion list.
                if (exColumns.Contains(column.Name.ToLowerInvariant()) == true ||
                    string.IsNullOrEmpty(column.Name.Trim()))
                {
                    continue;
                }

                ColumnDefinition cDef = new ColumnDefinition()
                {
                    DLibColumnName = column.Name,
                    DLibColumnType = column.Type,
                    AllowsNull = column.Dynamic,
                    IsSparse = column.Dynamic
                };

                if (cDef.PrepareForSql())
                {
                    columnDefs.Add(cDef);
                }
                else
                {
                    LANDETROLog.LogError("Error when processing column {0}", column.Name);
                    // A failure returns at once, leaving the columns converted so far in the
                    // caller's list.
                    return false;
                }
            }

            // If the source already has a "description" column, a second one is added here, which
            // makes the create statement fail.
            if (addDescription)
            {
                ColumnDefinition descriptionColumn = new ColumnDefinition()
                {
                    DLibColumnName = "description",
                    DLibColumnType = TypeCode.String,
                    IsSparse = false,
                    AllowsNull = true
                };

                if (descriptionColumn.PrepareForSql())
                {
                    columnDefs.Add(descriptionColumn);
                }
                else
                {
                    LANDETROLog.LogError("Error when adding description column.");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Creates a dictionary with the columns and its Sql counterparts.
        /// </summary>
        /// <param name="colDefs">The source list.</param>
        /// <returns></returns>
        public static Dictionary<string, string> CreateColumnMap(IEnumerable<ColumnDefinition> colDefs)
        {
            Dictionary<string, string> colMap = new Dictionary<string, string>();

            //Used to speed ups every column detection on GetValueFromNode and CheckNodeValueNull.
            //We can't trust comparing the string with contains, because sometimes the column can
            //repeat itself.
            foreach (var column in colDefs)
            {
                // With duplicate source names the last definition wins instead of throwing.
                colMap[column.DLibColumnName] = column.SqlColumnName;
            }
            
            return colMap;
        }
    }
}
