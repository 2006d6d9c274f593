/*
 * Defines the physical disk condition check, which has no settings of its own. Its custom
 * properties class is empty, so only what CustomCheckPropeties provides is stored, and CustomRun
 * forwards to WMI.Instance.PhisicalDiskCondition.
 */
using System;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(PhysicalDiskCondition_Check))]
    public class PhysicalDiskCondition_AllProperties : landetro.NSM.Properties.CheckAllProperties<PhysicalDiskCondition_CustomProperties>
    {

    }

    [WMI]
    [Serializable]
    [DataContract]
    [TPC("Custom properties")]
    [CT("Physical disk condition")]
    [CD("Check the physical health of the disk drives on the target computer(s)")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class PhysicalDiskCondition_CustomProperties : CustomCheckPropeties
    {

    }

    [Serializable]
    public class PhysicalDiskCondition_Check : Check<PhysicalDiskCondition_AllProperties>
    {
        public PhysicalDiskCondition_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        /// <summary>
        /// args and result pass through untouched, so the whole outcome of this check comes from
        /// PhisicalDiskCondition.
        /// </summary>
        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.PhisicalDiskCondition(args, result);
        }
    }
}
