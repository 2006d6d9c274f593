/*
 * Runs the Oracle audit collector as a plug-in. Initialize starts a background loop that reloads
 * Oracle group and server settings whenever their modification time changes, and merges them into
 * a table of scheduled orders keyed by server name. Every two seconds the loop starts a scanning
 * thread for each order whose interval has passed, and drops orders that are no longer in the
 * settings. A second table of servers under scan caps concurrent scans at THREADS_NO. Each
 * scanning thread registers its server, runs an OracleAuditEngine, then unregisters it, and
 * ProcessData lets the host force a reload or stop the loop.
 */
using NSESMSettings.NSAdvancedSettings.NSImportExport;
using selmcrmi;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;

namespace OracleCollector
{
    public class OracleCollector : IPluginInterface
    {
        /// <summary>
        /// Server name to the OracleAuditEngine scanning it; the value is null while the scan
        /// thread is still starting, and the count is what limits concurrent scans.
        /// </summary>
        protected Hashtable serversUnderScan = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Server name to ScheduledOrder, shared by the settings refresh and the main loop; both
        /// lock it around enumeration and changes.
        /// </summary>
        protected Hashtable scheduledOrders = Hashtable.Synchronized(new Hashtable());
        private const string implementorName = "OracleCollector";
        private const int THREADS_NO = 10;
        public string oracleLogName = "Oracle Server";
        private ConfigurationObject configurator;
        public ResStrings resStrings;
        public DateTime lastConfigChange = DateTime.Now;
        public bool stopListening;
        public GlobalConfig configuration;
        public IPluginInterface sp;
        protected bool isStopped;
        public string ImplementorName
        {
            get
            {
                return implementorName;
            }
        }
        /// <summary>
        /// Returns 0 once the main thread is started and 1 on any exception, including an
        /// InvalidCastException when initializeObject is not a ConfigurationObject.
        /// </summary>
        public ulong Initialize(object initializeObject)
        {
            try
            {
                configurator = (ConfigurationObject)initializeObject;

                // These two protocol names are the ones ProcessData answers.
                configurator.DataProtocols.Add("ReadSettingsAndScan");
                configurator.DataProtocols.Add("StopScan");
                // A year-1 date makes the main loop's first comparison reload the settings, unless
                // the settings manager reports that same time.
                lastConfigChange = new DateTime(1,1,1);
                sp = configurator.ServiceProvider;

                Thread mainThread = new Thread(new ThreadStart(MainThreadProc));
                // A background thread, as the other collectors' workers: no host that loads the
                // plug-ins stays alive for it (StopScan ends it).
                mainThread.IsBackground = true;
                mainThread.Start();
                return 0;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unepxected error initializing Oracle collector: {0}, {1}",
                    ex.Message,
                    ex.InnerException != null ? ex.InnerException.Message : "");
            }
            return 1;
        }

        /// <summary>
        /// Builds a fresh order for every enabled server in every enabled Oracle group, then merges
        /// those orders into scheduledOrders so that existing entries keep their run history.
        /// </summary>
        protected void CheckSettingsFromCRMI()
        {
            // The time is recorded before loading, so a load that throws is not retried by the
            // main loop until the modification time changes again.
            lastConfigChange = SQLServerAudit.SQLServerAuditSettingsMgr.GetLastModTime();
            try
            {
                SQLServerAudit.SQLServerAuditSettingsMgr config = new SQLServerAudit.SQLServerAuditSettingsMgr();
                SQLServerAudit.SQLServerAuditSettings settings = SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();
                Hashtable orders = new Hashtable();
                orders = Hashtable.Synchronized(new Hashtable());
                foreach (SQLServerAudit.SQLGroupInfo group in settings.Groups)
                {
                    if (group.SqlServerType != SQLType.Oracle)
                        continue;
                    if (!group.Enabled)
                        continue;
                    foreach (SQLServerAudit.SQLServerInfo server in group.Servers)
                    {
                        if (group.Enabled)
                        {
                            if (server.Enabled == false)
                                continue;

                            OracleOrder order = new OracleOrder();
                            order.esmInstanceID = O_ImportExport.EsmInstanceId;
                            // The interval of 5 passed here is overwritten by the group's scan
                            // interval further down.
                            ScheduledOrder sOrder = new ScheduledOrder(order, 5, new NormalOpTimeEncoder(group.NormalOperationTime));

                            order.oracleServer = server.Name;
                            // With inherited credentials the group's user, password and
                            // authentication flag are used instead of the server's; archiveOnly
                            // follows the same rule through InheritProcessing.
                            if (server.InheritCredentials == false)
                            {
                                order.password = server.Password;
                                order.userName = server.UserName;
                                order.useSQLAuthentication = server.SQLServerAuth;
                            }
                            else
                            {
                                order.password = group.Password;
                                order.userName = group.UserName;
                                order.useSQLAuthentication = group.SQLServerAuth;
                            }

                            order.useSID = server.IsSID;
                            order.port = server.Port;
                            order.sidOrServiceName = server.OracleSIDorServiceName;

                            if (server.InheritProcessing == false)
                                order.archiveOnly = server.ArchiveAll;
                            else
                                order.archiveOnly = group.ArchiveAll;

                            sOrder.scanIntervalInMinutes = group.ScanIntervalInMinutes;
                            sOrder.maintenanceIntervalInDays = group.DeleteEventsOlderThanDays;

                            // Carrying the last run and maintenance times over keeps a server's
                            // schedule running across a settings reload instead of restarting it.
                            if (scheduledOrders.ContainsKey(server.Name))
                            {
                                lock (scheduledOrders)
                                {
                                    sOrder.lastExecutionTime = ((ScheduledOrder)scheduledOrders[server.Name]).lastExecutionTime;
                                    sOrder.lastMaintenanceTime = ((ScheduledOrder)scheduledOrders[server.Name]).lastMaintenanceTime;
                                }
                            }
                            // A server name that appears twice across groups makes Add throw, and
                            // the catch below then ends the refresh with scheduledOrders
                            // unchanged.
                            orders.Add(server.Name, sOrder);
                        }
                    }
                }

                // All entries are marked first; CopyFrom then copies the new order's false flag
                // onto each server still in the settings, so only servers that were dropped stay
                // marked for the main loop to delete.
                lock (scheduledOrders)
                {
                    foreach (ScheduledOrder sOrder in scheduledOrders.Values)
                    {
                        sOrder.markedForDeletion = true;
                    }

                    foreach (String key in orders.Keys)
                    {
                        if (scheduledOrders.ContainsKey(key))
                        {
                            lock (scheduledOrders[key])
                            {
                                ((ScheduledOrder)scheduledOrders[key]).CopyFrom((ScheduledOrder)orders[key], true);
                            }
                        }
                        else
                        {
                            scheduledOrders.Add(key, orders[key]);
                        }
                    }
                }

                orders.Clear();

                LANDETROLog.LogInfo("{0} orders updated from crmi", scheduledOrders.Count);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }
        }

        /// <summary>
        /// Polls until isStopped is set, reloading settings on a change and then, under the
        /// scheduledOrders lock, starting due scans and removing marked orders.
        /// </summary>
        protected void MainThreadProc()
        {
            try
            {
                while (!isStopped)
                {
                    if (lastConfigChange != SQLServerAudit.SQLServerAuditSettingsMgr.GetLastModTime() )
                    {
                        LANDETROLog.LogInfo("Configuration changed, refreshing values..");
                        CheckSettingsFromCRMI();
                    }
                    TimeSpan timeElapsed = new TimeSpan();
                    lock (scheduledOrders)
                    {
                        List<String> orders2Delete = new List<String>();
                        int startedThisPass = 0;
                        foreach (ScheduledOrder sOrder in scheduledOrders.Values)
                        {
                            // Threads register themselves in serversUnderScan asynchronously, so
                            // this pass's starts are counted too: for example, 8 running plus 2
                            // started this pass reaches 10 and ends the pass. Orders later in the
                            // table, including marked ones, wait for a later pass.
                            if (serversUnderScan.Count + startedThisPass >= THREADS_NO)
                            {
                                LANDETROLog.LogInfo("We already have {0} servers under scan. Maximum limit is {1}. Waiting for at least 1 scan to finish",
                                                serversUnderScan.Count, THREADS_NO);
                                break;
                            }
                            if (sOrder.markedForDeletion && !orders2Delete.Contains(sOrder.order.oracleServer))
                            {
                                orders2Delete.Add(sOrder.order.oracleServer);
                                continue;
                            }
                            // The default last run in 1980 makes a new order due at once; with a
                            // 15-minute interval, a run 16 minutes ago gives 16 > 15 and starts a
                            // scan.
                            timeElapsed = DateTime.Now - sOrder.lastExecutionTime;
                            if (timeElapsed.TotalMinutes > sOrder.scanIntervalInMinutes)
                            {
                                lock (serversUnderScan)
                                {
                                    if (serversUnderScan.ContainsKey(sOrder.order.oracleServer))
                                    {
                                        LANDETROLog.LogInfo("Server {0} is already under scan", sOrder.order.oracleServer);
                                        continue;
                                    }
                                }
                                // Stamping the time before the thread starts keeps the next pass,
                                // two seconds later, from starting the same order again.
                                sOrder.lastExecutionTime = DateTime.Now;
                                Thread scanningThread = new Thread(new ParameterizedThreadStart(ThreadProc));
                                scanningThread.Start(sOrder);
                                startedThisPass++;
                            }
                        }
                        // Removal waits until enumeration is over, because changing a Hashtable
                        // while it is being enumerated throws InvalidOperationException.
                        foreach (string delOrder in orders2Delete)
                        {
                            try
                            {
                                scheduledOrders.Remove(delOrder);
                                LANDETROLog.LogInfo("Deleted order for server {0}", delOrder);
                            }
                            catch (Exception e)
                            {
                                LANDETROLog.LogError("Unexpexted error deleting order for server {0}, error: {1}, {2}",
                                                delOrder,
                                                e.Message,
                                                e.InnerException != null ? e.InnerException.Message : "");
                            }
                        }
                    }
                    Thread.Sleep(2000);
                }
                LANDETROLog.LogInfo("Main thread stopped");
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Unepxected error in thread function: {0}, {1}",
                    e.Message,
                    e.InnerException != null ? e.InnerException.Message : "" );
            }
        }

        /// <summary>
        /// Scans one server on its own thread, and uses the serversUnderScan lock to make sure only
        /// one thread scans a given server at a time.
        /// </summary>
        protected void ThreadProc(object param)
        {
            String oServerName = "";
            try
            {
                if (param == null)
                {
                    LANDETROLog.LogError("ERROR: null oracle order. Audit aborted");
                    return;
                }

                ScheduledOrder sOrder = (ScheduledOrder)param;
                oServerName = sOrder.order.oracleServer;
                lock (serversUnderScan)
                {
                    if (serversUnderScan.ContainsKey(oServerName))
                    {
                        LANDETROLog.LogInfo("Server {0} already under scan", oServerName);
                        // Returning here skips the removal at the end, so the entry belongs to the
                        // thread that owns the scan.
                        return;
                    }
                    // A null placeholder reserves the name under the lock before the engine is
                    // built.
                    serversUnderScan.Add(oServerName, null);
                }
                LANDETROLog.LogInfo("Starting new scan for server {0}", oServerName);

                OracleAuditEngine newScan = new OracleAuditEngine(sOrder, this);
                serversUnderScan[oServerName] = newScan;

                newScan.AuditServer();
                newScan.UninitEngine();
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Unepxected error in thread function: {0}, {1}",
                    e.Message,
                    e.InnerException != null ? e.InnerException.Message : "");
            }
            // The removal runs whether the audit finished or threw, which frees the slot that the
            // main loop counts against THREADS_NO.
            lock (serversUnderScan)
                serversUnderScan.Remove(oServerName);
            LANDETROLog.LogInfo("Completed scanning for server {0}", oServerName);
        }

        public ulong UnInitialize(object uninitializeObject)
        {
            return 0;
        }

        /// <summary>
        /// Answers only the two protocols registered in Initialize; every call returns null,
        /// whatever the protocol.
        /// </summary>
        public object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync)
        {
            if (dataProtocol == "ReadSettingsAndScan")
            {
                LANDETROLog.LogInfo("New settings available; re-reading information...");
                CheckSettingsFromCRMI();
                return null;
            }
            if (dataProtocol == "StopScan")
            {
                LANDETROLog.LogInfo("Stop scan detected...");
                // Running audits close their connection on stopListening; the main loop ends on
                // isStopped.
                stopListening = true;
                isStopped = true;
                return null;
            }
            return null;

        }
    }

    /// <summary>
    /// Serializable per-server values; the constructor sets a fixed early timestamp and zero for
    /// both IDs.
    /// </summary>
    [Serializable]
    public class OracleServerSetting
    {
        public String serverName;
        public DateTime lastTimeStamp;
        public long lastSessionID;
        public long lastOperationID;
        public OracleServerSetting()
        {
            lastTimeStamp = new DateTime(1980, 1, 1, 0, 0, 0);
            lastSessionID = 0;
            lastOperationID = 0;
        }
    }
}
