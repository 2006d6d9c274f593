/*
 * Settings for a Linux file-existence check: the path, whether the file should exist, and an
 * optional text the file must contain. ValidateProperty loosens validation of that text, so it
 * only has to be filled in when the file must exist and must contain it. CheckType binds the
 * properties to LinuxFileExistence_Check, which forwards runs to SSH.Instance.LinuxFileExistence.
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
    [CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check that the file exists, and optionally check if it contains a particular text"), TPC("Custom properties"), CT("File existence"), CH("")]
    [Serializable, DataContract]
    public class LinuxFileExistence_CustomProperties : CustomCheckPropeties
    {
        [NotNullOrWhiteSpace, DefaultValue("/etc/passwd"), DataMember]
        public string FileName
        {
            get { return GetProperty(() => FileName); }
            set { SetProperty(() => FileName, value); }
        }

        /// <summary>
        /// Defaults to Exists; DoesNotExist switches off validation of StringInFile.
        /// </summary>
        [DefaultValue(FileExistence_Types.Exists), DataMember]
        public FileExistence_Types FileExistence_Types
        {
            get { return GetProperty(() => FileExistence_Types); }
            set { SetProperty(() => FileExistence_Types, value); }
        }

        [DataMember]
        [DefaultValue(false)]
        public bool MustContainsString
        {
            get { return GetProperty(() => MustContainsString); }
            set { SetProperty(() => MustContainsString, value); }
        }

        /// <summary>
        /// Its default "" would break NotNullOrWhiteSpace, so ValidateProperty only checks it when
        /// it is in use.
        /// </summary>
        [DataMember, NotNullOrWhiteSpace, DefaultValue("")]
        public string StringInFile
        {
            get { return GetProperty(() => StringInFile); }
            set { SetProperty(() => StringInFile, value); }
        }

        /// <summary>
        /// With the defaults (Exists, MustContainsString false), StringInFile "" passes because its
        /// check is skipped. With Exists and MustContainsString true, the value goes to
        /// base.ValidateProperty.
        /// </summary>
        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            if (Ex.OR(propertyName, () => StringInFile))
            {
                // For StringInFile it sets @continue to false and returns null instead of calling
                // the base validator.
                if (this.FileExistence_Types == FileExistence_Types.DoesNotExist) { @continue = false; return null; }
                if (!this.MustContainsString) { @continue = false; return null; }
            }
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }

    [CheckType(typeof(LinuxFileExistence_Check))]
    [Serializable, DataContract]
    public class LinuxFileExistence_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxFileExistence_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxFileExistence_Check : Check<LinuxFileExistence_AllProperties>
	{
		public LinuxFileExistence_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
		{
		}
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            SSH.Instance.LinuxFileExistence(args, result);
        }
    }
}
