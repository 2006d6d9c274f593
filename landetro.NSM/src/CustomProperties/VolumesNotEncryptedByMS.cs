/*
 * Defines a volume-encryption check with a single Disk setting (default "C"). Its format rule is
 * the same as the disk-space check: one letter from A to Z, or two characters ending in a colon.
 * The all-properties class binds it to VolumesNotEncryptedByMS_Check, which passes each run to
 * WMI.Instance.VolumesNotEncryptedByMS.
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
    [CT("Volumes not encrypted")]
    [DataContract]
    [CD("Checks if there are volumes encrypted by Microsoft products")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    [WMI]
    public class VolumesNotEncryptedByMS_CustomProperties : CustomCheckPropeties
    {
        #region Properties

        [DataMember]
        [NotNullOrWhiteSpace]
        [System.ComponentModel.DefaultValue("C")]
        public string Disk
        {
            get { return GetProperty(() => Disk); }
            set { SetProperty(() => Disk, value); }
        }

        /// <summary>
        /// The rule applies only when the property being validated is Disk and the stored Disk is
        /// non-null. Any value longer than two characters, such as "C:\", returns the message. A
        /// null or empty Disk falls through to base validation.
        /// </summary>
        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            string message = Ex.Translate("Invalid disk");
            if (string.Compare(propertyName, Ex.N(() => Disk), false) == 0 && Disk != null)
            {
                if (Disk.Length > 2)
                {
                    return message;
                }
                else if (Disk.Length == 2 && !Disk.EndsWith(":"))
                {
                    return message;
                }
                else if (Disk.Length == 1)
                {
                    // Upper-casing first lets lowercase input pass: "d" becomes 'D' (68), which
                    // lies inside 65 to 90 ('A' to 'Z'). A digit such as "5" (53) is rejected.
                    char ch = Disk.ToUpperInvariant().ToCharArray()[0];
                    if (ch < 65 || ch > 90)
                    {
                        return message;
                    }
                }
            }

            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
        #endregion
    }

    [Serializable]
    [DataContract]
    [CheckType(typeof(VolumesNotEncryptedByMS_Check))]
    public class VolumesNotEncryptedByMS_AllProperties : landetro.NSM.Properties.CheckAllProperties<VolumesNotEncryptedByMS_CustomProperties>
    {
    }

    [Serializable]
    public class VolumesNotEncryptedByMS_Check : Check<VolumesNotEncryptedByMS_AllProperties>
    {
        public VolumesNotEncryptedByMS_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            WMI.Instance.VolumesNotEncryptedByMS(args, result);
        }
    }
}
