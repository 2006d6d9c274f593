namespace DLibCommon.Query
{
	/// <summary>
	/// The negative counts IDTable.QueryGetResultsCount gives instead of a query's row count.
	/// </summary>
	public enum QueryErrors
	{
		QUERY_NOT_FOUND = -1,
		QUERY_PROGRESS_UNINITIALIZED_ERROR = -2,
		QUERY_IN_PROGRESS = -3
	}
}
