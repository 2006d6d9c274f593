namespace DLibCommon.Query
{
	/// <summary>
	/// Chooses which deletion condition QueryAdd adds to the filter; AddNoCondition matches both
	/// deleted and undeleted rows.
	/// </summary>
	public enum QueryCompileMode
	{
		AddNotDeletedCondition,
		AddDeletedCondition,
		AddNoCondition,
		// No mode chosen: the default, the not-deleted condition.
		None = AddNotDeletedCondition
	}
}
