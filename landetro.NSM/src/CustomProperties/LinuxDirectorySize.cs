/*
 * Holds the settings for a directory-size check on Linux targets: which directory, a size limit
 * and a unit type. The CheckType attribute binds the properties to LinuxDirectorySize_Check, whose
 * CustomRun passes the run arguments and result to SSH.Instance.LinuxDirectorySize.
 */
using System;
using landetro.NSM.Checks;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using landetro.NSM.Engine;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace landetro.NSM.CustomProperties
{
    [Linux]
    [CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check disk space used by a directory on the target computer(s)"), CT("Directory size"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxDirectorySize_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Must not be null or whitespace; defaults to /bin.
        /// </summary>
        [NotNullOrWhiteSpace, DefaultValue("/bin"), DataMember]
        public string FolderName
        {
            get { return GetProperty(() => FolderName); }
            set { SetProperty(() => FolderName, value); }
        }

        /// <summary>
        /// Declared as long, with a minimum of 1 and a default of 1024.
        /// </summary>
        [DataMember, MinimIntValue(1), DefaultValue(1024)]
        public long SizeValue
        {
            get { return GetProperty(() => SizeValue); }
            set { SetProperty(() => SizeValue, value); }
        }

        /// <summary>
        /// Unlike the other two settings, this one has no DefaultValue attribute.
        /// </summary>
        [DataMember]
        public UMTypes UMType
        {
            get { return GetProperty(() => UMType); }
            set { SetProperty(() => UMType, value); }
        }
    }

    [CheckType(typeof(LinuxDirectorySize_Check))]
    [Serializable, DataContract]
    public class LinuxDirectorySize_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxDirectorySize_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxDirectorySize_Check : Check<LinuxDirectorySize_AllProperties>
    {
        public LinuxDirectorySize_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // Any exception thrown here is caught by the base Run and counted as a failed attempt.
            SSH.Instance.LinuxDirectorySize(args, result);
        }
    }
}
