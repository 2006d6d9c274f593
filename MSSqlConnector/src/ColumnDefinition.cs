using System;

namespace MSSqlConnector
{
    /// <summary>
    /// Describes a column of type compatible with Microsoft SQL.
    /// </summary>
    public class ColumnDefinition
    {
        /// <summary>
        /// Name of the SQL column.
        /// </summary>
        public string SqlColumnName { get; set; }

        /// <summary>
        /// Name of the DLib column.
        /// </summary>
        public string DLibColumnName { get; set; }

        /// <summary>
        /// Type of the SQL column.
        /// </summary>
        public string SqlColumnType { get; set; }

        /// <summary>
        /// Type of the DLib column.
        /// </summary>
        public TypeCode DLibColumnType { get; set; }

        /// <summary>
        /// If the column allows null.
        /// </summary>
        public bool AllowsNull { get; set; }

        /// <summary>
        /// If the type is <b>sparse</b>.
        /// </summary>
        public bool IsSparse { get; set; }

        /// <summary>
        /// Determines a variable for SQL usage based on
        /// the DLib column.
        /// </summary>
        /// <returns>True if a suitable variable is prepared, false otherwise.</returns>
        public bool PrepareForSql()
        {
            /*
             * Replace brakets beacuse they're represented using
             * square brakets on SQL.
             */
            SqlColumnName = DLibColumnName.Replace("]", "]]");

            /*
             * All compatible types are defined on:
             * http://technet.microsoft.com/en-us/library/dd294949.aspx
             */
            switch (DLibColumnType)
            {
                // Byte and Int16 share smallint because an unsigned byte fits in a signed 16-bit
                // column, so each source type maps to the smallest signed type that holds its full
                // range.
                case TypeCode.Byte:
                case TypeCode.Int16:
                    SqlColumnType = "smallint"; //17 bits
                    break;
                // UInt16 goes up to int since its maximum of 65535 overflows smallint's signed
                // 16-bit range.
                case TypeCode.UInt16:
                case TypeCode.Int32:
                    SqlColumnType = "int"; //33 bits
                    break;
                // UInt32 needs bigint for the same reason; UInt64 values above long.MaxValue still
                // do not fit in bigint.
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    SqlColumnType = "bigint"; //65 bits
                    break;
                case TypeCode.Double:
                    SqlColumnType = "float"; //8 bytes, double precision.
                    break;
                case TypeCode.DateTime:
                    SqlColumnType = "datetime"; //8 bytes.
                    break;
                // Every string column becomes nvarchar(4000) except one named "description",
                // compared case-insensitively, which becomes ntext.
                case TypeCode.String:
                    //Little quick hack for 'description' column.
                    if (string.Compare(DLibColumnName, "description", true) == 0)
                    {
                        SqlColumnType = "ntext"; //no intelligent encoding suport.
                    }
                    else
                    {
                        SqlColumnType = "nvarchar(4000)";
                    }
                    break;
                // Any other type code, such as Boolean, Single or Decimal, makes the whole
                // conversion fail instead of being skipped.
                default:
                    LANDETROLog.LogError("Unsupported type code {0}", DLibColumnType);
                    return false;
            }

            // SqlColumnName was already set before the switch, so it holds the escaped name even
            // when false is returned.
            return true;
        }
    }
}
