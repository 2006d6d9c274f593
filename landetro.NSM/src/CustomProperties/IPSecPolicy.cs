/*
 * Defines an IPSec policy-status check with no settings of its own. The all-properties class binds
 * the empty custom-properties class to IPSecPolicy_Check. Each run is forwarded to
 * MISC.Instance.IPSecPolicy with the same args and result.
 */
using System;
using landetro.NSM;
using landetro.NSM.Checks;
using landetro.NSM.Engine;
using landetro.NSM.Attributes;
using System.Runtime.Serialization;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [CT("IP Sec policy status")]
    [DataContract]
    [CD("Checks the status of IPSec policies")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class IPSecPolicy_CustomProperties : CustomCheckPropeties
    {
    }

    [Serializable]
    [CheckType(typeof(IPSecPolicy_Check))]
    [DataContract]
    [NotUsed]
    public class IPSecPolicy_AllProperties : landetro.NSM.Properties.CheckAllProperties<IPSecPolicy_CustomProperties>
    {
    }

    [Serializable]
    public class IPSecPolicy_Check : Check<IPSecPolicy_AllProperties>
    {
        /// <summary>
        /// Both identifiers go to the Check base unchanged, and this class keeps no other state.
        /// </summary>
        public IPSecPolicy_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            MISC.Instance.IPSecPolicy(args, result);
        }
    }
}
