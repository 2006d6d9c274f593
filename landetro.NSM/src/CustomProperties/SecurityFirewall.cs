/*
 * Defines a firewall-status check with three boolean profile flags: Domain and Standard are on by
 * default and Public is off. ValidateProperty keeps at least one flag set. The all-properties
 * class ties the settings to MSFirewallNotEnabled_Check, which forwards each run to
 * WMIRegistry.Instance.MSFirewallNotEnabled.
 */
using System;
using System.Runtime.Serialization;
using landetro.NSM;
using landetro.NSM.Checks;
using landetro.NSM.Engine;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [CT("Microsoft firewall not enabled")]
    [DataContract]
    [CD("Check the status of Microsoft firewall")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class MSFirewallNotEnabled_CustomProperties : CustomCheckPropeties
    {
        #region Properties

        [DataMember]
        [System.ComponentModel.DefaultValue(true)]
        public bool CheckDomainProfile
        {
            get { return GetProperty(() => CheckDomainProfile); }
            set { SetProperty(() => CheckDomainProfile, value); }
        }

        [DataMember]
        [System.ComponentModel.DefaultValue(false)]
        public bool CheckPublicProfile
        {
            get { return GetProperty(() => CheckPublicProfile); }
            set { SetProperty(() => CheckPublicProfile, value); }
        }

        [DataMember]
        [System.ComponentModel.DefaultValue(true)]
        public bool CheckStandardProfile
        {
            get { return GetProperty(() => CheckStandardProfile); }
            set { SetProperty(() => CheckStandardProfile, value); }
        }

        /// <summary>
        /// Whichever profile flag is being validated, the rule tests all three stored flags
        /// together. With the defaults (true, false, true) it passes. Turning off Domain and
        /// Standard while Public is still false makes it fail, whatever propertyValue holds. Names
        /// other than these three skip straight to the base.
        /// </summary>
        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            if (Ex.OR(propertyName, 
                () => CheckDomainProfile,
                () => CheckPublicProfile,
                () => CheckStandardProfile))
            {
                if (!CheckDomainProfile &&
                    !CheckPublicProfile &&
                    !CheckStandardProfile)
                {
                    // Clearing @continue tells the caller to stop. Returning here also means
                    // base.ValidateProperty is not reached for this call, so the translated
                    // message is the only result.
                    @continue = false;
                    return Ex.Translate("check at least one option");
                }
            }

            // This path is reached when at least one flag is true, or when another property is
            // being validated.
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
        #endregion
    }

    [Serializable]
    [DataContract]
    [CheckType(typeof(MSFirewallNotEnabled_Check))]
    public class MSFirewallNotEnabled_AllProperties : landetro.NSM.Properties.CheckAllProperties<MSFirewallNotEnabled_CustomProperties>
    {
    }

    [Serializable]
    public class MSFirewallNotEnabled_Check : Check<MSFirewallNotEnabled_AllProperties>
    {
        public MSFirewallNotEnabled_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            WMIRegistry.Instance.MSFirewallNotEnabled(args, result);
        }
    }
}
