/*
 * Defines the process running check, whose CustomRun forwards to WMI.Instance.ProcessRunning.
 * ProcessRunning_AllProperties names CheckAllProperties through the landetro.NSM.Properties using
 * instead of the full namespace the other files use. The single setting is the process name.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [CheckType(typeof(ProcessRunning_Check))]
    [DataContract]
    public class ProcessRunning_AllProperties : CheckAllProperties<ProcessRunning_CustomProperties>
    {

    }

    [Serializable]
    [WMI]
    [CH("")]
    [DataContract]
    [TPC("Custom properties")]
    [CT("Process running")]
    [CD("Check that a process is running on the target computer(s)")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class ProcessRunning_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to explorer.exe, given with its file extension, and is marked
        /// NotNullOrWhiteSpace.
        /// </summary>
        [DataMember]
        [DefaultValue("explorer.exe")]
        [NotNullOrWhiteSpace]
        public string ProcessName { get { return GetProperty(() => ProcessName); } set { SetProperty(() => ProcessName, value); } }

    }

    [Serializable]
    public class ProcessRunning_Check : Check<ProcessRunning_AllProperties>
    {
        public ProcessRunning_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        /// <summary>
        /// The check adds nothing itself; args and result go unchanged to ProcessRunning.
        /// </summary>
        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.ProcessRunning(args, result);
        }
    }
}
