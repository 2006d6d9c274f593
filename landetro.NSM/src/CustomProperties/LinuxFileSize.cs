/*
 * Settings for a Linux file-size check: the path, a size limit and a unit type. CheckType binds
 * them to LinuxFileSize_Check, which hands each run to SSH.Instance.LinuxFileSize.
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
    [CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check the size of a file on the target computer(s)"), CT("File size"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxFileSize_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Must not be blank; defaults to /etc/passwd.
        /// </summary>
        [DefaultValue("/etc/passwd")]
        [NotNullOrWhiteSpace, DataMember]
        public string FileName
        {
            get { return GetProperty(() => FileName); }
            set { SetProperty(() => FileName, value); }
        }

        // property: SizeValue
        [DataMember, DefaultValue(1024), MinimIntValue(1)]
        public long SizeValue
        {
            get { return GetProperty(() => SizeValue); }
            set { SetProperty(() => SizeValue, value); }
        }

        /// <summary>
        /// No DefaultValue attribute here, unlike FileName and SizeValue.
        /// </summary>
        [DataMember]
        public UMTypes UMType
        {
            get { return GetProperty(() => UMType); }
            set { SetProperty(() => UMType, value); }
        }
    }

    /// <summary>
    /// CreateCheck instantiates the class named here with this properties Id and a computer id.
    /// </summary>
    [CheckType(typeof(LinuxFileSize_Check))]
    [Serializable, DataContract]
    public class LinuxFileSize_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxFileSize_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxFileSize_Check : Check<LinuxFileSize_AllProperties>
    {
        public LinuxFileSize_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }
        /// <summary>
        /// The base Run retries this call up to FailAfter times while it reports an error.
        /// </summary>
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            SSH.Instance.LinuxFileSize(args, result);
        }
    }
}
