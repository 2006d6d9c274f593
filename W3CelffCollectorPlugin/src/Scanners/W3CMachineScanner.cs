/*
 * Reads one machine's W3C log files in batches through the W3celffCollectorWr collector and passes
 * the rows to the event processor. InitScanner opens the collector for m_machineName, and
 * ShutdownScanner sets ScanFinished before closing it. ProcessFile reads one file between
 * BeginFile and EndFile, resuming from the line count and data offset stored in the file record.
 * It then writes the new count, offset and header fields back into that record through the ref
 * parameter.
 */
using System;
using System.Collections.Generic;

using selmcrmi.Performance;
using selmcrmi.TextLogsConfig;

using DLibCommon.Row;

namespace W3CelffCollectorPlugin.Scanners
{
    class W3CMachineScanner : MachineScanner
    {
         /// <summary>
        /// Collector object
        /// </summary>
        W3celffCollectorWr.W3celffCollectorWr m_collector;

        /// <summary>
        /// Constructor
        /// </summary>
        public W3CMachineScanner()
        {
            m_collector = new W3celffCollectorWr.W3celffCollectorWr();
        }

        /// <summary>
        /// Specialization to initialize scanner
        /// </summary>
        protected override void InitScanner()
        {
            LANDETROLog.LogInfo("Initializing collector ...");
            m_collector.InitCollector(m_machineName);
        }

        /// <summary>
        /// Specialization to shutdown scanner
        /// </summary>
        protected override void ShutdownScanner()
        {
            // Mark as scan finished
            ScanFinished = true;

            // ScanFinished is set before the collector closes. TextLogsCollector.ProcessData
            // replaces this machine's scanner only once the flag is true; until then it refuses
            // new start requests for the machine.
            LANDETROLog.LogInfo("Shutting down collector ...");
            m_collector.ShutDownCollector();
        }

        /// <summary>
        /// Specialization to process one file
        /// </summary>
        /// <param name="fileInfo"></param>
        protected override void ProcessFile(ref TextLogFile fileInfo)
        {
            LANDETROLog.LogInfo("Processing file {0} ...", fileInfo.Name);

            // Start processing the file
            int beginResult = m_collector.BeginFile(fileInfo.Name);
            // On a nonzero BeginFile result the error is sent to the monitor and the method
            // returns. fileInfo keeps its stored position and counts, and EndFile is not called.
            if (beginResult != 0)
            {
                LANDETROLog.LogInfo("Cannot begin file {0}", fileInfo.Name);
                MonitorHelper.SendMsg_Error(m_jobId, m_machineName, beginResult, fileInfo.Name, "", true);
                return;
            }

            // Set previous position in W3C collector (if any available ...)
            if (fileInfo.LastPosition != -1)
            {
                // A LastPosition of -1 means nothing was read before. Otherwise the collector is
                // moved to the stored line count and data offset, with the header fields saved at
                // the end of the last read.
                string fields = selmcrmi.Utils.StringArrayToString(fileInfo.HeaderFields);
                m_collector.MoveToPosition((int)fileInfo.LinesProcessed, (int)fileInfo.LastPosition, fields);
            }

            // Keep track of total entries
            LANDETROLog.LogInfo("Fetching entries ...");
            int lastIndex;
            if (fileInfo.LinesProcessed > 0)
                lastIndex = (int)fileInfo.LinesProcessed;
            else
                lastIndex = 0;

            // Fetch entries
            int count;
            List<DRow> entries;
            do
            {
                // Each round asks for EVENTS_TO_PROCESS rows, then advances lastIndex by the count
                // the collector reports. Example: with 4500 unread lines and batches of 2000,
                // rounds return 2000, 2000 and 500, leaving lastIndex at 4500; the short last
                // round ends the loop.
                count = TextLogsCollector.EVENTS_TO_PROCESS;
                entries = m_collector.FetchEntries(lastIndex, count);
                count = m_collector.GetLastCount();
                lastIndex = lastIndex + count;

                // Send progress
                MonitorHelper.SendMsg_ScanProgess(m_jobId, m_machineName, count, m_progress , fileInfo.Name);

                // Process data
                if (entries.Count > 0)
                {
                    // Sets the machine name & log name
                    LANDETROLog.LogInfo("Adding machine & log name ...");
                    foreach (DRow entry in entries)
                    {
                        PerformanceAdjust.Delay();

                        entry.SetValue("monitored machine", m_machineName);
                        entry.SetValue("log format", "text");
                        entry.SetValue("log name", "w3c");
                        entry.SetValue("event id", -1);

                        // We need to replace the file name stuff
                        string fileName = fileInfo.Name;
                        // When scanning by IP, the path holds the machine address, since
                        // NetFileManager composes paths as \\address\..., so the address is
                        // replaced with the machine name before it is stored in the row.
                        if (m_scanByIp)
                        {
                            fileName = fileName.Replace(m_machineAddress, m_machineName);
                        }
                        entry.SetValue("file name", fileName);
                    }
                    PerformanceAdjust.DelayByFactor(25);

                    // Save in database
                    LANDETROLog.LogInfo("Attempting to process events ...");
                    Logic.LogicProcessor.ProcessEventsSync(entries);

                    LANDETROLog.LogInfo("Events processed ...");
                }
            }
            // Until there are no entries or scan was aborted
            while (count >= TextLogsCollector.EVENTS_TO_PROCESS && entries.Count != 0  && !m_endScan);

            // ProcessedAll is set only if m_endScan did not stop the loop; an aborted scan still
            // records below the position it reached.
            if (!m_endScan)
            {
                fileInfo.ProcessedAll = true;
            }
            // Update file info stats
            fileInfo.LastScanDate = DateTime.Now;
            fileInfo.MachineName = m_machineName;
            fileInfo.LinesProcessed = lastIndex;
            // This offset is what NetFileManager.GetFilesToProcess compares with the file size on
            // the next check, so a file is picked up again only when its size differs from it.
            fileInfo.LastPosition = m_collector.GetCurrentDataOffset();
            fileInfo.HeaderFields.Clear();
            fileInfo.HeaderFields.AddRange(selmcrmi.Utils.StringToStringArray(m_collector.GetLastHeaderFields()));

            // End file
            LANDETROLog.LogInfo("Ending file ...");
            m_collector.EndFile(m_purgeEvents);
        }
    }
}
