/*
 * Fills a shared description cache and expands description templates. UpdateDescriptionCache,
 * under a static lock, pages through every row of a description table in batches, keys each row by
 * description id and records how many rows it has read so a later call only fetches rows past that
 * count. FormatDescription takes a cached description and its OS version and replaces the %1 to
 * %28 placeholders with values from an event row. It reads fixed "field NN" columns first and
 * falls back to tag names looked up by event id, OS version and field index.
 */
using DLibCommon;
using DLibCommon.Row;
using DLibCommon.Query;
using DBase = DLibCommon.Interfaces.IDBase;
using DTable = DLibCommon.Interfaces.IDTable;
using selmcrmi.DataStructure;
using selmcrmi.FilteringConfig;
using System;
using System.Collections.Generic;
using System.Linq;
using selmcrmi.ComputersSettings;

namespace EvtMgrs
{
    // Set of methods to build the cache of descriptions for a particular window of events
    public static class DescriptionsHelper
    {
        /// <summary>
        /// Static, so one lock serializes every UpdateDescriptionCache call, whichever cache or
        /// table it is given.
        /// </summary>
        private static object lockObj = new Object();

        /// <summary>
        /// Cached value per description id; DefaultValue attributes do not assign anything, so both
        /// properties start null until set.
        /// </summary>
        public class DescriptionInfo
        {
            [System.ComponentModel.DefaultValue("")]
            public string Description { get; set; }
            [System.ComponentModel.DefaultValue("")]
            public string OSVersion { get; set; }
        }

        //mass retrieval works only for one column and is sorted by key
        public static void UpdateDescriptionCache(ref Dictionary<int, DescriptionInfo> descCache, DTable descTable, ref long numRecords)
        {

            lock (lockObj)
            {
                int errorCode;
                string errorMessage;
                // An empty filter list selects all rows of the table.
                string descFilterName = descTable.QueryAdd(new List<selmcrmi.FilteringConfig.FilterLine>(), null, out errorCode, out errorMessage, EvaluationPolicy.Default);
                descTable.RunQuery(descFilterName, true);
                //we only want to add descriptions that are not present in the cache
                long resultsCount = descTable.QueryGetResultsCount(descFilterName);
                LANDETROLog.LogInfo("Fetching {0} descriptions ...", resultsCount - numRecords);

                // Batch size: each pass reads rows nextRowNumber..nextRowNumber+1000 inclusive, e.g.
                // with 2500 results and numRecords 0 the ranges are 0-1000, 1001-2001, 2002-2499.
                long batchSize = 1000;
                long nextRowNumber = numRecords;
                // If numRecords already reaches resultsCount, no rows are read and numRecords is
                // simply set to resultsCount.
                while (nextRowNumber < resultsCount)
                {
                    //maxId can't be bigger than result count -1 since getresultforquery is 0 based
                    long maxId = Math.Min(resultsCount - 1, nextRowNumber + batchSize);

                    // The row range is inclusive at both ends.
                    List<DRow> descriptions = descTable.QueryGetResults(descFilterName, nextRowNumber, maxId);

                    foreach (DRow row in descriptions)
                    {
                        DataRow dataRow = row.ToDataRow();
                        // A description id seen again overwrites the earlier entry.
                        descCache[(int)dataRow.GetValue("description id")] = new DescriptionInfo
                        {
                            Description = (string)dataRow.GetValue("description"),
                            OSVersion = (string)dataRow.GetValue("os version")
                        };
                    }
                    nextRowNumber = maxId + 1;
                }
                LANDETROLog.LogInfo("Descriptions fetched ...");
                // The next call starts reading at this row, skipping rows already cached.
                numRecords = resultsCount;
            }
        }

        //replaces placeholders for descriptions with real data
        public static string FormatDescription(string description, string osVersion, DataRow row)
        {
            // Collapses a doubled carriage return before the line feed into a single CRLF.
            description = description.Replace("\r\r\n", "\r\n");
            const string fieldPlaceHolder = "%{0}";
            bool done = false;

            // Falls back to "6.0" so the tag-name lookup always gets an OS version.
            if (string.IsNullOrEmpty(osVersion))
                osVersion = "6.0";
            // Counts down from 27 to 0, placeholders %28 to %1, so longer numbers go first;
            // replacing %1 before %12 would turn "%12" into the first value followed by "2".
            int fieldIndex = 27;
            while (!done)
            {
                if (fieldIndex >= 0)
                {
                    string columnName = "field ";

                    // Pads to two digits, so index 5 becomes the column "field 05".
                    if (fieldIndex < 10)
                    {
                        columnName += "0";
                    }

                    columnName += fieldIndex.ToString();

                    string fieldValue = null;
                    if (row.HasCol(columnName))
                        fieldValue = row.GetValue(columnName).ToString();
                    else if (string.Empty != osVersion)
                        //lookup in translation table
                    {
                        // Reached only when the fixed column is missing; osVersion is never empty
                        // here after the default above.
                        columnName = EvtManagers.GetExtTagsMgr().GetTagName((int)row.GetValue("event id"), osVersion, fieldIndex);
                        if (!string.IsNullOrEmpty(columnName))
                        {
                            columnName = FieldMappings.SanitizeFieldName(columnName);
                            // Under the sanitized name, only a string value is taken.
                            if (row.HasCol(columnName))
                            {
                                DataValue value = row.GetValue(columnName);
                                if (value.IsString)
                                    fieldValue = (string)value;
                            }
                            // try in the new mode, we add a suffix
                            if (fieldValue == null)
                            {
                                // Prefers the column with the " str" suffix, and any value type is
                                // converted with ToString.
                                if (row.HasCol(columnName + " str"))
                                    columnName += " str";
                                if (row.HasCol(columnName))
                                    fieldValue = row.GetValue(columnName).ToString();
                            }
                        }

                    }

                    if (fieldValue != null)
                    {
                        description = description.Replace(string.Format(fieldPlaceHolder, (fieldIndex + 1).ToString()), fieldValue);
                    }
                    else
                    {
                        // A placeholder with no value found is removed.
                        description = description.Replace(string.Format(fieldPlaceHolder, (fieldIndex + 1).ToString()), string.Empty);
                    }

                }
                else
                {
                    done = true;
                }

                fieldIndex--;
            }
            return description;
        }
    }
}
