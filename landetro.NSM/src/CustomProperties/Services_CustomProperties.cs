/*
 * Defines the Windows services check, whose CustomRun forwards to WMI.Instance.Services. The
 * settings choose a ServiceNameRules value, a service name, and a ServiceStatus value that
 * defaults to Running.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(Services_Check))]
    public class Services_AllProperties : landetro.NSM.Properties.CheckAllProperties<Services_CustomProperties>
    {

    }

    [Serializable]
    [WMI]
    [DataContract]
    [TPC("Custom properties")]
    [CT("Services")]
    [CD("Check if services are running on the target computer(s)")]
    [CH("To access services properties: Start > Settings > Control Panel > Administrative Tools > Services")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class Services_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to DisplayName, and the default ServiceName, Automatic Updates, is written in
        /// display-name form to match.
        /// </summary>
        [DataMember]
        [DefaultValue(ServiceNameRules.DisplayName)]
        public ServiceNameRules NameRule { get { return GetProperty(() => NameRule); } set { SetProperty(() => NameRule, value); } }

        [DataMember]
        [DefaultValue("Automatic Updates")]
        [NotNullOrWhiteSpace]
        [SkipDefaultValue]
        public string ServiceName { get { return GetProperty(() => ServiceName); } set { SetProperty(() => ServiceName, value); } }

        /// <summary>
        /// This property shares its name with the ServiceStatus enum. In the attribute,
        /// ServiceStatus.Running resolves to the enum member, while the accessors use
        /// this.ServiceStatus to name the property itself.
        /// </summary>
        [DataMember]
        [DefaultValue(ServiceStatus.Running)]
        public ServiceStatus ServiceStatus { get { return this.GetProperty(() => this.ServiceStatus); } set { this.SetProperty(() => this.ServiceStatus, value); } }
    }

    [Serializable]
    public class Services_Check : Check<Services_AllProperties>
    {
        public Services_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.Services(args, result);
        }
    }
}
