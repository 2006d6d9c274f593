/*
 * Runs the HTTP check. The constructor only forwards the properties id and computer id to the
 * base. Each run passes its arguments and result object to Engine.MISC.Instance.CheckHTTP and does
 * nothing else.
 */
using System;
using landetro.NSM.Checks;
using landetro.NSM.Checks.Results;
using landetro.NSM.Checks.CT;
using landetro.NSM.DAL;
using landetro.NSM.CustomProperties;
using landetro.NSM.Dictionaries;
using landetro.NSM.Engine;


namespace landetro.NSM.CustomProperties
{
    [Serializable]
    public class CheckHTTP_Check : Checks.Check<CheckHTTP_AllProperties>
    {
        public CheckHTTP_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId) { }

        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            Engine.MISC.Instance.CheckHTTP(args, result);
        }
    }
}
