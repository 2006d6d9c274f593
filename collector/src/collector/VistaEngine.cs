/*
 * Runs scan orders against remote machines' event logs through native extractors in Module1, as a
 * plugin driven through ProcessData. Initialize sets up shared tables and starts worker threads on
 * a normal and a real-time queue. It then starts the evt extractor, plus the Vista one on Vista or
 * later. ProcessData puts ScanOrder objects on those queues, blocking the caller while a queue is
 * over its limit, and it also stores or hands out licensing info. ScanMachine handles one order:
 * it re-initializes the extractors if needed, lets only one scan per machine run through
 * currentScannedMachines, and wraps ScanVistaMachine with per-machine data loading. If the scan
 * returns the failure code, ScanMachine shuts the extractors down so the next order brings them
 * back up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using GarreNo;
using DLibCommon.Row;
using ChecksEngine;
using NSESMSettings;
using SelmInterface;
using monitorop;

namespace collector
{
    partial class VistaEngine : IPluginInterface
    {
        /// <summary>
        /// Set from the object passed to Initialize. The protocol names that ProcessData recognises
        /// are registered on its DataProtocols.
        /// </summary>
        public ConfigurationObject configurator;
        protected string remoteDomain;
        protected string remoteMachine;
        protected string remoteLog;
        protected unsafe void* handleEvent;
        protected string _ImplementorName;
        /// <summary>
        /// Synchronized table keyed by machine name that holds the MachineInfo of the scan running
        /// on that machine. A machine's entry exists from registration until its scan returns, and
        /// that entry is what turns away or delays a second order for the same machine.
        /// </summary>
        protected Hashtable currentScannedMachines;

        protected Hashtable logCorrespondenceTable;

        protected Hashtable machineTypes;

        protected Stack orderStack;

        /// <summary>
        /// Normal order queue. Each Initialize call replaces it, and the worker threads started in
        /// that call are given this queue object.
        /// </summary>
        protected Queue orderQueue;

        /// <summary>
        /// Real-time order queue. It gets half as many worker threads as the normal queue.
        /// </summary>
        protected Queue realTimeOrderQueue;

        /// <summary>
        /// Used by SendToMonitor for message ids containing "IDS_". SetModule and GetString are
        /// called as a pair inside lock(this), so another thread can't change the module between
        /// the two calls.
        /// </summary>
        protected selmcrmi.ResStrings resStrings;
        /// <summary>
        /// Null after Initialize, set by the SetLicensingInfo protocol, and read and cleared by
        /// GetNotification, always under lock(this).
        /// </summary>
        protected LicenseInfo licenseInfo;

        protected DateTime lastMachineTypesCacheRefreshTime;
        /// <summary>
        /// Initialize sets this to false. The wait loop in ScanMachine checks it and gives up the
        /// order when it is true.
        /// </summary>
        protected bool isInstanceClosing;

        /// <summary>
        /// Chosen from the OS major version in Initialize. It decides whether the Vista extractor
        /// is started in Initialize and stopped in UnInitialize.
        /// </summary>
        protected bool isCurrentMachineVista;

        /// <summary>
        /// Becomes true at the end of Initialize unless an exception is thrown. ScanMachine clears
        /// it after a failure-code result, and its lazy re-init reads and sets it under lock(this).
        /// </summary>
        protected bool isExtractorInitialized;

        protected int noOrdersProcessing;

        /// <summary>
        /// Returns null when the order is not run: no extractor, no jobs, machine still busy, or
        /// shutdown during the wait. Returns boxed 0 once a scan has run, and the boxed failure
        /// code 0x80004005 if an exception escapes. Jobs that are turned away are reported to the
        /// monitor as finished with Progress 100.
        /// </summary>
        public unsafe object ScanMachine(ScanOrder scanOrder, bool _isVistaPlusMachine)
        {
            String machineName;
            int i;
            MachineInfo currentMachineState;
            try
            {
                // Double-checked initialization. The outer test avoids taking the lock on every
                // call, and the inner test means only one thread runs Initialize(null). That call
                // keeps the tables and configuration, but creates new queues and starts another
                // set of worker threads.
                if (!this.isExtractorInitialized && !this.isInstanceClosing)
                {
                    LANDETROLog.LogWarning("Extractor not initialized yet, trying to initialize now...", new Object[0]);
                    lock (this)
                    {
                        if (!this.isExtractorInitialized)
                        {
                            this.Initialize(null);
                        }
                    }
                }

                // Still false here if Initialize threw (it catches its own exception) or if the
                // instance is closing.
                if (!this.isExtractorInitialized)
                {
                    LANDETROLog.LogInfo("Extractor cannot be initialized", new Object[]
                    {
                        scanOrder.MachineName
                    });
                    var list = new System.Collections.Generic.List<string>();
                    list.Add("Internal component could not be initialized");

                    // Records an internal event for the machine, then reports each job of the
                    // order as started and at Progress 100.
                    ChecksEngine.ChecksProcessor.SaveInternalEvent(10000, 0, 2, scanOrder.MachineName, list);
                    // JobIDs and ScanLogs are read at the same index, so ScanLogs needs at least
                    // as many entries as JobIDs.
                    int j = 0;
                    while (j < scanOrder.JobIDs.Count)
                    {
                        MonitorData.JobInfo jobInfo;

                        jobInfo = new MonitorData.JobInfo();
                        jobInfo.JobId = (String)scanOrder.JobIDs[j];
                        jobInfo.Progress = 100;
                        jobInfo.Started = true;
                        jobInfo.StartTime = DateTime.Now;
                        jobInfo.TargetComputer = scanOrder.MachineName;
                        jobInfo.TargetLog = (String)scanOrder.ScanLogs[j];
                        monitorop.MonitorDataManager.AddNotificationObject(jobInfo);
                        j++;
                    }
                    return null;
                }

                LANDETROLog.LogInfo("START scanning machine {0}", new Object[] {
                            scanOrder.MachineName }
                );
                // An order with no jobs returns before currentScannedMachines is touched, so it
                // never blocks or registers a machine.
                if (scanOrder.JobIDs.Count == 0)
                {
                    LANDETROLog.LogInfo("No job in  this task for machine {0} to finish", new Object[]
                    {
                        scanOrder.MachineName
                    });
                    return null;
                }
                machineName = scanOrder.MachineName;
                i = 0;
                // Unlocked pre-check. The entry is checked again under the lock because the
                // running scan can remove it in between.
                if (currentScannedMachines.ContainsKey(machineName))
                {
                    bool resetPending = false;
                    currentMachineState = null;
                    // An order that resumes from the last collected event skips the reset and the
                    // wait. It goes straight to the locked check below, which turns it away if the
                    // machine is still being scanned.
                    if (!scanOrder.ResumeFromTheLastCollectedEvent)
                    {
                        lock (currentScannedMachines)
                        {
                            if (currentScannedMachines.ContainsKey(machineName))
                            {
                                currentMachineState = (MachineInfo)currentScannedMachines[machineName];
                                // isResetting makes sure only one reset is sent per running scan.
                                // Later orders set resetPending, so they skip both the reset and the
                                // wait.
                                if (!currentMachineState.isResetting)
                                {
                                    currentMachineState.isResetting = true;

                                    // The parameter block is allocated natively with Module1.@new
                                    // at the size of SCAN_INIT_PARAMS. It is zeroed by assigning a
                                    // default struct, and only hLogHandle is set, to the extractor
                                    // of the running scan.
                                    SCAN_INIT_PARAMS* scanResetParams = (SCAN_INIT_PARAMS*)Module1.@new((uint)sizeof(SCAN_INIT_PARAMS));
                                    *scanResetParams = new SCAN_INIT_PARAMS();
                                    scanResetParams->hLogHandle = currentMachineState.extractorObjectPointer;

                                    LANDETROLog.LogInfo("Found extractor {0}", new Object[]
                                    {
                                        scanResetParams->hLogHandle
                                    }
                                    );
                                    // The reset goes to the native entry that matches the running
                                    // scan's stored machine type, not this order's
                                    // _isVistaPlusMachine.
                                    if (currentMachineState.isVistaPlusMachine)
                                        Module1.ProcessDataVistaNative(Module1.OP_RESET, scanResetParams, null);
                                    else
                                        Module1.ProcessDataNative(Module1.OP_RESET, scanResetParams, null);
                                }
                                else
                                {
                                    resetPending = true;
                                }
                            }
                        }
                        if (!resetPending)
                        {
                            LANDETROLog.LogInfo("Waiting for the previous task on machine {0} to finish", new Object[]
                            {
                                machineName
                            });
                            // Polls once a second, up to 60 times (about a minute), for the
                            // running scan to remove its entry. If the entry is still there
                            // afterwards, the locked check below turns this order away.
                            while (currentScannedMachines.ContainsKey(machineName) && i < 60)
                            {
                                // During shutdown the order is dropped without registering the
                                // machine or reporting its jobs.
                                if (isInstanceClosing)
                                {
                                    return null;
                                }
                                Thread.Sleep(1000);
                                i++;
                            }
                        }
                        else
                        {
                            LANDETROLog.LogInfo("Previous reset task already pending on machine {0} ", new Object[]
                            {
                                machineName
                            });
                        }
                    }
                }

                // Checking and inserting under one lock means two orders for the same machine can
                // never both register.
                lock (currentScannedMachines)
                {
                    if (currentScannedMachines.ContainsKey(machineName))
                    {
                        LANDETROLog.LogInfo("Machine {0} already under scan", new Object[]
                        {
                            scanOrder.MachineName
                        });
                        int j2 = 0;
                        while (j2 < scanOrder.JobIDs.Count)
                        {
                            MonitorData.JobInfo jobInfo2 = new MonitorData.JobInfo();
                            jobInfo2.JobId = (String)scanOrder.JobIDs[j2];
                            jobInfo2.Progress = 100;
                            jobInfo2.Started = true;
                            jobInfo2.StartTime = DateTime.Now;
                            jobInfo2.TargetComputer = scanOrder.MachineName;
                            jobInfo2.TargetLog = (String)scanOrder.ScanLogs[j2];
                            monitorop.MonitorDataManager.AddNotificationObject(jobInfo2);
                            j2++;
                        }
                        return null;
                    }

                    // Stores this order's machine type and its first job id. A later order that
                    // resets this scan reads that stored type.
                    MachineInfo machineInfo = new MachineInfo(_isVistaPlusMachine, (String)scanOrder.JobIDs[0]);

                    currentScannedMachines[machineName] = machineInfo;
                    LANDETROLog.LogInfo("Previous task finished, adding a new scan task for machine {0}", new Object[]
                    {
                        machineName
                    });
                }

                // Sent only when there is text. The text goes to SendToMonitor as a format string
                // with the machine name as {0}, or as a resource id if it contains "IDS_".
                if (scanOrder.OnStartScanningNotification != null && scanOrder.OnStartScanningNotification.Length > 0)
                {
                    // Level 1 maps to Warning, 2 to Critical, and any other value to Info.
                    switch (scanOrder.OnStartScanningNotificationLevel)
                    {
                        case 1:
                            SendToMonitor(scanOrder.OnStartScanningNotification, "", "", scanOrder.MachineName, MonitorData.MessageType.Warning, new Object[]
                            {
                                scanOrder.MachineName
                            });
                            break;
                        case 2:
                            SendToMonitor(scanOrder.OnStartScanningNotification, "", "", scanOrder.MachineName, MonitorData.MessageType.Critical, new Object[]
                            {
                                scanOrder.MachineName
                            });
                            break;
                        default:
                            SendToMonitor(scanOrder.OnStartScanningNotification, "", "", scanOrder.MachineName, MonitorData.MessageType.Info, new Object[]
                            {
                                scanOrder.MachineName
                            });
                            break;
                    }
                }

                // Per-machine data is loaded before ScanVistaMachine runs and unloaded right after
                // it returns.
                EvtMgrs.EvtManagers.LoadDataForMachine(scanOrder.MachineName);
                LANDETROLog.LogInfo("Loaded data for machine {0}", new Object[]
                {
                    scanOrder.MachineName
                });
                object retval = this.ScanVistaMachine(scanOrder, _isVistaPlusMachine);
                EvtMgrs.EvtManagers.UnloadDataForMachine(scanOrder.MachineName);
                LANDETROLog.LogInfo("UNLoaded data for machine {0}", new Object[]
                {
                    scanOrder.MachineName
                });
                // A null result is logged and 2 is mapped to 0. Only the failure code 0x80004005
                // leads to a shutdown below. In all these cases, and for any other value, the
                // method goes on to remove the entry and return 0.
                if (retval == null)
                {
                    LANDETROLog.LogInfo("Ended the jobs for machine {0}", new Object[]
                    {
                        machineName
                    });
                }
                else if ((int)retval == 2)
                {
                    retval = 0;
                }
                else if ((int)retval == unchecked((Int32)(0x80004005)))
                {
                    // Takes the same lock as the lazy init at the top of ScanMachine. Clearing
                    // isExtractorInitialized makes the next ScanMachine call re-initialize through
                    // Initialize(null).
                    lock (this)
                    {
                        LANDETROLog.LogInfo("Reseting the extractors", new Object[0]);
                        if (this.isExtractorInitialized)
                        {
                            try
                            {
                                // Both extractors are stopped even on an XP/2003 host. An
                                // exception is logged, and the flag is still cleared after it.
                                Module1.UninitVistaNative(0);
                                Module1.UninitNative(0);
                            }
                            catch (Exception e)
                            {
                                LANDETROLog.LogError("Unexpected error uninitializing extractor: {0}", new Object[]
                                {
                                    e.ToString()
                                });
                            }
                            this.isExtractorInitialized = false;
                        }
                    }
                    LANDETROLog.LogWarning("Critical error detected while processing events; the extractors are closed", new Object[0]);
                }

                // Removing the entry frees the machine for orders waiting in the polling loop
                // above and for later orders.
                lock (currentScannedMachines)
                {
                    if (currentScannedMachines.ContainsKey(machineName))
                    {
                        currentScannedMachines.Remove(machineName);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception becomes the boxed failure code 0x80004005.
                LANDETROLog.LogError("Unexpected error : {0}", new Object[]
                {
                    ex.ToString()
                });
                return unchecked((Int32)(0x80004005));
            }
        }
        /// <summary>
        /// Returns a fixed code and stops nothing.
        /// </summary>
        public ulong StopScanning()
        {
            return 0xFFFFFFFF80004001UL;
        }
        public void Unitialize()
        {

        }
        /// <summary>
        /// Constant name reported for this plugin.
        /// </summary>
        public virtual String ImplementorName
        {
            get
            {
                return "VistaCollector";
            }

        }
        /// <summary>
        /// A non-null initializeObject runs first-time setup. A null one, as ScanMachine passes,
        /// rebuilds only the queues, worker threads and native extractors. Returns 0 even when a
        /// native extractor fails to start, and returns a failure code only when an exception is
        /// thrown.
        /// </summary>
        public virtual unsafe ulong Initialize(Object initializeObject)
        {
            Int64 val = 0L;

            // Flags are reset first, so during a re-init ScanMachine sees the extractor as not
            // initialized.
            this.isInstanceClosing = false;
            this.isExtractorInitialized = false;
            this.isCurrentMachineVista = false;
            this.licenseInfo = null;
            this.noOrdersProcessing = 0;
            try
            {
                if (initializeObject != null)
                {
                    LANDETROLog.LogInfo("Initializing vista collector...", new Object[0]);
                    // The Synchronized wrappers make single operations thread-safe. ScanMachine
                    // still uses explicit locks for its check-then-insert steps.
                    this.currentScannedMachines = Hashtable.Synchronized(new Hashtable());
                    this.logCorrespondenceTable = Hashtable.Synchronized(new Hashtable());
                    this.lastMachineTypesCacheRefreshTime = new DateTime(1980, 1, 1);
                    this.machineTypes = Hashtable.Synchronized(new Hashtable());
                    this.orderStack = Stack.Synchronized(new Stack());
                    // An object that is not a ConfigurationObject leaves configurator null. The
                    // next line then throws, and the catch returns the failure code.
                    this.configurator = (initializeObject as ConfigurationObject);
                    // These three names match the protocols that ProcessData recognises.
                    this.configurator.DataProtocols.Add(typeof(VistaProtocols).Name);
                    this.configurator.DataProtocols.Add("SetLicensingInfo");
                    this.configurator.DataProtocols.Add("GetNotification");
                    LANDETROLog.LogInfo("Initializing vista collector - added protocol {0}", new Object[]
                    {
                        typeof(VistaProtocols).Name
                    });
                }
                else
                {
                    LANDETROLog.LogInfo("RE-initializing vista collector...", new Object[0]);
                }

                // New queues are created on every call. Threads started by an earlier call keep
                // the queue objects they were given.
                this.orderQueue = Queue.Synchronized(new Queue());
                this.realTimeOrderQueue = Queue.Synchronized(new Queue());
                ParameterizedThreadStart start = new ParameterizedThreadStart(this.ThreadProc);
                Thread thread = null;
                // For example, WinW3CScannThreads = 5 starts 5 threads on the normal queue and 5 /
                // 2 = 2 threads on the real-time queue. Each thread gets its queue as the
                // ThreadProc argument.
                for (int i = 0; i < NSAdvancedSettings.NSPerformance.O_Performance.WinW3CScannThreads; i++)
                {
                    thread = new Thread(start);
                    thread.Start(orderQueue);
                }
                for (int j = 0; j < NSAdvancedSettings.NSPerformance.O_Performance.WinW3CScannThreads / 2; j++)
                {
                    thread = new Thread(start);
                    thread.Start(realTimeOrderQueue);
                }
                // Vista and later Windows versions report major version 6 or higher, while XP and
                // Server 2003 report 5.
                bool isVista = Environment.OSVersion.Version.Major > 5;
                this.isCurrentMachineVista = isVista;
                if (isVista)
                {
                    LANDETROLog.LogInfo("ESM is running from a Vista/Longhorn platform", new Object[0]);
                }
                else
                {
                    LANDETROLog.LogInfo("ESM is running from a XP/2K3 or older platform", new Object[0]);
                }
                // startedExtractors counts the extractors that started: 0, 1 (the evt extractor
                // only) or 2. It is only logged.
                int startedExtractors = 0;
                LANDETROLog.LogInfo("Initializing evt extractor - 1", new Object[0]);
                // The evt extractor is started first. The Vista extractor is tried only if the evt
                // extractor started and the host is Vista or later.
                val = Module1.InitNative(0);
                if (val != 0L)
                {
                    LANDETROLog.LogError("ERROR: error initializing evt extractor : 0x{0:X}", new Object[]
                    {
                        val
                    });
                }
                else
                {
                    startedExtractors = 1;
                    if (this.isCurrentMachineVista)
                    {
                        LANDETROLog.LogInfo("Initializing vst extractor - 2", new Object[0]);
                        val = Module1.InitVistaNative(0);
                        if (val != 0L)
                        {
                            LANDETROLog.LogError("ERROR: error initializing vst extractor : 0x{0:X}", new Object[]
                            {
                                val
                            });
                        }
                        else
                        {
                            startedExtractors = 2;
                        }
                    }
                }
                // Set regardless of the native results. Clearing val below makes the method return
                // 0 even after the critical error is logged.
                this.isExtractorInitialized = true;
                if (val != 0L)
                {
                    LANDETROLog.LogError("ERROR: Critical error - cannot initialize vista collector", new Object[0]);
                    val = 0L;
                }
                LANDETROLog.LogInfo("Initialized {0} extractors", new Object[]
                {
                    startedExtractors
                });
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unexpected error intializing the engine, error: {0}", new Object[]
                {
                    ex.Message
                });
                // (Int32)0x80004005 is negative, so widening it to Int64 and casting to ulong
                // gives 0xFFFFFFFF80004005.
                val = unchecked((Int32)(0x80004005));
            }
            LANDETROLog.LogInfo("Initializing vista collector ended", new Object[0]);
            return (ulong)val;
        }

        /// <summary>
        /// Stops the Vista extractor only on a Vista-or-later host, then stops the evt extractor.
        /// Flags, queues and threads are left as they are, and 0 is returned.
        /// </summary>
        public virtual unsafe ulong UnInitialize(Object uninitializeObject)
        {
            if (this.isCurrentMachineVista)
            {
                Module1.UninitVistaNative(0);
            }
            Module1.UninitNative(0);
            return 0uL;
        }

        /// <summary>
        /// The protocol name is tested in three separate if statements. Only GetNotification
        /// returns a value, and every other path returns null.
        /// </summary>
        public virtual Object ProcessData(String dataProtocol, Object inputObject, bool expectResults, String senderName, bool sync)
        {
            if (dataProtocol == typeof(VistaProtocols).Name)
            {
                // Expects an ArrayList of ScanOrder objects and walks it in order, placing each
                // one before moving to the next.
                ArrayList machineList = inputObject as ArrayList;
                int i = 0;
                if (0 < machineList.Count)
                {
                    do
                    {
                        ScanOrder scanOrder = machineList[i] as ScanOrder;
                        // Example with WinW3CScannThreads = 4. A normal order goes to the normal
                        // queue and waits while that queue holds more than 8. A real-time order
                        // goes to the real-time queue while it holds fewer than 4. Once the
                        // real-time queue is full, a real-time order goes to the normal queue with
                        // a limit of 16, so it gets in while normal orders are still blocked.
                        int queueLimit = NSAdvancedSettings.NSPerformance.O_Performance.WinW3CScannThreads;
                        Queue queue = this.orderQueue;
                        if (!scanOrder.RealtimeScanRequired)
                        {
                            queueLimit <<= 1;
                            LANDETROLog.LogInfo("Enqueuing machine {0} to normal queue", new Object[]
                            {
                                scanOrder.MachineName
                            });
                        }
                        else if (this.realTimeOrderQueue.Count < queueLimit)
                        {
                            queue = this.realTimeOrderQueue;
                            LANDETROLog.LogInfo("Enqueuing machine {0} to real time queue", new Object[]
                            {
                                scanOrder.MachineName
                            });
                        }
                        else
                        {
                            LANDETROLog.LogInfo("Enqueuing real time scan machine {0} to normal queue (real time queue already full)", new Object[]
                            {
                                scanOrder.MachineName
                            });
                            queueLimit <<= 2;
                        }
                        // The caller is blocked here, polling every 200 ms, until the chosen queue
                        // has shrunk to the limit. The real-time branch never waits because its
                        // count is already below queueLimit.
                        if (queue.Count > queueLimit)
                        {
                            do
                            {
                                Thread.Sleep(200);
                            }
                            while (queue.Count > queueLimit);
                        }
                        // The lock is held only for the enqueue. The waiting is done outside it.
                        lock (queue)
                        {
                            queue.Enqueue(scanOrder);
                        }
                        i++;
                    }
                    while (i < machineList.Count);
                }
            }
            if (dataProtocol == "SetLicensingInfo")
            {
                // Stored under the same lock that GetNotification uses.
                lock (this)
                {
                    this.licenseInfo = (inputObject as LicenseInfo);
                }
            }
            if (dataProtocol == "GetNotification")
            {
                // Returns the stored machine list and resets it to an empty string, so each
                // accumulated list is handed out once. SetLicensingInfo must have run first,
                // because Initialize leaves licenseInfo null.
                LicenseInfo result = new LicenseInfo();
                lock (this)
                {
                    result.machineList = this.licenseInfo.machineList;
                    this.licenseInfo.machineList = "";
                }
                return result;
            }
            return null;
        }
        /// <summary>
        /// Reports the order's jobs from nIndex onward as started at Progress 100. If the log name,
        /// job id or order is null, nothing is reported.
        /// </summary>
        public void AbortOrder(ScanOrder scanOrder, int nIndex, string logName, string jobID)
        {
            if (logName != null && jobID != null && scanOrder != null)
            {
                // An empty log name is replaced by "N/A". This also changes the loop below, which
                // then reports every matching job instead of stopping at the first.
                if (logName.Length == 0)
                {
                    logName = "N/A";
                }
                // The loop is bounded by ScanLogs.Count but reads JobIDs at the same index.
                // Starting at or past that count reports nothing.
                int i = nIndex;
                if (nIndex < scanOrder.ScanLogs.Count)
                {
                    do
                    {
                        // An empty jobID matches every job.
                        if (jobID.Length <= 0 || (String)scanOrder.JobIDs[i] == jobID)
                        {
                            LANDETROLog.LogInfo("Aborting task {0}, log {1}, on machine {2}", new Object[]
                            {
                                (String)scanOrder.JobIDs[i],
                                logName,
                                scanOrder.MachineName
                            });
                            MonitorData.JobInfo jobInfo = new MonitorData.JobInfo();
                            jobInfo.JobId = (String)scanOrder.JobIDs[i];
                            jobInfo.Progress = 100;
                            jobInfo.Started = true;
                            jobInfo.StartTime = DateTime.Now;
                            jobInfo.TargetComputer = scanOrder.MachineName;
                            jobInfo.TargetLog = logName;
                            monitorop.MonitorDataManager.AddNotificationObject(jobInfo);
                            // For example, jobID "" with logName "" reports every job from nIndex
                            // under log "N/A". jobID "J2" with logName "Security" reports only the
                            // first "J2" at or after nIndex.
                            if (logName != "N/A")
                            {
                                break;
                            }
                        }
                        i++;
                    }
                    while (i < scanOrder.ScanLogs.Count);
                }
            }
        }
        /// <summary>
        /// Builds a monitor Message for the given job, log and machine, and posts it with
        /// AddNotificationObject.
        /// </summary>
        public void SendToMonitor(String messageID, String jobID, String logName, String machineName, MonitorData.MessageType importanceLevel, params Object[] param)
        {
            MonitorData.Message message;
            String messageText = "";
            message = new MonitorData.Message();
            message.JobId = jobID;
            message.LogName = logName;
            message.Machine = machineName;
            // An id containing "IDS_" is looked up as a resource string of the "monitor" module.
            // If the lookup throws, the text stays empty and a message with empty text is still
            // posted.
            if (messageID.Contains("IDS_"))
            {
                try
                {
                    lock (this)
                    {
                        resStrings.SetModule("monitor");
                        messageText = resStrings.GetString(messageID);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("ERROR setting the branding value from send to monitor {0}", new Object[]
                    {
                        ex.Message
                    });
                }
            }
            else
            {
                // Any other id is used directly as the format string.
                messageText = messageID;
            }
            try
            {
                // A format error, such as "{1}" with only one parameter, is logged as a warning
                // and nothing is posted.
                message.MessageText = String.Format(messageText, param);
                LANDETROLog.LogInfo("notification message {0} - {1}", new Object[]
                    {
                        message.MessageText,
                        messageText }
                    );
            }
            catch (Exception ex)
            {
                LANDETROLog.LogWarning("Failed to compose notification message {0}", new Object[]
                {
                    ex.Message
                });
                return;
            }
            // The timestamp is the time of posting, and the source is always Collector.
            message.TimeStamp = DateTime.Now;
            message.Type = importanceLevel;
            message.Source = MonitorData.MessageSource.Collector;
            monitorop.MonitorDataManager.AddNotificationObject(message);
        }

        /// <summary>
        /// ReadSettings, LoadDescriptions, SaveDescriptions and SaveData each return the same fixed
        /// code and do nothing else.
        /// </summary>
        protected ulong ReadSettings()
        {
            return 0xFFFFFFFF80004001UL;
        }
        protected ulong LoadDescriptions(String sourceName)
        {
            return 0xFFFFFFFF80004001UL;
        }
        protected ulong SaveDescriptions()
        {
            return 0xFFFFFFFF80004001UL;
        }

        protected ulong SaveData()
        {
            return 0xFFFFFFFF80004001UL;
        }


    }

}
