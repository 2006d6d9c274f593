/*
 * Runs the FTP check. The constructor only forwards the properties id and computer id to the base.
 * Each run passes its arguments and result object to Engine.MISC.Instance.FTP and does nothing
 * else.
 */
using System;
using landetro.NSM.Checks;
using landetro.NSM.Properties;
using EncryptionModule;
using landetro.NSM.Checks.Results;
using landetro.NSM.Checks.CT;
using landetro.NSM.DAL;
using landetro.NSM.CustomProperties;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    public class CheckFTP_Check : Checks.Check<CheckFTP_AllProperties>
    {

        public CheckFTP_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId) { }

        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            Engine.MISC.Instance.FTP(args, result);
        }
    }
}
