/*
 * Defines a disk free-space check with two settings, the drive Disk and the percentage Value, both
 * read and written through GetProperty/SetProperty. The all-properties class ties these settings
 * to DiskSpacePercent_Check, which passes each run to WMI.Instance.DiskSpacePercent.
 * ValidateProperty adds a drive-format rule before it defers to base validation.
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
    [CT("Disk space (percent)")]
    [DataContract]
    [CD("Check for disk free space on the target computer(s)")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    [WMI]
    public class DiskSpacePercent_CustomProperties : CustomCheckPropeties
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
        /// Declared bounds are 1 to 100, with a default of 10.
        /// </summary>
        [DataMember]
        [MinimIntValue(1)]
        [MaximIntValue(100)]
        [System.ComponentModel.DefaultValue(10)]
        public long Value
        {
            get { return GetProperty(() => Value); }
            set { SetProperty(() => Value, value); }
        }

        /// <summary>
        /// The extra rule runs only when the property being validated is Disk (a case-sensitive
        /// name match) and the stored Disk is non-null. The checks read the Disk property, not
        /// propertyValue. "c" and "C:" pass. "C:\" (length 3) and "CD" return the message. An empty
        /// string matches none of the three branches and reaches the base.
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
                    // The character is upper-cased first, so "c" becomes 'C' (67) and passes,
                    // while "1" is 49 and is rejected; 65 and 90 are 'A' and 'Z'.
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
    [CheckType(typeof(DiskSpacePercent_Check))]
    public class DiskSpacePercent_AllProperties : landetro.NSM.Properties.CheckAllProperties<DiskSpacePercent_CustomProperties>
    {
    }

    [Serializable]
    public class DiskSpacePercent_Check : Check<DiskSpacePercent_AllProperties>
    {
        public DiskSpacePercent_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            WMI.Instance.DiskSpacePercent(args, result);
        }
    }
}
