/*
 * Runs the VBScript check. The constructor forwards both ids to the base, and each run passes its
 * arguments and result object to Engine.WMI.Instance.VBScript.
 */
using System;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using landetro.NSM.Dictionaries;
using landetro.NSM.DAL;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    public class VBScript_Check : Checks.Check<VBScript_AllProperties>
    {

        public VBScript_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId) { }

        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            Engine.WMI.Instance.VBScript(args, result);
        }

        
    }
}
