/*
 * Defines a CPU usage check as three linked types: CPUUsage_AllProperties names CPUUsage_Check
 * through CheckType, CPUUsage_CustomProperties holds MaxUsage and ProcessorNumber, and the check's
 * CustomRun passes its args and result unchanged to WMI.Instance.CPUUsage.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(CPUUsage_Check))]
    public class CPUUsage_AllProperties : landetro.NSM.Properties.CheckAllProperties<CPUUsage_CustomProperties>
    {

    }

    [Serializable]
    [WMI]
    [DataContract]
    [TPC("Custom properties")]
    [CT("CPU usage")]
    [CD("Check global CPU usage on the target computer(s)")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class CPUUsage_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// MaxUsage defaults to 50 and carries MinimIntValue(1) and MaximIntValue(100). It has no
        /// backing field here: reads and writes go through GetProperty/SetProperty, keyed by a
        /// lambda that names the property itself.
        /// </summary>
        [DataMember]
        [DefaultValue(50)]
        [MaximIntValue(100)]
        [MinimIntValue(1)]
        public int MaxUsage { get { return this.GetProperty(() => MaxUsage); } set { this.SetProperty(() => MaxUsage, value); } }

        /// <summary>
        /// Defaults to 0 and carries MinimIntValue(0), so 0 is an accepted value and is also the
        /// starting one.
        /// </summary>
        [DataMember]
        [DefaultValue(0)]
        [MinimIntValue(0)]
        public int ProcessorNumber { get { return this.GetProperty(() => ProcessorNumber); } set { this.SetProperty(() => ProcessorNumber, value); } }
    }

    [Serializable]
    public class CPUUsage_Check : Check<CPUUsage_AllProperties>
    {
        public CPUUsage_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.CPUUsage(args, result);
        }
    }
}
