/*
 * Describes a check on an NTP time server with a port and a timeout. The all-properties class ties
 * the settings to the check type, and the check hands each run to the MISC engine's
 * GetNetworkTime.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.NetworkInternet)]
    [CD("Check the availability of NTP time servers")]
    [CT("NTP time server")]
    [CH("")]
    [Serializable, DataContract]
    public class NTPTimeServer_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to 123, with MinimIntValue setting the lowest accepted port at 0.
        /// </summary>
        [DefaultValue(123)]
        [DataMember]
        [MinimIntValue(0)]
        public int Port { get { return GetProperty<int>(() => Port); } set { SetProperty(() => Port, value); } }

        /// <summary>
        /// The timeout defaults to 3000 ms and cannot be set below 10 ms.
        /// </summary>
        [DataMember,DefaultValue(3000)]
        [MinimIntValue(10)]
        public int TimeoutMs { get { return GetProperty<int>(() => TimeoutMs); } set { SetProperty(() => TimeoutMs, value); } }
    }

    [CheckType(typeof(NTPTimeServer_Check))]
    [Serializable, DataContract]
    public class NTPTimeServer_AllProperties : Properties.CheckAllProperties<NTPTimeServer_CustomProperties> { }

    [Serializable]
    public class NTPTimeServer_Check : Checks.Check<NTPTimeServer_AllProperties>
    {
        public NTPTimeServer_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }

        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            // GetNetworkTime receives the arguments and fills result; nothing else happens in this
            // override.
            Engine.MISC.Instance.GetNetworkTime(args, result);
        }
    }
}
