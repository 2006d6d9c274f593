/*
 * Describes a DNS lookup check: which record type to query, which host, which values to expect and
 * how to read the match. The overridden ValidateProperty makes the check on RecordValues depend on
 * the chosen record type. The all-properties class ties the settings to the check type, and the
 * check hands each run to the DNS engine.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.NetworkInternet)]
    [CD("Check DNS Server entries")]
    [CT("DNS server")]
    [CH("The DNS server check supports querying for multiple return values, which can be specified by separating the values with a comma(,).")]
    [Serializable, DataContract]
    public class DNSServer_CustomProperties : CustomCheckPropeties
    {
        [DataMember, DefaultValue(DNSRecordTypes.A)]
        public DNSRecordTypes DNSRecordType {get{return GetProperty<DNSRecordTypes>(() => DNSRecordType); } set{ SetProperty(()=>DNSRecordType, value); }}

        [DataMember, NotNullOrWhiteSpace]
        [DefaultValue("localhost")]
        public string HostOrDomainToQuery { get { return GetProperty<string>(() => HostOrDomainToQuery); } set { SetProperty(() => HostOrDomainToQuery, value); } }

        /// <summary>
        /// Per the CH text, this may hold several expected values separated by commas.
        /// </summary>
        [DataMember, NotNullOrWhiteSpace, SkipDefaultValue]
        [DefaultValue("74.125.232.210")]
        public string RecordValues { get { return GetProperty<string>(() => RecordValues); } set { SetProperty(() => RecordValues, value); } }

        [DataMember, DefaultValue(InterpretationTypes.FindAllIgnoreOther)]
        public InterpretationTypes InterpretationType { get { return GetProperty<InterpretationTypes>(() => InterpretationType); } set { SetProperty(() => InterpretationType, value); } }


        /// <summary>
        /// Applies the record-type rule to RecordValues only; every other property goes straight to
        /// the base validation.
        /// </summary>
        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            // The name comparison is case-sensitive, because ignoreCase is false.
            if (String.Compare(propertyName, Ex.N(() => RecordValues), false) == 0)
            {
                // For A or AAAA the method returns null and clears @continue without reaching the
                // base call. The attribute rules on RecordValues, such as NotNullOrWhiteSpace, are
                // then not applied here. Any other record type, for example MX, falls through to
                // the base validation.
                if (this.DNSRecordType == DNSRecordTypes.A || this.DNSRecordType == DNSRecordTypes.AAAA)
                {
                    @continue = false;
                    return null;
                }
            }
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }

    }

    [CheckType(typeof(DNSServer_Check))]
    [NoComputersProperties]
    [Serializable, DataContract]
    public class DNSServer_AllProperties : Properties.CheckAllProperties<DNSServer_CustomProperties>{}

    [Serializable]
    public class DNSServer_Check : Checks.Check<DNSServer_AllProperties>
    {
        public DNSServer_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }


        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            // The DNS engine runs the query and fills result.
            Engine.DNS.Instance.DNSServer(args, result);
        }
    }
}
