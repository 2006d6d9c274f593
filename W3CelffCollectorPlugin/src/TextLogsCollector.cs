/*
 * Takes scan-start requests and runs one scanner per computer. Initialize registers the
 * W3celffScanStart protocol name and enables the plugin. ProcessData, which fails until then,
 * looks up the computer, copies group values where it inherits them, and picks a scanner class
 * from its parse schema. It then calls the scanner's ScanComputer before returning, changing
 * m_scanners and ActiveScansCount under lock(this). UnInitialize disables the plugin and asks
 * running scanners to end, waiting about ten seconds at most.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using SelmInterface;

using selmcrmi.ComputersSettings;
using selmcrmi.TextLogsConfig;

using W3CelffCollectorPlugin.Scanners;

using monitorop;
using monitorop.MonitorData;

namespace W3CelffCollectorPlugin
{
    public class TextLogsCollector : IPluginInterface
    {
        #region Private data

        /// <summary>
        /// Computers manager object
        /// </summary>
        ComputersManager m_compMgr;

        /// <summary>
        /// Map of current scanners
        /// </summary>
        Dictionary<string, MachineScanner> m_scanners;

        /// <summary>
        /// Is the plugin initialized
        /// </summary>
        bool m_isInitialized;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TextLogsCollector()
        {
            m_scanners = new Dictionary<string, MachineScanner>();
            m_compMgr = new ComputersManager();
        }
        #endregion

        #region IPluginInterface overriden methods

        /// <summary>
        /// Returns the implementer name
        /// </summary>
        public string ImplementorName
        {
            get { return "W3CELFF Collector plug-in"; }
        }

        /// <summary>
        /// Collector initialization
        /// </summary>
        /// <param name="initData"></param>
        /// <returns></returns>
        public ulong Initialize(object initData)
        {
            LANDETROLog.LogInfo("Initializing plugin");

            // Add expected data to the configuration
            ConfigurationObject configuration = (ConfigurationObject)initData;
            // The W3celffScanStart type name registered here is the same string ProcessData checks
            // dataProtocol against, so both places must keep using this type.
            configuration.DataProtocols.Add(typeof(W3celffDP.W3celffScanStart).Name);

            // Mark as initialized
            lock (this)
            {
                m_isInitialized = true;
            }

            return 0;
        }

        /// <summary>
        /// Collector ending
        /// </summary>
        /// <param name="shutdownData"></param>
        /// <returns></returns>
        public ulong UnInitialize(object shutdownData)
        {
            try
            {
                // Clearing m_isInitialized makes any ProcessData call that checks it afterwards
                // return the failure code at once.
                LANDETROLog.LogInfo("Shuting down w3c collector.");

                // Mark as not initialized
                m_isInitialized = false;

                // Lets wait some time for active scans to end
                int maxTrialsToEnd = 100; // Up to 10 seconds
                LANDETROLog.LogInfo("Waiting for {0} scans to finish", ActiveScansCount);
                // Each pass asks every scanner to end, sleeps 100 ms and rechecks the count. After
                // 100 passes, about 10 seconds, it stops waiting and returns 0 even if scans are
                // still active.
                while (ActiveScansCount > 0)
                {
                    // Tell the scanners to finish
                    foreach (MachineScanner scanner in m_scanners.Values)
                    {
                        scanner.EndScan();
                    }
                    Thread.Sleep(100);
                    LANDETROLog.LogInfo("Active scan count is: {0}", ActiveScansCount);
                    maxTrialsToEnd--;
                    if (maxTrialsToEnd == 0)
                        break;
                }

                LANDETROLog.LogInfo("Collector shutdown complete.");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unexpected exception: {0}", ex.Message);
            }

            return 0;
        }

        /// <summary>
        /// Processes the incoming protocol data
        /// </summary>
        /// <param name="dataProtocol"></param>
        /// <param name="inputObject"></param>
        /// <param name="expectResults"></param>
        /// <param name="senderName"></param>
        /// <returns></returns>
        public object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync)
        {
            try
            {
                // This check and the protocol check return before ActiveScansCount is raised, so
                // they need no matching decrement.
                if (!m_isInitialized)
                {
                    LANDETROLog.LogWarning("Plugin is not initialized, failing ...");
                    // Failures return UInt32.MaxValue widened to ulong, 0xFFFFFFFF, the same value
                    // the outer catch returns; success returns 0.
                    return (ulong)UInt32.MaxValue;
                }

                LANDETROLog.LogInfo("Processing data ...");

                if (dataProtocol != typeof(W3celffDP.W3celffScanStart).Name)
                {
                    LANDETROLog.LogWarning("Invalid data protocol ...");
                    return (ulong)UInt32.MaxValue;
                }

                lock (this)
                {
                    // Every path after this increment passes through the finally that lowers the
                    // count again, including the early returns and exceptions inside the inner
                    // try. UnInitialize relies on this when waiting for scans.
                    ActiveScansCount = ActiveScansCount + 1;                                
                }

                try
                {
                Thread.Sleep(100);
                LANDETROLog.LogInfo("Processing start scan protocol ...");

                // Get the input protocol
                W3celffDP.W3celffScanStart startScan = (W3celffDP.W3celffScanStart)inputObject;

                // Retrieve the machine value from settings
                ComputerInfo machine = m_compMgr.GetComputerByName(startScan.ComputerName);
                if (machine == null)
                {
                    LANDETROLog.LogError("Unable to retreive computer {0} from config", startScan.ComputerName);
                    return (ulong)UInt32.MaxValue;
                }

                // Determine implementation based on schema type defined for this computer
                ComputerGroupInfo group = m_compMgr.GetGroup(machine.GroupId);
                // Each inheritance flag is checked on its own. The W3C settings, including the
                // schema index, the credentials and the server flag are each overwritten on this
                // ComputerInfo from the group only when their flag is set.
                if (machine.W3CInheritSettings)
                {
                    machine.W3cArchiveAll = group.W3cArchiveAll;
                    machine.W3CFolders = group.W3CFolders;
                    machine.W3cProcessSubdirs = group.W3cProcessSubdirs;
                    machine.W3cPurgeEvents = group.W3cPurgeEvents;
                    machine.TextLogParseSchema = group.TextLogParseSchema;
                }
                
                if (machine.InheritCredentials)
                {
                    machine.UserName = group.UserName;
                    machine.Password = group.Password;
                }
                
                if (machine.InheritIsServer)
                {
                    machine.IsServer = group.IsServer;
                }

                // Get the schema for this task
                if (TextLogSchemaManager.Schemas.Count <= machine.TextLogParseSchema)
                {
                    // The schema index must be below the number of loaded schemas: with 3 schemas,
                    // index 3 is rejected here, and index 2 selects the last one.
                    LANDETROLog.LogError("Invalid schema index, ignoring computer ...");
                    return (ulong)UInt32.MaxValue;
                }
                TextLogParseSchema schema = TextLogSchemaManager.Schemas[machine.TextLogParseSchema];

                lock (this)
                {
                    LANDETROLog.LogInfo("Check for existing scanner ...");
                    if (m_scanners.ContainsKey(startScan.ComputerName))
                    {
                        LANDETROLog.LogInfo("Scanner found, reusing ...");
                        MachineScanner scanner = m_scanners[startScan.ComputerName];
                        // While this computer's scanner has not set ScanFinished, the request is
                        // refused. A JobInfo for the new job id is posted with Progress 100 and
                        // Started true, then the failure code is returned. A finished scanner is
                        // dropped and a fresh one is built.
                        if (!scanner.ScanFinished)
                        {
                            LANDETROLog.LogInfo("Scan in progress, new job id: {0}, returning ...", startScan.JobId);
                            JobInfo jobInfo = new JobInfo();
                            jobInfo.Progress = 100;
                            jobInfo.JobId = startScan.JobId;
                            jobInfo.Started = true;
                            jobInfo.TargetComputer = startScan.ComputerName;
                            jobInfo.TargetLog = "text";
                            MonitorDataManager.AddNotificationObject(jobInfo);                            
                            return (ulong)UInt32.MaxValue;
                        }
                        m_scanners.Remove(startScan.ComputerName);
                    }
                    LANDETROLog.LogInfo("Creating new scanner ...");
                    // The schema type selects the scanner class. Any type other than W3C, CSV or
                    // Custom fails and leaves no scanner for this computer in the map.
                    switch (schema.Type)
                    {
                        case ParseSchemaType.W3C:
                                LANDETROLog.LogInfo("Initializing w3c scanner.");
                                m_scanners[startScan.ComputerName] = new W3CMachineScanner();
                                break;
                        case ParseSchemaType.CSV:
                                LANDETROLog.LogInfo("Initializing csv scanner.");
                                m_scanners[startScan.ComputerName] = new CSVMachineScanner();
                                break;
                        case ParseSchemaType.Custom:
                                LANDETROLog.LogInfo("Initializing custom scanner.");
                                m_scanners[startScan.ComputerName] = new CustomMachineScanner();
                                break;
                        default:
                                LANDETROLog.LogError("Schema type 'None' found, aborting scan.");
                                return (ulong)UInt32.MaxValue;
                    }
                }

                LANDETROLog.LogInfo("Scanning computer, job id is: {0} ...", startScan.JobId);
                // The scan runs after the lock is released, so requests for other computers can
                // take the lock meanwhile; the scanner is looked up again by computer name.
                m_scanners[startScan.ComputerName].ScanComputer(startScan.JobId, machine);

                LANDETROLog.LogInfo("Finished processing start scan ...");
                }
                finally
                {
                    lock (this)
                    {
                        ActiveScansCount = ActiveScansCount - 1;
                    }
                }
            }
            catch( Exception ex )
            {
                // Any exception is logged with its message only and returns the failure code,
                // including a failed cast of inputObject to W3celffScanStart. For exceptions from
                // the inner try, the finally has already lowered ActiveScansCount.
                LANDETROLog.LogError("Unexpected exception: {0}", ex.Message);
                return 0xFFFFFFFFul ;
            }            
            return 0ul ;
        }

        #endregion

        #region Public

        /// <summary>
        /// Number of active scans
        /// </summary>
        public int ActiveScansCount { get; set; }

        /// <summary>
        /// Number of events we preprocess at a time
        /// </summary>
        public const int EVENTS_TO_PROCESS = 2000;

        #endregion
    }
}
