/*
 * Runs the processor as a Windows service and checks the license before any work starts. The
 * constructor starts the remoting server. OnStart checks the key in stages, and any failing stage
 * stops the service early; once all pass, it initializes the service provider and starts the
 * digest thread, the ScanOrderManager, the check thread, the SyncEngine and the active monitoring
 * scheduler. Both threads poll the shared closeDetected flag and touch the manager only after
 * OnStart assigns it. OnStop sets that flag, then shuts down listeners, the provider, remoting,
 * sync, the license handle and databases.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Configuration.Install;
using System.Data;
using System.IO;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using selmcrmi;
using Synchronizer;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using monitorop;
using SyslogDataProtocols;
using SelmInterface;
using General;
using digester;
using NSESMSettings;
using ODBCModuleWrapper;
using DLib.Misc;
using landetro.NSM.CheckScheduler_DashboardCollector;

namespace SelmProcessor
{
    /// <summary>
    /// Windows service host. OnStart refuses to run on an invalid, expired or exceeded license,
    /// then starts the digest and health-check threads, the synchronizer and the active monitoring
    /// scheduler. OnStop tears them down.
    /// </summary>
    public class SelmProc : ServiceBase
    {        
        private System.ComponentModel.Container components;

        /// <summary>
        /// Shared by the remoting server, the digest engine, the manager and the sync engine;
        /// commands go through it by name via ProcessData. It is initialized from the dependency
        /// file in OnStart and uninitialized in OnStop.
        /// </summary>
        private ServiceProvider       serviceProvider;        
        private Branding              branding;
        /// <summary>
        /// Resource lookup used by SendToMonitor, which switches it to the monitor module before
        /// each lookup.
        /// </summary>
        protected ResStrings          resString;
        /// <summary>
        /// Null until OnStart has passed every license check, which is why both worker loops test
        /// it for null; the check thread locks on it while calling CheckLicense.
        /// </summary>
        protected ScanOrderManager    manager;

        /// <summary>
        /// Holds the most recently started thread; OnStart assigns it twice, first for DoWork and
        /// then for CheckForUnusualErrors.
        /// </summary>
        protected Thread       workerThread;
        protected ThreadStart  threadDelegate;
        /// <summary>
        /// Set by OnStop; DoWork and CheckForUnusualErrors test it at the top of each pass and
        /// leave their loops when it is true.
        /// </summary>
        protected bool         closeDetected;

        /// <summary>
        /// Created and started in OnStart only while still null, stopped in OnStop.
        /// </summary>
        protected Synchronizer.SyncEngine syncEngine;


        //Nagware constants
        public const int  ALERT_KEY_EXPIRED                 = 1;
        public const int  ALERT_KEY_TRIAL_EXPIRED           = 2;
        /// <summary>
        /// ALERT_KEY_NOT_EXPIRED and ALERT_KEY_EXPIRED are also stored in
        /// ServiceState.NagwareStateVars.LastLicenseState, which AlertOnLicense reads back to
        /// decide whether to mail again.
        /// </summary>
        public const int  ALERT_KEY_NOT_EXPIRED             = 3;
        public const int  ALERT_KEY_TRIAL_NOT_EXPIRED       = 4;
        public const int  ALERT_INVALID_KEY                 = 5;
        /// <summary>
        /// AlertOnLicense handles ALERT_SUSPECT_KEY, ALERT_INVALID_KEY, ALERT_KEY_EXPIRED and
        /// ALERT_KEY_NOT_EXPIRED; any other level returns without sending.
        /// </summary>
        public const int  ALERT_SUSPECT_KEY                 = 6;

        /// <summary>
        /// Minimum gap between license checks in CheckForUnusualErrors, measured from the last
        /// completed check.
        /// </summary>
        public const int DB_AND_LICENSE_CHECK_TIME_INTERVAL_IN_MINS = 2;

        /// <summary>
        /// Handle returned by the native Initialize; zero makes OnStart stop the service, otherwise
        /// OnStop releases it with Uninitialize.
        /// </summary>
        protected int  hLicense;

        /// <summary>
        /// Licensing object read in OnStart; its key feeds the validator, the licensing info and
        /// the manager.
        /// </summary>
        public Licensing currentLicense;
        
        private String serviceName                          = "EventsManager Processor Service";

        /// <summary>
        /// Takes the evaluation day count and returns a handle, which OnStart treats as failure
        /// when it is 0.
        /// </summary>
        [DllImport("plmodlop.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, 
            EntryPoint = "Initialize")]
        private static extern int Initialize(int p_nDaysTotal);

        [DllImport("plmodlop.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi,
            EntryPoint = "Uninitialize")]
        private static extern void Uninitialize(int p_handle);

        /// <summary>
        /// Milliseconds since system start; OnStart compares it with 60,000 to detect a boot less
        /// than a minute ago.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern Int32 GetTickCount();

        /// <summary>
        /// Read from the performance settings when the service object is built; in this class it is
        /// only written to the log at the end of OnStart.
        /// </summary>
        public long WORKING_SET_LIMIT = NSESMSettings.NSAdvancedSettings.NSPerformance.O_Performance.MaxWorkingSet;
        
        /// <summary>
        /// Starts the remoting server with the shared service provider during construction, ahead
        /// of any license check in OnStart; OnStop is where that server is stopped.
        /// </summary>
        public SelmProc()
        {
            var currProcess = Process.GetCurrentProcess();

            LANDETROLog.LogInfo("Current processor affinity {0:X}, optimizing for all the processors..", currProcess.ProcessorAffinity);
            branding    = new Branding();
            resString   = new ResStrings();
            LANDETROLog.LogInfo(branding.ToString());

            LANDETROLog.LogInfo("Initializing sp..");
            this.ServiceName                        = serviceName;
            serviceProvider                         = new ServiceProvider();
            LANDETROLog.LogInfo("Initializing sp done");
            monitorop.MonitorDataManager.StartRemotingServer(serviceProvider);
        }

        static void Main()
        {
            ServiceBase[] ServicesToRun;
          	// Hands the single service instance to the service control manager; ServiceBase.Run
          	// blocks until the service stops.
          	ServicesToRun = new ServiceBase[] {new SelmProc()};	
     		ServiceBase.Run(ServicesToRun);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Queues a notification for the monitor. A messageID containing IDS_ is looked up as a
        /// resource key in the monitor module, and any other text is used as the format string
        /// itself, with param filling its placeholders. Job, log and machine are fixed to N/A.
        /// </summary>
        public void SendToMonitor(string messageID, monitorop.MonitorData.MessageType importanceLevel, params Object[] param)
        {
            string resStr;
            monitorop.MonitorData.Message message = new monitorop.MonitorData.Message();
            message.JobId = "N/A";
            message.LogName = "N/A";
            message.Machine = "N/A";

            if (messageID.Contains("IDS_"))
            {
                resString.SetModule("monitor");
                resStr = resString.GetString(messageID);
            }
            else
                resStr = messageID;

            // String.Format throws when the text is malformed or asks for more placeholders than
            // param supplies; the warning is logged and the method returns, so nothing is queued.
            try
            {
                message.MessageText = String.Format(resStr, param);
                LANDETROLog.LogInfo("notification message {0} - {1}", message.MessageText, resStr);

            }
            catch (Exception ex)
            {
                LANDETROLog.LogWarning("Failed to compose notification message {0}, {1}",
                    ex.Message, ex.StackTrace == null ? "" : ex.StackTrace);
                return;
            }
            
            // Time stamp, type and source are set only after formatting succeeded.
            message.TimeStamp = DateTime.Now;
            message.Type = importanceLevel;
            message.Source = monitorop.MonitorData.MessageSource.FROMPROCESSOR;

            MonitorDataManager.AddNotificationObject(message);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Contained components are released only on an explicit Dispose, not on the finalizer
            // path.
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }
        #endregion

        /// <summary>
        /// Check for unusual signs - stop service if unusual appears
        /// Check license is still valid every DB_AND_LICENSE_CHECK_TIME_INTERVAL_IN_MINS minutes
        /// </summary>
        public void CheckForUnusualErrors()
        {
            LANDETROLog.LogInfo("Check for unusual situations started");
            // Starting from 1980 makes the first pass that has a manager check the license at once
            // instead of waiting two minutes.
            DateTime lastScanChecked   = new DateTime(1980, 1, 1);

            // Each pass waits up to one second on the hang event and then sleeps two seconds.
            while (closeDetected == false)
            {
                // A worker may have issued a hang evt                
                if ((manager != null) && (manager.monitorEvent != null) && (manager.monitorEvent.WaitOne(1000, true)))
                {
                    // WaitOne returns true only when the event was signaled within the second; the
                    // loop then asks the service to stop and exits without a license check.
                    LANDETROLog.LogError("Hang detected. Service will stop");
                    this.Stop(); break;
                }

                // Check license every DB_AND_LICENSE_CHECK_TIME_INTERVAL_IN_MINS minutes
                if (((DateTime.Now - lastScanChecked).TotalMinutes >=
                        DB_AND_LICENSE_CHECK_TIME_INTERVAL_IN_MINS) && (manager != null))
                {


                    // manCpy keeps the object that was actually locked, so Monitor.Exit releases
                    // that same object even if the manager field changes meanwhile; lockTaken
                    // makes Exit run only when Enter succeeded.
                    bool lockTaken = false;
                    ScanOrderManager manCpy = null;

                    try
                    {
                        Monitor.Enter(manCpy = manager, ref lockTaken);

                        // The check runs under the manager's lock, serialized with any other
                        // holder of it. A false result stops the service, and the finally block
                        // still releases the lock after the break.
                        if (manager.CheckLicense(true) == false)
                        {
                            LANDETROLog.LogInfo("License key invalid or expired. Service will close");
                            this.Stop(); break;
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(manCpy);
                    }

                    // Updated after the check, so the next one comes two minutes from now.
                    lastScanChecked = DateTime.Now;
                }

                Thread.Sleep(2000);
            }

            LANDETROLog.LogInfo("Error Worker thread terminated");
        }

        /// <summary>
        /// Worker thread, handles digest
        /// </summary>
        public void DoWork()
        {
            LANDETROLog.LogInfo("Worker thread started");

            // Created on this thread and used only by this loop.
            DigestEngine digestEngine = new DigestEngine(serviceProvider);
            
            // Counts down by 2 per pass: 10, 8, 6, 4, 2, 0, so CheckDigest runs on every sixth
            // pass. The start and reset values must stay even, or the count skips 0, goes negative
            // and never triggers a digest.
            int digestInterval = 10;

            while (closeDetected == false)
            {
                // This thread starts before OnStart creates the manager, so early passes skip the
                // reset check.
                if (manager != null)
                {
                    // Check if a reset is needed
                    if (manager.resetEvent.WaitOne(1000, true))
                    {
                        // The one second wait on resetEvent also paces the loop; when signaled,
                        // TimerElapsed runs on this thread before the digest countdown moves on.
                        LANDETROLog.LogInfo("Reset event detected");
                        manager.TimerElapsed(this);
                    }


                }

                // check for digest
                if (digestInterval == 0)
                {
                    digestEngine.CheckDigest();
                    digestInterval = 10;
                }
                else
                {
                    digestInterval-=2;
                }

                Thread.Sleep(2000);
            }

            LANDETROLog.LogInfo("Worker thread terminated");
        }
        
        /// <summary>
        /// Start service
        /// </summary>
        /// <param name="args"></param>
        protected override void OnStart(string[] args)
        {            

            // Read first because the validator and every later check use its key.
            Licensing licResult = new Licensing();

            if (licResult != null)
            {
                currentLicense = licResult;                
            }
            
            // Marks an invalid or expired key; the stop is deferred until the alerts below have
            // been sent.
            bool serviceStop        = false;

            LANDETROLog.LogInfo("License validator {0}", licResult.LicenseKey);
            // Built from the key; supplies validity, expiry, evaluation status, evaluation days
            // and the allowed server and workstation counts.
            LicenseValidator licenseValidator = new LicenseValidator(licResult.LicenseKey);
            
            LANDETROLog.LogInfo("License validator 1");
            LicenseInfo licenseInfo = new LicenseInfo();
            LANDETROLog.LogInfo("License for {0} servers and {1} workstations", 
                licenseValidator.ServersAllowed, licenseValidator.WorkstationsAllowed);

            // Give  WI some time, it looks like after system reboot some installer components are not done 
            // the installation 
            if (GetTickCount() < 60 * 1000)
            {
                // Runs when the system has been up less than 60,000 ms; the ten second pause comes
                // before any license alert or stop.
                Thread.Sleep(10000);
                LANDETROLog.LogInfo("System reset. Waited a bit.. {0}", GetTickCount());
                
            }


            // Alerting on expired or invalid key
            if ((licenseValidator.IsExpired == true) || (licenseValidator.IsValid == false))
            {
                serviceStop = true;
                GlobalConfig globalConfig = new GlobalConfig();
                // Initialized here, ahead of AlertOnLicense, because that method sends its email
                // through serviceProvider.ProcessData; the passing path initializes the provider
                // later instead.
                serviceProvider.Initialize(globalConfig.DataFolder + "\\opspdependencies.dep");

                // An invalid key takes precedence. A valid but expired key is mailed with
                // ALERT_KEY_EXPIRED only when it is not an evaluation key; an expired evaluation
                // key stops the service with no email.
                if (licenseValidator.IsValid == false)
                    AlertOnLicense(SelmProc.ALERT_INVALID_KEY, licenseValidator);
                else if (licenseValidator.IsEvaluation == false)
                    AlertOnLicense(SelmProc.ALERT_KEY_EXPIRED, licenseValidator);
                
            }

            // Sent whether or not the service stops, unless the key is also flagged as hacked.
            if (licResult.SuspectKey && !licResult.HackedKey)
            {
                AlertOnLicense(SelmProc.ALERT_SUSPECT_KEY, licenseValidator);
            }

            // Is license expired or invalid?
            if (serviceStop)
            {
                // After the box is shown, the service stops and returns before any thread,
                // listener or provider command is started.
                MessageBox.Show(@"The license key is invalid or has expired. Service will stop. Please contact sales at www.vendor.example for a new license.", 
                    "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification); 
                LANDETROLog.LogError("License key {0} is invalid or has expired. Service will stop", licResult.LicenseKey);

                this.Stop();
                return;
            }

            // Collected so the same key and counts reach the provider through SetLicensingInfo
            // later in OnStart.
            licenseInfo.licenseKey      = licResult.LicenseKey;
            licenseInfo.serverNo        = licenseValidator.ServersAllowed;
            licenseInfo.workstationNo   = licenseValidator.WorkstationsAllowed;

            // Machine count exceeded
            if (ComputerTypes.ComputersCount > licenseInfo.serverNo + licenseInfo.workstationNo)
            {
                // All configured machines are compared with servers plus workstations allowed:
                // with 5 servers and 20 workstations allowed, 27 machines exceed the limit by 2
                // and stop the service.
                SendToMonitor("IDS_LICENSE_EXCEEDED", monitorop.MonitorData.MessageType.ERROR);
                LANDETROLog.LogError("Licensing limit exceeded");
                MessageBox.Show("License key is exceeded by " + (ComputerTypes.ComputersCount - licenseInfo.serverNo -
                    licenseInfo.workstationNo).ToString() + " machines. Service will stop. Remove exceeding machines" +
                        " from configuration or upgrade the license key.", "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error, 
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification); 
                LANDETROLog.LogError("License key is exceeded by {0} machines. Service will stop", 
                    ComputerTypes.ComputersCount - licenseInfo.serverNo - licenseInfo.workstationNo);
                this.Stop();
                return;
            }

            // Enabled servers count exceeded
            if (ComputerTypes.ServersCount - ServiceState.ComputersInfo.DisabledMachinesCount > licenseInfo.serverNo )
            {
                // DisabledMachinesCount is subtracted from the server count before comparing it
                // with the servers allowed: 8 servers, 1 disabled and 5 allowed gives 7 > 5, so
                // the service stops.
                LANDETROLog.LogError("Licensing limit exceeded. Too many servers configured.");
                MessageBox.Show("License key is exceeded by " + (ComputerTypes.ServersCount - licenseInfo.serverNo).ToString() + 
                    " servers. Service will stop. Remove exceeding machines" +
                        " from configuration or upgrade the license key.", "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification); 
                LANDETROLog.LogError("License key is exceeded by {0} servers. Service will stop", 
                    ComputerTypes.ServersCount - licenseInfo.serverNo);
                this.Stop();
                return;
            }


            // Check license
            if (licenseValidator != null)
            {
                // Kept for Uninitialize in OnStop; a return of 0 means the license could not be
                // processed.
                hLicense = Initialize( licenseValidator.EvaluationDays);

                if (hLicense == 0)
                {
                    LANDETROLog.LogError("Unable to process licensing");
                    MessageBox.Show("The license key could not be processed. Service will stop. Please contact support.", 
                        "EventsManager Processor Service", MessageBoxButtons.OK, MessageBoxIcon.Error,
                        MessageBoxDefaultButton.Button1, MessageBoxOptions.ServiceNotification); 
                    LANDETROLog.LogError("License key {0} is invalid or has expired. Service will stop", licResult.LicenseKey);

                    this.Stop();
                    return;
                }
            }
            
            GlobalConfig globalCfg = new GlobalConfig(); 
            // On this path the provider is initialized only after every license check has passed.
            serviceProvider.Initialize(globalCfg.DataFolder + "\\opspdependencies.dep");                                    


            LANDETROLog.LogInfo("Starting poll..");
            // DoWork starts before the manager exists and copes by testing manager for null.
            threadDelegate  = new ThreadStart(DoWork);
            workerThread    = new Thread(threadDelegate);
            workerThread.Start();
            
            // From here on the worker loops see a manager and act on its reset and monitor events.
            manager = new ScanOrderManager(this, serviceProvider);
            manager.currentLicKey = licResult.LicenseKey;
           
            // Passes the licensed key and machine counts to the provider under the
            // SetLicensingInfo command.
            serviceProvider.ProcessData ( "SetLicensingInfo", licenseInfo, false, "Main", false );

            LANDETROLog.LogInfo("Starting functional check thread...");
            // Starts after the manager exists, so its first pass can check the license at once.
            threadDelegate  = new ThreadStart(CheckForUnusualErrors);
            workerThread    = new Thread(threadDelegate);
            workerThread.Start();


            // The null test keeps a second OnStart on the same object from creating another
            // engine.
            if (syncEngine == null)
            {
                syncEngine = new Synchronizer.SyncEngine(serviceProvider);
                syncEngine.StartSyncEngine();
                LANDETROLog.LogInfo("Synchronizer started");                
            }

            ActiveMonitorSheduler.Instance.Start();
            LANDETROLog.LogInfo("Active monitoring scheduler started");

            long sourcesScanned = 0, eventsProcessed = 0, noiseEvents = 0, criticalEvents = 0;
            // Called here for its log line with the totals from the saved statistics.
            GetScanOverview(out sourcesScanned, out eventsProcessed, out noiseEvents, out criticalEvents);

            LANDETROLog.LogInfo("Service initialization done, working set threshold {0}", WORKING_SET_LIMIT);
            
        }


        /// <summary>
        /// Stops in this order: stop flag, manager timer and listeners, schedulers, the SQL audit
        /// scan, the provider, remoting, sync, the native license handle, then databases.
        /// </summary>
        protected override void OnStop()
        {
            LANDETROLog.LogInfo("CLOSE DETECTED");
            
            // Both worker loops see this at their next pass and leave; OnStop does not join them.
            closeDetected = true;
            
            if (manager != null)
            {
                LANDETROLog.LogInfo("Closing timers..");
                // Disabling and closing the maintenance timer keeps it from firing during
                // teardown.
                manager.stopProcessingOrders = true;
                manager.maintenenceTimer.Enabled = false;
                manager.maintenenceTimer.Close();

                // Syslog and SNMP listeners are told to stop only if the manager recorded them as
                // started.
                if (manager.syslogServerStarted)
                {
                    LANDETROLog.LogInfo("Closing syslog server...");
                    serviceProvider.ProcessData(typeof(SyslogStopServer).Name, "x", false, "Main-Close", false);
                }

                if (manager.snmpServerStarted)
                {
                    LANDETROLog.LogInfo("Closing snmmp server...");
                    serviceProvider.ProcessData("SNMPTrapsStopListening", null, false, "Main-Close", false);
                }

                // Both schedulers are stopped only when a manager exists, which in OnStart happens
                // only after the license checks pass.
                ActiveMonitorSheduler.Instance.Stop();
                DashboardCollectorNew.Instance.Stop();
            }

            LANDETROLog.LogInfo("Closing sql audit server...");
            // Sent even when no manager exists, since it sits outside that test.
            serviceProvider.ProcessData("StopScan", null, false, "Main-Close", false);
            

            LANDETROLog.LogInfo("Uninitializing sp..");
            if (serviceProvider != null)
                serviceProvider.UnInitialize(null);

            Thread.Sleep(2000);

            // Reset last service activity time so other services
            // will be able to know if process was shut down
            ConfigMgr.LastServiceActivity = DateTime.Now;

            // Stops the server started in the constructor.
            MonitorDataManager.StopRemotingServer();

            if (syncEngine != null)
            {
                syncEngine.StopSyncEngine();
                LANDETROLog.LogInfo("Synchronizer stopped");
            }

            
            Uninitialize(hLicense);

            SQLServerCli.StopDataPreserveThread();
            // Databases are closed last, after the provider, sync engine and license handle have
            // been released.
            DBaseMgr.CloseAllDbs();

            LANDETROLog.LogInfo("Close done");
        }

        /// <summary>
        /// Builds an email for the administrator and sends it through the provider as TextSendAlert
        /// XML. Subject and body depend on level; an empty body means nothing is sent. The expired
        /// and not-expired levels use ServiceState.NagwareStateVars to send at most once per
        /// calendar day. Any exception, such as a missing template file or administrator user, is
        /// logged and ends the method.
        /// </summary>
        public void AlertOnLicense(int level, LicenseValidator licenseValidator)
        {
            string subject = "";
            string body    = "";
            long sourcesScanned = 0, eventsProcessed = 0, noiseEvents = 0, criticalEvents = 0;

            try
            {
                ResStrings resStr = new ResStrings();
                Licensing licensing = new Licensing();
                resStr.SetModule("alerter");

                TimeSpan timeSpan;
                String subjectText;
                string bodyText;

                switch (level)
                {
                    case ALERT_SUSPECT_KEY:
                        subject = "LANDETRO EventsManager - invalid license detected";
                        // HTML template from the general folder; its {0} is filled with 30 minus
                        // the whole days since the last valid date, so a key last valid 12 days
                        // ago gives 18. This level does not consult the stored email dates.
                        body    = File.ReadAllText(Config.GeneralFolder + @"\LicenceSuspectMail.html");

                        // EM key last valid date
                        body    = String.Format(body, "" + (30 - (DateTime.UtcNow - licensing.LastValidDate).Days));                                                    
                        break;

                    case ALERT_INVALID_KEY:                                                    
                        subject = resStr.GetString("IDS_NAGWARE_INVALID_LIC_EMAIL_SUBJECT");
                        body    = resStr.GetString("IDS_NAGWARE_INVALID_LIC_EMAIL_BODY");
                        break;

                    case ALERT_KEY_EXPIRED:                                                
                        // Hours past the evaluation period: with EvaluationDays 30 and DaysPassed
                        // 40 this is 240 hours, so now minus it is the expiry date ten days back,
                        // used in subject and body.
                        timeSpan = new TimeSpan((licenseValidator.DaysPassed - 
                            licenseValidator.EvaluationDays) * 24, 0, 0);

                        // Requires the last email date to be before today; otherwise the method
                        // logs and returns without sending.
                        if (ServiceState.NagwareStateVars.LastNagwareEmailDate.Date < 
                            DateTime.Now.Date)
                        {
                            // Measured from midnight of the last email date, so Days counts
                            // calendar days: mailed Monday 09:00 and checked the next Monday 08:00
                            // gives 7 days 8 hours, Days 7, and 7 % 7 is 0.
                            TimeSpan dateDiff = DateTime.Now - ServiceState.NagwareStateVars.LastNagwareEmailDate.Date;
                            LANDETROLog.LogInfo("Key Expired mail sent on {0} at {1}, days {2}, {3}",
                                ServiceState.NagwareStateVars.LastNagwareEmailDate.ToLongDateString(),
                                ServiceState.NagwareStateVars.LastNagwareEmailDate.ToShortTimeString(),
                                dateDiff.Days.ToString(),
                                dateDiff.Days % 7);

                            // Mails on the first expired check after a not-expired state, then
                            // only on days when the gap is a multiple of 7 while the state stays
                            // expired; any other stored state leaves body empty, so nothing is
                            // sent.
                            if (ServiceState.NagwareStateVars.LastLicenseState == SelmProc.ALERT_KEY_NOT_EXPIRED || (
                                ServiceState.NagwareStateVars.LastLicenseState == SelmProc.ALERT_KEY_EXPIRED && dateDiff.Days % 7 == 0))
                            {
                                subjectText = resStr.GetString("IDS_NAGWARE_AFTER_EMAIL_SUBJECT");
                                bodyText    = resStr.GetString("IDS_NAGWARE_AFTER_EMAIL_BODY");

                                subject = String.Format(subjectText, (DateTime.Now - timeSpan).ToLongDateString());

                                GetScanOverview(out sourcesScanned, out eventsProcessed, out noiseEvents, out criticalEvents);

                                body = String.Format(bodyText, (DateTime.Now.Date - timeSpan).ToLongDateString(),
                                    sourcesScanned, eventsProcessed, criticalEvents, noiseEvents);

                                // Saving today's date and the expired state makes the daily limit
                                // and the seven-day cycle start from this email.
                                ServiceState.NagwareStateVars.LastNagwareEmailDate = DateTime.Now;

                                ServiceState.NagwareStateVars.LastLicenseState = SelmProc.ALERT_KEY_EXPIRED; //needed to send another email in 7 days
                            }
                    
                        }
                        else
                        {
                            LANDETROLog.LogInfo("Key Expired email already sent on {0} at {1}",
                                ServiceState.NagwareStateVars.LastNagwareEmailDate.ToLongDateString(),
                                ServiceState.NagwareStateVars.LastNagwareEmailDate.ToShortTimeString());

                            return;
                        }
                        break;

                    case ALERT_KEY_NOT_EXPIRED:
                        // Warns only in the last five days: EvaluationDays 30 and DaysPassed 27
                        // leaves 3, which qualifies; with 10 days left body stays empty and
                        // nothing is sent.
                        if (licenseValidator.EvaluationDays - licenseValidator.DaysPassed <= 5)
                        {  
                            if (ServiceState.NagwareStateVars.LastNagwareEmailDate.Date
                            <
                            DateTime.Now.Date)
                            {
                                subjectText = resStr.GetString("IDS_NAGWARE_BEFORE_EMAIL_SUBJECT");
                                bodyText = resStr.GetString("IDS_NAGWARE_BEFORE_EMAIL_BODY");

                                // The remaining day count goes into the subject and again, with
                                // the scan totals, into the body.
                                subject = String.Format(subjectText, licenseValidator.EvaluationDays - 
                                    licenseValidator.DaysPassed);

                                GetScanOverview(out sourcesScanned, out eventsProcessed, out noiseEvents, out criticalEvents);

                                body = String.Format(bodyText, licenseValidator.EvaluationDays - 
                                    licenseValidator.DaysPassed,
                                    sourcesScanned, eventsProcessed, criticalEvents, noiseEvents);

                                ServiceState.NagwareStateVars.LastNagwareEmailDate = DateTime.Now;

                                // Recording this state lets the first expired check afterwards
                                // send its email without waiting for a seven-day gap.
                                ServiceState.NagwareStateVars.LastLicenseState = SelmProc.ALERT_KEY_NOT_EXPIRED;
                            }
                            else
                            {
                                LANDETROLog.LogInfo("Key Not Expired email already sent on {0} at {1}",
                                ServiceState.NagwareStateVars.LastNagwareEmailDate.ToLongDateString(),
                                ServiceState.NagwareStateVars.LastNagwareEmailDate.ToShortTimeString());
                                return;

                            }
                        }
                        
                        break;

                    default:
                        // Unknown levels, including the two trial constants, return without
                        // sending.
                        return;
                }
                
                // An empty body signals that no email is due for this level.
                if (body.Length > 0)
                {
                    StringBuilder alertText = new StringBuilder();
                    alertText.Append("<alert type=\"email\">\n");

                    UsersSettings.UsersManager usersManager = new UsersSettings.UsersManager();
                    UsersSettings.User admin;
                    // The administrator is looked up by the name in the users and groups settings;
                    // only that user's id goes in users, and groups stays empty.
                    admin = usersManager.GetUserByName(NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator);
                    alertText.Append("<users>" + admin.Id.ToString() + "</users>\n");
                    alertText.Append("<groups></groups>\n");

                    // CDATA carries the HTML in subject and body as text inside the alert XML.
                    alertText.Append("<message_subject><![CDATA[" + subject + "]]></message_subject>\n");
                    alertText.Append("<body><![CDATA[" + body + "]]></body>\n");
                    alertText.Append("<send_html_email>true</send_html_email>\n");

                    alertText.Append("</alert>");

                    if (alertText.Length > 0)
                    {
                        serviceProvider.ProcessData("TextSendAlert", alertText.ToString(),
                            false, "Main", false);
                    }
                }
                
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception on AoL {0}, {1}", ex.Message, ex.StackTrace == null ? "" : ex.StackTrace);
            }
        }



        /// <summary>
        /// Reads the saved per-source statistics and sums them, counting each entry as one scanned
        /// source. Outputs start at 0; if reading or summing throws, they keep whatever was added
        /// before the failure and the error is logged.
        /// </summary>
        public void GetScanOverview(out long sourcesScanned, out long eventsProcessed,
            out long noiseEvents, out long criticalEvents)
        {
            sourcesScanned = 0; eventsProcessed = 0; noiseEvents = 0; criticalEvents = 0;

            try
            {
                XMLStatisticsWriter xmlWriter = new XMLStatisticsWriter(false);

                List<MonitorData.MachineStats> stats = xmlWriter.DeseralizeLogStats();
                // Two entries with 100 and 50 scanned messages give sourcesScanned 2 and
                // eventsProcessed 150.
                for (int i = 0; i < stats.Count; i++)
                {
                    sourcesScanned++;
                    eventsProcessed += stats[i].ScannedMessages;
                    noiseEvents     += stats[i].NoiseMessages;
                    criticalEvents  += stats[i].CriticalSecMessages;
                }

                LANDETROLog.LogInfo("Scan overview: sources scanned:{0}, events processed:{1}, noise events: {2}, critical events: {3}",
                    sourcesScanned, eventsProcessed, noiseEvents, criticalEvents);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error getting scan overview: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Runs a scalar query on the given connection and returns its value; a null connection or
        /// an exception gives -1.
        /// </summary>
        public long GetEventsCount(DBAccessWr connection, string query)
        {
            long result = -1;

            try
            {
                if (connection == null)
                {
                    LANDETROLog.LogError("NULL DB connection");
                    return -1;
                }
                
                result = connection.ExecuteScalarQuery(query);
                LANDETROLog.LogInfo("result: {0}", result);

                return result;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unexpected error getting events count {0}, {1}, {2}", query, ex.Message,
                    ex.StackTrace == null ? "" : ex.StackTrace);
                return -1;
            }
        }
    }
}
