/*
 * Receives batches of event rows, hands them to a per-machine processor, and inserts whatever that
 * processor returns into the main database's events table. Rows arrive in one of two ways.
 * ProcessEventsSync handles a batch on the calling thread. ProcessEventsAsync splits a batch by
 * monitored machine into a shared queue, which one thread per processor drains until
 * StopProcessing is called. Machine processors are cached by lower-cased machine name and rebuilt
 * when the UI activity time or the main database id changes. The class also keeps syslog host
 * white and black lists and a cache of description rows keyed by description id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DLibCommon.Row;
using DTable = DLibCommon.Interfaces.IDTable;
using DLibCommon;
using DLibCommon.FilterEval;
using Utils = DLibCommon.Utils;
using DLibConnector;

using selmcrmi;
using selmcrmi.ComputersSettings;
using System.Threading;
using System.Diagnostics;
using selmcrmi.Performance;

namespace Logic
{
    public static class LogicProcessor
    {

        #region private data
        const string MONITORED_MACHINE = "monitored machine";
        const string TABLE_NAME_EVENTS = "events";
        const string TABLE_NAME_DESCRIPTIONS = "descriptions";
        /// <summary>
        /// Lock object for reading and replacing the two syslog host lists; every access to them in
        /// this class is taken under it.
        /// </summary>
        static string WHITE_BLACK_LOCK = "white black list lock";
        /// <summary>
        /// Upper bound on queued chunks; one chunk is the events of one machine from one
        /// ProcessEventsAsync call, so a single call can add several chunks.
        /// </summary>
        const int MAX_CHUNKS_IN_QUEUE = 100;
        /// <summary>
        /// Milliseconds ProcessEventsAsync sleeps between checks while the queue is at capacity.
        /// </summary>
        const int QUEUE_SLEEP_TIME = 500;
        static List<string> m_syslogWhiteList = null;
        static List<string> m_syslogBlackList = null;
        /// <summary>
        /// Change time of the event sources last seen by RefreshWhiteBlackLists, compared with
        /// ConfigMgr.LastEventSourcesChange.
        /// </summary>
        static DateTime m_lastBlackWhiteRefreshDate = DateTime.MinValue;

        /// <summary>
        /// ConfigMgr.LastUIActivity value at the last machine processor cache flush; a newer value
        /// flushes the cache again.
        /// </summary>
        static DateTime m_lastUIActivity = DateTime.MinValue;
        /// <summary>
        /// Main database id the machine processor cache was built for; a different id flushes the
        /// cache.
        /// </summary>
        static string m_lastDatabaseId = "";

        /// <summary>
        /// Count of description table rows already read into m_descriptionsCache, used as the
        /// starting point of the next incremental read.
        /// </summary>
        static long m_numDescriptions = 0;
        static string m_databaseId = "";

        /// <summary>
        /// Chunks waiting for the processing threads, locked on itself by producer and consumers.
        /// </summary>
        static Queue<ProcessingInfo> m_processingQueue = new Queue<ProcessingInfo>();

        /// <summary>
        /// Machine processors keyed by lower-cased monitored machine name, guarded by locking this
        /// dictionary.
        /// </summary>
        static Dictionary<string, MachineProcessor> m_machineProcessors = new Dictionary<string, MachineProcessor>();
        /// <summary>
        /// Cleared by StopProcessing; the processing loops exit and ProcessEventsAsync rejects new
        /// batches once it is false.
        /// </summary>
        static bool m_keepProcessing = true;

        /// <summary>
        /// Description id to text and OS version, filled by UpdateDescriptionCache and read through
        /// GetDescriptionInfo.
        /// </summary>
        static Dictionary<int, DescriptionInfo> m_descriptionsCache = new Dictionary<int, DescriptionInfo>();
        #endregion

        #region ctor
        /// <summary>
        /// Runs once, on first use of the class, so the worker threads start as soon as any member
        /// is touched.
        /// </summary>
        static LogicProcessor()
        {
            LANDETROLog.LogInfo("Initializing logic processor.");

            //
            // Initialize processing threads
            //
            LANDETROLog.LogInfo("Starting {0} processing threads.", Environment.ProcessorCount);
            // One worker per logical processor; the threads are foreground threads, so they keep
            // running until StopProcessing clears m_keepProcessing.
            for (int i = 0; i < Environment.ProcessorCount; i++)
            {
                Thread thread = new Thread(ProcessingThread);
                thread.Name = string.Format("logic processor thread #{0}", i);
                thread.Start(i);
            }
        }
        #endregion

        #region public api

        public static void StopProcessing()
        {
            LANDETROLog.LogInfo("Stopping processing threads");
            m_keepProcessing = false;
        }

        /// <summary>
        /// To be used only by syslog receivers !!!!!!
        /// Tests if the host name found in the syslog event should be
        /// accepted.
        /// </summary>
        public static bool TestWhiteBlackListForSyslog(string machineName)
        {
            // Names are compared lower-cased, matching the lower-casing GetMonitoredMachine
            // applies to event rows.
            machineName = machineName.ToLowerInvariant();
            RefreshWhiteBlackLists();
            // This takes the same lock as RefreshWhiteBlackLists, so the lists are not replaced
            // while they are read.
            lock (WHITE_BLACK_LOCK)
            {
                if (m_syslogBlackList.Contains(machineName))
                {
                    return false;
                }
                if (m_syslogWhiteList.Contains(machineName))
                {
                    return true;
                }
                //not found
                return false;
            }
        }

        /// <summary>
        /// Loads both lists on first use, and afterwards reloads them when the stored change time
        /// is not later than ConfigMgr.LastEventSourcesChange.
        /// </summary>
        public static void RefreshWhiteBlackLists()
        {
            lock (WHITE_BLACK_LOCK)
            {
                if (m_syslogBlackList == null)
                {
                    m_syslogBlackList = new List<string>();
                    m_syslogWhiteList = new List<string>();
                    ComputersManager.GetBlackWhiteListForSyslog(ref m_syslogWhiteList, ref m_syslogBlackList);
                }
                else
                {
                    // The comparison includes equality, and the stored date is then set to that
                    // same change time, so a later call with an unchanged change time also passes
                    // this test.
                    if (m_lastBlackWhiteRefreshDate <= ConfigMgr.LastEventSourcesChange)
                    {
                        m_lastBlackWhiteRefreshDate = ConfigMgr.LastEventSourcesChange;
                        m_syslogWhiteList = null;
                        m_syslogBlackList = null;
                        // Nulling the lists and recursing falls into the first branch and reloads
                        // them; the lock is re-entrant for the same thread, so the nested lock
                        // does not block.
                        RefreshWhiteBlackLists();
                    }
                }
            }
        }

        /// <summary>
        /// Reads the monitored machine field as a lower-cased string; when that fails, the error is
        /// logged and an empty name is returned instead of throwing.
        /// </summary>
        private static string GetMonitoredMachine(DRow evt)
        {
            string rv;
            try
            {
                rv = ByteConverter.ToString(evt.GetValue(MONITORED_MACHINE)).ToLowerInvariant();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unable to get monitored machine from event, probably the field is null - all events will be ignored - this should not happen!!!!!");
                LANDETROLog.LogException(ex);
                // Events whose machine can't be read all share this empty name and are grouped
                // together by ProcessEventsAsync.
                rv = "";
            }
            return rv;
        }

        /// <summary>
        /// Processes a batch on the caller's thread and returns whether processing and storing
        /// succeeded; an empty batch counts as success.
        /// </summary>
        public static bool ProcessEventsSync(List<DRow> events)
        {
            if (events.Count == 0)
            {
                LANDETROLog.LogInfo("Got 0 events, returning true.");
                return true;
            }

            bool rv;

            try
            {
                // The machine of the first row is used for the whole batch, so callers must pass
                // rows of a single machine.
                string monitoredMachine = GetMonitoredMachine(events[0]);
                ProcessingInfo procInfo = new ProcessingInfo()
                {
                    MonitoredMachine = monitoredMachine,
                    Events = events
                };
                LANDETROLog.LogInfo("Processing {0} events for machine {1}", procInfo.Events.Count, procInfo.MonitoredMachine);
                PerformanceAdjust.Delay();
                rv = ProcessAndStoreEvents(procInfo);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error processing events");
                LANDETROLog.LogException(ex);
                rv = false;
            }

            return rv;
        }


        /// <summary>
        /// Returns false after StopProcessing or on an exception. Otherwise it returns true once
        /// the rows are queued, which happens before they are processed.
        /// </summary>
        public static bool ProcessEventsAsync(List<DRow> events)
        {
            if (!m_keepProcessing)
            {
                return false;
            }

            try
            {
                // Blocks the caller, polling every QUEUE_SLEEP_TIME ms, until the workers bring
                // the queue below MAX_CHUNKS_IN_QUEUE; the count is read without taking the queue
                // lock.
                if (m_processingQueue.Count >= MAX_CHUNKS_IN_QUEUE)
                {
                    LANDETROLog.LogInfo("Queue is full, waiting ...");
                    while (m_processingQueue.Count >= MAX_CHUNKS_IN_QUEUE)
                    {
                        Thread.Sleep(QUEUE_SLEEP_TIME);
                    }
                }

                LANDETROLog.LogInfo("Processing {0} events", events.Count);
                // Groups rows by machine, so a batch with rows for A, B, A becomes two chunks: A
                // with two rows and B with one.
                Dictionary<string, ProcessingInfo> tempData = new Dictionary<string, ProcessingInfo>();
                foreach (DRow row in events)
                {
                    string monitoredMachine = GetMonitoredMachine(row);
                    if (!tempData.ContainsKey(monitoredMachine))
                    {
                        tempData[monitoredMachine] = new ProcessingInfo()
                        {
                            MonitoredMachine = monitoredMachine
                        };
                    }
                    tempData[monitoredMachine].Events.Add(row);
                }

                //
                // Enqueue data
                //
                lock(m_processingQueue)
                {
                    // All chunks of this call are enqueued under one lock, so workers can't
                    // dequeue between them; the queue can go past MAX_CHUNKS_IN_QUEUE by this
                    // call's chunk count.
                    foreach (ProcessingInfo procInfo in tempData.Values)
                    {
                        PerformanceAdjust.Delay();
                        LANDETROLog.LogInfo("Queueing {0} events for machine {1} - {2} chunks in queue", procInfo.Events.Count, procInfo.MonitoredMachine, m_processingQueue.Count);
                        m_processingQueue.Enqueue(procInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }

            return true;
        }
        #endregion

        #region private api
        /// <summary>
        /// Processing thread - infinite loop that stops only when CRMI is stopped.
        /// </summary>
        /// <param name="param"></param>
        private static void ProcessingThread(object param)
        {
            //
            // Process events forever
            //
            while (m_keepProcessing)
            {
                // Each pass sleeps 100 ms and then takes at most one chunk, so an idle worker
                // polls about ten times a second.
                ProcessingInfo procInfo = null;
                Thread.Sleep(100);
                lock (m_processingQueue)
                {
                    if (m_processingQueue.Count > 0)
                    {
                        // Only the dequeue runs under the lock; processing happens outside it, so
                        // other workers can take the next chunks in parallel.
                        procInfo = m_processingQueue.Dequeue();
                        LANDETROLog.LogInfo("Processing {0} events, queue has {1} chunks left.", procInfo.Events.Count, m_processingQueue.Count);
                    }
                }

                if (procInfo != null)
                {
                    LANDETROLog.LogInfo("Processing {0} events for machine {1}", procInfo.Events.Count, procInfo.MonitoredMachine);
                    PerformanceAdjust.Delay();
                    // The success flag is discarded; failures are only visible in the log.
                    ProcessAndStoreEvents(procInfo);
                }
            }
        }

        /// <summary>
        /// Returns true when the machine processor keeps no rows, otherwise the result of
        /// StoreEvents; an exception is logged and gives false.
        /// </summary>
        private static bool ProcessAndStoreEvents(ProcessingInfo procInfo)
        {
            try
            {
                PerformanceAdjust.Delay();
                LANDETROLog.LogInfo("Processing events for machine {0} - attepting to get machine processor.", procInfo.MonitoredMachine);
                MachineProcessor machineProcessor = GetMachineProcessor(procInfo.MonitoredMachine);
                LANDETROLog.LogInfo("Processing {0} events for machine {1}", procInfo.Events.Count, procInfo.MonitoredMachine);
                List<DRow> processedEvents = machineProcessor.ProcessEvents(procInfo.Events);
                // A processor marked IgnoreAll returns an empty list, so ignored batches end here
                // as successes without touching the database.
                if (processedEvents.Count > 0)
                {
                    LANDETROLog.LogInfo("Storing {0} events for machine {1}", processedEvents.Count, procInfo.MonitoredMachine);
                    PerformanceAdjust.Delay();
                    return StoreEvents(processedEvents);
                }
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Error processing events for machine {0}", procInfo.MonitoredMachine);
                LANDETROLog.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Returns the cached processor for the machine, first flushing the whole cache when the
        /// configuration or main database has changed. All of this runs under the dictionary lock,
        /// but the returned processor is used outside it.
        /// </summary>
        private static MachineProcessor GetMachineProcessor(string monitoredMachine)
        {
            lock (m_machineProcessors)
            {
                try
                {
                    //
                    // Check UI activity flag - this will be raised when user makes changes
                    //
                    LANDETROLog.LogInfo("Checking for configuration changes: {0} -> {1}", ConfigMgr.LastUIActivity, m_lastUIActivity);
                    // A newer UI activity time means settings may have changed, so every processor
                    // is rebuilt lazily on its next request.
                    if (ConfigMgr.LastUIActivity > m_lastUIActivity)
                    {
                        LANDETROLog.LogInfo("Configuration change detected, recreating logic processors");
                        m_lastUIActivity = ConfigMgr.LastUIActivity;
                        m_machineProcessors.Clear();
                    }

                    //
                    // Check the database id as well - for backups
                    //
                    string newDatabaseId = DLibAPI.GetMainDBase().Id;
                    // Processors are also rebuilt after the main database is switched.
                    if (m_lastDatabaseId != newDatabaseId)
                    {
                        LANDETROLog.LogInfo("Database change detected, recreating logic processors");
                        m_lastDatabaseId = newDatabaseId;
                        m_machineProcessors.Clear();
                    }
                    //
                    // Check if we have a machine processor for the monitored machine
                    // 
                    if (!m_machineProcessors.ContainsKey(monitoredMachine))
                    {
                        LANDETROLog.LogInfo("Machine processor for {0} not found, creating", monitoredMachine);
                        CreateMachineProcessor(monitoredMachine);
                    }

                    return m_machineProcessors[monitoredMachine];
                }
                catch (Exception ex)
                {
                    //
                    // We create a dummy processor here to try to at least ignore all events from the broken machine
                    // until we have an application restart or something ....
                    //
                    LANDETROLog.LogError("Unable to create machine processor, creating dummy processor to ignore all events");
                    LANDETROLog.LogException(ex);
                    // The IgnoreAll placeholder stays cached, so that machine's events keep being
                    // dropped until the next flush triggered by UI activity or a database change.
                    m_machineProcessors[monitoredMachine] = new MachineProcessor()
                    {
                        IgnoreAll = true,
                        MachineName = monitoredMachine
                    };
                    return m_machineProcessors[monitoredMachine];
                }
            }
        }

        /// <summary>
        /// Builds and initializes a processor and caches it only after Initialize returns, so an
        /// exception in Initialize leaves nothing cached for GetMachineProcessor's handler to find.
        /// </summary>
        private static void CreateMachineProcessor(string machineName)
        {
            MachineProcessor machineProcessor;
            machineProcessor = new MachineProcessor();
            machineProcessor.MachineName = machineName;
            // Can mark the processor IgnoreAll when the machine is unknown or disabled; such
            // processors are cached like any other.
            machineProcessor.Initialize();
            m_machineProcessors[machineName] = machineProcessor;
        }

        private static bool StoreEvents(List<DRow> events)
        {
            try
            {
                LANDETROLog.LogInfo("Storing {0} events into database.", events.Count);

                LANDETROLog.LogInfo("Setting internal timestamp & hash");
                // One UTC time is taken for the whole batch, so all rows stored together share the
                // same internal timestamp.
                DateTime timestamp = DateTime.UtcNow;
                foreach (DRow evt in events)
                {
                    evt.SetValue("internal timestamp", timestamp);
                    if (Config.UseInternalHash)
                    {
                        // The hash is computed after the timestamp has been set on that row.
                        evt.SetValue("internal hash", evt.ComputeHash());
                    }
                }

                LANDETROLog.LogInfo("Packing rows");
                try
                {
                    // A packing failure returns false before any insert, so none of the batch is
                    // written.
                    RowUtils.PackRows(events);
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Error packing rows");
                    LANDETROLog.LogException(ex);
                    return false; 
                }

                GC.Collect();

                LANDETROLog.LogInfo("Inserting {0} rows ...", events.Count);
                // The batch goes to the events table in one call, and its result is the method's
                // result.
                return DLibAPI.MainDBaseInsertNRows(TABLE_NAME_EVENTS, events);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Default empty strings are what GetDescriptionInfo returns for an id it can't find.
        /// </summary>
        internal class DescriptionInfo
        {
            public string Description = "";
            public string OSVersion = "";
        }

        /// <summary>
        /// Resets the cache when the main database id changes, then reads the description table
        /// from the last known row count onward in steps of 1000 rows. Its shown caller,
        /// GetDescriptionInfo, holds the type lock around it.
        /// </summary>
        internal static void UpdateDescriptionCache()
        {
            //
            // Check for database change
            //
            if (m_databaseId != DLibAPI.GetMainDBase().Id)
            {
                m_databaseId = DLibAPI.GetMainDBase().Id;
                m_numDescriptions = 0;
                m_descriptionsCache.Clear();
            }

            DTable descriptionTable = DLibAPI.MainDBaseGetTable(TABLE_NAME_DESCRIPTIONS);
            // Number of rows added since the last read; after a reset the whole table is read
            // again.
            long rowsToFetch = descriptionTable.RowCount - m_numDescriptions;

            // Because the test uses <=, the loop runs at least once even when no rows were added.
            // With 2500 rows and none cached, i takes 0, 1000 and 2000.
            for (int i = 0; i <= rowsToFetch; i += 1000)
            {
                // From the example above, the requested bounds are -1..999, 999..1999 and
                // 1999..2999; a row returned twice only overwrites the same cache key.
                List<DRow> newRows = DLibAPI.TableGetRows(descriptionTable, m_numDescriptions - 1 + i, m_numDescriptions - 1 + (i + 1000), null);
                foreach (DRow row in newRows)
                {
                    DataRow dataRow = row.ToDataRow();
                    // Keyed by the row's own description id, so rows re-read later replace earlier
                    // entries rather than duplicating them.
                    m_descriptionsCache[(int)dataRow.GetValue("description id")] = new DescriptionInfo()
                    {
                        Description = (string)dataRow.GetValue("description"),
                        OSVersion = (string)dataRow.GetValue("os version")
                    };
                }
            }
            // RowCount is read again here, so rows added during the loop count as read for the
            // next update.
            m_numDescriptions = descriptionTable.RowCount;
        }

        /// <summary>
        /// Returns the cached entry for the id, refreshing the cache once on a miss. An id still
        /// missing yields a new empty DescriptionInfo that is not cached, so each later lookup of
        /// it triggers another refresh.
        /// </summary>
        internal static DescriptionInfo GetDescriptionInfo(int descId)
        {
            lock (typeof(LogicProcessor))
            {
                if (!m_descriptionsCache.ContainsKey(descId))
                {
                    UpdateDescriptionCache();
                }

                // Checked again because the refresh may not have brought the id in.
                return (m_descriptionsCache.ContainsKey(descId) ? m_descriptionsCache[descId] : new DescriptionInfo());
            }
        }

        #endregion
    }
}
