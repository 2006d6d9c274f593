/*
 * Defines the LDAP query check, whose CustomRun forwards to MISC.Instance.LDAPQuery. Its only
 * setting is PerformServerAuthentication, which defaults to true. Unlike most settings classes
 * here, it has no WMI attribute.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(LDAPQuery_Check))]
    public class LDAPQuery_AllProperties : landetro.NSM.Properties.CheckAllProperties<LDAPQuery_CustomProperties>
    {

    }

    [Serializable]
    [DataContract]
    [TPC("Custom properties")]
    [CT("LDAP query")]
    [CD("Check the status of the LDAP services on the target computer(s)")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class LDAPQuery_CustomProperties : CustomCheckPropeties
    {
        [DataMember]
        [DefaultValue(true)]
        public bool PerformServerAuthentication { get { return this.GetProperty(() => PerformServerAuthentication); } set { this.SetProperty(() => PerformServerAuthentication, value); } }
    }

    [Serializable]
    public class LDAPQuery_Check : Check<LDAPQuery_AllProperties>
    {
        /// <summary>
        /// Both ids go unchanged to the Check base constructor; the check keeps no state of its
        /// own.
        /// </summary>
        public LDAPQuery_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.MISC.Instance.LDAPQuery(args, result);
        }
    }
}
