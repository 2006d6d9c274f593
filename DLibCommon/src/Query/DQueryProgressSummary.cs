/*
 * Serializable snapshots of a query's progress. DQueryProgressOperationSummary holds per-phase
 * counters and the overall progress of one query. DQueryProgressNodeSummary holds values copied
 * from a single DQueryProgressNode. Clear sets the counters to OperationMissing, -1, and the
 * overall progress to 0.0.
 */
using System;

namespace DLibCommon.Query
{
    [Serializable]
    public class DQueryProgressOperationSummary
    {
        public const Int64 OperationMissing = -1;

        public DQueryProgressOperationSummary()
        {
            // Every new summary starts in the cleared state.
            Clear();
        }

        /// <summary>
        /// A memberwise copy is a fully independent copy here, since every field is an Int64 or a
        /// Double.
        /// </summary>
        public DQueryProgressOperationSummary Clone()
        {
            return (DQueryProgressOperationSummary)MemberwiseClone();
        }

        public void Clear()
        {
            m_prepare = OperationMissing;
            m_filterConditionsCompletedCount = OperationMissing;
            m_filterConditionsTotalCount = OperationMissing;
            m_evalSort = OperationMissing;
            m_fetchRecordsCompletedCount = OperationMissing;
            m_fetchRecordsTotalCount = OperationMissing;
            m_loadCache = OperationMissing;
            m_fillCacheCompletedCount = OperationMissing;
            m_fillCacheTotalCount = OperationMissing;
            m_recordsCount = -3;
            m_overallProgress = 0.0;
        }

        public Int64 m_prepare;

        public Int64 m_filterConditionsCompletedCount;
        public Int64 m_filterConditionsTotalCount;

        public Int64 m_evalSort;

        public Int64 m_fetchRecordsCompletedCount;
        public Int64 m_fetchRecordsTotalCount;

        public Int64 m_loadCache;

        public Int64 m_fillCacheCompletedCount;
        public Int64 m_fillCacheTotalCount;

        public Int64 m_recordsCount;

        public Double m_overallProgress;
    }

    [Serializable]
    public class DQueryProgressNodeSummary
    {
        public DQueryProgressNodeSummary()
        {
        }
        /// <summary>
        /// Takes the six fields from the node as they are at the moment of the call.
        /// </summary>
        public DQueryProgressNodeSummary(DQueryProgressNode source)
        {
            m_operationType = source.m_operationType;
            m_executionStatus = source.m_executionStatus;
            m_start = source.m_start;
            m_stop = source.m_stop;
            m_progress = source.m_progress;
            m_nodeID = source.m_nodeID;
        }

        public DQueryOperationType m_operationType;

        public DQueryOperationExecutionStatus m_executionStatus;

        public DateTime m_start;
        public DateTime m_stop;

        public Double m_progress;

        public Int32 m_nodeID;
    }
}
