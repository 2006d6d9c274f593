/*
 * Defines the observer contract that monitor clients implement and the remoted provider that keeps
 * proxies to those observers. A client calls RegisterObserver with the URL of its own observer
 * object. The provider first asks the processing thread for a flush, then stores a proxy keyed by
 * that URL. The static Notify methods, called from the processing thread, copy the observer table
 * and call each observer in turn, and an observer whose call throws is removed. Every registration
 * change takes the manager lock first and the table's SyncRoot second.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Collections;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;
using System.Threading;
using monitorop.MonitorData;

namespace monitorop
{
	/// <summary>
	/// Derives from MarshalByRefObject, so the provider's calls reach the object in the observer's
	/// own process through a proxy. Each method receives one kind of notification.
	/// </summary>
	public abstract class MonitorDataObserverBase :MarshalByRefObject
	{
        public abstract void OnMachineStats(MachineStats stats);
        public abstract void OnMessage(Message message);
        public abstract void OnJobInfo(JobInfo jobInfo);
        public abstract void OnMaintenanceJobInfo(MaintenanceJobInfo jobInfo);
        public abstract void OnSyslogMessagesInfo(ServerMessageInfo syslogMessagesInfo);
        public abstract void OnResetMonitorData(string machine);
        public abstract void OnStopMonitor();
		
	}


    [Serializable]
    public class MonitorDataProvider : MarshalByRefObject
    {
        /// <summary>
        /// Static, so it is shared by the singleton and the static Notify methods. Keys are
        /// observer URLs and values are their proxies.
        /// </summary>
        static	Hashtable m_observers = new Hashtable();

        /// <summary>
        /// Called remotely by a client. A URL that is already registered is ignored, so registering
        /// twice keeps the first proxy.
        /// </summary>
        public void RegisterObserver(string observerUrl)
        {
            LANDETROLog.LogInfo("Entering lock for regobs");
            lock (typeof(MonitorDataManager))
            {
                LANDETROLog.LogInfo("Entered lock for regobs");
                if (!m_observers.ContainsKey(observerUrl))
                {
                    LANDETROLog.LogInfo("New observer in regobs");

                    MonitorDataManager.FlushData();
                    LANDETROLog.LogInfo("Waiting for data to be flushed");
                    // Polls FlushCompleted in 100 ms steps and gives up on the 50th check, after
                    // about 4.9 seconds. Registration goes ahead either way.
                    int i=0;
                    while (!MonitorDataManager.FlushCompleted)
                    {
                        i++;
                        if (50 == i)
                        {
                            break;
                        }
                        Thread.Sleep(100);
                    }
                    LANDETROLog.LogInfo("Wait completed.");

                    
                    LANDETROLog.LogInfo("Creating observer in regobs");
                    MonitorDataObserverBase observer;
                    try
                    {
                        LANDETROLog.LogInfo("Observer url is: {0}", observerUrl);
                        // A URL that cannot be turned into a proxy is logged and not registered.
                        // An observer that cannot be reached fails on its first notification call,
                        // which then removes it.
                        observer = (MonitorDataObserverBase)Activator.GetObject(typeof(MonitorDataObserverBase), observerUrl);
                    }
                    catch (Exception e)
                    {
                        LANDETROLog.LogException(e);
                        return;
                    }
                    LANDETROLog.LogInfo("Adding observer in regobs");
                    lock (m_observers.SyncRoot)
                    {
                        m_observers[observerUrl] = observer;
                    }
                    LANDETROLog.LogInfo("Observer count is: {0}", m_observers.Count);
                }
                LANDETROLog.LogInfo("Leaving lock in regobs");
            }
        }

        /// <summary>
        /// Remote entry point. A URL that is not registered is ignored.
        /// </summary>
        public void UnregisterObserver(string observerUrl) {
            UnregObserver(observerUrl);
        }

        /// <summary>
        /// Static so that the Notify methods can remove failing observers. It takes the same two
        /// locks, in the same order, as registration.
        /// </summary>
        static private void UnregObserver(string observerUrl)
        {
            try
            {
                lock (typeof(MonitorDataManager))
                {
                    if (m_observers.ContainsKey(observerUrl))
                    {
                        lock (m_observers.SyncRoot)
                        {
                            m_observers.Remove(observerUrl);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }

        /// <summary>
        /// A copy of the observers, taken under the lock that registering and unregistering
        /// take, so that a notification can go through it while observers come and go.
        /// </summary>
        static Hashtable Snapshot()
        {
            lock (m_observers.SyncRoot)
            {
                return (Hashtable)m_observers.Clone();
            }
        }

        /// <summary>
        /// Every Notify method follows the same pattern. It walks a snapshot and calls each
        /// observer; on any exception it logs a warning, unregisters that URL and stops the loop,
        /// so observers later in the snapshot are not called for this item.
        /// </summary>
        public static void NotifyMachineStatsReceived(MachineStats stats)
        {
            Hashtable snapshot = Snapshot();
            // Hashtable order is unspecified, so which observers come after a failing one can
            // vary.
            foreach (string observerUrl in snapshot.Keys)
            {
                try
                {
                    MonitorDataObserverBase observer = (MonitorDataObserverBase)snapshot[observerUrl];
                    observer.OnMachineStats(stats);
                }catch(Exception e){
                    LANDETROLog.LogExceptionAsWarning(e);
                    UnregObserver(observerUrl);
                    break;
                }
            }
        }

        public static void NotifyMessageRecevied(Message message)
        {
            // The count is read from the live table without its lock, so it may differ from the
            // snapshot taken on the next line.
            LANDETROLog.LogInfo("Sending one message : {0}, {1} to {2} observers", message.TimeStamp, message.MessageText, m_observers.Count );
            Hashtable snapshot = Snapshot();
            foreach (string observerUrl in snapshot.Keys)
            {
                try
                {
                    MonitorDataObserverBase observer = (MonitorDataObserverBase)snapshot[observerUrl];
                    observer.OnMessage(message);
                }
                catch (Exception e)
                {
                    LANDETROLog.LogExceptionAsWarning(e);
                    UnregObserver(observerUrl);
                    break;
                }
            }
            LANDETROLog.LogInfo("Sent one message : {0}, {1}", message.TimeStamp, message.MessageText);
        }

        public static void NotifySyslogMessagesInfoRecevied(ServerMessageInfo syslogMessagesInfo)
        {
            Hashtable snapshot = Snapshot();
            foreach (string observerUrl in snapshot.Keys)
            {
                try
                {
                    MonitorDataObserverBase observer = (MonitorDataObserverBase)snapshot[observerUrl];
                    observer.OnSyslogMessagesInfo(syslogMessagesInfo);
                }
                catch (Exception e)
                {
                    LANDETROLog.LogExceptionAsWarning(e);
                    UnregObserver(observerUrl);
                    break;
                }
            }
        }

        public static void NotifyJobInfoRecevied(JobInfo jobInfo)
        {
            Hashtable snapshot = Snapshot();
            foreach (string observerUrl in snapshot.Keys)
            {
                try
                {
                    MonitorDataObserverBase observer = (MonitorDataObserverBase)snapshot[observerUrl];
                    observer.OnJobInfo(jobInfo);
                }
                catch (Exception e)
                {
                    LANDETROLog.LogExceptionAsWarning(e);
                    UnregObserver(observerUrl);
                    break;
                }
            }
        }

        /// <summary>
        /// The log call sits inside the try, so an error while reading the job's fields also counts
        /// as an observer failure and unregisters that observer.
        /// </summary>
        public static void NotifyMaintenanceJobInfoReceived(MaintenanceJobInfo jobInfo)
        {
            Hashtable snapshot = Snapshot();
            foreach (string observerUrl in snapshot.Keys)
            {
                try
                {
                    MonitorDataObserverBase observer = (MonitorDataObserverBase)snapshot[observerUrl];
                    observer.OnMaintenanceJobInfo(jobInfo);
                    LANDETROLog.LogInfo("Sent maintenance job info: {0}-{1}-{2}-{3}", jobInfo.JobId,
                        jobInfo.PercentCompleted, jobInfo.StartTime, jobInfo.State);
                }
                catch (Exception e)
                {
                    LANDETROLog.LogExceptionAsWarning(e);
                    UnregObserver(observerUrl);
                    break;
                }
            }
        }


        /// <summary>
        /// Called remotely. The machine name is queued as a string, which the processing thread
        /// treats as a reset request; "%" cancels every machine's queued stats in that pass. The
        /// request is dropped if the server is not running.
        /// </summary>
        public void ResetMachineStats(string machine)
        {
            LANDETROLog.LogInfo("Reseting machine stats for '{0}'", machine);
            MonitorDataManager.AddNotificationObject(machine);
        }

        /// <summary>
        /// Called by the processing thread after its loop ends. The outer catch keeps any error
        /// from escaping, so the writer shutdown that follows still runs.
        /// </summary>
        public static void NotifyStopMonitor()
        {
            try
            {
                Hashtable snapshot = Snapshot();
                foreach (string observerUrl in snapshot.Keys)
                {
                    try
                    {
                        MonitorDataObserverBase observer = (MonitorDataObserverBase)snapshot[observerUrl];
                        observer.OnStopMonitor();
                    }
                    catch (Exception e)
                    {
                        LANDETROLog.LogExceptionAsWarning(e);
                        UnregObserver(observerUrl);
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }
    }
}
