/*
 * Describes a check that connects to a TCP port, optionally over an encrypted connection. It can
 * send a command once connected and look for expected response text. The overridden
 * ValidateProperty makes the command and response fields required only when the switches that use
 * them are on. The all-properties class ties the settings to the check type, and the check hands
 * each run to the MISC engine.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.NetworkInternet)]
    [CD("Check local or remote servers by challenging a specific port")]
    [CT("TCP/IP")]
    [CH("In the 'Port' field, enter a valid TCP port number.\n The default 'Timeout' value is suitable for most connections")]
    [Serializable, DataContract]
    public class TCPIP_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to port 80. MinimIntValue sets the lowest accepted value at 0.
        /// </summary>
        [DataMember, DefaultValue(80)]
        [MinimIntValue(0)]
        public int Port { get { return GetProperty<int>(() => Port); } set { SetProperty(() => Port, value); } }

        [DataMember, DefaultValue(false)]
        public bool EncryptedConnection { get { return GetProperty<bool>(() => EncryptedConnection); } set { SetProperty(() => EncryptedConnection, value); } }

        [DataMember, DefaultValue(false)]
        public bool SendCommandWhenConnected { get { return GetProperty<bool>(() => SendCommandWhenConnected); } set { SetProperty(() => SendCommandWhenConnected, value); } }

        [DataMember, NotNullOrWhiteSpace]
        public string CommadText { get { return GetProperty<string>(() => CommadText); } set { SetProperty(() => CommadText, value); } }

        [DataMember, NotNullOrWhiteSpace]
        public bool CheckResponseText { get { return GetProperty<bool>(() => CheckResponseText); } set { SetProperty(() => CheckResponseText, value); } }

        [DataMember, NotNullOrWhiteSpace]
        public string ResponseText { get { return GetProperty<string>(() => ResponseText); } set { SetProperty(() => ResponseText, value); } }

        /// <summary>
        /// The timeout defaults to 7000 ms, which is 7 seconds, and cannot go below 10 ms.
        /// </summary>
        [DataMember, DefaultValue(7000)]
        [MinimIntValue(10)]
        public int TimeoutMs { get { return GetProperty<int>(() => TimeoutMs); } set { SetProperty(() => TimeoutMs, value); } }

        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            // When SendCommandWhenConnected is off, CommadText and ResponseText are both skipped,
            // whatever CheckResponseText holds.
            if (Ex.OR(propertyName, () => CommadText, () => ResponseText))
            {
                if (!SendCommandWhenConnected)
                {
                    @continue = false;
                    return null;
                }
            }

            // The command switch is on at this point. ResponseText is still skipped unless
            // CheckResponseText is on. Example: with the command on and the response check off,
            // CommadText reaches the base rules, but ResponseText returns null here.
            if (Ex.OR(propertyName, () => ResponseText))
            {
                if (!CheckResponseText)
                {
                    @continue = false;
                    return null;
                }
            }

            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }
    
    [CheckType(typeof(TCPIP_Check))]
    [Serializable, DataContract]
    public class TCPIP_AllProperties : Properties.CheckAllProperties<TCPIP_CustomProperties> { }
    
    [Serializable]
    public class TCPIP_Check : Checks.Check<TCPIP_AllProperties>
    {
        public TCPIP_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }


        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            // The MISC engine opens the connection and fills result.
            Engine.MISC.Instance.TCPIP(args, result);
        }
    }
}
