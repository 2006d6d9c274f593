/*
 * Runs a Windows service whose worker thread repeats one pass every five seconds. Each pass
 * launches scheduled reports that are due and starts the external updater once the daily or weekly
 * interval has elapsed. It restarts the monitored ESM service when that service's process reaches
 * a private-memory threshold or, every so many passes, when the process is missing, and it calls
 * CallLandetroKey once a day. OnStart starts the thread; OnStop clears executeManager and joins
 * the thread, so stopping waits for the current pass. One start-retry budget is shared by both
 * restart paths, and report headers are cached between passes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Configuration.Install;
using UpdaterLib;
using  selmcrmi;

namespace ESMMgr
{
    public class ESMMgrService : ServiceBase
    {
        /// <summary>
        /// Counted in loop passes, not seconds: with the 5-second sleep, 120 passes give about 600
        /// s of sleep between liveness checks, plus the time each pass spends working.
        /// </summary>
        private const int ESM_PROC_ALIVE_INTERVAL = 2 * 60;
        private const long ESM_PROC_MEMORY_THRESHOLD = 1073741824L; // 1GB
        /// <summary>
        /// Passes per day: 86400 / 5 = 17280; C# resolves the later SLEEP_TIME constant at compile
        /// time, so declaration order does not matter.
        /// </summary>
        private const long CALL_LANDETRO_KEY_INTERVAL = 60 * 60 * 24 / SLEEP_TIME; /// each day / 5 seconds sleep interval in esmmgr
        
        private const int SLEEP_TIME = 5;

        private MgrConfig esmMgrConfig;
        private ESMAutoUpdateConfiguration updateConfiguration;
        private UpdaterState updateState;
        private Operations commonOp;
        /// <summary>
        /// Supplies the ESM process and service names, this service's name, and the paths of the
        /// updater state file and the update configuration file.
        /// </summary>
        private Configuration config;
        ThreadStart threadDelegate;
        Thread mgrThread;
        bool executeManager;
        private TimeSpan duration;
        private string updater;
        private Process[] esmProc;
        private long esmProcMemorySize;
        /// <summary>
        /// Start-retry budget shared by CheckIfServiceIsRunning and CheckESMProcMemorySize; each
        /// retry spends one, and a successful start puts it back to 3.
        /// </summary>
        private int startEsmProcRetries;

        /// <summary>
        /// Report headers cached between passes; null until the first successful load, which makes
        /// RunReports load them.
        /// </summary>
        List<selmcrmi.Reporting.ReportHeader> m_reportHeaders;
        Dictionary<Guid?,selmcrmi.Reporting.ReportHeader> m_headersMap;
        bool m_reportsRunning;

        private System.ComponentModel.IContainer components;

        public ESMMgrService()
        {
            esmMgrConfig = new MgrConfig();
            updateConfiguration = new ESMAutoUpdateConfiguration();
            // Saved when there is no state file yet: the updater's own defaults (three install
            // retries), as the updater and the database server save them.
            updateState = new Operations().InitializeUpdaterStateClass();
            commonOp = new Operations();
            config = new Configuration();
            // The name the installer registers and the updater stops the service by.
            ServiceName = config.EsmUpdateServiceName;
            // true for start
            executeManager = true;
            updater = System.IO.Path.Combine(Config.HomeFolder, "updater.exe");
            esmProcMemorySize = 0;
            startEsmProcRetries = 3;
        }

        protected override void OnStart(string[] args)
        {
            // Manager runs on its own thread, so OnStart returns at once while the loop keeps
            // running.
            threadDelegate = new ThreadStart(this.Manager);
            mgrThread = new Thread(threadDelegate);
            mgrThread.Start();
        }

        // turn off flag for manager to stop
        protected override void OnStop()
        {
            executeManager = false;
            // Join returns only after Manager sees the cleared flag, which can take the rest of
            // the 5-second sleep plus any report run, update wait or 60-second start delay in
            // progress.
            mgrThread.Join();
        }

        /// <summary>
        /// This thread checks for LANDETRO ESM uppdates on a continualy basis.
        /// </summary>
        public void Manager()
        {
            int sec = 0;
            // Starting at the full interval makes the first pass cross it: 17280 + 1 = 17281 ≥
            // 17280, so CallLandetroKey runs on the first pass and then every 17280 passes.
            long longSec = CALL_LANDETRO_KEY_INTERVAL;
            
            LANDETROLog.LogInfo("ESM Mgr Thread started");

            while (executeManager)
            {
                sec++;
                longSec++;

                LANDETROLog.LogInfo("Running scheduled reports ...");
                if (!m_reportsRunning)
                    RunReports();

                LANDETROLog.LogInfo("Checking for updates ...");
                CheckForUpdates();

                LANDETROLog.LogInfo("Check esmproc memory size ...");
                this.CheckESMProcMemorySize(config.EsmProcessName);

                LANDETROLog.LogInfo("Time passed since last esmproc is alive check in seconds is: {0}", (sec * SLEEP_TIME).ToString());
                if (sec >= ESM_PROC_ALIVE_INTERVAL)
                {
                    CheckIfServiceIsRunning();
                    sec = 0;
                }

                LANDETROLog.LogInfo("Time passed since last LANDETRO KEY call in seconds is: {0}", (longSec * SLEEP_TIME).ToString());
                if (longSec >= CALL_LANDETRO_KEY_INTERVAL)
                {
                    LANDETROLog.LogInfo("Call LANDETROKey");
                    Nagware.AdvancedCallHome.CallLandetroKey();
                    longSec = 0;
                }

                Thread.Sleep(SLEEP_TIME * 1000);
            }
        }

        /// <summary>
        /// Picks every non-container report whose next generation time lies within five minutes
        /// either side of now, saves the headers with those times, then runs esmreport.exe for each
        /// picked report, one at a time and waiting for each to exit. The running flag is cleared
        /// in finally.
        /// </summary>
        private void RunReports()
        {
            try
            {
                LANDETROLog.LogInfo("Checking if reports are scheduled.");
                m_reportsRunning = true;
                // Reload when the helper reports a change or nothing is cached yet, so unchanged
                // headers are read once and reused across passes.
                if (selmcrmi.Reporting.ReportHelper.IsModified() || m_reportHeaders == null)
                {
                    LANDETROLog.LogInfo("First run or report headers are not loaded, loading.");

                    m_reportHeaders = selmcrmi.Reporting.ReportHelper.ReadData();
                    m_headersMap = new Dictionary<Guid?, selmcrmi.Reporting.ReportHeader>();
                    // Leaving m_reportHeaders null makes the next pass try the load again.
                    if (m_reportHeaders == null)
                    {
                        LANDETROLog.LogError("No report headers loaded, this should not happen!!!");
                        return;
                    }

                    foreach (selmcrmi.Reporting.ReportHeader reportHeader in m_reportHeaders)
                    {
                        // Indexer assignment, so with a duplicate ID the later header replaces the
                        // earlier one in the map.
                        m_headersMap[reportHeader.ID] = reportHeader;
                    }

                    //set up parents
                    foreach (selmcrmi.Reporting.ReportHeader header in m_reportHeaders)
                    {
                        if (header.ParentItemID.HasValue)
                        {
                            // A ParentItemID with no matching header makes the indexer throw,
                            // which the outer catch logs, ending this run.
                            header.ParentItem = m_headersMap[header.ParentItemID];
                        }
                    }
                }

                int max = 0;
                List<string> reportArguments = new List<string>();
                foreach (selmcrmi.Reporting.ReportHeader reportHeader in m_reportHeaders)
                {
                    LANDETROLog.LogInfo("Processing {0}", reportHeader.Name);
                    if (reportHeader.ItemType == selmcrmi.FilteringConfig.ReportHeaderItemType.ItemTypeContainer)
                    {
                        LANDETROLog.LogInfo("Skipping container");
                        continue;
                    }
                    LANDETROLog.LogInfo("Checking if schedule is enabled.");
                    if (reportHeader.RealScheduleInfo != null)
                    {
                        DateTime gentime = reportHeader.RealScheduleInfo.GetNextGenerationDate();
                        TimeSpan diff = gentime - DateTime.Now;
                        LANDETROLog.LogInfo("Next gen date is {0}", gentime);
                        
                        // Window of 300 s either side: a generation time 90 s ahead (diff 90) or
                        // 120 s past (diff -120) is picked; one 400 s ahead is not.
                        if (Math.Abs(diff.TotalSeconds) < 5*60)
                        {
                            // Only future times raise max: with diffs 90 and -120, max ends at 90.
                            if (diff.TotalSeconds > max)
                                max = (int)diff.TotalSeconds;
                            reportHeader.RealScheduleInfo.GenerationTime = gentime;
                            reportArguments.Add(string.Format("/type:events /repid:{0} /format:PDF /scheduled", reportHeader.ID));
                        }
                    }
                }
                if (reportArguments.Count > 0)
                {
                    LANDETROLog.LogInfo("Saving headers");
                    selmcrmi.Reporting.ReportHelper.SaveData(m_reportHeaders);
                    LANDETROLog.LogInfo("Running reports");
                    try
                    {
                        foreach (string arguments in reportArguments)
                        {
                            //waiting for other reports to be executed.
                            while (Process.GetProcessesByName("esmreport").Length > 0)
                            {
                                LANDETROLog.LogWarning("Another report is running, waiting for it to finish!");
                                Thread.Sleep(100);
                            }
                            Process p = Process.Start(System.IO.Path.Combine(Config.HomeFolder,"esmreport.exe"), arguments);
                            LANDETROLog.LogInfo("Report started: {0}", arguments);
                            p.WaitForExit();
                            LANDETROLog.LogInfo("Report finished!");
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception here stops the remaining reports in the list, but the pause
                        // below still happens.
                        LANDETROLog.LogException(ex);
                    }
                    // Pauses max + 1 seconds so the clock passes the latest picked generation
                    // time; with max 90 the thread sleeps 91 s before the pass continues to the
                    // update check.
                    max++;
                    System.Threading.Thread.Sleep(max * 1000);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
            finally
            {
                m_reportsRunning = false;
            }
        }

        /// <summary>
        /// If no process with the configured name is found, waits 60 s on the manager thread, then
        /// starts the configured service, treating a StartService result of -1 as failure and
        /// retrying while the shared budget lasts.
        /// </summary>
        private void CheckIfServiceIsRunning()
        {
            string processName = config.EsmProcessName;
            string serviceName = config.EsmServiceName;

            LANDETROLog.LogInfo("Check if ESM service is running!");
            if (!commonOp.CheckProcessIsOpened(processName))
            {
                LANDETROLog.LogWarning("LANDETRO esmproc service was closed!");
                LANDETROLog.LogInfo("Start LANDETRO ESM service!");
                
                System.Threading.Thread.Sleep(60 * 1000);

                int startResult = commonOp.StartService(serviceName);
                // Trace with a full budget: the first call returns -1; the test 3 > 0 spends one
                // and retries; if that returns 0, the test 2 > 0 spends another, sees success and
                // resets to 3.
                while (startEsmProcRetries-- > 0)
                {
                    if (startResult != -1)
                    {
                        startEsmProcRetries = 3;
                        break;
                    }
                    startResult = commonOp.StartService(serviceName);
                }
            }
            else
            {
                LANDETROLog.LogInfo("LANDETRO ESM service is running!");
            }
        }

        /// <summary>
        /// Reloads the updater state and update configuration on every pass, then launches the
        /// updater when the configured interval has elapsed since LastUpdate.
        /// </summary>
        private void CheckForUpdates()
        {
            updateState = commonOp.LoadUpdaterStateConfiguration(config.UpdaterStateFilePath, updateState);
            updateConfiguration = commonOp.LoadAutoUpdateConfiguration(config.UpdateConfigFilePath);

            // Captured before the updater starts, so any new LastUpdate it writes ends the wait
            // loop.
            DateTime tempDate = updateState.LastUpdate;

            LANDETROLog.LogInfo("Last update date is: {0}", updateState.LastUpdate.ToString());

            // checks againts update schedule if to run updater
            duration = DateTime.UtcNow - updateState.LastUpdate;
            LANDETROLog.LogInfo("The time passed since the las update is: {0}", duration.ToString());

            // Days counts whole days: 1 day 3 h since LastUpdate gives 1 and launches the daily
            // update; 23 h gives 0 and does not.
            if (updateConfiguration.Interval == ESMAutoUpdateConfiguration.UpdateInterval.Daily && duration.Days >= 1)
            {
                Process updaterProcess = StartUpdater();

                // Blocks until the updater writes a different LastUpdate or exits, or the service
                // stops, rereading both files every 2 s; no other check runs meanwhile.
                while (tempDate == updateState.LastUpdate && executeManager && updaterProcess != null && !updaterProcess.HasExited)
                {
                    LANDETROLog.LogInfo("Comparison date == LastUpdate = > {0} = {1}", tempDate, updateState.LastUpdate);
                    updateState = commonOp.LoadUpdaterStateConfiguration(config.UpdaterStateFilePath, updateState);
                    updateConfiguration = commonOp.LoadAutoUpdateConfiguration(config.UpdateConfigFilePath);
                    System.Threading.Thread.Sleep(2000);
                }
            }

            // Checked even after the daily branch, using the configuration reloaded inside its
            // wait but the duration computed before it; a weekly interval needs Days of at least
            // 7.
            if (updateConfiguration.Interval == ESMAutoUpdateConfiguration.UpdateInterval.Weekly && duration.Days >= 7)
            {
                Process updaterProcess = StartUpdater();

                while (tempDate == updateState.LastUpdate && executeManager && updaterProcess != null && !updaterProcess.HasExited)
                {
                    updateState = commonOp.LoadUpdaterStateConfiguration(config.UpdaterStateFilePath, updateState);
                    updateConfiguration = commonOp.LoadAutoUpdateConfiguration(config.UpdateConfigFilePath);
                    System.Threading.Thread.Sleep(2000);
                }
            }
        }

        /// <summary>
        /// Launches updater.exe without a window and returns its Process, or logs and returns null
        /// when the start throws; callers skip waiting on null.
        /// </summary>
        public Process StartUpdater()
        {
            try
            {
                ProcessStartInfo updaterStartInfo = new ProcessStartInfo();
                updaterStartInfo.FileName = updater;
                updaterStartInfo.CreateNoWindow = true;

                LANDETROLog.LogInfo("Starting {0} ", updaterStartInfo.FileName);
                // Not awaited; CheckForUpdates detects completion through the state file or the
                // process's exit.
                return Process.Start(updaterStartInfo);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogInfo("Exception invoking updater.exe {0}, {1}", ex.Message, ex.StackTrace);
            }
            return null;
        }

        /// <summary>
        /// Measures only the first process found with the given name; at or above 1 GB it stops the
        /// ESM service. A successful stop is followed by killing any leftover process and a start;
        /// a failed stop is followed by killing the found process directly and a start, both using
        /// the same retry rule.
        /// </summary>
        public void CheckESMProcMemorySize(string processName)
        {
            try
            {
                LANDETROLog.LogInfo("Check memory size for process: {0}", processName);
                esmProc = Process.GetProcessesByName(processName);
                if (esmProc.Length > 0)
                {
                    esmProcMemorySize = esmProc[0].PrivateMemorySize64;
                    LANDETROLog.LogInfo("{0} process memory size is: {1}", processName, esmProcMemorySize.ToString());
                    if (esmProcMemorySize >= ESM_PROC_MEMORY_THRESHOLD)
                    {
                        LANDETROLog.LogWarning("{0} has reached the {1} memory threshold. Process needs to be reset!", processName, ESM_PROC_MEMORY_THRESHOLD);
                        LANDETROLog.LogInfo("Stop {0} service", config.EsmServiceName);

                        if (commonOp.StopService(config.EsmServiceName))
                        {
                            // If the process is still present after the stop reports success, it
                            // is killed before the service is started again.
                            if (commonOp.CheckProcessIsOpened(config.EsmProcessName))
                            {
                                commonOp.KillProcess(config.EsmProcessName);
                            }
                            // Stop service has completed - start service
                            LANDETROLog.LogInfo("Start {0} service", config.EsmServiceName);

                            int startResult = commonOp.StartService(config.EsmServiceName);
                            while (startEsmProcRetries-- > 0)
                            {
                                if (startResult != -1)
                                {
                                    startEsmProcRetries = 3;
                                    break;
                                }
                                startResult = commonOp.StartService(config.EsmServiceName);
                            }
                        }
                        else
                        {
                            try
                            {
                                LANDETROLog.LogInfo("Kill {0} process", esmProc[0].ToString());
                                // An exception from Kill or from the start is caught below, and
                                // the restart is abandoned for this pass.
                                esmProc[0].Kill();
                                
                                int startResult = commonOp.StartService(config.EsmServiceName);
                                while (startEsmProcRetries-- > 0)
                                {
                                    if (startResult != -1)
                                    {
                                        startEsmProcRetries = 3;
                                        break;
                                    }
                                    startResult = commonOp.StartService(config.EsmServiceName);
                                }
                            }
                            catch (Exception ex)
                            {
                                LANDETROLog.LogError("Exception killing ESM service {0}, {1}", ex.Message, ex.StackTrace);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Checking esmproc memory size failed: {0} {1}",ex.Message, ex.StackTrace);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.ServiceName = "Service1";
        }
    }
}
