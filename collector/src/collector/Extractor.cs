using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using DLibCommon.Row;
using DLibConnector;
using Logic;

namespace collector
{
    /// <summary>
    /// A machine under scan: which extractor family scans it, the first job of its order, and the
    /// extractor object (a handle, as the extractor hands it out) a reset goes to.
    /// </summary>
    class MachineInfo
    {
        public bool isVistaPlusMachine;
        public string jobId;
        public bool isResetting;
        public IntPtr extractorObjectPointer;

        public MachineInfo(bool _isVistaPlusMachine, string _jobId)
        {
            isVistaPlusMachine = _isVistaPlusMachine;
            jobId = _jobId;
        }
    }

    /// <summary>
    /// The parameter block of an extractor call: the extractor (hLogHandle), the log of the order
    /// it reads (logIndex), and what the call gives back.
    /// </summary>
    struct SCAN_INIT_PARAMS
    {
        public IntPtr hLogHandle;
        public int logIndex;
        public int eventsCollected;
    }

    /// <summary>
    /// The event log extractors. Reading a computer's event logs is Windows; here they are read
    /// through System.Diagnostics.EventLog, which under Mono holds this machine's logs (in files,
    /// under MONO_EVENTLOG_TYPE=local:&lt;folder&gt;). Another computer's logs are not reachable:
    /// its scan fails with ERROR_BAD_NETPATH. Operations of ProcessData(Vista)Native: OP_OPEN makes
    /// an extractor (its handle in hLogHandle), OP_SCAN has it read the order's log at logIndex,
    /// OP_RESET asks a running one to stop, OP_CLOSE frees it. Results are 0 or a Win32 error code.
    /// </summary>
    unsafe static class Module1
    {
        public const int OP_OPEN = 0;
        public const int OP_SCAN = 1;
        public const int OP_RESET = 3;
        public const int OP_CLOSE = 4;

        public const long ERROR_BAD_NETPATH = 53;
        public const long E_FAIL = unchecked((Int32)(0x80004005));

        private static bool s_initialized;

        public static void* @new(uint size)
        {
            return (void*)Marshal.AllocHGlobal((int)size);
        }

        public static void delete(void* block)
        {
            Marshal.FreeHGlobal((IntPtr)block);
        }

        public static long InitNative(int flags)
        {
            DatabaseGlobals.InitDatabaseGlobals();
            s_initialized = DatabaseGlobals.IsDatabaseInitialized;
            return s_initialized ? 0 : E_FAIL;
        }

        public static long InitVistaNative(int flags)
        {
            return s_initialized ? 0 : E_FAIL;
        }

        public static long UninitNative(int flags)
        {
            s_initialized = false;
            DatabaseGlobals.ReleaseDatabaseGlobals();
            return 0;
        }

        public static long UninitVistaNative(int flags)
        {
            return 0;
        }

        public static long ProcessDataNative(int operation, SCAN_INIT_PARAMS* scanParams, object data)
        {
            if (!s_initialized)
                return E_FAIL;
            switch (operation)
            {
                case OP_OPEN:
                    scanParams->hLogHandle = GCHandle.ToIntPtr(GCHandle.Alloc(new EventLogExtractor()));
                    return 0;
                case OP_SCAN:
                    int collected;
                    long result = Extractor(scanParams).Scan((ScanOrder)data, scanParams->logIndex, out collected);
                    scanParams->eventsCollected = collected;
                    return result;
                case OP_RESET:
                    Extractor(scanParams).stop = true;
                    return 0;
                case OP_CLOSE:
                    GCHandle.FromIntPtr(scanParams->hLogHandle).Free();
                    return 0;
            }
            return E_FAIL;
        }

        public static long ProcessDataVistaNative(int operation, SCAN_INIT_PARAMS* scanParams, object data)
        {
            return ProcessDataNative(operation, scanParams, data);
        }

        private static EventLogExtractor Extractor(SCAN_INIT_PARAMS* scanParams)
        {
            return (EventLogExtractor)GCHandle.FromIntPtr(scanParams->hLogHandle).Target;
        }

        /// <summary>
        /// The text of a result: a Win32 error or an HRESULT.
        /// </summary>
        public static string ErrorText(long result)
        {
            if (result == ERROR_BAD_NETPATH)
                return "The network path was not found. (53)";
            return new System.ComponentModel.Win32Exception((int)result).Message + string.Format(" (0x{0:X})", result);
        }
    }

    /// <summary>
    /// Reads one log of a machine from the entry after the last one collected (kept per machine
    /// and log as a ScanState in Data\Operational\EVTScanData\&lt;machine&gt;.dat), at most the order's
    /// NumberOfEventsToCollect, into rows of the events table that the classification stores.
    /// </summary>
    class EventLogExtractor
    {
        public volatile bool stop;

        private const int BATCH = 2000;

        public static bool IsLocalMachine(string machineName)
        {
            string name = machineName.ToLowerInvariant();
            return name == "." || name == "localhost" || name == "127.0.0.1" || name == Environment.MachineName.ToLowerInvariant();
        }

        private static string StateFile(string machineName)
        {
            return Path.Combine(selmcrmi.Config.DataFolder_OperationalEVTScanData, machineName.ToLowerInvariant() + ".dat");
        }

        private static ScanState LoadState(string machineName)
        {
            string file = StateFile(machineName);
            if (File.Exists(file))
            {
                using (FileStream stream = File.OpenRead(file))
                    return (ScanState)new BinaryFormatter().Deserialize(stream);
            }
            ScanState state = new ScanState();
            state.MachineName = machineName;
            return state;
        }

        private static void SaveState(ScanState state)
        {
            string file = StateFile(state.MachineName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = File.Create(file))
                new BinaryFormatter().Serialize(stream, state);
        }

        public long Scan(ScanOrder order, int logIndex, out int collected)
        {
            collected = 0;
            string logName = (string)order.ScanLogs[logIndex];
            if (!IsLocalMachine(order.MachineName))
                return Module1.ERROR_BAD_NETPATH;
            if (!EventLog.Exists(logName))
                return 2; // ERROR_FILE_NOT_FOUND

            ScanState state = LoadState(order.MachineName);
            StateDetails details = (StateDetails)state.LastScannedEventOnLog[logName];
            if (details == null || !order.ResumeFromTheLastCollectedEvent)
                details = new StateDetails();
            state.LastScannedEventOnLog[logName] = details;

            using (EventLog log = new EventLog(logName, "."))
            {
                List<EventLogEntry> entries = new List<EventLogEntry>();
                foreach (EventLogEntry entry in log.Entries)
                {
                    if (stop || (ulong)collected >= order.NumberOfEventsToCollect)
                        break;
                    if (entry.Index <= details.LastEventID)
                        continue;
                    entries.Add(entry);
                    collected++;
                    if (entries.Count == BATCH)
                    {
                        Store(order, logName, entries, details);
                        SaveState(state);
                        entries.Clear();
                    }
                }
                Store(order, logName, entries, details);
                SaveState(state);
                if (order.DeleteEventAfterCollection && !stop)
                    log.Clear();
            }
            return 0;
        }

        private static void Store(ScanOrder order, string logName, List<EventLogEntry> entries, StateDetails details)
        {
            if (entries.Count == 0)
                return;
            DatabaseGlobals.InitTableForExtractor(order.MachineName, "events");
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", entries.Count);
            for (int i = 0; i < entries.Count; i++)
            {
                EventLogEntry entry = entries[i];
                DRow row = rows[i];
                row.SetValue("monitored machine", order.MachineName);
                row.SetValue("log format", "windows");
                row.SetValue("log name", logName);
                row.SetValue("event id", (int)(entry.InstanceId & 0xFFFF));
                row.SetValue("date", entry.TimeGenerated);
                row.SetValue("time", entry.TimeGenerated);
                row.SetValue("source", entry.Source);
                row.SetValue("type", (int)entry.EntryType);
                row.SetValue("category", entry.Category);
                row.SetValue("user", entry.UserName ?? "");
                row.SetValue("message", entry.Message);
                row.SetValue("event record id", entry.Index.ToString());
                details.LastEventID = entry.Index;
                details.LastEventTimeStamp = entry.TimeGenerated.Ticks;
            }
            LogicProcessor.ProcessEventsSync(rows);
        }
    }
}
