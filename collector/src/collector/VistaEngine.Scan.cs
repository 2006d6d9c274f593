using System;
using System.Collections;
using System.Threading;
using monitorop;

namespace collector
{
    /// <summary>
    /// The event log collector plug-in ("VistaCollector"): scan orders (VistaProtocols) go to worker
    /// threads, each scans one machine's logs with the extractors of Module1.
    /// </summary>
    public partial class VistaEngine
    {
        /// <summary>
        /// A worker: takes the orders of its queue one after the other until the instance closes.
        /// Workers are background threads, so they do not keep the service's process alive.
        /// </summary>
        protected void ThreadProc(object queueObject)
        {
            Thread.CurrentThread.IsBackground = true;
            Queue queue = (Queue)queueObject;
            while (!isInstanceClosing)
            {
                ScanOrder scanOrder = null;
                lock (queue)
                {
                    if (queue.Count > 0)
                        scanOrder = (ScanOrder)queue.Dequeue();
                }
                if (scanOrder == null)
                {
                    Thread.Sleep(200);
                    continue;
                }
                Interlocked.Increment(ref noOrdersProcessing);
                try
                {
                    ScanMachine(scanOrder, isCurrentMachineVista);
                }
                finally
                {
                    Interlocked.Decrement(ref noOrdersProcessing);
                }
            }
        }

        /// <summary>
        /// Scans each log of the order with its job: the job starts at progress 0 and ends at 100,
        /// with an error notice when the log could not be read (for example an unreachable
        /// machine) and the machine's statistics. Returns 0, or E_FAIL when the extractors failed.
        /// </summary>
        protected unsafe object ScanVistaMachine(ScanOrder scanOrder, bool _isVistaPlusMachine)
        {
            MachineInfo machineInfo = (MachineInfo)currentScannedMachines[scanOrder.MachineName];
            int retval = 0;
            for (int j = 0; j < scanOrder.JobIDs.Count; j++)
            {
                string jobId = (string)scanOrder.JobIDs[j];
                string logName = (string)scanOrder.ScanLogs[j];
                DateTime startTime = DateTime.Now;
                MonitorData.JobInfo jobInfo = new MonitorData.JobInfo();
                jobInfo.JobId = jobId;
                jobInfo.Progress = 0;
                jobInfo.Started = true;
                jobInfo.StartTime = startTime;
                jobInfo.TargetComputer = scanOrder.MachineName;
                jobInfo.TargetLog = logName;
                MonitorDataManager.AddNotificationObject(jobInfo);

                SCAN_INIT_PARAMS* scanParams = (SCAN_INIT_PARAMS*)Module1.@new((uint)sizeof(SCAN_INIT_PARAMS));
                *scanParams = new SCAN_INIT_PARAMS();
                scanParams->logIndex = j;
                long result = _isVistaPlusMachine ? Module1.ProcessDataVistaNative(Module1.OP_OPEN, scanParams, null)
                    : Module1.ProcessDataNative(Module1.OP_OPEN, scanParams, null);
                if (result == 0)
                {
                    lock (currentScannedMachines)
                        machineInfo.extractorObjectPointer = scanParams->hLogHandle;
                    result = _isVistaPlusMachine ? Module1.ProcessDataVistaNative(Module1.OP_SCAN, scanParams, scanOrder)
                        : Module1.ProcessDataNative(Module1.OP_SCAN, scanParams, scanOrder);
                    lock (currentScannedMachines)
                    {
                        machineInfo.extractorObjectPointer = IntPtr.Zero;
                        Module1.ProcessDataNative(Module1.OP_CLOSE, scanParams, null);
                    }
                }
                int collected = scanParams->eventsCollected;
                Module1.delete(scanParams);

                if (result != 0)
                {
                    LANDETROLog.LogError("Cannot scan log {0} of machine {1}: {2}", logName, scanOrder.MachineName, Module1.ErrorText(result));
                    SendToMonitor("Cannot collect the events of log {1} on machine {0}: {2}", jobId, logName, scanOrder.MachineName,
                        MonitorData.MessageType.Error, scanOrder.MachineName, logName, Module1.ErrorText(result));
                    if (result == Module1.E_FAIL)
                        retval = unchecked((Int32)(0x80004005));
                }

                MonitorData.MachineStats stats = new MonitorData.MachineStats();
                stats.Machine = scanOrder.MachineName;
                stats.LogName = logName;
                stats.ScannedMessages = collected;
                stats.LastScanSucceded = result == 0;
                if (result == 0)
                    stats.NoSuccessfullScans = 1;
                else
                    stats.NoFailedScans = 1;
                stats.LastScanDate = startTime;
                stats.TimeStamp = DateTime.Now;
                MonitorDataManager.AddNotificationObject(stats);

                jobInfo = new MonitorData.JobInfo();
                jobInfo.JobId = jobId;
                jobInfo.Progress = 100;
                jobInfo.Started = true;
                jobInfo.StartTime = startTime;
                jobInfo.TargetComputer = scanOrder.MachineName;
                jobInfo.TargetLog = logName;
                MonitorDataManager.AddNotificationObject(jobInfo);
            }
            return retval;
        }
    }
}
