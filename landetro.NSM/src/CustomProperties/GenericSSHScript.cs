/*
 * Links a properties type to the check it creates: the CheckType attribute names
 * GenericSSHScript_Check, so CreateCheck on these properties builds that check. The check forwards
 * each run to SSH.Instance.GenericSSHScript, passing the run arguments and the result to fill.
 */
using System;
using landetro.NSM.Checks;
using landetro.NSM.CustomProperties;
using System.Diagnostics.CodeAnalysis;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using landetro.NSM.Engine;
using System.Runtime.Serialization;

namespace landetro.NSM.CustomProperties
{
    [CheckType(typeof(GenericSSHScript_Check))]
    [DataContract, Serializable]
    public class GenericSSHScript_AllProperties : landetro.NSM.Properties.CheckAllProperties<GenericSSHScript_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    public class GenericSSHScript_Check : Check<GenericSSHScript_AllProperties>
    {
        public GenericSSHScript_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }
        /// <summary>
        /// The base class catches any exception from this call and records it on the result.
        /// </summary>
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // START -- CUSTOM CODE - DO NOT MODIFY THIS TAG OR ANYTHING INSIDE THESE TAGS!!
            SSH.Instance.GenericSSHScript(args, result);
            // END -- CUSTOM CODE
        }
    }
}
