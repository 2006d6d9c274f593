/*
 * Defines the folder size check. Unlike the checks here that forward to WMI.Instance, its
 * CustomRun forwards to MISC.Instance.FolderSize, though the settings class still carries the WMI
 * attribute. The settings give a folder path, a size and its unit.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(FolderSize_Check))]
    public class FolderSize_AllProperties : landetro.NSM.Properties.CheckAllProperties<FolderSize_CustomProperties>
    {

    }

    [Serializable]
    [WMI]
    [DataContract]
    [TPC("Custom properties")]
    [CT("Folder size")]
    [CD("Check disk space used by a folder on the target computer(s)")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class FolderSize_CustomProperties : CustomCheckPropeties
    {
        [DataMember]
        [DefaultValue(@"C:\Program Files")]
        [NotNullOrWhiteSpace]
        public string FolderName { get { return this.GetProperty(() => FolderName); } set { this.SetProperty(() => FolderName, value); } }

        /// <summary>
        /// Defaults to 1024 with MinimIntValue(1). UMType below has no DefaultValue attribute, so
        /// its starting value is whatever GetProperty yields for an unset property.
        /// </summary>
        [DataMember]
        [DefaultValue(1024)]
        [MinimIntValue(1)]
        public long SizeValue { get { return this.GetProperty(() => SizeValue); } set { this.SetProperty(() => SizeValue, value); } }

        [DataMember]
        public UMTypes UMType { get { return this.GetProperty(() => UMType); } set { this.SetProperty(() => UMType, value); } }
    }

    [Serializable]
    public class FolderSize_Check : Check<FolderSize_AllProperties>
    {
        public FolderSize_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        /// <summary>
        /// The check adds no logic of its own; args and result go unchanged to FolderSize.
        /// </summary>
        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.MISC.Instance.FolderSize(args, result);
        }
    }
}
