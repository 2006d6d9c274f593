/*
 * Gives callers a table handle that passes every operation to the server's DTableStorage and keeps
 * its own copy of the table's layout in m_info. That copy is refreshed only after a column is
 * added through this handle and after query results are fetched, because the storage replaces its
 * layout instead of changing it. Rows come back as DRowData and are turned into DRow objects
 * against this handle.
 */
using System;
using System.Collections.Generic;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using Filtering;

namespace DLib.v2
{
    /// <summary>
    /// A table as its users hold it. It travels to the client by value, with a copy of the
    /// table's layout, and hands every operation to the server's DTableStorage; rows it returns
    /// are tied to it and to a fresh layout, so that they read by column name on the client.
    /// New columns are numbered by the server, so every client numbers them alike.
    /// </summary>
    [Serializable]
    public class DTable : IDTable
    {
        private readonly DTableStorage m_storage;
        private readonly IDBase m_dbase;
        /// <summary>
        /// Not readonly: the copy is swapped for the storage's current layout whenever it may have
        /// become stale.
        /// </summary>
        private DTableInfo m_info;

        internal DTable(DTableStorage storage, IDBase dbase)
        {
            m_storage = storage;
            m_dbase = dbase;
            m_info = storage.Info;
        }

        public string Name { get { return m_info.Name; } }
        public IDBase DBase { get { return m_dbase; } }
        public DTableInfo Info { get { return m_info; } }
        public int NumFixedCols { get { return m_info.NumFixedCols; } }
        public long RowCount { get { return m_storage.RowCount; } }
        public int ColumnCount { get { return m_info.Columns.Count; } }

        public int AddDynamicColumn(string colName, TypeCode type, bool isFlat)
        {
            return AddDynamicColumnWithSubtype(colName, type, SubTypeCode.None, isFlat);
        }

        public int AddDynamicColumnWithSubtype(string colName, TypeCode type, SubTypeCode subType, bool isFlat)
        {
            // If the name already exists, the storage returns that column's number and keeps its
            // layout. Otherwise it builds a new layout and saves the database meta.
            int colNo = m_storage.AddDynamicColumn(colName, type, subType, isFlat);
            m_info = m_storage.Info;
            return colNo;
        }

        /// <summary>
        /// Adds the columns one at a time, so the meta file is written again for each new column.
        /// </summary>
        public void AddDynamicColumns(List<DColInfo> dynamicColumns)
        {
            foreach (DColInfo col in dynamicColumns)
                AddDynamicColumnWithSubtype(col.Name, col.Type, col.SubType, col.IsFlat);
        }

        public bool Insert(List<DRow> rows)
        {
            // The storage numbers the rows from its current row count and ignores any id already
            // set on them. It always reports true.
            return m_storage.Insert(RowUtils.RowsToRowsData(rows));
        }

        public bool InsertPacked(byte[] compressedRows)
        {
            return m_storage.InsertPacked(compressedRows);
        }

        public DRow NewRow()
        {
            return new DRow(this);
        }

        public bool IsDeletionEnabled()
        {
            return true;
        }

        public int MarkDeletedFlag(string queryID, bool deleteRecords)
        {
            return m_storage.MarkDeletedFlag(queryID, deleteRecords);
        }

        public string QueryAdd(List<FilterLine> filterLines, DSortInfo sort, out int errorCode, out string errorMessage, EvaluationPolicy evaluationPolicy, QueryCompileMode queryCompileMode = QueryCompileMode.AddNotDeletedCondition)
        {
            // Returns the new query id, or an empty string with errorCode set when a filter value
            // cannot be parsed or the sort column is missing.
            return m_storage.QueryAdd(filterLines, sort, out errorCode, out errorMessage, queryCompileMode);
        }

        public void RunQuery(string queryID, bool synchronous)
        {
            // When not synchronous, the query runs on a background thread. An unknown id does
            // nothing.
            m_storage.RunQuery(queryID, synchronous);
        }

        public long QueryGetResultsCount(string queryID)
        {
            // A query that has never run runs synchronously here first. An unknown id gives -1.
            return m_storage.QueryGetResultsCount(queryID);
        }

        public List<DRow> QueryGetResults(string queryID, long first, long last)
        {
            // Both ends are inclusive and a negative first counts as 0. For example, with 10
            // results, first -5 and last 2 give the rows at positions 0, 1 and 2.
            List<DRowData> rowsData = m_storage.QueryGetResults(queryID, first, last);
            // The rows may hold columns added since this copy of the layout was taken.
            m_info = m_storage.Info;
            return RowUtils.RowsDataToRows(rowsData, this);
        }

        public void StopQuery(string queryID)
        {
            m_storage.StopQuery(queryID);
        }

        public void GetOperationsSummary(string queryID, out DQueryProgressOperationSummary operationsSummary)
        {
            operationsSummary = m_storage.GetOperationsSummary(queryID);
        }

        public void RemoveQuery(string queryID)
        {
            // A run still in progress is asked to stop before the query is dropped.
            m_storage.RemoveQuery(queryID);
        }

        public int GetValuesCountForColumn(string columnName)
        {
            // Counts distinct raw values over the rows not marked deleted. A row without a value
            // adds the empty value once.
            return m_storage.GetValuesCountForColumn(columnName);
        }

        public string ErrorCodeToString(int errorCode)
        {
            switch ((RetCodes)errorCode)
            {
                case RetCodes.EOK:
                    return "No error.";
                case RetCodes.EUnsuportedFieldFiltering:
                    return "The table cannot be filtered or sorted by this field or value.";
                default:
                    return "Unknown error " + errorCode + ".";
            }
        }
    }
}
