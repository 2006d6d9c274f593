/*
 * Runs the PowerShell check. The constructor forwards both ids to the base, and each run passes
 * its arguments and result object to Engine.MISC.Instance.PowerShellMethod.
 */
using System;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using landetro.NSM.Dictionaries;
using landetro.NSM.DAL;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    public class PowerShell_Check : Checks.Check<PowerShell_AllProperties>
    {

        public PowerShell_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId) { }


        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            Engine.MISC.Instance.PowerShellMethod(args, result);
        }
    }
}
