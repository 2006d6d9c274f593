/*
 * Accumulates dashboard result items in memory and writes them to the monitoring repository in
 * batches. A background thread, started as soon as Instance is created, wakes every five seconds.
 * It takes all buffered items and clears the buffer under bufferLock, then passes the batch to
 * MonitoringRepository.UpdateOrInsert. AddToBuffer merges an item with any buffered one sharing
 * its check, computer and event time, so each key is written once per flush.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using LANDETRO.Utils;
using landetro.NSM.Checks;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using LANDETROLogLevel = GarreNo.LANDETROLogType;
using NSMLog = GarreNo.LANDETROLog;
using PropertiesRoot = landetro.NSM.Properties.PropertiesRoot;
using landetro.NSM.CustomProperties;
using SqliteCacheRepositories.Data;
using SqliteCacheRepositories.Model;

namespace landetro.NSM.CheckScheduler_DashboardCollector
{

    public class DashboardCollectorNew :Disposable
    {
        /// <summary>
        /// Keyed by GetKey; each value is the newest item for its key, carrying the summed
        /// counters.
        /// </summary>
        private readonly ConcurrentDictionary<string, MonitoringDashboardItem> buffer = new ConcurrentDictionary<string, MonitoringDashboardItem>();
        /// <summary>
        /// An AutoResetEvent, so one Stop wakes the worker once and ends its loop.
        /// </summary>
        private readonly AutoResetEvent stop = new AutoResetEvent(false);
        private readonly object bufferLock = new object();

        private DashboardCollectorNew()
        {
            var thread = new Thread(this.doWork);
            thread.Start();
        }


        public static readonly DashboardCollectorNew Instance = new DashboardCollectorNew();
        // The instance is made on first use: without a static constructor Mono makes it when it
        // compiles a method that names it, as the processor service's OnStart and OnStop do also
        // when its licence checks refuse.
        static DashboardCollectorNew() { }
        
        private void doWork()
        {
            TimeSpan waitTimeout = TimeSpan.FromMilliseconds(5000);
            do
            {
                try
                {
                    // The continue jumps to the while test, so an empty buffer still waits the
                    // full five seconds.
                    if (buffer.Count == 0)
                    {
                        continue;
                    }

                    MonitoringDashboardItem[] data;
                    // Snapshot and clear happen under the same lock as AddToBuffer, so no item can
                    // be added between ToArray and Clear and be lost.
                    lock (bufferLock)
                    {
                        data = buffer.Values.ToArray();
                        buffer.Clear();
                    }
                    
                    // The write happens outside the lock, so producers are not held up by the
                    // repository.
                    MonitoringRepository.UpdateOrInsert(data);
                }
                catch (Exception ex)
                {
                    NSMLog.LogError("[DashboardCollectorNew][doWork] {0}", ex.ToString());
                }
            }
            while (!stop.WaitOne(waitTimeout));
        }

        public void AddToBuffer(MonitoringDashboardItem item)
        {
            try
            {
                string key = GetKey(item);
                lock (bufferLock)
                {
                    // Example: buffered counts Failed 2, Succeeded 3, Events 1 plus a new item
                    // with 1, 0, 0 leave the stored item at 3, 3, 1. The incoming item itself is
                    // changed and replaces the buffered one, so its other fields win.
                    if (buffer.ContainsKey(key))
                    {
                        var keepItem = buffer[key];

                        item.FailedCount += keepItem.FailedCount;
                        item.SucceedCount += keepItem.SucceedCount;
                        item.GeneratedEvents += keepItem.GeneratedEvents;
                    }

                    buffer[key] = item;
                }
            }
            catch(Exception ex)
            {
                NSMLog.LogError("[DashboardCollectorNew][doWork] {0}", ex.ToString());
            }
        }

        protected override void CleanUp()
        {
            Stop();
        }

        public void Stop()
        {
            stop.Set();
        }

        /// <summary>
        /// Joins CheckId, Computer and Event_Date ticks with colons; items merge only when all
        /// three, down to the exact tick, are equal.
        /// </summary>
        private static string GetKey(MonitoringDashboardItem item)
        {
            var str = new StringBuilder();
            str.Clear();
            str.Append(item.CheckId);
            str.Append(":");
            str.Append(item.Computer);
            str.Append(":");
            str.Append(item.Event_Date.Ticks.ToString());

            return str.ToString();
        }
    }
}
