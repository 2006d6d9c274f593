using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using DLibCommon.Row;
using DLibConnector;
using Logic;
using landetro.NSM.Attributes;
using landetro.NSM.CheckScheduler_DashboardCollector;
using landetro.NSM.Properties;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using SqliteCacheRepositories.Model;

namespace landetro.NSM.Checks
{
    /// <summary>
    /// Hands the last result of a scheduled run to the dashboard: one count of success or failure
    /// for the check and computer on the day of the run (its noon, the time the dashboard's date
    /// filter looks for), with the count of the action event it generated, then that event.
    /// </summary>
    public static class CheckResultHelper
    {
        /// <summary>
        /// Per check and computer: the state of the last result, the results in that state and
        /// when the last event in that state was generated.
        /// </summary>
        private class State
        {
            public bool Success;
            public int Results;
            public DateTime LastEvent = DateTime.MinValue;
        }

        private static readonly ConcurrentDictionary<string, State> states = new ConcurrentDictionary<string, State>();

        /// <summary>
        /// args: the CheckResult, the ActionEvents in force for the run, and a flag kept for the
        /// callers. Runs on a pool thread; errors are logged.
        /// </summary>
        public static void Publish(object[] args)
        {
            try
            {
                CheckResult result = (CheckResult)args[0];
                AllProperties properties = result.AllProperties;
                ComputerInfo computer = ComputersManagerWrapper.GetComputerById(result.ComputerId);
                Type customType = properties.CustomPropertiesObject == null ? properties.GetType() : properties.CustomPropertiesObject.GetType();
                CTAttribute title = customType.FindFirstAttribute<CTAttribute>(true);
                string computerName = computer == null ? result.ComputerId.ToString() : computer.Name;
                bool generated = IsEventDue(result, (ActionEvents)args[1]);
                DashboardCollectorNew.Instance.AddToBuffer(new MonitoringDashboardItem
                {
                    Event_Date = result.Date.Date.AddHours(12),
                    Computer = computerName,
                    CheckId = properties.Id.ToString(),
                    CheckName = properties.GeneralPropeties.Name,
                    CheckType = title == null ? customType.Name : title.Text,
                    IsLinux = customType.FindFirstAttribute<LinuxAttribute>(true) != null,
                    SucceedCount = result.Success ? 1 : 0,
                    FailedCount = result.Success ? 0 : 1,
                    GeneratedEvents = generated ? 1 : 0
                });
                if (generated)
                    SaveEvent(result, (ActionEvents)args[1], computerName);
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
            }
        }

        /// <summary>
        /// A result generates an event when the check switched state and the switch-state box is
        /// ticked, or when the trigger takes its state and RunEvery lets it: every result
        /// (Continuous); the state's first result, then one RunEveryMinutes minutes or more after
        /// the state's last event (Minutes); the state's first result, then every
        /// RunEveryMessages-th one (Signals).
        /// </summary>
        private static bool IsEventDue(CheckResult result, ActionEvents actionEvents)
        {
            State state = states.GetOrAdd(result.AllProperties.Id + ":" + result.ComputerId, key => new State { Success = result.Success });
            lock (state)
            {
                bool switched = state.Success != result.Success;
                if (switched)
                {
                    state.Success = result.Success;
                    state.Results = 0;
                    state.LastEvent = DateTime.MinValue;
                }
                state.Results++;
                bool due = actionEvents.GenerateTriggerType == GenerateTriggerTypes.FailsOrSucceeds || (actionEvents.GenerateTriggerType == GenerateTriggerTypes.Succeeds) == result.Success;
                if (actionEvents.RunEvery == ActionEventsRunEvery.Minutes)
                    due &= result.Date >= state.LastEvent.AddMinutes(actionEvents.RunEveryMinutes);
                else if (actionEvents.RunEvery == ActionEventsRunEvery.Signals)
                    due &= (state.Results - 1) % actionEvents.RunEveryMessages == 0;
                if (!due && !(switched && actionEvents.GenerateAuditEventAfterRecoverState))
                    return false;
                state.LastEvent = result.Date;
                return true;
            }
        }

        /// <summary>
        /// The event of the checked computer: a Windows event of the active monitoring log (the
        /// first log of that type, else "Active Monitoring"), event id 0, the check's name as its
        /// source, the result's messages as its message and the severity of its state (the
        /// Severity's value) as its severity. Like the product's own events it goes through the
        /// event processing rules into the main event database.
        /// </summary>
        private static void SaveEvent(CheckResult result, ActionEvents actionEvents, string computerName)
        {
            List<LogTableInfo> logs = DbStructureInfo.GetLogTablesInfo(LogType.LT_ActiveMonitoring);
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", 1);
            rows[0].SetValue("monitored machine", computerName);
            rows[0].SetValue("log format", "windows");
            rows[0].SetValue("log name", logs.Count > 0 ? logs[0].LogName : "Active Monitoring");
            rows[0].SetValue("event id", 0);
            rows[0].SetValue("date", result.Date);
            rows[0].SetValue("time", result.Date);
            rows[0].SetValue("source", result.AllProperties.GeneralPropeties.Name);
            rows[0].SetValue("severity", (int)(result.Success ? actionEvents.SuccessSeverity : actionEvents.FailedSeverity));
            rows[0].SetValue("message", string.Join(Environment.NewLine, result.Messages));
            LogicProcessor.ProcessEventsSync(rows);
        }
    }
}
