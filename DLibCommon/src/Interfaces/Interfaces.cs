using System;
using System.Collections.Generic;
using Filtering;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using MiscUtils;
using MiscUtils.FileSystem;
using UpdaterLib;

namespace DLibCommon.Interfaces
{
	public interface IServer
	{
		/// <summary>
		/// Stops the server and exits process
		/// </summary>
		void Stop();

		/// <summary>
		/// Dummy method to check if the server is operational
		/// </summary>
		void Ping();

		IFileSystem GetFileSystem();

		/// <summary>
		/// Gets the GUID for the database identified by the following path and name
		/// </summary>
		/// <param name="path">The path of the DBase</param>
		/// <param name="name">The name of the DBase</param>
		/// <returns>
		/// The GUID of the DB as determined by the server, if it exists.
		/// </returns>
		string DBaseGetId(string path, string name);

		/// <summary>
		/// Returns the server's version (major, minor, build numbers)
		/// </summary>
		string GetServerVersion();

		/// <summary>
		/// Returns the list of the sequentially installed server updates
		/// </summary>
		List<string> GetInstalledUpdates();

		/// <summary>
		/// Gets the build number of the database
		/// </summary>
		string GetDatabaseBuildNumber();

		bool StartUpdater();

		UpdaterState GetDatabaseUpdaterState();

		string GetExecutionPath();

		/// <summary>
		/// alreadyOpened tells the caller whether the database was open before this call.
		/// </summary>
		IDBase DBaseOpen( DConnectionInfo connInfo, out bool alreadyOpened );
		/// <summary>
		/// blockOpen defaults to true when the caller does not pass it.
		/// </summary>
		void RunOps( List<DBaseOperation> ops, bool blockOpen = true );

		bool DBaseExists(string path, string name);

		bool DBasePathExists(string path);

		/// <summary>
		/// Gets the path of the default database
		/// </summary>
		string DBaseGetDefaultPath();

        /// <summary>
        /// Determines if the database within the given path and named 'name'
        /// is encrypted or not.
        /// </summary>
        /// <returns>true if it is encrypted, otherwise false</returns>
        bool DBaseIsEncrypted(string path, string name);

        bool DBaseIsPasswordOK(string path, string name, string password);
		
		/// <summary>
		/// Enumerates all databases within the given path.
		/// In case the given path is null, then all databases will be enumerated.
		/// </summary>
        List<string> EnumDBases(string path);

	}

	/// <summary>
	/// An open database on the server, as IServer.DBaseOpen hands it out.
	/// </summary>
	public interface IDBase
	{
		/// <summary>
		/// The id that tells databases apart, as IServer.DBaseGetId gives it for a path and name.
		/// </summary>
		string Id { get; }
		DBMeta Metadata { get; }
		long RowsCount { get; }
		/// <summary>
		/// The size of the database's files, in bytes.
		/// </summary>
		long Size { get; }

		IDTable GetTable(string name);

		/// <summary>
		/// Gives a new database its tables: per table its name, fixed columns and further columns.
		/// </summary>
		void AssignToDBaseMeta(List<Tuple<string, List<DColInfo>, List<DColInfo>>> tablesInfo);
	}

			/// <summary>
	/// This is the common interface for all type of DTable implementation, for the
	/// client side and the server side as well. Some methods will assert if
	/// used in a wrong manner. This precaution is necessary to avoid significant
	/// programmer errors.
	/// </summary>
	public interface IDTable
	{
		string Name { get; }
		IDBase DBase { get; }
		DTableInfo Info { get; }
		int NumFixedCols { get; }
		long RowCount { get; }
		int ColumnCount { get; }

		/// <summary>
		/// Adds a dynamic column to the table. Dynamic columns can only be added to the client side version
		/// of the DTable. In case a dynamic column is added to the server's DTable, the system should assert.
		/// </summary>
		int AddDynamicColumn(string colName, TypeCode type, bool isFlat);
		/// <summary>
		/// Same as AddDynamicColumn, with a subtype added, so the client-side-only rule applies
		/// here too.
		/// </summary>
		int AddDynamicColumnWithSubtype(string colName, TypeCode type, SubTypeCode subType, bool isFlat);
		void AddDynamicColumns(List<DColInfo> dynamicColumns);
		
		/// <summary>
		/// Returns whether the insert succeeded; InsertPacked takes the rows in compressed form.
		/// </summary>
		bool Insert(List<DRow> rows);
		bool InsertPacked(byte[] compressedRows);
		
		/// <summary>
		/// Creates a new row for the current table. The row can be filled with data. Row uniqueness is NOT checked.
		/// </summary>
		/// <returns>An instance representing a newly created row with column values set to default values depending on the column types</returns>
		DRow NewRow();

		/// <summary>
		/// Check this before calling MarkDeletedFlag.
		/// </summary>
		bool IsDeletionEnabled();

		/// <summary>
		/// Assumes there is a finished query identified by the query ID.
		/// All matched elements from this query will be flagged as deleted.
		/// If deleteRecords is true, the physical records will be set to null.
		/// </summary>
		int MarkDeletedFlag(string queryID, bool deleteRecords);
		
		/// <summary>
		/// Registers a filtered, sorted query and returns its ID, which the other query methods
		/// take. On failure the reason comes back through errorCode and errorMessage, and
		/// ErrorCodeToString turns the code into text. By default a not-deleted condition is added,
		/// so rows flagged by MarkDeletedFlag are left out.
		/// </summary>
		string QueryAdd(
			List<FilterLine> filterLines,
			DSortInfo sort,
			out int errorCode,
			out string errorMessage,
			EvaluationPolicy evaluationPolicy,
			QueryCompileMode queryCompileMode = QueryCompileMode.AddNotDeletedCondition);

		/// <summary>
		/// The query must first be added with QueryAdd. When synchronous is false, use
		/// QueryGetResultsCount, GetOperationsSummary or StopQuery to follow or end the run.
		/// </summary>
		void RunQuery(string queryID, bool synchronous);

		long QueryGetResultsCount(string queryID);

		/// <summary>
		/// Returns the result rows between positions first and last for the given query.
		/// </summary>
		List<DRow> QueryGetResults(string queryID, long first, long last);

		void StopQuery(string queryID);

		void GetOperationsSummary(
			string queryID,
			out DQueryProgressOperationSummary operationsSummary);

		/// <summary>
		/// Takes the query ID out of use; later calls with that ID have no query to act on.
		/// </summary>
		void RemoveQuery(string queryID);
		
		int GetValuesCountForColumn(string columnName);

		/// <summary>
		/// Returns the string description of the given error code, which is the result from set functions.
		/// </summary>
		string ErrorCodeToString(int errorCode);
	}
}
