using System;
using System.Collections.Generic;
using DLibCommon;
using DLibCommon.FilterEval;
using DLibCommon.Interfaces;
using DLibCommon.Query;
using DLibCommon.Row;
using Filtering;

namespace DLib.v2
{
    /// <summary>
    /// Orders rows by the raw value of one column (031's ByteTypeComparer); rows without a value
    /// come first, equal values stay in row order.
    /// </summary>
    public class DSorter : IComparer<KeyValuePair<long, byte[]>>
    {
        private readonly ByteTypeComparer m_comparer;
        private readonly int m_direction;

        public DSorter(IDTable table, ComparerDirection direction, string columnName)
        {
            ColumnNo = table.Info.GetColNoByName(columnName);
            SortInfo = new DSortInfo { Direction = direction, ColumnName = columnName };
            m_comparer = new ByteTypeComparer(table.Info.GetColumnType(ColumnNo), direction);
            m_direction = (int)direction;
        }

        public short ColumnNo { get; private set; }
        public DSortInfo SortInfo { get; private set; }

        public byte[] GetKey(DRow row)
        {
            return row.GetValue(ColumnNo) ?? new byte[0];
        }

        public int Compare(KeyValuePair<long, byte[]> x, KeyValuePair<long, byte[]> y)
        {
            int result;
            if (x.Value.Length == 0 || y.Value.Length == 0)
                result = x.Value.Length == y.Value.Length ? 0 : (x.Value.Length == 0 ? m_direction : -m_direction);
            else
                result = m_comparer.Compare(x.Value, y.Value);
            return result != 0 ? result : x.Key.CompareTo(y.Key);
        }
    }

    /// <summary>
    /// A query of a table: its filter, sorter and deletion condition, and the ids of the rows its
    /// last run found, in order. A run reports its progress in a DQueryProgressNode tree (filter
    /// evaluation, then sorting) and can be stopped; what it found until then stays.
    /// </summary>
    public class DQuery
    {
        private readonly FilterEvaluator m_evaluator;
        private readonly object m_resultsLock = new object();
        private List<KeyValuePair<long, byte[]>> m_results = new List<KeyValuePair<long, byte[]>>();
        private DQueryProgressNode m_progress = new DQueryProgressNode(DQueryOperationType.QueryRoot, 1, null);
        private volatile bool m_stop;

        /// <summary>
        /// A query a client builds (the reports) to hand to the server with DTableQueries.AddQuery.
        /// </summary>
        public DQuery(IDTable table, List<FilterLine> lines, DSorter sorter = null)
            : this(table, lines ?? new List<FilterLine>(), sorter, QueryCompileMode.AddNotDeletedCondition)
        {
        }

        public DQuery(IDTable table, List<FilterLine> lines, DSorter sorter, QueryCompileMode mode)
        {
            Id = Guid.NewGuid().ToString();
            Lines = lines;
            HasFilter = lines.Count > 0;
            m_evaluator = FilterApi.InitFilterEvaluator(lines, table);
            Sorter = sorter;
            Mode = mode;
        }

        public string Id { get; private set; }
        public List<FilterLine> Lines { get; private set; }
        public bool HasFilter { get; private set; }
        public DSorter Sorter { get; private set; }
        public QueryCompileMode Mode { get; private set; }
        public bool HasRun { get; private set; }

        /// <summary>
        /// Whether a row with this deletion mark is looked at, as the compile mode asks.
        /// </summary>
        public bool Accepts(bool deleted)
        {
            return Mode == QueryCompileMode.AddNoCondition || deleted == (Mode == QueryCompileMode.AddDeletedCondition);
        }

        public bool IsMatch(DRow row)
        {
            return !HasFilter || m_evaluator.IsMatch(row.GetDataRowForEval());
        }

        public bool StopRequested { get { return m_stop; } }

        public void Stop()
        {
            m_stop = true;
        }

        public void Begin(long rowCount)
        {
            lock (m_resultsLock)
            {
                m_results = new List<KeyValuePair<long, byte[]>>();
                m_stop = false;
                HasRun = true;
                m_progress = new DQueryProgressNode(DQueryOperationType.QueryRoot, 1, null);
                m_progress.AddSubOperations(
                    new List<DQueryOperationType> { DQueryOperationType.FilterEvaluation, DQueryOperationType.SortOperation },
                    new List<int> { 9, 1 });
                m_progress.Start();
                m_progress.m_subOperations[0].Start();
                m_progress.ResetFetchRecordsTotalCount(rowCount);
            }
        }

        public void Add(long id, byte[] sortKey)
        {
            lock (m_resultsLock)
                m_results.Add(new KeyValuePair<long, byte[]>(id, sortKey));
        }

        public void Progress(long done, long total)
        {
            m_progress.m_subOperations[0].SetProgress((double)done / total, null);
            m_progress.SetFetchRecordsCompletedCount(done);
        }

        public void End()
        {
            m_progress.m_subOperations[0].Stop();
            m_progress.m_subOperations[1].Start();
            if (Sorter != null)
            {
                List<KeyValuePair<long, byte[]>> sorted;
                lock (m_resultsLock)
                    sorted = new List<KeyValuePair<long, byte[]>>(m_results);
                sorted.Sort(Sorter);
                lock (m_resultsLock)
                    m_results = sorted;
            }
            m_progress.SetProgressSummaryComplete();
            m_progress.Stop();
        }

        public long Count
        {
            get { lock (m_resultsLock) return m_results.Count; }
        }

        /// <summary>
        /// The ids of the results first to last, both included, as far as there are results.
        /// </summary>
        public List<long> GetIds(long first, long last)
        {
            List<long> ids = new List<long>();
            lock (m_resultsLock)
            {
                for (long i = Math.Max(first, 0); i <= last && i < m_results.Count; i++)
                    ids.Add(m_results[(int)i].Key);
            }
            return ids;
        }

        public DQueryProgressOperationSummary GetSummary()
        {
            // One look at the tree, under its lock, so that a run that ends meanwhile is not seen
            // half done.
            DQueryProgressNode progress = m_progress;
            DQueryProgressOperationSummary summary;
            lock (progress)
            {
                summary = progress.operationsSummaryData.Clone();
                summary.m_overallProgress = progress.GetProgress();
            }
            summary.m_recordsCount = Count;
            return summary;
        }
    }
}
