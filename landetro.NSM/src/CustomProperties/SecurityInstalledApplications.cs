/*
 * Defines an installed-applications check with two settings. OperationType defaults to AtLeastOne,
 * and ApplicationSignatures is a required string whose default comes from GetDefaultValue rather
 * than an attribute. The all-properties class ties them to InstalledApplications_Check, which
 * forwards each run to WMIRegistry.Instance.InstalledApplications.
 */
using System;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Engine;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [CT("Installed applications")]
    [DataContract]
    [CD("Checks if some applications are installed")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class InstalledApplications_CustomProperties : CustomCheckPropeties
    {
        #region Properties
        [System.ComponentModel.DefaultValue(CheckInstalledApplicationsOperationTypes.AtLeastOne)]
        [DataMember]
        public CheckInstalledApplicationsOperationTypes OperationType
        {
            get { return GetProperty(() => OperationType); }
            set { SetProperty(() => OperationType, value); }
        }
        
        /// <summary>
        /// This property has no DefaultValue attribute, so the override below is the only place in
        /// this class that gives it a starting value.
        /// </summary>
        [DataMember]
        [NotNullOrWhiteSpace]
        public string ApplicationSignatures
        {
            get { return GetProperty(() => ApplicationSignatures); }
            set { SetProperty(() => ApplicationSignatures, value); }
        }
        #endregion

        /// <summary>
        /// Only ApplicationSignatures is handled here: it returns a fixed comma-separated list and
        /// sets hasDefaultValue to true. Every other name, including OperationType, is answered by
        /// the base implementation, which has to assign the out parameter on that path.
        /// </summary>
        protected override object GetDefaultValue(object instance, string propertyName, out bool hasDefaultValue)
        {
            if (Ex.OR(propertyName, () => ApplicationSignatures))
            {
                // The first entry is wrapped in quotes and keeps a trailing space inside them.
                string defaultVal = "\"ISA \", Threat management gateway, Internet security, Online armor, Firewall";

                hasDefaultValue = true;
                return defaultVal;
            }
            else return base.GetDefaultValue(instance, propertyName, out hasDefaultValue);
        }
    }

    [Serializable]
    [DataContract]
    [CheckType(typeof(InstalledApplications_Check))]
    public class InstalledApplications_AllProperties : landetro.NSM.Properties.CheckAllProperties<InstalledApplications_CustomProperties>
    {
    }

    [Serializable]
    public class InstalledApplications_Check : Check<InstalledApplications_AllProperties>
    {
        public InstalledApplications_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            WMIRegistry.Instance.InstalledApplications(args, result);
        }
    }
}
