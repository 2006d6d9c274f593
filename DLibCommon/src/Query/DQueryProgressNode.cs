/*
 * Tracks the progress of a query as a tree of weighted operations. Every node in the tree locks on
 * the same object, the root node. A root is built with a null parent and is the only node that
 * gets a summary object. Each child built with a parent adds itself to that parent's list and
 * points at the same root. Callers Start a node, report progress only on leaves, and Stop it,
 * either directly or by reporting 1. GetProgress on an inner node folds its children's progress by
 * weight, and the summary setters can be called on any node but all write the root's counters.
 */
using System;
using System.Collections.Generic;
using GarreNo;

namespace DLibCommon.Query {
  [Serializable]
  public class DQueryProgressNode{
    public void ResetNode(string newMsg){
      // A node built by the parameterless constructor has no root and so no lock, and this guard
      // makes such a node ignore the call.
      if(m_rootNode==null)return;
      // All nodes of one tree lock the same root object, so an update on any node excludes every
      // other reader and writer in that tree.
      lock(m_rootNode){
        // Returns the node to its state before Start and drops its children, so GetProgress treats
        // it as a leaf again; the root's summary counters are not touched.
        m_executionStatus=DQueryOperationExecutionStatus.PreRun;
        m_start=DateTime.MaxValue;
        m_stop=DateTime.MinValue;
        m_subOperations.Clear();
        m_progress=0.0f;
        m_msg=newMsg;
      }
    }
    /// <summary>
    /// Replaces the children with one new node per type, using the weight at the same index. The
    /// child constructor appends each child to m_subOperations, which is why the result of new is
    /// discarded.
    /// </summary>
    public void AddSubOperations(List<DQueryOperationType> operationTypes,List<int> weights){
      if(m_rootNode==null)return;

      lock(m_rootNode){
        int noOfSubOperations=operationTypes.Count;
        // Mismatched list lengths leave the existing children in place, because this check runs
        // before the list is replaced.
        if(noOfSubOperations!=weights.Count)return;
        m_subOperations=new List<DQueryProgressNode>(noOfSubOperations);
        for(int i=0;i<noOfSubOperations;++i){
          new DQueryProgressNode(operationTypes[i],weights[i],this);
        }     
      }
    }
    /// <summary>
    /// A node with no children is a leaf; only leaves accept SetProgress, and only leaves return
    /// their own stored m_progress from GetProgress.
    /// </summary>
    private bool IsLeafOperation(){
      return (m_subOperations==null || m_subOperations.Count==0);
    }
    /// <summary>
    /// Moves the node to Run, which SetProgress requires, whatever state it was in, and stamps the
    /// start time.
    /// </summary>
    public void Start(){
      if(m_rootNode==null)return;
      lock(m_rootNode){
        m_executionStatus=DQueryOperationExecutionStatus.Run;
        m_start=DateTime.Now;
      }
    }
    public void SetProgress(double progress,string msg){
      if(m_rootNode==null)return;

      lock(m_rootNode){     
        // Progress reported before Start or after Stop is ignored.
        if(DQueryOperationExecutionStatus.Run!=m_executionStatus){
          return;
        }

        // Values outside 0 to 1 are dropped without a message rather than clamped.
        if(progress<0 || progress>1.0f){
          return;
        }

        // On an inner node the call changes nothing, not even the message, because its progress is
        // derived from its children.
        if(IsLeafOperation()){
          m_progress=progress;
          // Reaching exactly 1 finishes the leaf; Stop takes the same root lock again, which a
          // monitor allows on the thread that already holds it.
          if(m_progress==1.0f){
            Stop();
          }
          m_msg = msg;
        }
      }
    }
    public void ChangeMessage(string msg){
      if(m_rootNode==null)return;
      lock(m_rootNode){
        m_msg=msg;
      }
    }
    /// <summary>
    /// A leaf reports its stored value, and an inner node returns 1 when finished, 0 before Start,
    /// and otherwise the weighted mean of its children, recursing under the shared lock. For
    /// children with weights 1 and 3 at progress 1.0 and 0.2 the result is (1*1 + 0.2*3) / 4 = 0.4.
    /// </summary>
    public double GetProgress(){
      // Without a root there is no lock, so the stored value is returned as it is.
      if(m_rootNode==null)return m_progress;

      lock(m_rootNode){           
        //if leaf operation then return current progress
        if(IsLeafOperation()){
          return m_progress;
        }else{

          if(DQueryOperationExecutionStatus.Finished==m_executionStatus){
            return 1.0f;
          }
          if(DQueryOperationExecutionStatus.PreRun==m_executionStatus){
            return 0.0f;
          }
          if(m_subOperations.Count==0){
            return 0.0f;
          }

          int totalWeight=0;
          double weightedResultProgress=0.0f;
          foreach(DQueryProgressNode subOperation in m_subOperations){
            weightedResultProgress+=(subOperation.GetProgress()*subOperation.m_weight);
            totalWeight+=subOperation.m_weight;
          }
          // The mean is cached in m_progress; when the weights sum to zero or less the result is 0
          // instead of a division by zero.
          m_progress= totalWeight>0? (weightedResultProgress/(double)totalWeight):0.0f;
        }
        return m_progress;          
      }
    }
    /// <summary>
    /// Marks the node finished and forces its progress to 1, which GetProgress on an inner node
    /// then returns without visiting the children.
    /// </summary>
    public void Stop(){
      if(m_rootNode==null)return;

      lock(m_rootNode){
        m_executionStatus=DQueryOperationExecutionStatus.Finished;
        m_stop=DateTime.Now;
        m_progress=1.0;
      }
    }

    /// <summary>
    /// This and the following summary methods write the root's summary object whichever node they
    /// are called on; if the root has none they only log.
    /// </summary>
    public void SetPrepareOperation(int val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null)
          m_rootNode.operationsSummaryData.m_prepare=val;
        else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }

    /// <summary>
    /// Adds val only if the completed count stays within the total: with 3 completed of 5, an
    /// increment of 3 gives 6, which is logged and not applied.
    /// </summary>
    public void IncrementFilterCompletedCount(int val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null) {
          if(m_rootNode.operationsSummaryData.m_filterConditionsCompletedCount + val <= m_rootNode.operationsSummaryData.m_filterConditionsTotalCount) {
            m_rootNode.operationsSummaryData.m_filterConditionsCompletedCount += val;
          } else LANDETROLog.LogWarning("Cannot further increment filter conditions completed (crtval = {0}), (increment = {1}), (totalVal = {2}).",m_rootNode.operationsSummaryData.m_filterConditionsCompletedCount , val , m_rootNode.operationsSummaryData.m_filterConditionsTotalCount);
        } else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }

    /// <summary>
    /// A total of -1 means counting has not started, so the first call sets the total to val and
    /// the completed count to 0; later calls add val to the total.
    /// </summary>
    public void IncrementFilterTotalCount(uint val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null) {
          if(-1 == m_rootNode.operationsSummaryData.m_filterConditionsTotalCount) {
            m_rootNode.operationsSummaryData.m_filterConditionsCompletedCount = 0;
            m_rootNode.operationsSummaryData.m_filterConditionsTotalCount = (int)val;
          } else
            m_rootNode.operationsSummaryData.m_filterConditionsTotalCount += (int)val;
        } else LANDETROLog.LogWarning("Operations summary object not set.");        
      }
    }

    /// <summary>
    /// Here a missing summary is logged as an error, where its neighbours log a warning.
    /// </summary>
    public void SetSortColumnEvaluation(int val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null)
          m_rootNode.operationsSummaryData.m_evalSort = val;
        else LANDETROLog.LogError("Operations summary object not set.");
      }
    }

    /// <summary>
    /// Sets the completed fetch count outright and refuses values above the current total; while
    /// the total is -1, only negative values pass the check.
    /// </summary>
    public void SetFetchRecordsCompletedCount(long val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null) {
          if(val <= m_rootNode.operationsSummaryData.m_fetchRecordsTotalCount) {
            m_rootNode.operationsSummaryData.m_fetchRecordsCompletedCount = val;
          } else LANDETROLog.LogWarning("Cannot grow fetch records completed to {0} when total is {1}." , val , m_rootNode.operationsSummaryData.m_fetchRecordsTotalCount);
        } else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }
    public long GetFetchRecordsCompletedCount() {
      // A node without a root returns -1; otherwise the root's completed fetch count is read under
      // the lock.
      if(m_rootNode == null) return -1;
      long val;
      lock(m_rootNode) {
        val = m_rootNode.operationsSummaryData.m_fetchRecordsCompletedCount;        
      }
      return val;
    }
    /// <summary>
    /// A negative value turns fetch tracking off by setting both counts to -1; any other value
    /// starts a new count of val records with none completed.
    /// </summary>
    public void ResetFetchRecordsTotalCount(long val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null) {
          if(val < 0) {
            m_rootNode.operationsSummaryData.m_fetchRecordsTotalCount = -1;
            m_rootNode.operationsSummaryData.m_fetchRecordsCompletedCount = -1;
          } else {
            m_rootNode.operationsSummaryData.m_fetchRecordsTotalCount = val;
            m_rootNode.operationsSummaryData.m_fetchRecordsCompletedCount = 0;
          }
        } else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }

    public void SetLoadCache(long val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null)
          m_rootNode.operationsSummaryData.m_loadCache = val;
        else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }

    /// <summary>
    /// Same rule as for filter conditions: the increment applies only if completed plus val stays
    /// within the fill-cache total.
    /// </summary>
    public void IncrementFillCacheCompletedCount(uint val) {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null) {
          if(m_rootNode.operationsSummaryData.m_fillCacheCompletedCount + val <= m_rootNode.operationsSummaryData.m_fillCacheTotalCount) {
            m_rootNode.operationsSummaryData.m_fillCacheCompletedCount += val;
          } else LANDETROLog.LogWarning("Cannot further increment fill cache completed (crtval = {0}), (increment = {1}), (totalVal = {2}).",m_rootNode.operationsSummaryData.m_fillCacheCompletedCount , val , m_rootNode.operationsSummaryData.m_fillCacheTotalCount);
        } else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }

    /// <summary>
    /// Works like ResetFetchRecordsTotalCount, but on the fill-cache counts.
    /// </summary>
    public void ResetFillCacheTotalCount(int val) {
      if(m_rootNode == null) return;
      lock(m_rootNode) {
        if(m_rootNode.operationsSummaryData != null) {
          if(val < 0) {
            m_rootNode.operationsSummaryData.m_fillCacheTotalCount = -1;
            m_rootNode.operationsSummaryData.m_fillCacheCompletedCount = -1;
          } else {
            m_rootNode.operationsSummaryData.m_fillCacheTotalCount = val;
            m_rootNode.operationsSummaryData.m_fillCacheCompletedCount = 0;
          }
        } else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }

    /// <summary>
    /// Marks every counter in use as done: single-step values become 1 and completed counts are
    /// raised to their totals. Counters at -1 stay -1, so unused stages still read as unused.
    /// </summary>
    public void SetProgressSummaryComplete() {
      if(m_rootNode==null)return;
      lock(m_rootNode){
        if(m_rootNode.operationsSummaryData != null) {
          if(m_rootNode.operationsSummaryData.m_prepare != -1)
            m_rootNode.operationsSummaryData.m_prepare = 1;
          if(m_rootNode.operationsSummaryData.m_filterConditionsCompletedCount != -1)
            m_rootNode.operationsSummaryData.m_filterConditionsCompletedCount = m_rootNode.operationsSummaryData.m_filterConditionsTotalCount;
          if(m_rootNode.operationsSummaryData.m_evalSort != -1)
            m_rootNode.operationsSummaryData.m_evalSort = 1;
          if(m_rootNode.operationsSummaryData.m_fetchRecordsCompletedCount != -1)
            m_rootNode.operationsSummaryData.m_fetchRecordsCompletedCount = m_rootNode.operationsSummaryData.m_fetchRecordsTotalCount;
          if(m_rootNode.operationsSummaryData.m_loadCache != -1)
            m_rootNode.operationsSummaryData.m_loadCache = 1;
          if(m_rootNode.operationsSummaryData.m_fillCacheCompletedCount != -1)
            m_rootNode.operationsSummaryData.m_fillCacheCompletedCount = m_rootNode.operationsSummaryData.m_fillCacheTotalCount;
        } else LANDETROLog.LogWarning("Operations summary object not set.");
      }
    }

    public DQueryOperationType m_operationType;
    public DQueryOperationExecutionStatus m_executionStatus;
    /// <summary>
    /// MaxValue and MinValue stay in place until Start and Stop stamp real times.
    /// </summary>
    public DateTime m_start,m_stop;
    public List<DQueryProgressNode> m_subOperations;
    public double m_progress;
    public string m_msg;
    /// <summary>
    /// This node's share in its parent's weighted mean.
    /// </summary>
    public int m_weight;
    /// <summary>
    /// Unique across all trees in the process, because it comes from one static counter.
    /// </summary>
    public int m_nodeID;
    /// <summary>
    /// Set only on the root; other nodes keep null and reach the summary through m_rootNode.
    /// </summary>
    public DQueryProgressOperationSummary operationsSummaryData;

    private DQueryProgressNode m_parentNode;
    /// <summary>
    /// The root of the tree, or this node when it is a root; its monitor guards the fields of every
    /// node in the tree and the root's summary.
    /// </summary>
    private DQueryProgressNode m_rootNode;

    /// <summary>
    /// Pass null as the parent to make a root. The root is taken from the parent before locking, so
    /// the child is built and added to the parent's list under the lock the whole tree uses.
    /// </summary>
    public DQueryProgressNode(DQueryOperationType operationType,int weight,DQueryProgressNode parentNode){
      operationsSummaryData = null;
      m_parentNode=parentNode;
      m_rootNode=(m_parentNode!=null)? m_parentNode.m_rootNode:this;
      lock(m_rootNode){
        // Interlocked keeps IDs unique across trees, which hold different locks; the first node
        // created gets 1.
        m_nodeID=System.Threading.Interlocked.Increment(ref m_nextNodeID);
        if(this==m_rootNode)
          operationsSummaryData=new DQueryProgressOperationSummary();
        m_operationType=operationType;
        m_executionStatus=DQueryOperationExecutionStatus.PreRun;
        m_start=DateTime.MaxValue;
        m_stop=DateTime.MinValue;
        m_subOperations=new List<DQueryProgressNode>();
        m_progress=0.0f;
        m_msg=null;
        m_weight=weight;
        if(m_parentNode!=null)
          m_parentNode.m_subOperations.Add(this);
      }
    }
    /// <summary>
    /// Builds a node with no root and no child list; every method that checks m_rootNode returns at
    /// once on it.
    /// </summary>
    public DQueryProgressNode(){
      operationsSummaryData = null;
    }
    private static int m_nextNodeID;
  }
}
