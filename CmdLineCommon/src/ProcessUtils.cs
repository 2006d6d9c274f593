/*
 * Controls two Windows services and their processes. Stopping goes through the service controller,
 * and then any leftover process with the same name is killed. Starting is retried, and executables
 * are launched from the application's own folder. PROC_TO_SERVICE_MAP links each process name to
 * its service name, and the service helpers look names up there. Failures from service and process
 * calls are mostly logged and turned into a false result rather than thrown.
 */
using System;
using System.Collections.Generic;

namespace CmdLineCommon
{
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.ServiceProcess;
    using System.Threading;
    using System.Diagnostics;

    public static class ProcessUtils
    {
        /// <summary>
        /// Set in the static constructor to the directory of the executing assembly; StartProcess
        /// resolves program names against it.
        /// </summary>
        public static string FOLDER_HOME = "";

        public const string PROCESS_NAME_ESM_PROC = "esmproc";

        public const string PROCESS_NAME_ESM_MGR = "esmmgr";

        public const string PROCESS_NAME_ESM_UI = "esmui";

        public const string PROCESS_NAME_ESM_DLIBM = "esmdlibm";

        /// <summary>
        /// Only PROCESS_NAME_ESM_PROC and PROCESS_NAME_ESM_MGR are mapped, so looking up the other
        /// process names throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<String, String> PROC_TO_SERVICE_MAP;

        public const int SERVICE_START_RETRIES = 3;

        static ProcessUtils()
        {
            FOLDER_HOME = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            var map = new Dictionary<String, String>();
            map.Add(PROCESS_NAME_ESM_PROC, "EventsManager Processor Agent Service");
            map.Add(PROCESS_NAME_ESM_MGR, "LANDETRO ESM Monitor");

            PROC_TO_SERVICE_MAP = map;
        }

        /// <summary>
        /// Stops the monitor before the processor, the reverse of the order StartAllServices uses.
        /// </summary>
        public static void StopAllServices()
        {
            KillService(PROCESS_NAME_ESM_MGR);
            KillService(PROCESS_NAME_ESM_PROC);
        }

        /// <summary>
        /// Each service gets up to SERVICE_START_RETRIES attempts. The monitor is tried only after
        /// the processor's attempts end, whether or not they succeeded. Each attempt can wait about
        /// 39 seconds, so a service that never runs can take roughly two minutes here.
        /// </summary>
        public static void StartAllServices()
        {
            // Service start seems to fail, try again.
            for (int i = 0; i < SERVICE_START_RETRIES; i++)
            {

                if (StartService(PROC_TO_SERVICE_MAP[PROCESS_NAME_ESM_PROC]))
                    break;
            }

            for (int i = 0; i < SERVICE_START_RETRIES; i++)
            {
                if (StartService(PROC_TO_SERVICE_MAP[PROCESS_NAME_ESM_MGR]))
                    break;
            }
        }

        /// <summary>
        /// Stops the mapped service, then kills any process of that name still alive; the results
        /// of both calls are ignored.
        /// </summary>
        public static void KillService(String processName)
        {
            var serviceName = PROC_TO_SERVICE_MAP[processName];

            StopService(serviceName);
            KillProcess(processName);
        }

        /// <summary>
        /// A service already stopped or stopping is not sent a second Stop; the method then polls
        /// once a second until it reports Stopped.
        /// </summary>
        public static bool StopService(String serviceName)
        {
            LANDETROLog.LogInfo("Stopping Service {0} >>", serviceName);

            var ctlr = new ServiceController(serviceName);
            bool isStopped = true;

            try
            {
                if (ctlr != null)
                {
                    ctlr.Refresh();

                    if (ctlr.Status != ServiceControllerStatus.Stopped &&
                        ctlr.Status != ServiceControllerStatus.StopPending)
                    {
                        LANDETROLog.LogInfo("Service is running. Stop service.");
                        ctlr.Stop();
                    }

                    var waitMS = 1000;
                    // The counter reaches zero on the 40th check, before sleeping, so the wait is
                    // about 39 seconds before the method gives up and returns false.
                    var maxRetries = 40; // 40 seconds
                    while (ctlr.Status != ServiceControllerStatus.Stopped)
                    {
                        --maxRetries;
                        if (maxRetries == 0)
                        {
                            isStopped = false;
                            break;
                        }
                        Thread.Sleep(waitMS);
                        ctlr.Refresh();
                    }
                }

                LANDETROLog.LogInfo("<< Stop Service");
            }
            catch (Exception ex)
            {
                // After an exception, the status is read again after half a second, and a service
                // that did stop still counts as success.
                Thread.Sleep(500);
                try
                {
                    if (ctlr.Status == ServiceControllerStatus.Stopped)
                    {
                        isStopped = true;
                        LANDETROLog.LogInfo("<< Stop Service");
                    }
                    else
                    {
                        isStopped = false;
                        LANDETROLog.LogError("Couldn't stop service {0}, {1}", serviceName, ex.Message);
                    }
                }
                catch (Exception)
                {
                    // Ignore exception in catch block.
                    isStopped = true;
                }
            }

            return isStopped;
        }

        /// <summary>
        /// Only a Stopped service is sent Start; one already starting is just waited on. True means
        /// it reached Running.
        /// </summary>
        public static bool StartService(String serviceName)
        {
            LANDETROLog.LogInfo("Start Service {0} >>", serviceName);

            try
            {
                var sc = new ServiceController(serviceName);

                if (sc != null && sc.Status == ServiceControllerStatus.Stopped)
                {
                    LANDETROLog.LogInfo("Service is stopped. Starting service.");
                    sc.Start();
                    sc.Refresh();
                }

                var waitMS = 1000;
                var maxRetries = 40; // 40 seconds
                // Polls while the service is pending. It exits once the service settles on Stopped
                // or Running, or else after about 39 seconds.
                while (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.Running)
                {
                    --maxRetries;
                    if (maxRetries <= 0) break;
                    Thread.Sleep(waitMS);
                    sc.Refresh();
                }

                if (sc.Status == ServiceControllerStatus.Running)
                {
                    LANDETROLog.LogInfo("Started service {0}", serviceName);
                    return true;
                }
                else
                {
                    LANDETROLog.LogWarning("Couldn't start service {0}", serviceName);
                    return false;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't start service {0}, {1}", serviceName, ex.Message);
                return false;
            }
        }

        public static bool IsProcessRuning(String processName)
        {
            bool isRunning = false;
            var processes = Process.GetProcessesByName(processName);
            LANDETROLog.LogInfo("Check if process {0} is opened", processName);
            if (processes.Length > 0)
            {
                isRunning = true;
            }
            LANDETROLog.LogInfo("Process is opened: {0}", isRunning);
            return isRunning;
        }

        /// <summary>
        /// Kills only the first process found with this name, and also returns true when none is
        /// running.
        /// </summary>
        public static bool KillProcess(String processName)
        {
            bool killed = true;

            try
            {
                var processes = Process.GetProcessesByName(processName);
                if (processes.Length > 0)
                {
                    LANDETROLog.LogInfo("{0} is running. Proccess will be killed.", processName);
                    processes[0].Kill();
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't kill {0}, {1}.", processName, ex.Message);
                killed = false;
            }

            return killed;
        }

        /// <summary>
        /// The name is combined with FOLDER_HOME, so a relative name runs from the application
        /// folder. With waitForExit, the call blocks until the child exits, with no time limit.
        /// </summary>
        public static bool StartProcess(String processName, String arguments = "", bool waitForExit = false)
        {
            try
            {
                LANDETROLog.LogInfo("Process.Start > {0}, arguments {1}",
                    Path.Combine(FOLDER_HOME, processName), arguments);
                var p = Process.Start(Path.Combine(FOLDER_HOME, processName), arguments);
                if (waitForExit)
                {
                    p.WaitForExit();
                }

                return true;
            }
            catch (Exception ex) 
            {
                LANDETROLog.LogException(ex);
                return false;
            }
        }
    }
}
