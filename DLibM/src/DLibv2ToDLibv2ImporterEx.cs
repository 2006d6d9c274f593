/*
 * Copies event records from one DLib v2 database into another and rewrites each description
 * reference so it matches the destination's descriptions table. The constructor reads the
 * command-line parameters, checks any anonymization passwords against selmcrmi.EncryptionSettings
 * and opens both databases. It records how far it got in flags that the public properties expose.
 * Import runs a caller-supplied filter on the source events table and appends the matching rows in
 * chunks of 1000, and it can then mark those rows deleted in the source. SyncDbs instead copies
 * the surplus rows at the end of the source table when the source holds more events than the
 * destination. Both paths merge the descriptions tables first, then write rows through
 * AppendRecordsToTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Filtering;
using DLibCommon;
using CmdLineCommon;
using DLibConnector;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using MSSqlConnector;
using EvtMgrs;


namespace DLibM
{
    /// <summary>
    /// Build one instance per run and check SyntaxOK or SemanticOK before calling Import or
    /// SyncDbs. Import checks the flags itself, but SyncDbs does not.
    /// </summary>
    public class DLibv2ToDLibv2ImporterEx
    {
        /// <summary>
        /// Total task count passed to every DisplayProgressInfo call. Import and AppendToTable
        /// report steps 3 to 6 against it.
        /// </summary>
        private const int progressTaskCount = 6;

        private bool syntaxOK;
        private bool connectionsOK;
        private bool isAnonymized;
        /// <summary>
        /// Starts true so a run without anonymization passwords counts as passing. The constructor
        /// sets it to false only when anonpass1 is given, until both passwords have been verified.
        /// </summary>
        private bool anonPassOK = true;
        /// <summary>
        /// Set from the markEventsAsDeleted switch and read only by Import, after the append has
        /// succeeded.
        /// </summary>
        private bool deleteCopiedEvents;

        private DLibCommon.Interfaces.IDBase sourceDB;
        private DLibCommon.Interfaces.IDBase destinationDB;
        /// <summary>
        /// Computed before the destination is opened, so it reports whether the database existed
        /// before this run touched it.
        /// </summary>
        private bool newDestinationDB = false;
        public bool NewDestinationDB
        {
            get { return newDestinationDB; }
        }

        private string destinationPath = "";
        private string destinationName = "";
        /// <summary>
        /// An empty value means no encryption: MergeDescriptionsTables sets IsEncrypted from
        /// whether this string is empty.
        /// </summary>
        private string destinationEncPass = "";

        private string sourcePath = "";
        private string sourceName = "";
        private string sourceEncPass = "";

        /// <summary>
        /// Stays empty when only anonpass1 is supplied, and is then still compared against
        /// Password2.
        /// </summary>
        private string anonpass1 = "";
        private string anonpass2 = "";

        /// <summary>
        /// Never returns a failure code; each early return leaves the flags at the stage reached.
        /// The only exception that escapes is one from opening a database, which is logged and
        /// rethrown.
        /// </summary>
        public DLibv2ToDLibv2ImporterEx(Params cmdParams)
        {
            this.syntaxOK = false;
            this.connectionsOK = false;
            this.isAnonymized = false;
            this.anonPassOK = true;
            this.deleteCopiedEvents = false;

            // All four location parameters are required. If any is missing, syntaxOK stays false,
            // no database is opened and Import refuses to run.
            if (!cmdParams.HasParameter("destinationPath") ||
                !cmdParams.HasParameter("destinationName") ||
                !cmdParams.HasParameter("sourcePath") ||
                !cmdParams.HasParameter("sourceName"))
            {
                return;
            }

            this.destinationPath = cmdParams.FetchParamValue("destinationPath");
            this.destinationName = cmdParams.FetchParamValue("destinationName");
            if (cmdParams.HasParameter("destinationEncPass"))
            {
                this.destinationEncPass = cmdParams.FetchParamValue("destinationEncPass");
            }

            this.sourcePath = cmdParams.FetchParamValue("sourcePath");
            this.sourceName = cmdParams.FetchParamValue("sourceName");
            if (cmdParams.HasParameter("sourceEncPass"))
            {
                this.sourceEncPass = cmdParams.FetchParamValue("sourceEncPass");
            }

            // Supplying anonpass1 marks the run as anonymized and clears anonPassOK until the
            // checks below confirm the passwords.
            if (cmdParams.HasParameter("anonpass1"))
            {
                this.anonpass1 = cmdParams.FetchParamValue("anonpass1");
                this.anonpass2 = cmdParams.HasParameter("anonpass2") ? cmdParams.FetchParamValue("anonpass2") : "";
                this.isAnonymized = true;
                this.anonPassOK = false;
            }

            // markEventsAsDeleted is a bare switch; only its presence matters.
            this.deleteCopiedEvents = cmdParams.HasSimpleParam("markEventsAsDeleted");

            // Syntax counts as valid from here, even if the password checks below stop
            // construction before any database is opened.
            this.syntaxOK = true;

            // Three cases follow. Passwords given and anonymization on: both must match the
            // settings, otherwise the constructor returns with anonPassOK false. Passwords given
            // but anonymization off: the passwords are ignored and isAnonymized is reset. No
            // passwords but anonymization on: the constructor returns with anonPassOK still true,
            // yet connectionsOK stays false, so Import still refuses.
            if (this.isAnonymized)
            {
                if (selmcrmi.EncryptionSettings.AnonymizeData)
                {
                    if (this.anonpass1 != selmcrmi.EncryptionSettings.Password1)
                    {
                        Console.WriteLine("Anonymization password is incorrect. No import will be performed.");
                        LANDETROLog.LogError("Anonymization password is incorrect. No import will be performed.");
                        return;
                    }

                    if (this.anonpass2 != selmcrmi.EncryptionSettings.Password2)
                    {
                        Console.WriteLine("Anonymization passwords are incorrect. No import will be performed.");
                        LANDETROLog.LogError("Anonymization passwords are incorrect. No import will be performed.");
                        return;
                    }
                }
                else
                {
                    this.isAnonymized = false;
                }
                this.anonPassOK = true;
            }
            else
            {
                if (selmcrmi.EncryptionSettings.AnonymizeData)
                {
                    Console.WriteLine("No anonymization passwords were supplied, but anonymization applies.");
                    LANDETROLog.LogError("No anonymization passwords were supplied, but anonymization applies.");
                    return;
                }
            }

            // The source is opened first and the destination second. Either failure skips setting
            // connectionsOK, because the exception is rethrown after logging.
            try
            {
                DLibMUtils.OpenDLibv2(this.sourcePath, this.sourceName, this.sourceEncPass, out sourceDB, true);
                this.newDestinationDB = !DLibConnector.DLibAPI.DBaseExists(this.destinationPath, this.destinationName);
                DLibMUtils.OpenDLibv2(this.destinationPath, this.destinationName, this.destinationEncPass, out destinationDB, false);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                LANDETROLog.LogError(ex.ToString());
                throw;
            }
            this.connectionsOK = true;
        }

        public bool SyntaxOK
        {
            get { return this.syntaxOK; }
        }

        public bool SemanticOK
        {
            get { return this.connectionsOK && this.anonPassOK; }
        }

        public bool ConnectionsOK
        {
            get { return this.connectionsOK; }
        }

        public bool AnonPassOK
        {
            get { return this.anonPassOK; }
        }

        /*
         * Synchronize DBs - 
         *  - If source has more events than destination then the surplus events are copied to destination
         *  - Deletion flag is not copied
         */
        public void SyncDbs()
        {
            // Failures are logged, never reported to the caller. Exceptions are caught below and
            // early exits just return, so a caller cannot tell a failed sync from a finished one.
            try
            {
                Console.WriteLine("Appending to events table...");
                LANDETROLog.LogInfo("Appending to events table...");

                int error;
                string error_str;

                IDTable sourceEventTable = sourceDB.GetTable("events");

                // An empty filter list makes the query cover every row of the events table. The
                // returned id is then used for counting and for fetching pages.
                string sourceFilterStringID = sourceEventTable.TableAddQuery(new List<FilterLine>(), null, out error, out error_str);
                if (error != 0)
                {
                    LANDETROLog.LogError("Could not add query for source table when synchronizing - error: " + error_str);
                    Console.WriteLine("Could not add query for source table when synchronizing - error: " + error_str);
                    return;
                }

                // Retrieve counts
                sourceEventTable.RunQuery(sourceFilterStringID, true);
                // A negative result is an error code, not a count.
                long sourceCount = sourceEventTable.QueryGetResultsCount(sourceFilterStringID);
                if (sourceCount < 0)
                {
                    LANDETROLog.LogError("Error getting source table count when synchronizing - error code: " + sourceCount.ToString());
                    Console.WriteLine("Error getting source table count when synchronizing - error code: " + sourceCount.ToString());
                    return;
                }

                IDTable destinationEventTable = destinationDB.GetTable("events");

                string destinationFilterStringID = destinationEventTable.TableAddQuery(new List<FilterLine>(), null, out error, out error_str);
                if (error != 0)
                {
                    LANDETROLog.LogError("Could not add query for destination table when synchronizing - error: " + error_str);
                    Console.WriteLine("Could not add query for destination table when synchronizing - error: " + error_str);
                    return;
                }

                destinationEventTable.RunQuery(destinationFilterStringID, true);
                long destinationCount = destinationEventTable.QueryGetResultsCount(destinationFilterStringID);
                if (destinationCount < 0)
                {
                    LANDETROLog.LogError("Error getting destination table count when synchronizing - error code: " + destinationCount.ToString());
                    Console.WriteLine("Error getting destination table count when synchronizing - error code: " + destinationCount.ToString());
                    return;
                }

                // Rows are matched by position only: the first destinationCount source rows are
                // assumed to be present already, and contents are not compared. For example, with
                // source 2500 and destination 1000 the loop fetches rows 1000–1999 (count 999),
                // then rows 2000–2499 (count 499), and ends with destinationCount at 2500.
                if (sourceCount > destinationCount)
                {
                    Console.WriteLine("We have {0} records to copy to destination database.", sourceCount - destinationCount);
                    LANDETROLog.LogInfo("We have {0} records to copy to destination database.", sourceCount - destinationCount);

                    Console.WriteLine("Merging descriptions tables...");
                    LANDETROLog.LogInfo("Merging descriptions tables...");

                    // The return value is checked here, as in Import. A failed merge stops the
                    // sync before any event is copied.
                    Dictionary<int, int> sourceIDsIntoDestinationMapping;
                    if (!this.MergeDescriptionsTables(out sourceIDsIntoDestinationMapping) || sourceIDsIntoDestinationMapping == null)
                    {
                        Console.WriteLine("Descriptions tables merge failed.");
                        LANDETROLog.LogError("Descriptions tables merge failed.");
                        // This return skips the query removal at the end of the method, so both
                        // queries are removed here.
                        sourceEventTable.RemoveQuery(sourceFilterStringID);
                        destinationEventTable.RemoveQuery(destinationFilterStringID);
                        return;
                    }

                    Console.WriteLine("Descriptions tables merged.");
                    LANDETROLog.LogInfo("Descriptions tables merged.");

                    DTableInfo tableInfo = destinationEventTable.Info;

                    while (sourceCount > destinationCount)
                    {
                        // QueryGetResults takes an inclusive range, so count is one less than the
                        // number of rows fetched, capped at 1000 rows per page. That is why
                        // destinationCount advances by count + 1.
                        long count = Math.Min(sourceCount - destinationCount - 1, 999);
                        List<DRow> rows = sourceEventTable.QueryGetResults(sourceFilterStringID, destinationCount, destinationCount + count);

                        // Source rows are read using the source table's own column layout. The
                        // merge mapping rewrites their description ids to the destination's ids.
                        AppendRecordsToTable(destinationEventTable, sourceEventTable.Info, sourceEventTable.NumFixedCols, rows, sourceIDsIntoDestinationMapping);
                        destinationCount = destinationCount + count + 1;
                        tableInfo = destinationEventTable.Info;
                        Console.WriteLine("Copied {0} records, {1} records remaining.", count + 1, Math.Max(0, sourceCount - destinationCount));
                        LANDETROLog.LogInfo("Copied {0} records, {1} records remaining", count + 1, Math.Max(0, sourceCount - destinationCount));
                    }
                }

                Console.WriteLine("Events table appended.");
                LANDETROLog.LogInfo("Events table appended.");

                // Removal happens only when the method reaches this point; the tables are fetched
                // again by name to do it.
                sourceDB.GetTable("events").RemoveQuery(sourceFilterStringID);
                destinationDB.GetTable("events").RemoveQuery(destinationFilterStringID);

                Console.WriteLine("Sync queries removed.");
                LANDETROLog.LogInfo("Sync queries removed.");
            }
            catch (Exception ex)
            {
                // Exceptions end the sync here without being rethrown, unlike Import, which
                // rethrows them.
                Console.WriteLine("Exception while synchronizing DBs: " + ex.ToString());
                LANDETROLog.LogError("Exception while synchronizing DBs: " + ex.ToString());
            }
        }

        /// <summary>
        /// Returns false for a failed constructor stage, a missing table or a failed merge or
        /// append. Exceptions raised during the merge or copy are logged and then rethrown. The
        /// filter selects which source events are copied.
        /// </summary>
        public bool Import(List<FilterLine> sourceFilter)
        {
            if (!this.SyntaxOK)
            {
                Console.WriteLine("Import parameter syntax is invalid. No import will be performed.");
                LANDETROLog.LogError("Import parameter syntax is invalid. No import will be performed.");
                return false;
            }

            if (!this.connectionsOK)
            {
                Console.WriteLine("There was a problem connecting to the databases. No import will be performed.");
                LANDETROLog.LogError("There was a problem connecting to the databases. No import will be performed.");
                return false;
            }

            if (!this.anonPassOK)
            {
                Console.WriteLine("Anonymization passwords are incorrect. No import will be performed.");
                LANDETROLog.LogError("Anonymization passwords are incorrect. No import will be performed.");
                return false;
            }

            // Get tables
            IDTable sourceDescriptionTable = sourceDB.GetTable("descriptions");
            if (sourceDescriptionTable == null)
            {
                Console.WriteLine("Could not obtain the description table from the source database {0}, on path {1}", this.sourceName, this.sourcePath);
                LANDETROLog.LogError("Could not obtain the description table from the source database {0}, on path {1}", this.sourceName, this.sourcePath);
                return false;
            }

            IDTable sourceEventTable = sourceDB.GetTable("events");
            if (sourceEventTable == null)
            {
                Console.WriteLine("Could not obtain the events table from the source database {0}, on path {1}", this.sourceName, this.sourcePath);
                LANDETROLog.LogError("Could not obtain the events table from the source database {0}, on path {1}", this.sourceName, this.sourcePath);
                return false;
            }

            IDTable destinationDescriptionTable = destinationDB.GetTable("descriptions");
            if (destinationDescriptionTable == null)
            {
                Console.WriteLine("Could not obtain the description table from the destination database {0}, on path {1}", this.destinationName, this.destinationPath);
                LANDETROLog.LogError("Could not obtain the description table from the destination database {0}, on path {1}", this.destinationName, this.destinationPath);
                return false;
            }

            IDTable destinationEventTable = destinationDB.GetTable("events");
            if (destinationEventTable == null)
            {
                Console.WriteLine("Could not obtain the events table from the destination database {0}, on path {1}", this.destinationName, this.destinationPath);
                LANDETROLog.LogError("Could not obtain the events table from the destination database {0}, on path {1}", this.destinationName, this.destinationPath);
                return false;
            }

            try
            {
                Console.WriteLine("Merging descriptions tables...");
                LANDETROLog.LogInfo("Merging descriptions tables...");
                DLibMUtils.DisplayProgressInfo(progressTaskCount, 3, 5, "Merge tables!", "");

                Dictionary<int, int> sourceIDsIntoDestinationMapping;
                // The merge has to come before the append, because AppendRecordsToTable uses the
                // mapping to rewrite the description ids of the copied events.
                if (!this.MergeDescriptionsTables(out sourceIDsIntoDestinationMapping))
                {
                    Console.WriteLine("Descriptions tables merge failed.");
                    LANDETROLog.LogError("Descriptions tables merge failed.");
                    return false;
                }

                Console.WriteLine("Descriptions tables merged.");
                LANDETROLog.LogInfo("Descriptions tables merged.");

                Console.WriteLine("Appending to events table...");
                LANDETROLog.LogInfo("Appending to events table...");
                DLibMUtils.DisplayProgressInfo(progressTaskCount, 3, 5, "Append records!", "");

                // Don't forget to remove query at the very end
                string importFilterStringID;
                // AppendToTable registers the filter query and passes its id out. The query is
                // kept alive after the append so that MarkDeletedFlag below acts on the same
                // result set, and this method removes it afterwards.
                if (!AppendToTable(sourceEventTable, destinationEventTable, sourceFilter, sourceIDsIntoDestinationMapping, out importFilterStringID))
                {
                    Console.WriteLine("Appending events failed.");
                    LANDETROLog.LogError("Appending events failed.");
                    return false;
                }

                Console.WriteLine("Events table appended.");
                LANDETROLog.LogInfo("Events table appended.");

                int success_ret;
                // Marking reuses the import query, so exactly the rows that were copied are
                // flagged. A nonzero result only produces a warning; Import still returns true.
                if (deleteCopiedEvents)
                {
                    success_ret = sourceEventTable.MarkDeletedFlag(importFilterStringID, true);
                    if (success_ret == 0)
                    {
                        Console.WriteLine("Copied events where marked as deleted in source.");
                        LANDETROLog.LogInfo("Copied events where marked as deleted in source.");
                    }
                    else
                    {
                        Console.WriteLine("Copied events where NOT marked as deleted in source. Error code is {0}.", success_ret);
                        LANDETROLog.LogWarning("Copied events where NOT marked as deleted in source. Error code is {0}.", success_ret);
                    }
                }


                sourceEventTable.RemoveQuery(importFilterStringID);
                Console.WriteLine("Source filter query removed.");
                LANDETROLog.LogInfo("Source filter query removed.");

                DLibMUtils.DisplayProgressInfo(progressTaskCount, 6, 100, "Copy data finished!", "");

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Import failed with the following exception: " + ex.ToString());
                LANDETROLog.LogInfo("Import failed with the following exception: " + ex.ToString());
                throw;
            }
        }

        /// <summary>
        /// Builds one description manager per database from the stored settings, with encryption
        /// inferred from a non-empty password. The destination then merges the source in, and the
        /// out parameter maps each source description id to its id in the destination. The result
        /// is whatever MergeWith returns.
        /// </summary>
        private bool MergeDescriptionsTables(out Dictionary<int, int> sourceIDsIntoDestinationMapping)
        {
            DescriptionsMgrEx destinationDescrMgr = new DescriptionsMgrEx(new DConnectionInfo()
            {
                Name = this.destinationName,
                Path = this.destinationPath,
                EncryptionPassword = this.destinationEncPass,
                IsEncrypted = !string.IsNullOrEmpty(this.destinationEncPass)
            });

            DescriptionsMgrEx sourceDescrMgr = new DescriptionsMgrEx(new DConnectionInfo()
            {
                Name = this.sourceName,
                Path = this.sourcePath,
                EncryptionPassword = this.sourceEncPass,
                IsEncrypted = !string.IsNullOrEmpty(this.sourceEncPass)
            });

            return destinationDescrMgr.MergeWith(sourceDescrMgr, out sourceIDsIntoDestinationMapping);
        }

        /// <summary>
        /// Throws rather than returning false when the query cannot be added, counted or fetched.
        /// On success the query id is left registered for the caller. For example, 2500 matching
        /// rows give chunk_count = ceil(2.5) = 3 and chunk_step ≈ 26.67. That means chunks 0–999,
        /// 1000–1999 and 2000–2499, with progress rising from 20 through about 46 and 73 to about
        /// 100.
        /// </summary>
        private bool AppendToTable(IDTable sourceTable, IDTable destinationTable, List<FilterLine> sourceFilter, Dictionary<int, int> sourceIDsIntoDestinationMapping, out string importFilterStringID)
        {
            // Do copy without the deleted flag
            int eval_retval;
            string eval_retstr;

            importFilterStringID = sourceTable.TableAddQuery(sourceFilter, null, out eval_retval, out eval_retstr);
            if (eval_retval != 0)
            {
                throw new Exception("Error adding query for table " + sourceTable.DBase.Id + "::" + sourceTable.Name + ": " + eval_retstr);
            }

            DLibMUtils.DisplayProgressInfo(progressTaskCount, 4, 20, "Append records!", "Executing copy filter query...");
            Console.WriteLine("Executing copy filter query...");
            LANDETROLog.LogInfo("Executing copy filter query...");

            sourceTable.RunQuery(importFilterStringID, true);
            long import_count = sourceTable.QueryGetResultsCount(importFilterStringID);
            // Each known QueryErrors value gets its own message; any other negative value falls
            // through to the generic one.
            if (import_count < 0)
            {
                switch (import_count)
                {
                    case (long)QueryErrors.QUERY_PROGRESS_UNINITIALIZED_ERROR:
                        throw new Exception("Unexpected uninitialized progress object error after query finished.");
                    case (long)QueryErrors.QUERY_NOT_FOUND:
                        throw new Exception("Unexpected query not found error on a just added query.");
                    case (long)QueryErrors.QUERY_IN_PROGRESS:
                        throw new Exception("Unexpected query execution in progress error on a synchronous query.");
                    default:
                        throw new Exception("Unexpected error code " + import_count + " on query execution.");
                }
            }

            Console.WriteLine("Copy filter query executed. Record count for copy is {0}.", import_count);
            LANDETROLog.LogInfo("Copy filter query executed. Record count for copy is {0}.", import_count);

            // Returning here also avoids dividing 80 by a chunk count of zero.
            if (import_count == 0) return true;

            // Rows are fetched and inserted in chunks of 1000, so one query page becomes one
            // Insert call on the destination.
            long import_chunk_sz = 1000;
            long i = 0;
            double chunk_step = 0, chunk_count = 0, total_step = 0;

            chunk_count = ((double)import_count / (double)import_chunk_sz);
            chunk_count = Math.Ceiling(chunk_count);

            // The append takes the progress band from 20 to 100. Each chunk adds an equal share of
            // 80, and the running total is floored when reported.
            chunk_step = 80 / chunk_count;

            int progress = 0;

            DTableInfo sourceTableInfo = sourceTable.Info;
            int srcNumFixedCols = sourceTable.NumFixedCols;

            do
            {
                // end_of_chunk is inclusive and clamped to the last row, so the final chunk may be
                // shorter than 1000.
                long end_of_chunk = Math.Min(i + import_chunk_sz - 1, import_count - 1);
                List<DRow> rows = sourceTable.QueryGetResults(importFilterStringID, i, end_of_chunk);

                // An empty or null page aborts the whole copy, because the count said rows exist
                // in this range.
                if (rows == null || rows.Count == 0)
                {
                    throw new Exception("Could not fetch rows of table " + sourceTable.Name + ", from " + i + " to " + end_of_chunk + ". Check DLib log for details.");
                }

                this.AppendRecordsToTable(destinationTable, sourceTableInfo, srcNumFixedCols, rows, sourceIDsIntoDestinationMapping);

                total_step = total_step + chunk_step;
                progress = (int)Math.Floor(total_step);
                DLibMUtils.DisplayProgressInfo(progressTaskCount, 5, 20 + progress, "Append records!", string.Format("Appended records from {0} to {1}.", i, end_of_chunk));
                Console.WriteLine("Appended records from {0} to {1}.", i, end_of_chunk);
                LANDETROLog.LogInfo("Appending records from {0} to {1}.", i, end_of_chunk);
                // The next chunk starts right after the inclusive end of this one. The loop ends
                // once i reaches import_count.
                i = end_of_chunk + 1;
            }
            while (i < import_count);

            return true;
        }

        /// <summary>
        /// Rebuilds each source row as a fresh destination row and inserts the whole batch with one
        /// Insert call. Fixed columns are copied by source position but set by column name, so each
        /// fixed source column name must also exist in the destination.
        /// </summary>
        private void AppendRecordsToTable(IDTable destinationTable, DTableInfo sourceTableInfo, int sourceTableNumFixedCols, List<DRow> sourceRows, Dictionary<int, int> sourceIDsIntoDestinationMapping)
        {
            int numSourceRows = sourceRows.Count;
            List<DRow> rows = RowUtils.CreateNRows(sourceRows.Count, destinationTable, destinationTable.Info, destinationTable.NumFixedCols);

            // Copy row fixed values
            for (int r = 0; r < numSourceRows; ++r)
            {
                for (short c = 0; c < sourceTableNumFixedCols; ++c)
                {
                    rows[r].SetValue(sourceTableInfo.Columns[c].Name, sourceRows[r].GetValue(c));
                }
            }

            // Copy row dynamic values
            int dyn_values_count = 0;

            for (int i = 0; i < numSourceRows; ++i)
            {
                // Each row after the first is rebound to the destination table using the table
                // info of the row filled just before it.
                if (i > 0)
                {
                    rows[i].UpdateTable(destinationTable, rows[i - 1].TableInfo);
                }


                foreach (KeyValuePair<short, byte[]> dVal in sourceRows[i].DynValues)
                {
                    string srcColName = sourceTableInfo.Columns[dVal.Key].Name;

                    // The description id is stored as Int32 bytes and replaced by the mapped
                    // destination id. For example, if source id 7 maps to 12, the bytes for 12 are
                    // written. If no mapping exists, the source id is kept and a warning is
                    // logged.
                    if (srcColName.Equals("description id", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int srcDescriptionID = DLibCommon.ByteConverter.ToInt32(dVal.Value);
                        bool mappingFound = sourceIDsIntoDestinationMapping.ContainsKey(srcDescriptionID);
                        if (!mappingFound)
                        {
                            LANDETROLog.LogWarning("Mapping for description ID {0} was not found. Description for corresponding records might be lost in the destination.", srcDescriptionID);
                        }
                        int dstDescriptionID = mappingFound ? sourceIDsIntoDestinationMapping[srcDescriptionID] : srcDescriptionID;
                        var dstDescriptionIDBytes = DLibCommon.ByteConverter.ToByteArray(dstDescriptionID);
                        rows[i].SafeSetValue(srcColName, dstDescriptionIDBytes, TypeCode.Int32);
                    }
                    else if (srcColName.Equals("is deleted", StringComparison.InvariantCultureIgnoreCase))
                    {
                        //Just skip deleted flag on copy
                    }
                    else
                    {
                        // Any other dynamic value is copied byte for byte, typed with the source
                        // column's type, which is looked up by name and then by column number.
                        rows[i].SafeSetValue(srcColName, dVal.Value, sourceTableInfo.GetColumnType(sourceTableInfo.GetColNoByName(srcColName)));
                    }
                }
                dyn_values_count += sourceRows[i].DynValues.Count;
            }

            // Actual insert
            for (int i = 0; i < numSourceRows; i++)
            {
                // Every row is prepared before the batch goes to Insert in a single call. A false
                // result throws, which Import rethrows and SyncDbs catches and logs.
                rows[i].PrepareForInsert();
            }

            if (!destinationTable.Insert(rows))
            {
                throw new Exception("Could not insert rows into the destination table. Check DLib log for details.");
            }
        }
    }
}
