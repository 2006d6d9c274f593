/*
 * Names the kinds of step a query's evaluation can be split into, from the root and type
 * determination through column filters, bit field logic and sorting to cache file loading and
 * saving.
 */
using System;

namespace DLibCommon.Query
{
	/// <summary>
	/// The attribute lets values of this enum go through .NET serialization.
	/// </summary>
	[Serializable]
	public enum DQueryOperationType
	{
		QueryRoot,
		QueryTypeDetermination,
		QueryEvaluation,
		FilterEvaluation,
		ColumnMatchTableScan,
		SingleColumnFilterEvaluation,
		AndSingleColumnFilterEvaluation,
		OrSingleColumnFilterEvaluation,
		SingleFlatColumnFilterEvaluation,
		ColumnValuesMerge,
		ColumnConditionEvaluation,
		ColumnResultNegation,
		AndMultiColumnFilterEvaluation,
		OrMultiColumnFilterEvaluation,
		BitFieldAnd,
		BitFieldOr,
		BitFieldNegation,
		SortOperation,
		ResultKeysTransform,
		CacheFileSaving,
		CacheFileLoading,
		CacheFileFilterNotSortedLoad,
		CacheFileFilterAndSortedLoad,
		AppendToFilterNotSortedCache,
		AppendToFilterAndSortedCache,
		AppendToSingleFlatColumnCache,
		BitFieldToFile,
		BitFieldWithSortToFile,
		KeyListToBitField
	}
}
