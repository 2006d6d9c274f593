using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using General;
using monitorop;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using SelmInterface;
using SyslogDataProtocols;

namespace SelmProcessor
{
    /// <summary>
    /// Turns the scan schedule of the computer groups and the console's scan requests into orders
    /// for the collector plug-ins. The maintenance timer raises resetEvent every TIMER_INTERVAL ms;
    /// the service's worker thread then calls TimerElapsed, which reads Data\reset.dat (one line
    /// "computer id;1" to reset the computer's scan state and scan it, "computer id;0" to scan it
    /// now; the file is deleted) and scans every group whose ScanInterval (minutes) has passed.
    /// A scan of a computer is a ScanOrder of its Windows event logs (protocol VistaProtocols) and,
    /// when it has text log folders, a W3celffScanStart; disabled computers and groups, and
    /// computers the licence leaves out, get none. The first pass, and every pass after the
    /// settings changed, also asks the audit collectors to read their settings and scan.
    /// </summary>
    public class ScanOrderManager
    {
        public const int TIMER_INTERVAL = 10000;

        /// <summary>
        /// Raised by a worker that hangs; the service then stops.
        /// </summary>
        public AutoResetEvent monitorEvent = new AutoResetEvent(false);
        /// <summary>
        /// Raised by the maintenance timer: the worker thread is to call TimerElapsed.
        /// </summary>
        public AutoResetEvent resetEvent = new AutoResetEvent(false);
        public System.Timers.Timer maintenenceTimer;

        public bool stopProcessingOrders;
        public bool syslogServerStarted;
        public bool snmpServerStarted;
        public string currentLicKey;

        protected SelmProc service;
        protected ServiceProvider serviceProvider;
        protected Dictionary<Guid, ScheduleGroup> scheduleGroups = new Dictionary<Guid, ScheduleGroup>();
        // A date no settings change has, so the first pass loads the schedule.
        protected DateTime lastSettingsChange = new DateTime(1980, 1, 1);

        public ScanOrderManager(SelmProc _service, ServiceProvider _serviceProvider)
        {
            service = _service;
            serviceProvider = _serviceProvider;
            maintenenceTimer = new System.Timers.Timer(TIMER_INTERVAL);
            maintenenceTimer.Elapsed += delegate { resetEvent.Set(); };
            maintenenceTimer.Enabled = true;
        }

        public static string ResetFile
        {
            get { return Config.DataFolder + "\\reset.dat"; }
        }

        /// <summary>
        /// Whether the stored licence key is valid, not expired, and covers the configured
        /// computers. With updatePlugins a key changed since the last check is handed to the
        /// plug-ins (SetLicensingInfo).
        /// </summary>
        public bool CheckLicense(bool updatePlugins)
        {
            Licensing licensing = new Licensing();
            LicenseValidator validator = new LicenseValidator(licensing.LicenseKey);
            if (validator.IsExpired || !validator.IsValid)
            {
                LANDETROLog.LogError("License key {0} is invalid or has expired", licensing.LicenseKey);
                return false;
            }
            if (ComputerTypes.ComputersCount > validator.ServersAllowed + validator.WorkstationsAllowed)
            {
                LANDETROLog.LogError("Licensing limit exceeded");
                return false;
            }
            if (updatePlugins && licensing.LicenseKey != currentLicKey)
            {
                currentLicKey = licensing.LicenseKey;
                LicenseInfo licenseInfo = new LicenseInfo();
                licenseInfo.licenseKey = licensing.LicenseKey;
                licenseInfo.serverNo = validator.ServersAllowed;
                licenseInfo.workstationNo = validator.WorkstationsAllowed;
                serviceProvider.ProcessData("SetLicensingInfo", licenseInfo, false, "Main", false);
            }
            return true;
        }

        /// <summary>
        /// One pass of the schedule: the settings when they changed, the console's requests, then
        /// the groups whose time has come.
        /// </summary>
        public void TimerElapsed(object sender)
        {
            if (stopProcessingOrders)
                return;
            lock (this)
            {
                try
                {
                    bool settingsChanged = ConfigMgr.LastUIActivity != lastSettingsChange;
                    if (settingsChanged)
                    {
                        lastSettingsChange = ConfigMgr.LastUIActivity;
                        ConfigMgr.RefreshObject(ComputersManager.ComputersPath);
                        ConfigMgr.RefreshObject(ComputersManager.GroupsPath);
                        ConfigMgr.RefreshObject("Service State.Computers");
                        LoadSchedule();
                        serviceProvider.ProcessData(VistaProtocols.READ_SETTINGS_AND_SCAN, null, false, "Main", false);
                    }
                    if (!syslogServerStarted)
                    {
                        syslogServerStarted = !ServiceProvider.PROTOCOL_REFUSED.Equals(
                            serviceProvider.ProcessData(typeof(SyslogStartServer).Name, new SyslogStartServer(), false, "Main", false));
                    }

                    ComputersManager computersManager = new ComputersManager();
                    foreach (KeyValuePair<Guid, bool> request in ReadScanRequests())
                    {
                        ComputerInfo computer = computersManager.GetComputerById(request.Key);
                        ScheduleGroup group;
                        if (computer != null && scheduleGroups.TryGetValue(computer.GroupId, out group))
                            AddOrders(group, computer, request.Value);
                    }

                    DateTime now = DateTime.Now;
                    foreach (ScheduleGroup group in scheduleGroups.Values)
                    {
                        if (group.scanInterval > 0 && now >= group.nextScan)
                        {
                            group.nextScan = now.AddMinutes(group.scanInterval);
                            foreach (ComputerInfo computer in computersManager.GetComputers(group.computerGroup.Id))
                                AddOrders(group, computer, false);
                        }
                        SendOrders(group);
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Unexpected error processing the scan orders: {0}, {1}", ex.Message, ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// One schedule per enabled group; a group already scheduled keeps its next scan time.
        /// </summary>
        protected void LoadSchedule()
        {
            Dictionary<Guid, ScheduleGroup> groups = new Dictionary<Guid, ScheduleGroup>();
            foreach (ComputerGroupInfo groupInfo in ComputersManager.GetGroups())
            {
                if (!groupInfo.Enabled)
                    continue;
                ScheduleGroup group;
                if (!scheduleGroups.TryGetValue(groupInfo.Id, out group))
                    group = new ScheduleGroup();
                group.computerGroup = groupInfo;
                group.scanInterval = groupInfo.ScanInterval;
                group.realTimeScanning = groupInfo.WindowsVistaSubscription;
                groups[groupInfo.Id] = group;
            }
            scheduleGroups = groups;
        }

        /// <summary>
        /// The requests of Data\reset.dat (computer id, reset), which is deleted.
        /// </summary>
        protected List<KeyValuePair<Guid, bool>> ReadScanRequests()
        {
            List<KeyValuePair<Guid, bool>> requests = new List<KeyValuePair<Guid, bool>>();
            string[] lines;
            ConfigMgr.CfgMutex.WaitOne();
            try
            {
                if (!File.Exists(ResetFile))
                    return requests;
                lines = File.ReadAllLines(ResetFile);
                File.Delete(ResetFile);
            }
            finally
            {
                ConfigMgr.CfgMutex.Release();
            }
            foreach (string line in lines)
            {
                string[] fields = line.Split(';');
                Guid id;
                if (fields.Length == 2 && Guid.TryParse(fields[0], out id))
                    requests.Add(new KeyValuePair<Guid, bool>(id, fields[1].Trim() == "1"));
                else if (line.Trim().Length > 0)
                    LANDETROLog.LogWarning("Invalid scan request '{0}'", line);
            }
            return requests;
        }

        /// <summary>
        /// Puts the computer's orders into its group's tables; a reset order also clears the
        /// computer's statistics on the monitor.
        /// </summary>
        protected void AddOrders(ScheduleGroup group, ComputerInfo computer, bool reset)
        {
            if (!computer.Enabled || ServiceState.ComputersInfo.GetIsDisabled(computer.Id))
            {
                LANDETROLog.LogInfo("Computer {0} is disabled, not scanned", computer.Name);
                return;
            }
            ComputerGroupInfo groupInfo = group.computerGroup;
            List<Guid> logs = computer.WindowsEventsInheritSettings ? groupInfo.WindowsEventsLogs : computer.WindowsEventsLogs;
            if (logs.Count > 0)
            {
                ScanOrder order = new ScanOrder();
                order.MachineName = computer.Name;
                order.ScanLogs = new ArrayList();
                order.JobIDs = new ArrayList();
                foreach (Guid id in logs)
                {
                    LogTableInfo log = DbStructureInfo.GetLogTableInfoById(id);
                    if (log.LogName == null)
                        continue;
                    order.ScanLogs.Add(log.LogName);
                    order.JobIDs.Add(Guid.NewGuid().ToString());
                }
                EventSourceSettings settings = computer.WindowsEventsInheritSettings ? (EventSourceSettings)groupInfo : computer;
                order.ArchiveAll = settings.WindowsArchiveAllEvents;
                order.DeleteEventAfterCollection = settings.WindowsPurgeEvents;
                order.SaveExtendedTagsIntoGenericFields = settings.WindowsWriteExtTags;
                order.RealtimeScanRequired = group.realTimeScanning;
                order.ResumeFromTheLastCollectedEvent = !reset;
                group.scanOrders[computer.Name] = order;
            }
            if ((computer.W3CInheritSettings ? groupInfo.W3CFolders : computer.W3CFolders).Count > 0)
            {
                W3celffDP.W3celffScanStart w3cOrder = new W3celffDP.W3celffScanStart();
                w3cOrder.ComputerName = computer.Name;
                w3cOrder.JobId = Guid.NewGuid().ToString();
                group.scanW3COrders[computer.Name] = w3cOrder;
            }
            if (reset)
                MonitorDataManager.AddNotificationObject(computer.Name);
            LANDETROLog.LogInfo("Scan of computer {0} ordered{1}", computer.Name, reset ? " after a reset" : "");
        }

        /// <summary>
        /// Hands the group's orders to the collectors: the event log orders in one list, each text
        /// log scan on a thread of its own (the collector scans before it returns).
        /// </summary>
        protected void SendOrders(ScheduleGroup group)
        {
            if (group.scanOrders.Count > 0)
            {
                serviceProvider.ProcessData(typeof(VistaProtocols).Name, new ArrayList(group.scanOrders.Values), false, "Main", false);
                group.scanOrders.Clear();
            }
            foreach (W3celffDP.W3celffScanStart w3cOrder in group.scanW3COrders.Values)
            {
                W3celffDP.W3celffScanStart order = w3cOrder;
                ThreadPool.QueueUserWorkItem(delegate
                {
                    serviceProvider.ProcessData(typeof(W3celffDP.W3celffScanStart).Name, order, false, "Main", false);
                });
            }
            group.scanW3COrders.Clear();
        }
    }
}
