using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Threading;
using DLibCommon;
using DLibCommon.FilterEval;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using DLibCommon.Storage;
using Filtering;

namespace DLib.v2
{
    /// <summary>
    /// A table on the server. Its rows live in two files of the database folder, opened through
    /// 031's StreamFactory: &lt;table&gt;.ids holds an entry per row (the offset of its data in
    /// the values file, -1 once its record is deleted, and a flags byte with the deletion mark)
    /// and the row count in its header; &lt;table&gt;.vals holds the rows as DRowData writes
    /// them, each after its length, encrypted when the database is. A row's id is its number in
    /// the table. The layout is replaced, not changed, when a column is added, so a layout once
    /// handed out never changes under its reader. Queries run here.
    /// </summary>
    public class DTableStorage : MarshalByRefObject
    {
        private const int EntrySize = 9;
        private const byte DeletedFlag = 1;

        private readonly object m_lock = new object();
        private readonly DBase m_dbase;
        private readonly Stream m_ids;
        private readonly Stream m_vals;
        private readonly Dictionary<string, DQuery> m_queries = new Dictionary<string, DQuery>();
        private DTableInfo m_info;
        private long m_rowCount;

        internal DTableStorage(DBase dbase, DTableInfo info, string folder, string password)
        {
            m_dbase = dbase;
            SetInfo(info);
            StreamFactory factory = new StreamFactory();
            if (password != null)
                factory.EnableEncryption(password);
            m_ids = factory.CreateIdsStream(Path.Combine(folder, info.Name + ".ids"));
            m_vals = factory.CreateValuesStream(Path.Combine(folder, info.Name + ".vals"));
            m_rowCount = BitConverter.ToInt64(Read(Header, 0, 8), 0);
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public DTableInfo Info { get { return m_info; } }

        public long RowCount { get { lock (m_lock) return m_rowCount; } }

        // The row count sits in the header of the ids file, under the growing layer's padding.
        private Stream Header { get { return StreamFactory.ExtractHeaderStream(m_ids).InnerStream; } }

        private void SetInfo(DTableInfo info)
        {
            // Builds the layout's name map before the layout is shared between threads.
            info.HasCol("");
            m_info = info;
        }

        public int AddDynamicColumn(string colName, TypeCode type, SubTypeCode subType, bool isFlat)
        {
            short colNo;
            lock (m_lock)
            {
                if (m_info.HasCol(colName))
                    return m_info.GetColNoByName(colName);
                DTableInfo info = Utils.UncompressObj<DTableInfo>(Utils.CompressObj(m_info));
                colNo = info.AddDynamicCol(colName, type, isFlat);
                info.Columns[colNo].SubType = subType;
                SetInfo(info);
            }
            m_dbase.SaveMeta();
            return colNo;
        }

        public bool Insert(List<DRowData> rows)
        {
            lock (m_lock)
            {
                foreach (DRowData data in rows)
                {
                    data.Id = m_rowCount;
                    MemoryStream record = new MemoryStream();
                    BinaryWriter writer = new BinaryWriter(record);
                    writer.Write(0);
                    data.Write(writer);
                    writer.Seek(0, SeekOrigin.Begin);
                    writer.Write((int)record.Length - 4);
                    long offset = m_vals.Length;
                    Write(m_vals, offset, record.ToArray());
                    WriteEntry(m_rowCount, offset, 0);
                    m_rowCount++;
                }
                m_vals.Flush();
                Write(Header, 0, BitConverter.GetBytes(m_rowCount));
                m_ids.Flush();
            }
            return true;
        }

        /// <summary>
        /// Rows as RowUtils.PackRows gives them: their count, then each row's data.
        /// </summary>
        public bool InsertPacked(byte[] packedRows)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(packedRows));
            int count = reader.ReadInt32();
            List<DRowData> rows = new List<DRowData>(count);
            for (int i = 0; i < count; i++)
            {
                DRowData data = new DRowData(0);
                data.Read(reader);
                rows.Add(data);
            }
            return Insert(rows);
        }

        private static byte[] Read(Stream stream, long position, int count)
        {
            stream.Position = position;
            byte[] buffer = new byte[count];
            for (int done = 0; done < count; )
            {
                int read = stream.Read(buffer, done, count - done);
                if (read <= 0)
                    throw new EndOfStreamException();
                done += read;
            }
            return buffer;
        }

        private static void Write(Stream stream, long position, byte[] data)
        {
            stream.Position = position;
            stream.Write(data, 0, data.Length);
        }

        private void WriteEntry(long id, long offset, byte flags)
        {
            byte[] entry = new byte[EntrySize];
            BitConverter.GetBytes(offset).CopyTo(entry, 0);
            entry[8] = flags;
            Write(m_ids, id * EntrySize, entry);
        }

        private bool IsDeleted(long id)
        {
            lock (m_lock)
                return (Read(m_ids, id * EntrySize + 8, 1)[0] & DeletedFlag) != 0;
        }

        /// <summary>
        /// The row with this id, tied to the current layout (a deleted record reads as an empty
        /// row).
        /// </summary>
        private DRow ReadRow(long id)
        {
            lock (m_lock)
            {
                DRow row = new DRow(null, m_info, m_info.NumFixedCols);
                row.Id = id;
                long offset = BitConverter.ToInt64(Read(m_ids, id * EntrySize, 8), 0);
                if (offset >= 0)
                {
                    int length = BitConverter.ToInt32(Read(m_vals, offset, 4), 0);
                    row.Data.Read(new BinaryReader(new MemoryStream(Read(m_vals, offset + 4, length))));
                }
                return row;
            }
        }

        /// <summary>
        /// Registers a query; a filter line whose value cannot be read as its field type, or a
        /// sort by a column the table lacks, gives EUnsuportedFieldFiltering and no query.
        /// </summary>
        public string QueryAdd(List<FilterLine> filterLines, DSortInfo sort, out int errorCode, out string errorMessage, QueryCompileMode queryCompileMode)
        {
            DTable table = new DTable(this, m_dbase);
            filterLines = filterLines ?? new List<FilterLine>();
            errorCode = (int)RetCodes.EOK;
            foreach (FilterLine line in filterLines)
            {
                if (!CanParse(line))
                    errorCode = (int)RetCodes.EUnsuportedFieldFiltering;
            }
            if (sort != null && !m_info.HasCol(sort.ColumnName))
                errorCode = (int)RetCodes.EUnsuportedFieldFiltering;
            errorMessage = table.ErrorCodeToString(errorCode);
            if (errorCode != (int)RetCodes.EOK)
                return string.Empty;

            DQuery query = new DQuery(table, filterLines, sort == null ? null : new DSorter(table, sort.Direction, sort.ColumnName), queryCompileMode);
            lock (m_queries)
                m_queries[query.Id] = query;
            return query.Id;
        }

        // The value of a comparing line is read as FilterEvaluator reads it.
        private static bool CanParse(FilterLine line)
        {
            if (line.FieldOperator == FieldOperator.EQ_TO_SET || line.FieldOperator == FieldOperator.INTERVAL)
                return true;
            long integer;
            double real;
            try
            {
                switch (line.FieldType)
                {
                    case FieldType.INT:
                        return long.TryParse(line.StringValue, out integer);
                    case FieldType.DOUBLE:
                        return double.TryParse(line.StringValue, out real);
                    case FieldType.DATE:
                        FilterApi.ParseDate(line.StringValue);
                        break;
                    case FieldType.TIME:
                        FilterApi.ParseTime(line.StringValue);
                        break;
                    case FieldType.TIMESTAMP:
                        FilterApi.ParseTimeStamp(line.StringValue);
                        break;
                }
                return line.StringValue != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private DQuery GetQuery(string queryID)
        {
            DQuery query = null;
            lock (m_queries)
                m_queries.TryGetValue(queryID ?? "", out query);
            if (query == null)
                LANDETROLog.LogError("No query {0} on table {1}", queryID, m_info.Name);
            return query;
        }

        // A query that never ran runs before its results are read.
        private DQuery GetRunQuery(string queryID)
        {
            DQuery query = GetQuery(queryID);
            if (query != null && !query.HasRun)
                Run(query);
            return query;
        }

        public void RunQuery(string queryID, bool synchronous)
        {
            DQuery query = GetQuery(queryID);
            if (query == null)
                return;
            if (synchronous)
                Run(query);
            else
                new Thread(() => Run(query)) { IsBackground = true, Name = "DLib query " + queryID }.Start();
        }

        private void Run(DQuery query)
        {
            lock (query)
            {
                long count = RowCount;
                query.Begin(count);
                try
                {
                    for (long id = 0; id < count && !query.StopRequested; id++)
                    {
                        if (query.Accepts(IsDeleted(id)))
                        {
                            if (query.HasFilter || query.Sorter != null)
                                Evaluate(query, ReadRow(id));
                            else
                                query.Add(id, null);
                        }
                        if ((id + 1) % 1000 == 0 || id + 1 == count)
                            query.Progress(id + 1, count);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogExceptionEx("Query " + query.Id + " on table " + m_info.Name + " failed", ex);
                }
                query.End();
            }
        }

        // A row whose values cannot be read as its columns' types (no date, say) is left out.
        private void Evaluate(DQuery query, DRow row)
        {
            try
            {
                if (query.IsMatch(row))
                    query.Add(row.Id, query.Sorter != null ? query.Sorter.GetKey(row) : null);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogExceptionEx("Row " + row.Id + " of table " + m_info.Name + " not evaluated", ex);
            }
        }

        public long QueryGetResultsCount(string queryID)
        {
            DQuery query = GetRunQuery(queryID);
            return query == null ? -1 : query.Count;
        }

        public List<DRowData> QueryGetResults(string queryID, long first, long last)
        {
            List<DRowData> rows = new List<DRowData>();
            DQuery query = GetRunQuery(queryID);
            if (query != null)
            {
                foreach (long id in query.GetIds(first, last))
                    rows.Add(ReadRow(id).Data);
            }
            return rows;
        }

        public void StopQuery(string queryID)
        {
            DQuery query = GetQuery(queryID);
            if (query != null)
                query.Stop();
        }

        public DQueryProgressOperationSummary GetOperationsSummary(string queryID)
        {
            DQuery query = GetQuery(queryID);
            return query == null ? new DQueryProgressOperationSummary() : query.GetSummary();
        }

        public void RemoveQuery(string queryID)
        {
            StopQuery(queryID);
            lock (m_queries)
                m_queries.Remove(queryID ?? "");
        }

        /// <summary>
        /// Marks the rows the query found as deleted; with deleteRecords their records go too.
        /// Returns 0 (RetCodes.EOK), or -1 for an unknown query.
        /// </summary>
        public int MarkDeletedFlag(string queryID, bool deleteRecords)
        {
            DQuery query = GetRunQuery(queryID);
            if (query == null)
                return -1;
            lock (m_lock)
            {
                foreach (long id in query.GetIds(0, long.MaxValue))
                {
                    long offset = deleteRecords ? -1 : BitConverter.ToInt64(Read(m_ids, id * EntrySize, 8), 0);
                    WriteEntry(id, offset, DeletedFlag);
                }
                m_ids.Flush();
            }
            return (int)RetCodes.EOK;
        }

        /// <summary>
        /// How many different values the rows that are not deleted hold in the column.
        /// </summary>
        public int GetValuesCountForColumn(string columnName)
        {
            short colNo = m_info.GetColNoByName(columnName);
            HashSet<string> values = new HashSet<string>();
            for (long id = 0; id < RowCount; id++)
            {
                if (!IsDeleted(id))
                    values.Add(Convert.ToBase64String(ReadRow(id).GetValue(colNo) ?? new byte[0]));
            }
            return values.Count;
        }

        internal void Close()
        {
            lock (m_lock)
            {
                m_ids.Close();
                m_vals.Close();
            }
            RemotingServices.Disconnect(this);
        }
    }
}
