/*
 * Schedules active checks on two background threads that share a check-ID map and a work queue.
 * checkIdUpdater polls the property tree every second. It drops IDs no longer listed, adds new
 * ones, and queues a stackItem for each ID not yet flagged as queued. checkRunner dequeues items
 * and resolves each check's schedule and target computers through its parents. It hands them to
 * Execute, asynchronously for WMI and performance-counter checks and inline for all others.
 * Execute runs the check on each eligible computer once its interval has passed and always passes
 * the item back to Enqueue, so a check's item circulates until its ID leaves the map or Stop is
 * called.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using LANDETRO.Utils;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using LANDETROLogLevel = GarreNo.LANDETROLogType;
using NSMLog = GarreNo.LANDETROLog;
using PropertiesRoot = landetro.NSM.Properties.PropertiesRoot;
using landetro.NSM.CustomProperties;
namespace landetro.NSM.CheckScheduler_DashboardCollector
{
    /// <summary>
    /// Singleton whose threads start only when Start is called; Stop, also reached through Dispose,
    /// ends them at their next wait.
    /// </summary>
    public class ActiveMonitorSheduler : Disposable
    {
        /// <summary>
        /// Contains active check IDs
        /// Active = All parents are enabled
        /// </summary>
        private readonly ConcurrentDictionary<Guid, Boolean> workingCheckIDs = new ConcurrentDictionary<Guid, bool>();

        /// <summary>
        /// Holds items for checks whose flag in workingCheckIDs is true; the updater queues a new
        /// item only for an ID whose flag is false.
        /// </summary>
        private readonly ConcurrentQueue<stackItem> workingQueue = new ConcurrentQueue<stackItem>();
        
        // Both threads wait on it, so it stays set from Stop until the next Start.
        private readonly ManualResetEvent stop = new ManualResetEvent(false);

        private ActiveMonitorSheduler()
        {
        }


        public static readonly ActiveMonitorSheduler Instance = new ActiveMonitorSheduler();
        // The instance is made on first use: without a static constructor Mono makes it when it
        // compiles a method that names it, as the processor service's OnStart and OnStop do also
        // when its licence checks refuse.
        static ActiveMonitorSheduler() { }

        /// <summary>
        /// Runner's pause after handling an item, so a non-empty queue is drained with short gaps.
        /// </summary>
        private const int LOOP_RUNNER_MINOR_WAIT_MILLISECONDS = 5;
        /// <summary>
        /// Updater's poll period for the list of active checks.
        /// </summary>
        private const int LOOP_CHECK_UPDATER = 1000;
        /// <summary>
        /// Runner's pause when it finds the queue empty.
        /// </summary>
        private const int LOOP_EMPTY_QUEUE = 1000;

        public void Start()
        {
            // Reset first so the new threads don't find a stop left set by an earlier Stop and
            // exit after their first pass.
            stop.Reset();

            // Neither thread object is kept; each thread ends when it sees stop set.
            var thread = new Thread(this.checkIdUpdater);
            thread.Start();

            thread = new Thread(this.checkRunner);
            thread.Start();
        }


        /// <summary>
        /// Each pass reconciles workingCheckIDs with the current list of active checks and queues
        /// work for any check not yet flagged; it returns mid-pass as soon as stop is seen.
        /// </summary>
        private void checkIdUpdater()
        {
            var waitHandleTimeout = TimeSpan.FromMilliseconds(LOOP_CHECK_UPDATER);
            do
            {
                try
                {
                    
                    var startList = PropertiesRoot.ServiceInstance.GetCheckPropertiesList(true);

                    #region Removed
                    // Iterates a snapshot of the keys so removals don't disturb the loop; a
                    // removed ID's circulating item is then dropped by Enqueue when it comes back.
                    foreach (var oldGUID in workingCheckIDs.Keys.ToArray())
                    {
                        if (stop.WaitOne(0)) return;

                        if (startList.Contains(oldGUID)) continue;

                        Boolean data;
                        workingCheckIDs.TryRemove(oldGUID, out data);
                    }
                    #endregion

                    #region Added
                    foreach (var newGuid in startList)
                    {
                        if (stop.WaitOne(0)) return;

                        if (workingCheckIDs.ContainsKey(newGuid)) continue;
                        // New IDs start unflagged so the verify step below queues them in this
                        // same pass.
                        workingCheckIDs[newGuid] = false;
                    }
                    #endregion

                    #region Verify queue
                    foreach (var checkId in workingCheckIDs.Keys)
                    {
                        if (stop.WaitOne(0)) return;
                        
                        // True means an item for this check is already queued or being executed;
                        // queuing again would put a second item for the same check in circulation.
                        if (workingCheckIDs[checkId]) continue;
                        // Marks the ID before queuing; Enqueue sets it back to false only when it
                        // drops the item at a stop.
                        workingCheckIDs[checkId] = true;
                        workingQueue.Enqueue(new ActiveMonitorSheduler.stackItem() { CheckId = checkId });
                    }
                    #endregion
                }
                catch (ThreadAbortException) { }
                catch (ThreadInterruptedException) { }
                catch (Exception ex)
                {
                    NSMLog.LogException(ex);
                }
            }
            while (!stop.WaitOne(waitHandleTimeout));
        }


        /// <summary>
        /// Takes one item per iteration. A continue inside the do-while jumps to the while test, so
        /// the wait chosen for that iteration still applies.
        /// </summary>
        private void checkRunner()
        {
            var newWaitTimeout = TimeSpan.FromMilliseconds(LOOP_RUNNER_MINOR_WAIT_MILLISECONDS);

            do
            {
                // Reset each iteration, since an earlier empty-queue pass may have raised it to
                // 1000 ms.
                newWaitTimeout = TimeSpan.FromMilliseconds(LOOP_RUNNER_MINOR_WAIT_MILLISECONDS);
                stackItem item = null;
                var executing = false;
                try
                {
                    if (workingQueue.Count == 0)
                    {
                        newWaitTimeout = TimeSpan.FromMilliseconds(LOOP_EMPTY_QUEUE);
                        continue;
                    }
                    // If TryDequeue finds nothing, item stays null and the iteration is skipped.
                    workingQueue.TryDequeue(out item);

                    if (item == null) continue;

                    var checkId = item.CheckId;
                    // A check missing from the tree or disabled is not run but re-queued, so it
                    // keeps circulating until the updater removes its ID, after which Enqueue
                    // drops it.
                    var child = PropertiesRoot.ServiceInstance.Find(checkId);
                    if (child == null)
                    {
                        Enqueue(item);
                        continue;
                    }

                    if (!child.GeneralPropeties.Enable)
                    {
                        Enqueue(item);
                        continue;
                    }

                    // Schedule and target computers come from the nearest level, starting at the
                    // check itself, whose setting does not inherit.
                    var schedule = FindSchedule(child);
                    var computers = FindComputers(child);
                    
                    #region COMPUTERS....
                    List<Guid> computersList = null; ;

                    computersList = ComputersManagerWrapper.GetVerifiedList(computers.SelectedList.ToArray());
                    #endregion

                    var allProp = child.GetDetachedClone();
                    allProp.Children.Clear();

                    // Checks whose custom properties are PerformanceCounter_CustomProperties or
                    // carry WMIAttribute, found with inherit set to true, go through BeginInvoke
                    // so the runner goes on dequeuing; all others run inline and block the runner
                    // until Execute returns.
                    var isWmiAttribute = false;
                    if (child.CustomPropertiesObject != null)
                    {
                        var type = child.CustomPropertiesObject.GetType();
                        if (type == typeof(PerformanceCounter_CustomProperties))
                        {
                            isWmiAttribute = true;
                        }
                        else
                        {
                            var attr = type.FindFirstAttribute<WMIAttribute>(true);
                            isWmiAttribute = (attr != null);
                        }
                    }
                    // Set just before Execute because Execute's finally re-queues the item; from
                    // here on the catch below must not queue it a second time.
                    executing = true;
                    if (isWmiAttribute)
                    {
                        var exec = new ExecuteHandler(Execute);
                        exec.BeginInvoke(item, allProp, schedule, computersList.ToArray(), null, null);
                    }
                    else
                    {
                        Execute(item, allProp, schedule, computersList.ToArray());
                    }
                }
                catch (ThreadAbortException) { }
                catch (ThreadInterruptedException) { }
                catch (Exception ex)
                {
                    NSMLog.LogException(ex);
                    // An item that did not reach Execute, whose finally re-queues it, is re-queued
                    // here, so its check keeps circulating.
                    if (!executing) Enqueue(item);
                }
            }
            while (!stop.WaitOne(newWaitTimeout));
        }

        /// <summary>
        /// Re-queues only while not stopping and only if the check is still in workingCheckIDs.
        /// Otherwise the item is gone for good; one dropped at a stop clears its check's flag, so
        /// the next Start queues the check anew.
        /// </summary>
        private void Enqueue(stackItem item)
        {
            if (stop.WaitOne(0))
            {
                // TryUpdate changes the flag only when the ID still exists and its flag is
                // currently true.
                if (item != null) workingCheckIDs.TryUpdate(item.CheckId, false, true);
                return;
            }

            if ((item != null) && (workingCheckIDs.ContainsKey(item.CheckId)))
                workingQueue.Enqueue(item);
        }
        /// <summary>
        /// Find schedule
        /// </summary>
        /// <param name="child"></param>
        /// <remarks>
        /// Now, the rule is as follows
        /// If Child ScheduleInterval.InheritFromParent is false, use it. No matter the parent is checkgroup or host check group.
        /// Otherwise, find the parent checkgroup ScheduleInterval, till the ScheduleInterval.InheritFromParent is false.
        /// </remarks>
        /// <returns></returns>
        private static ScheduleScanning FindSchedule(AllProperties child)
        {
            #region Determinate
            if (!child.ScheduleScaning.InheritFromParent)
            {
                return child.ScheduleScaning.Clone<ScheduleScanning>();
            }

            // The lookup excludes the child itself. The method recurses on what it finds until a
            // level does not inherit, or until nothing further is found, in which case that last
            // level's own setting is used.
            var parent = PropertiesRoot.FindFirstAllProprtiesType<AllProperties>(child, p => (p.Id != child.Id));
            if (parent == null)
            {
                return child.ScheduleScaning.Clone<ScheduleScanning>();
            }
            #endregion

            return FindSchedule(parent);
        }
        /// <summary>
        /// Same walk as FindSchedule, applied to TargetComputers.InheritFromParent.
        /// </summary>
        private static TargetComputers FindComputers(AllProperties child)
        {
            #region Determinate
            if (!child.TargetComputers.InheritFromParent)
            {
                return child.TargetComputers.Clone<TargetComputers>();
            }

            var parent = PropertiesRoot.FindFirstAllProprtiesType<AllProperties>(child, p => (p.Id != child.Id));
            if (parent == null)
            {
                return child.TargetComputers.Clone<TargetComputers>();
            }
            #endregion

            return FindComputers(parent);
        }
        private delegate void ExecuteHandler(stackItem item, AllProperties allProp
            , ScheduleScanning schedule, Guid[] computers);
        
        /// <summary>
        /// Runs the check on each eligible computer when its interval has elapsed; every exit path
        /// ends in Enqueue through the finally.
        /// </summary>
        private void Execute(stackItem item, AllProperties allProp
            , ScheduleScanning schedule, Guid[] computers)
        {
            try
            {
                var check = allProp as ICheckAllProperties;
                if (check == null)
                {
                    return;
                }

                // With no computers nothing runs and LastRun is untouched, so the check is tried
                // again on each pass.
                if ((computers == null) || (computers.Length == 0))
                {
                    return;
                }

                #region Verify schedule counter
                // Interval unit in seconds; a ScheduleEvery value other than Minutes, Hours or
                // Days counts as one second. Example: Minutes with SheduleInterval 5 gives 60 × 5
                // = 300 s, so an item last run at 10:00:00 is skipped until 10:05:00.
                var intervalSeconds = 1;
                switch (schedule.ScheduleEvery)
                {
                    case ScheduleEvery.Minutes: intervalSeconds = 60; break;
                    case ScheduleEvery.Hours: intervalSeconds = 60 * 60; break;
                    case ScheduleEvery.Days: intervalSeconds = 60 * 60 * 24; break;
                }

                // LastRun starts at DateTime.MinValue, so a new item runs on its first pass.
                var lastRun = item.LastRun;
                var nextRun = lastRun.AddSeconds(intervalSeconds * schedule.SheduleInterval);
                if (nextRun > DateTime.Now)
                {
                    return;
                }
                #endregion

                // LastRun is updated only after a computer gets as far as a run attempt, so if
                // every computer is skipped the check is tried again on the next pass.
                foreach (var compId in computers)
                {
                    #region Computers    
                    var comp = ComputersManagerWrapper.GetComputerById(compId);
                    if (comp == null)
                    {
                        NSMLog.LogError("[ActiveMonitorSheduler].[Execute]  Computer not found: {0}", compId.ToString());
                        continue;
                    }

                    if (!comp.Enabled)
                    {
                        continue;
                    }

                    var enableMonitoring = true;
                    // Monitoring comes from the computer's group when InheritMonitoring is set,
                    // with a missing group counting as disabled; otherwise it comes from the
                    // computer itself.
                    if (comp.InheritMonitoring)
                    {
                        var group = ComputersManagerWrapper.GetGroup(comp);
                        if (group == null)
                        {
                            NSMLog.LogWarning("[ActiveMonitorSheduler].[Execute]group for computer {0}/{1} not found."
                                , comp.Name, compId.ToString());

                            enableMonitoring = false;
                        }
                        else
                        {
                            enableMonitoring = group.EnableMonitoring;
                        }
                    }
                    else
                    {
                        enableMonitoring = comp.EnableMonitoring;
                    }

                    if (!enableMonitoring)
                    {
                        NSMLog.LogWarning("[ActiveMonitorSheduler].[Execute] Computer is not enabled monitoring: {0}, {1}"
                            , comp.Name, compId.ToString());

                        continue;
                    }
                    #endregion

                    // Checked per computer so a stop halts the remaining runs; the finally still
                    // hands the item to Enqueue, which then clears its flag.
                    if (stop.WaitOne(0)) return;

                    // A failing run is logged and does not stop the other computers; LastRun below
                    // is still updated for it.
                    try
                    {
                        var checkItem = check.CreateCheck(compId);
                        checkItem.Run();
                    }
                    catch (Exception ex)
                    {
                        NSMLog.LogException(ex);
                    }

                    item.LastRun = DateTime.Now;
                }
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the item goes back to
                // Enqueue either for its next pass or to be dropped.
                Enqueue(item);
            }
        }

        /// <summary>
        /// Disposal only signals the threads to stop; it does not wait for them.
        /// </summary>
        protected override void CleanUp()
        {
            Stop();
        }

        public void Stop()
        {
            // The ManualResetEvent stays set, so both threads and any running Execute see it until
            // Start resets it.
            stop.Set();
        }

        /// <summary>
        /// Carries LastRun from pass to pass, so the schedule is measured per item; a freshly
        /// queued item starts with no last run.
        /// </summary>
        private class stackItem
        {
            public Guid CheckId { get; set; }
            public DateTime LastRun = DateTime.MinValue;
        }
    }
}
