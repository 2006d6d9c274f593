using System.Collections.Generic;
using DLibCommon.Interfaces;
using DLibCommon.Query;
using DLibCommon.Row;
using DLibConnector;

namespace DLib.v2
{
    /// <summary>
    /// The table calls of the older API (the reports, 004) on a client's table: queries go
    /// through DLibAPI like every client's, with the user's events filter and anonymisation.
    /// </summary>
    public static class DTableQueries
    {
        public static string AddQuery(this IDTable table, DQuery query, out int errorCode, out string errorMessage)
        {
            return DLibAPI.TableAddQuery(table, query.Lines, query.Sorter == null ? null : query.Sorter.SortInfo,
                out errorCode, out errorMessage, EvaluationPolicy.Default, query.Mode);
        }

        public static long GetResultsCountForQuery(this IDTable table, string queryId)
        {
            return table.QueryGetResultsCount(queryId);
        }

        /// <summary>
        /// The results first to last, both included.
        /// </summary>
        public static List<DRow> GetResultsForQuery(this IDTable table, string queryId, long first, long last)
        {
            return DLibAPI.TableGetRows(table, first, last, queryId);
        }

        /// <summary>
        /// The table's rows first to last, both included, deleted ones left out.
        /// </summary>
        public static List<DRow> GetRows(this IDTable table, long first, long last)
        {
            int errorCode;
            string errorMessage;
            string queryId = table.AddQuery(new DQuery(table, null), out errorCode, out errorMessage);
            try
            {
                return DLibAPI.TableGetRows(table, first, last, queryId);
            }
            finally
            {
                table.RemoveQuery(queryId);
            }
        }
    }
}
