/*
 * Three stages of a query operation: before running, running, and finished.
 */
namespace DLibCommon.Query
{
	public enum DQueryOperationExecutionStatus
	{
		PreRun,
		Run,
		Finished
	}
}
