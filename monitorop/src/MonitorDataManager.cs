/*
 * Publishes a singleton MonitorDataProvider over a local IPC remoting channel and passes
 * notification objects from any thread to one background loop that dispatches them.
 * StartRemotingServer registers the channel and service and starts the loop; AddNotificationObject
 * queues objects only while the server is marked running. On each pass the loop swaps the shared
 * queue for an empty one under the lock on typeof(MonitorDataManager), applies machine resets sent
 * as strings, drops statistics for reset machines, and routes each remaining object by type to
 * MonitorDataProvider, the statistics writer and the email sender. StopRemotingServer clears the
 * running flag, which ends the loop and shuts the writer down.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Threading;
using System.Collections;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using monitorop.MonitorData;

namespace monitorop
{
    public class MonitorDataManager
    {

        /// <summary>
        /// Name under which the singleton provider is published on the channel; clients must
        /// connect with the same value.
        /// </summary>
        static public string MONITOR_DATA_PROVIDER_URI = "MonitorDataProviderUri";
        /// <summary>
        /// Default value, replaced by the static constructor when the setting parses; it is only
        /// used to build the IPC port name.
        /// </summary>
        static public int MONITOR_DATA_PROVIDER_PORT = 7787;
          
        /// <summary>
        /// Set when the channel is registered and cleared by StopRemotingServer; null means there
        /// is no channel to stop.
        /// </summary>
        static IpcChannel m_channel = null;
        /// <summary>
        /// Shared inbox guarded by the class-type lock. The processing thread replaces it with a
        /// new queue instead of dequeuing, so producers never add to a queue that is being
        /// iterated.
        /// </summary>
        static Queue m_messages = new Queue();
        static Thread m_dataProcessingThread;
        /// <summary>
        /// Gates both enqueueing and the processing loop; StopRemotingServer sets it false to end
        /// the loop.
        /// </summary>
        static bool m_serverRunning = false;
        /// <summary>
        /// Pending flush request, set by FlushData and consumed once by the processing thread.
        /// </summary>
        static bool m_flushData = false;
        static bool m_flushCompleted;
        private static ServiceProvider m_sp;
        
        /// <summary>
        /// Runs before any static member is used, so the configured port is in place before
        /// StartRemotingServer builds the port name. A missing or non-numeric setting is logged and
        /// leaves the default.
        /// </summary>
        static MonitorDataManager()
        {
            try
            {
                LANDETROLog.LogInfo("Attemting to get port from settings");
                int port = int.Parse(NSESMSettings.NSAdvancedSettings.NSMonitor.O_Monitor.ServerPort);
                MONITOR_DATA_PROVIDER_PORT = port;
                LANDETROLog.LogInfo("Fetched port {0} from crmi.", port);

        
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }

        }
        
        /// <summary>
        /// Does nothing while the server is already running. Channel or service registration errors
        /// are logged and swallowed, so the thread still starts and the server is still marked
        /// running without a channel.
        /// </summary>
        static public void StartRemotingServer(ServiceProvider sp)
        {
            try
            {
                if (!m_serverRunning) {
                    m_sp = sp;

                    try
                    {
                        System.Collections.IDictionary properties = new System.Collections.Hashtable();
                        properties["name"] = "Server1";
                        // With the default port this gives the port name "localhost:7787".
                        properties["portName"] = string.Format("localhost:{0}", MONITOR_DATA_PROVIDER_PORT);
                        properties["includeVersions"] = false;
                        properties["strictBinding"] = false;
                        properties["secure"] = false;
                        // Resolves the built-in Administrators SID to its account name, which also
                        // works where that group has a localized name; only that group may
                        // connect.
                        SecurityIdentifier secIdentifier = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                        NTAccount user = (NTAccount)secIdentifier.Translate(typeof(NTAccount));
                        properties["authorizedGroup"] = user.Value;

                        LANDETROLog.LogInfo("Registering channel");
                        m_channel = new IpcChannel(properties, null, null);
                        ChannelServices.RegisterChannel(m_channel, false);

                        LANDETROLog.LogInfo("Registering service");
                        // Singleton mode makes every client share one MonitorDataProvider
                        // instance.
                        RemotingConfiguration.RegisterWellKnownServiceType(typeof(MonitorDataProvider), MONITOR_DATA_PROVIDER_URI, WellKnownObjectMode.Singleton);
                    }
                    catch (Exception e)
                    {
                        LANDETROLog.LogException(e);
                    }


                    LANDETROLog.LogInfo("Starting processing thread");
                    StartDataProcessingThread();
                    LANDETROLog.LogInfo("Start remoting server completed");
                    m_serverRunning = true;
                }
            }
            catch(Exception e) {
                LANDETROLog.LogException(e);
            }
        }
        /// <summary>
        /// Only clears the running flag; the processing thread notices it at its next check, then
        /// notifies clients and shuts the writer down. This call does not wait for that.
        /// </summary>
        static public void StopRemotingServer()
        {
            
            lock (typeof(MonitorDataManager))
            {
                // A second stop (the service's stop runs again when its process is ended) finds
                // the channel gone.
                if (m_channel == null)
                    return;
                LANDETROLog.LogInfo("Stop listening");
                m_channel.StopListening(null);
                // Unregistering frees the channel name, so a later StartRemotingServer can
                // register it again.
                ChannelServices.UnregisterChannel(m_channel);
                LANDETROLog.LogInfo("Stop listening ok");
                m_channel = null;
                m_serverRunning = false;
            }
          
        }

        /// <summary>
        /// A failure to start the thread is logged and not retried.
        /// </summary>
        static private void StartDataProcessingThread()
        {
            try
            {
                m_dataProcessingThread = new Thread(DataProcessingThread);
                m_dataProcessingThread.Name = "Monitor data processing thread";
                m_dataProcessingThread.Start();
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }

        /// <summary>
        /// Objects posted while the server is not running are discarded but still logged. Strings
        /// are machine names whose statistics are reset; other types are routed by the processing
        /// thread.
        /// </summary>
        static public void AddNotificationObject(object notificationObject)
        {
            try
            {
                LANDETROLog.LogInfo("Adding notification message");
                lock (typeof(MonitorDataManager))
                {
                    LANDETROLog.LogInfo("Lock aquired.");
                    if (m_serverRunning)
                    {
                        // The Messages getter takes the same lock again; Monitor locks are
                        // reentrant, so this does not deadlock.
                        Messages.Enqueue(notificationObject);
                    }

                    
                    if (notificationObject is string)
                    {
                        LANDETROLog.LogInfo("Added string notification object '{0}'", notificationObject);
                    }
                    if (notificationObject is Message)
                    {
                        Message message = notificationObject as Message;
                        LANDETROLog.LogInfo("Added message notification object: {0}", message.MessageText);
                        LANDETROLog.LogInfo("There are now {0} messages.", Messages.Count);
                    }
                    if (notificationObject is JobInfo)
                    {
                        JobInfo jobInfo = notificationObject as JobInfo;
                        LANDETROLog.LogInfo("Added JobInfo notification object: {0} {1} {2} {3} {4}",
                            jobInfo.JobId, jobInfo.Progress, jobInfo.StartTime, jobInfo.TargetComputer, jobInfo.TargetLog );
                    }

                }
                LANDETROLog.LogInfo("Notification message added");

            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }
        /// <summary>
        /// Only records the request; the processing thread performs the flush at the end of its
        /// next pass.
        /// </summary>
        static public void FlushData()
        {
            lock (typeof(MonitorDataManager))
            {
                m_flushData = true;
                m_flushCompleted = false;
            }
        }
        static public bool FlushCompleted { get { return m_flushCompleted; } set { m_flushCompleted = value; } }
        
        /// <summary>
        /// Owns the writer and sender for its whole life; they are created once here and used by no
        /// other thread.
        /// </summary>
        static private void DataProcessingThread()
        {
            XMLStatisticsWriter writer = new XMLStatisticsWriter(true);
            MessageSender sender = new MessageSender(m_sp);
            bool serverRunning = true;
            while (serverRunning)
            {
                // Polling interval, so a notification waits at least about 200 ms before dispatch.
                Thread.Sleep(200);
                

                Queue localMessages;
                List<string> reinitMachines;

                lock (typeof(MonitorDataManager))
                {
                    // Copied to a local so the loop condition can be read without the lock.
                    serverRunning = m_serverRunning;
                    if (!serverRunning)
                    {
                        LANDETROLog.LogInfo("Stopping processing thread ");
                        break;
                    }

                    // Swapping in a new queue keeps the lock short; the batch is then processed
                    // outside the lock.
                    localMessages = Messages;
                    m_messages = new Queue();
                }

                {
                    // First filter: strings reset a machine's statistics and are removed from the
                    // batch; their names are kept for the second filter.
                    Queue messages = new Queue();
                    reinitMachines = new List<string>();
                    foreach (Object o in localMessages)
                    {
                        if (o is string)
                        {
                            LANDETROLog.LogInfo("Reseting machine stats for '{0}'", o);
                            writer.ResetMachineStats((string)o);
                            reinitMachines.Add((string)o);
                        }
                        else
                        {
                            messages.Enqueue(o);
                        }
                    }
                    localMessages = messages;
                }


                {
                    Queue messages = new Queue();
                    if (localMessages.Count > 0)
                    {
                        LANDETROLog.LogInfo("Processing {0} notifications.", localMessages.Count);
                    }
                    
                    foreach (Object o in localMessages)
                    {
                        if (o is MachineStats)
                        {
                            MachineStats ms = (MachineStats)o;
                            // The filter covers the whole batch, whatever the order. Example: a
                            // batch of [stats for PC1, "PC1", stats for PC2] resets PC1, drops
                            // both PC1 stats and keeps PC2's; a "%" string drops every
                            // MachineStats in the batch.
                            if (!reinitMachines.Contains(ms.Machine) && !reinitMachines.Contains("%"))
                            {
                                messages.Enqueue(o);
                            }
                        }
                        else
                        {
                            messages.Enqueue(o);
                        }
                    }
                    if (messages.Count > 0)
                    {
                        LANDETROLog.LogInfo("{0} notifications remaining.", messages.Count);
                    }
                    localMessages = messages;
                }

                

                // Dispatch by type; objects of any other type are dropped here. Only Message and
                // MachineStats objects reach the writer.
                foreach (Object o in localMessages)
                {
                    if (o is Message)
                    {
                        Message m = (Message)o;
                        MonitorDataProvider.NotifyMessageRecevied(m);
                        writer.AddMessage(o);
                        // Error messages from the database or maintenance modules are emailed to the administrators
                            if (m.Type == MessageType.Error &&
                                (m.Source == MessageSource.DatabaseModule ||
                                m.Source == MessageSource.EnterpriseMaintenance) &&
                                NSGeneralSettings.NSAlertingOptions.O_AlertingOptions.SendAlertOnError)
                            {
                                LANDETROLog.LogInfo("Error message queued for sending by email ...");
                                // The sender only collects here; sending happens in
                                // ProcessMessages below.
                                sender.AddMessage(m);
                            }
                        
                    }
                    else if (o is JobInfo)
                    {
                        MonitorDataProvider.NotifyJobInfoRecevied((JobInfo)o);
                    }
                    else if (o is MaintenanceJobInfo)
                    {
                        MonitorDataProvider.NotifyMaintenanceJobInfoReceived((MaintenanceJobInfo)o);
                    }
                    else if (o is MachineStats)
                    {
                        MonitorDataProvider.NotifyMachineStatsReceived((MachineStats)o);
                        writer.AddMessage(o);
                    }
                    else if (o is ServerMessageInfo)
                    {
                        MonitorDataProvider.NotifySyslogMessagesInfoRecevied((ServerMessageInfo)o);
                    }
                }

                // Called on every pass, even when nothing was queued.
                sender.ProcessMessages();
                
                lock (typeof(MonitorDataManager))
                {
                    // The flag is read and reset under the lock so that a FlushData call during
                    // the write is kept for the next pass instead of being lost.
                    if (m_flushData)
                    {
                        m_flushData = false;
                        writer.FlushData();
                    }
                }
            }

            // Reached only after the running flag is cleared; clients are told the monitor stopped
            // before the writer shuts down.
            MonitorDataProvider.NotifyStopMonitor();
            LANDETROLog.LogInfo("Shutting down db writter.");
            writer.ShutDown();
        }

        /// <summary>
        /// Returns the current queue reference, which the processing thread may swap out right
        /// after the lock is released; callers that add to it must hold the class-type lock
        /// themselves, as AddNotificationObject does.
        /// </summary>
        static public Queue Messages
        {
            get
            {
                Queue q;
                lock (typeof(MonitorDataManager))
                {
                    q = m_messages;
                }
                return q;
            }
        }
    }
}
