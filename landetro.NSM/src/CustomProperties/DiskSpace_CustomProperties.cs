/*
 * Defines the disk free space check, whose CustomRun forwards to WMI.Instance.DiskSpace.
 * DiskSpace_AllProperties wraps DiskSpace_CustomProperties and names DiskSpace_Check through
 * CheckType. The settings give a drive, a comparison kind, an amount and its unit. The only local
 * validation is a shape check on Disk, which runs before base validation.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(DiskSpace_Check))]
    public class DiskSpace_AllProperties : landetro.NSM.Properties.CheckAllProperties<DiskSpace_CustomProperties>
    {

    }

    [Serializable]
    [WMI]
    [DataContract]
    [TPC("Custom properties")]
    [CT("Disk space")]
    [CD("Check for disk free space on the target computer(s)")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class DiskSpace_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to the bare letter C, which passes the one-character branch of
        /// ValidateProperty.
        /// </summary>
        [DataMember]
        [DefaultValue("C")]
        [NotNullOrWhiteSpace]
        public string Disk { get { return this.GetProperty(() => Disk); } set { this.SetProperty(() => Disk, value); } }

        [DataMember]
        [DefaultValue(DiskSpace_CheckTypes.HasAtLeast)]
        public DiskSpace_CheckTypes CheckType { get { return this.GetProperty(() => CheckType); } set { this.SetProperty(() => CheckType, value); } }

        /// <summary>
        /// Defaults to 1024 and is paired with UMType, whose default is MB.
        /// </summary>
        [DataMember]
        [DefaultValue(1024)]
        [MinimIntValue(1)]
        [NotNullOrWhiteSpace]
        public long Value { get { return this.GetProperty(() => Value); } set { this.SetProperty(() => Value, value); } }

        [DataMember]
        [DefaultValue(UMTypes.MB)]
        public UMTypes UMType { get { return GetProperty(() => UMType); } set { SetProperty(() => UMType, value); } }

        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            string message = Ex.Translate("Invalid disk");
            // This block runs only when Disk is non-null and propertyName compares equal,
            // case-sensitively, to the result of Ex.N for Disk. In every other case the call goes
            // straight to base validation.
            if(Disk != null && string.Compare(propertyName, Ex.N(() => Disk), false) == 0)
            {
                if(Disk.Length > 2)
                    return message;

                // Two characters pass only when the second is a colon, so D: is accepted. C:\ is
                // already rejected by the length check above.
                if(Disk.Length == 2 && !Disk.EndsWith(":"))
                    return message;

                // A single character is upper-cased and must lie in ASCII 65 to 90, that is A to
                // Z: d becomes D (68) and passes, while 7 (55) fails. An empty string matches none
                // of these branches and reaches base validation.
                if(Disk.Length == 1)
                {
                    char character = Disk.ToUpperInvariant().ToCharArray()[0];
                    if(((int)character) < 65 || ((int)character) > 90)
                        return message;
                }
            }

            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }

    [Serializable]
    public class DiskSpace_Check : Check<DiskSpace_AllProperties>
    {
        public DiskSpace_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.DiskSpace(args, result);
        }
    }
}
