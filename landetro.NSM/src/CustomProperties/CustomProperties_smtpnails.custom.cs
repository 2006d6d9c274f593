/*
 * Links the SMTP mail server settings type to its check, and each run is passed to the MISC
 * engine's SMTPMailBox. The engine fills the result.
 */
using System;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [CheckType(typeof(SMTPMailServer_Check))]
    [Serializable, DataContract]
    public class SMTPMailServer_AllProperties : Properties.CheckAllProperties<SMTPMailServer_CustomProperties> { }

    [Serializable]
    public class SMTPMailServer_Check : Checks.Check<SMTPMailServer_AllProperties>
    {
        public SMTPMailServer_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }


        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            Engine.MISC.Instance.SMTPMailBox(args, result);
        }
    }
}
