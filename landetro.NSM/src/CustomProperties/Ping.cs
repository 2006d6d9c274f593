/*
 * Defines the ICMP ping check as three types that work together: a property set holding the ping
 * options, a wrapper that ties that set to a check type, and the check that runs it. Each option
 * is read and stored through the GetProperty/SetProperty pair, keyed by a lambda that names the
 * property, with defaults and minimums given by attributes. Validation adds one rule linking the
 * receive count to the send count, then hands over to the base class. A run passes its arguments
 * and result object to a shared ping routine.
 */
using System;
using landetro.NSM.Checks;
using System.ComponentModel;
using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Properties;

/// <summary>
/// Ping check definition classes
/// </summary>
namespace landetro.NSM.CustomProperties
{
    [Serializable]  
    [System.Runtime.Serialization.DataContract]    
    [CD("Check availability of the target computer(s)")]
    [CT("ICMP ping")]
    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.NetworkInternet)]
    [CH("The ICMP Ping function checks the availability of a remote host by sending ICMP Echo commands and waiting for the response")]
    public class Ping_CustomProperties : CustomCheckPropeties
    {
        [System.Runtime.Serialization.DataMember]
        [DefaultValue(icmp_PingTypes.PingResponse)]
        public icmp_PingTypes PingType
        {
            get { return GetProperty(() => PingType); }
            set { SetProperty(() => PingType, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [DefaultValue(5)]
        [MinimIntValue(1)]
        public int SendCount
        {
            get { return GetProperty(() => SendCount); }
            set { SetProperty(() => SendCount, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [DefaultValue(4)]
        [MinimIntValue(1)]
        public int Receive_Count
        {
            get { return GetProperty(() => Receive_Count); }
            set { SetProperty(() => Receive_Count, value); }
        }
        
        [System.Runtime.Serialization.DataMember]
        [DefaultValue(3000)]
        [MinimIntValue(100)]
        public int TimeOutInMs
        {
            get { return GetProperty(() => TimeOutInMs); }
            set { SetProperty(() => TimeOutInMs, value); }
        }

        /// <summary>
        /// Returns an error message for an invalid value, or whatever the base validation returns.
        /// With the defaults, SendCount 5 and Receive_Count 4 pass, while Receive_Count 6 against
        /// SendCount 5 returns the translated message.
        /// </summary>
        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            if (string.CompareOrdinal(propertyName, N(() => Receive_Count)) == 0)
            {
                // Compares the current stored values of both properties, not propertyValue.
                if (Receive_Count > this.SendCount)
                {
                     return string.Format( Translate("Must be less or equal than 'send count'"), this.SendCount);
                }
            }
            // Every other property, and a Receive_Count within the send count, falls through to
            // the base validation.
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }



    }

    /// <summary>
    /// Names Ping_Check as its check type and adds no members of its own.
    /// </summary>
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    [CheckType(typeof(Ping_Check))]
    public class Ping_AllProperties : CheckAllProperties<Ping_CustomProperties>
    {
    }

    /// <summary>
    /// Ping check
    /// </summary>
    [Serializable]
    public class Ping_Check : Check<Ping_AllProperties>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertiesId">This id as to be the properties that generated the check</param>
        /// <param name="computerId">Target computer id for this check</param>
        public Ping_Check(System.Guid propertiesId, System.Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        /// <summary>
        /// Passes the run arguments and the result object straight to the shared ping routine and
        /// does no work of its own.
        /// </summary>
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            MISC.Instance.Ping(args,result);
        }
    }
}
