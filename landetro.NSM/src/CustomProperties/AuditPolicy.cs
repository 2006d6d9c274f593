/*
 * Defines an audit-policy check that has no settings of its own. The empty custom-properties class
 * carries only attributes. The all-properties class binds it to AuditPolicy_Check through
 * CheckType and its generic base, and the check hands each run to MISC.Instance.AuditPolicy.
 */
using System;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Engine;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [CT("Audit policy")]
    [DataContract]
    [CD("Checks the audit status of all event categories in the audit policy ")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class AuditPolicy_CustomProperties : CustomCheckPropeties
    {
    }

    [Serializable]
    [CheckType(typeof(AuditPolicy_Check))]
    [DataContract]
    public class AuditPolicy_AllProperties : landetro.NSM.Properties.CheckAllProperties<AuditPolicy_CustomProperties>
    {
    }

    [Serializable]
    public class AuditPolicy_Check : Check<AuditPolicy_AllProperties>
    {
        public AuditPolicy_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // CustomRun returns void, so anything this run reports has to go through the result
            // object passed on to MISC.
            MISC.Instance.AuditPolicy(args, result);
        }
    }
}
