/*
 * Defines an editable CPU-usage limit for Linux targets and ties its properties type to
 * LinuxCPUUsage_Check through the CheckType attribute. The check hands each run to
 * SSH.Instance.LinuxCPUUsage, which reads the settings from the run arguments.
 */
using System;
using landetro.NSM.Checks;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using landetro.NSM.Engine;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace landetro.NSM.CustomProperties
{
    [Linux]
    [CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check global CPU usage on the target computer(s)"), CT("CPU usage"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxCPUUsage_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Default 50; the attributes limit the value to the range 1 to 100.
        /// </summary>
        [DataMember, DefaultValue(50), MinimIntValue(1), MaximIntValue(100)]
        public int MaxUsage
        {
            // Values are kept through GetProperty/SetProperty keyed by the property expression,
            // not in a backing field.
            get { return GetProperty(() => MaxUsage); }
            set { SetProperty(() => MaxUsage, value); }
        }
    }

    /// <summary>
    /// CreateCheck reads this attribute to decide which check class to instantiate.
    /// </summary>
    [CheckType(typeof(LinuxCPUUsage_Check))]
    [Serializable, DataContract]
    public class LinuxCPUUsage_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxCPUUsage_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxCPUUsage_Check : Check<LinuxCPUUsage_AllProperties>
    {
        public LinuxCPUUsage_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
		}
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            SSH.Instance.LinuxCPUUsage(args, result);
        }
    }
}
