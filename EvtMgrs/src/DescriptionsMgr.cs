/*
 * Keeps an in-memory cache of event description records, backed by a "descriptions" table in
 * either a supplied database or the main one. The constructor reads every row in batches into two
 * maps. One is keyed by a string built from event id, flags and source hash, and the other by
 * description id. AddDescription puts new entries into a pending map and the id map at once.
 * SynchronizeDescriptions later moves pending entries into the key map and inserts them as table
 * rows in one call. Each map is a synchronized Hashtable, and multi-step operations also lock on
 * the map object itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlServerCe;
using DLibCommon;
using DLibCommon.Row;
using DLibCommon.Query;
using DBase = DLibCommon.Interfaces.IDBase;
using DTable = DLibCommon.Interfaces.IDTable;

namespace EvtMgrs
{
    public class DescriptionsMgr
    {
        /// <summary>
        /// Entries loaded from storage or moved in by SynchronizeDescriptions, keyed by the cache
        /// key; when a key repeats, the first entry stays and later ones are dropped.
        /// </summary>
        protected Hashtable lstDescriptions;
        /// <summary>
        /// Entries added by AddDescription and not yet written, keyed by cache key;
        /// SynchronizeDescriptions empties it.
        /// </summary>
        protected Hashtable lstNewDescriptions;
        /// <summary>
        /// Holds pending entries as well as loaded ones, so id lookups and AddDescription's free-id
        /// search see an id before it is written.
        /// </summary>
        protected Hashtable lstDescriptionsID; //stores descriptions by its id
        protected bool isInitialized;

        /// <summary>
        /// Running total of description string lengths from loading and adding; only written to the
        /// log.
        /// </summary>
        protected int descriptionSize;

        /// <summary>
        /// The database whose descriptions table is kept; null: the main database.
        /// </summary>
        private DBase dbase;

        public DescriptionsMgr() : this(null)
        {
        }

        /// <summary>
        /// Loads storage before returning, so the cache is filled as soon as an instance exists; a
        /// derived class can pass its own database here.
        /// </summary>
        protected DescriptionsMgr(DBase dbase)
        {
            this.dbase = dbase;
            LANDETROLog.LogInfo("Initializing descriptions mgr");
            this.lstDescriptions = Hashtable.Synchronized(new Hashtable());
            this.lstNewDescriptions = Hashtable.Synchronized(new Hashtable());
            this.lstDescriptionsID = Hashtable.Synchronized(new Hashtable());
            this.LoadDescriptionsFromStorage();
        }

        ~DescriptionsMgr()
        {
        }

        /// <summary>
        /// Writes one entry into the row at index _entryNo of a preallocated list and returns true;
        /// a null argument, an index past the list or any other exception is logged and gives
        /// false.
        /// </summary>
        protected bool SaveDescriptionToInsertRowsList(List<DRow> lstRows, DescriptionEntry entry, int _entryNo)
        {
            try
            {
                if (lstRows == null || entry == null)
                    throw new Exception("NULL param");

                // The row must already exist (rows come from RowUtils.CreateNRows); an index past
                // Count throws and lands in the catch below.
                DRow row = lstRows[_entryNo];

                row.SetValue("event id", ByteConverter.ToByteArray(entry.eventID));
                row.SetValue("description id", ByteConverter.ToByteArray(entry.descriptionID));
                row.SetValue("flags", ByteConverter.ToByteArray(entry.flags));
                row.SetValue("os version", ByteConverter.ToByteArray(entry.osVersion));
                row.SetValue("source hash", ByteConverter.ToByteArray(entry.sourceHash));
                // Empty description or template strings leave those columns unset; a null one
                // throws on Length and makes the method return false.
                if (entry.description.Length > 0)
                    row.SetValue("description", ByteConverter.ToByteArray(entry.description));
                if (entry.template.Length > 0)
                    row.SetValue("template", ByteConverter.ToByteArray(entry.template));

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error saving new description to row file list {0}, {1}", new object[] { ex.Message, ex.InnerException != null?ex.InnerException.Message : "" });
            }
            return false;
        }

        /// <summary>
        /// Clears the key map under its lock and refills it from the table; rows are fetched in
        /// batches rather than all at once.
        /// </summary>
        protected void LoadDescriptionsFromStorage()
        {
            try
            {
                //fill up descriptions first from the database
                lock (this.lstDescriptions)
                {
                    this.lstDescriptions.Clear();

                    DBase db = this.dbase ?? DLibConnector.DLibAPI.GetMainDBase();
                    DTable table = db.GetTable("descriptions");
                    long rowCount = table.RowCount;

                    LANDETROLog.LogInfo("Found {0} descriptions in the database", (object)rowCount);

                    int loopNo = 0, loadedRows = 0;
                    if (rowCount > 0)
                    {
                        // With 25,000 rows the loop asks for rows 0 to 9999, 10000 to 19999 and
                        // 20000 to 24999, leaving loopNo at 3.
                        int batchSize = 10000;
                        long restRows = rowCount;
                        long lastRowRead = -1;
                        while (restRows > 0)
                        {
                            long rowsToRead;
                            if (restRows > batchSize)
                                rowsToRead = batchSize;
                            else
                                rowsToRead = restRows;

                            List<DRow> lstRows = DLibConnector.DLibAPI.TableGetRows(table, lastRowRead + 1, lastRowRead + rowsToRead, null);
                            // lastRowRead is advanced by the requested count, not by
                            // lstRows.Count, so the next batch starts after the requested range.
                            lastRowRead += rowsToRead;
                            for (int j = 0; j < lstRows.Count; j++)
                            {
                                DRow row = lstRows[j];
                                DescriptionEntry entry = new DescriptionEntry();
                                entry.eventID = ByteConverter.ToInt32(row.GetValue("event id"));
                                entry.descriptionID = ByteConverter.ToInt32(row.GetValue("description id"));
                                entry.flags = ByteConverter.ToInt32(row.GetValue("flags"));
                                entry.osVersion = ByteConverter.ToString(row.GetValue("os version"));
                                entry.sourceHash = ByteConverter.ToString(row.GetValue("source hash"));
                                entry.description = ByteConverter.ToString(row.GetValue("description"));

                                this.descriptionSize += entry.description.Length;
                                
                                // With event id 26, flags 3 and source hash "ab" the key is
                                // "1A-3ab"; the same format is used in DoesDescriptionExist and
                                // AddDescription, so all three must stay in step.
                                entry.cacheKey = String.Format("{0:X}-{1:X}{2}", entry.eventID, entry.flags, entry.sourceHash);
                                if (this.lstDescriptions.ContainsKey(entry.cacheKey))
                                {
                                    LANDETROLog.LogWarning("Cache key already loaded: {0}, existing desc.id: {1}", 
                                        entry.cacheKey, ((DescriptionEntry)this.lstDescriptions[entry.cacheKey]).descriptionID);
                                }
                                else
                                {
                                    this.lstDescriptions.Add(entry.cacheKey, entry);
                                }

                                // The id map also keeps only the first entry for each id, and a
                                // repeat is not logged.
                                if (!this.lstDescriptionsID.ContainsKey(entry.descriptionID))
                                {
                                    this.lstDescriptionsID.Add(entry.descriptionID, entry);
                                }

                                ++loadedRows;
                            }

                            restRows -= rowsToRead;
                            ++loopNo;
                        }

                        // Shows rows read against the number of distinct ids, so the gap tells how
                        // many rows shared an id.
                        LANDETROLog.LogInfo("Processed {0}/{3} descriptions from storage in {1} entries with {2} batches", 
                            loadedRows, this.lstDescriptionsID.Count, loopNo, rowCount);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed; the cache keeps whatever rows were loaded
                // before the error.
                LANDETROLog.LogError("ERROR: unexpected error loading descriptions from storage:{0}, {1}",
                    ex.Message, ex.InnerException != null?ex.InnerException.Message:"");
            }
        }

        /// <summary>
        /// Returns false if the table cannot be opened or anything throws, and true otherwise,
        /// including when nothing was pending.
        /// </summary>
        public bool SynchronizeDescriptions()
        {
            try
            {
                DBase db = null;
                DTable table = null;
                try
                {
                    db = this.dbase ?? DLibConnector.DLibAPI.GetMainDBase();
                    table = db.GetTable("descriptions");
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR: unexpected error connection to descriptions table from files {0}, {1}",
                        ex.Message, ex.InnerException != null ? ex.InnerException.Message : "");
                    return false;
                }

                List<DRow> lstRows = null;
                // Holding the pending-map lock stops AddDescription from adding entries while they
                // are moved; the key map is locked inside it, so the lock order is pending first,
                // then key map.
                lock (this.lstNewDescriptions)
                {
                    if (lstNewDescriptions.Count == 0)
                    {
                        LANDETROLog.LogInfo("Synchronized 0 descriptions, total desc len so far {0}", this.descriptionSize);
                        return true;
                    }

                    // One row is made per pending entry up front; rows left unused by skipped
                    // entries are removed after the loop.
                    lstRows = RowUtils.CreateNRows(lstNewDescriptions.Count, table, table.Info, table.NumFixedCols);

                    int processedRows = 0;
                    lock (this.lstDescriptions)
                    {
                        foreach (DescriptionEntry entry in this.lstNewDescriptions.Values)
                        {
                            // A pending entry whose key is already cached is skipped: no row is
                            // written for it, but it stays in the id map.
                            if (this.lstDescriptions.ContainsKey(entry.cacheKey))
                            {
                                LANDETROLog.LogWarning("Entry already present in cache {0}, {1}, {2}", entry.descriptionID, entry.eventID, entry.sourceHash);
                                continue;
                            }

                            this.lstDescriptions.Add(entry.cacheKey, entry);

                            // processedRows counts only filled rows, so the filled rows sit at the
                            // front of the list.
                            this.SaveDescriptionToInsertRowsList(lstRows, entry, processedRows++);
                        }
                        //clear the new descriptions and free cache
                    }
                    // With 5 pending entries of which 2 were skipped, processedRows is 3 and the 2
                    // trailing empty rows are removed.
                    lstRows.RemoveRange(processedRows, lstNewDescriptions.Count - processedRows);
                    lstRows.TrimExcess();

                    // The pending map is emptied before the insert; if Insert throws, the catch
                    // logs it and returns false while the entries remain in the key map.
                    this.lstNewDescriptions.Clear();
                }


                // The insert runs after both locks are released, so lookups and adds are not held
                // up by the write.
                if (lstRows.Count > 0)
                {
                    LANDETROLog.LogInfo("Saving {0} new descriptions into file storage.", (object)lstRows.Count);

                    table.Insert(lstRows);

                    LANDETROLog.LogInfo("Saved {0} new descriptions into file storage.", (object)lstRows.Count);
                }

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error synchronizing descriptions {0}, {1}",
                    ex.Message, ex.StackTrace != null?ex.StackTrace.ToString():"");
                return false;
            }
        }

        /// <summary>
        /// categoryID fills the flags slot of the cache key. The loaded map is checked first, then
        /// the pending map, and the matching description id is returned in description_id (0 when
        /// not found).
        /// </summary>
        public bool DoesDescriptionExist(int eventID, int categoryID, string sourceHash, out int description_id)
        {
            description_id = 0;
            try
            {
                string cacheKey = String.Format("{0:X}-{1:X}{2}", eventID, categoryID, sourceHash);
                //check whether this description is in the storage
                lock (this.lstDescriptions)
                {
                    if (this.lstDescriptions.ContainsKey(cacheKey))
                    {
                        description_id = ((DescriptionEntry)this.lstDescriptions[cacheKey]).descriptionID;
                        return true;
                    }
                }

                //check in the new list as well if we did not add the entry before
                lock (this.lstNewDescriptions)
                {
                    if (this.lstNewDescriptions.ContainsKey(cacheKey))
                    {
                        description_id = ((DescriptionEntry)this.lstNewDescriptions[cacheKey]).descriptionID;
                        return true;
                    }
                }

                LANDETROLog.LogInfo("Description dose not exist for: {0}, {1}, {2}",
                    eventID, categoryID, sourceHash);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error checking if description exist: {0}, {1}. Params :{2}, {3}, {4}",
                    ex.Message, ex.InnerException != null?ex.InnerException.Message:"", eventID, categoryID, sourceHash);
            }
            return false;
        }

        /// <summary>
        /// Looks only in the id map, which includes pending entries; an unknown id gives false with
        /// description left as "".
        /// </summary>
        public bool GetDescription(int descriptionID, out string description)
        {
            description = "";
            try
            {
                DescriptionEntry entry = null;
                if (this.lstDescriptionsID.ContainsKey(descriptionID))
                {
                    entry = (DescriptionEntry)this.lstDescriptionsID[descriptionID];
                    description = entry.description;
                    return true;
                }
                LANDETROLog.LogWarning("Could not find description for desc id {0}", descriptionID);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error getting description for desc id {0},error: {1}",
                    descriptionID, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Checks only the id map; AddDescription calls it repeatedly to find an unused id.
        /// </summary>
        public bool DoesDescriptionExist(int descriptionID)
        {
            try
            {
                if (this.lstDescriptionsID.ContainsKey(descriptionID))
                {
                    return true;
                }

                LANDETROLog.LogInfo("Description does not exist for: {0}",
                    descriptionID);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error checking if description exist: {0}, {1}. Param: {2}",
                    ex.Message, ex.InnerException != null?ex.InnerException.Message:"", descriptionID);
            }
            return false;
        }

        /// <summary>
        /// Changes the template on the in-memory entry object, and unknown ids are ignored. Because
        /// the pending and id maps share the object, a pending entry gets the new template when it
        /// is synchronized.
        /// </summary>
        public void UpdateTemplate(int _descriptionID, string _template)
        {
            lock (this.lstDescriptionsID)
            {
                if (this.lstDescriptionsID.ContainsKey(_descriptionID))
                {
                    DescriptionEntry entry = (DescriptionEntry)lstDescriptionsID[_descriptionID];
                    entry.template = _template;
                }
            }
        }


        /// <summary>
        /// descriptionID is a starting candidate that is increased until unused, and the id finally
        /// given is passed back through ref. It returns false when an entry with the same key is
        /// already pending, or on any exception.
        /// </summary>
        public bool AddDescription(ref int descriptionID, int eventID, int categoryID, string osVersion, string sourceHash, string description, string template)
        {
            try
            {
                DescriptionEntry entry = new DescriptionEntry();
                entry.descriptionID = descriptionID;
                entry.eventID = eventID;
                entry.flags = categoryID;
                entry.sourceHash = sourceHash;
                entry.description = description;
                entry.template = template;
                entry.osVersion = osVersion;
                entry.cacheKey = String.Format("{0:X}-{1:X}{2}", entry.eventID, entry.flags, entry.sourceHash);

                //check if the description ID conflicts with the one we want to add
                lock (this.lstNewDescriptions)
                {
                    if (this.lstNewDescriptions.ContainsKey(entry.cacheKey))
                    {
                        LANDETROLog.LogWarning("This description is already marked for adding to the storage: {0}, {1}, {2}, {3}, {4}, {5}",
                            descriptionID, eventID, categoryID, sourceHash, description, template);
                        return false;
                    }

                    // If ids 7 and 8 are taken and the call starts at 7, it checks 7, 8 and 9 and
                    // leaves descriptionID at 10; the next step subtracts one to get 9.
                    while (this.DoesDescriptionExist(descriptionID++))
                    {
                        LANDETROLog.LogInfo("Conflict detected for desc id {0}", descriptionID - 1);
                    }

                    // A null description throws here and is caught, so nothing is added to either
                    // map.
                    this.descriptionSize += description.Length;
                    entry.descriptionID = descriptionID = descriptionID - 1;

                    // Hashtable.Add throws on a duplicate id; the search above is what keeps this
                    // id unused.
                    this.lstDescriptionsID.Add(entry.descriptionID, entry); //check the conflict above so it should work
                    this.lstNewDescriptions.Add(entry.cacheKey, entry);
                }

                LANDETROLog.LogInfo("Added description: desc id: {0}, evid :{1}, flags: {2}, sha: {3}, desc: {4}, tem: {5}, total desc len {6}",
                  descriptionID, eventID, categoryID, sourceHash, description, template, this.descriptionSize);

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: unexpected error adding description {0}, {1}. Params: {2}, {3}, {4}, {5}, {6}, {7}",
                    ex.Message, ex.InnerException != null ? ex.InnerException.Message : "",
                    descriptionID, eventID, categoryID, sourceHash,
                    description, template);
            }
            return false;
        }


    }
}
