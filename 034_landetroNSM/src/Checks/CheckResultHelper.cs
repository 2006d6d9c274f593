using System;
using System.Linq;
using landetro.NSM.Attributes;
using landetro.NSM.CheckScheduler_DashboardCollector;
using landetro.NSM.Properties;
using selmcrmi.ComputersSettings;
using SqliteCacheRepositories.Model;

namespace landetro.NSM.Checks
{
    /// <summary>
    /// Hands the last result of a scheduled run to the dashboard: one count of success or failure
    /// for the check and computer on the day of the run (its noon, the time the dashboard's date
    /// filter looks for).
    /// </summary>
    public static class CheckResultHelper
    {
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
                DashboardCollectorNew.Instance.AddToBuffer(new MonitoringDashboardItem
                {
                    Event_Date = result.Date.Date.AddHours(12),
                    Computer = computer == null ? result.ComputerId.ToString() : computer.Name,
                    CheckId = properties.Id.ToString(),
                    CheckName = properties.GeneralPropeties.Name,
                    CheckType = title == null ? customType.Name : title.Text,
                    IsLinux = customType.FindFirstAttribute<LinuxAttribute>(true) != null,
                    SucceedCount = result.Success ? 1 : 0,
                    FailedCount = result.Success ? 0 : 1
                });
            }
            catch (Exception ex)
            {
                NSMLog.LogException(ex);
            }
        }
    }
}
