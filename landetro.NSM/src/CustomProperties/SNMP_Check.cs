/*
 * Runs the SNMP check. The constructor forwards both ids to the base, and each run passes its
 * arguments and result object to Engine.MISC.Instance.SNMP.
 */
using System;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using landetro.NSM.Dictionaries;
using landetro.NSM.DAL;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    public class SNMP_Check : Checks.Check<SNMP_AllProperties>
    {
        public SNMP_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId) { }

        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            Engine.MISC.Instance.SNMP(args, result);
        }
    }
}
