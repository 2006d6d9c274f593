/*
 * Lets a user name a partition to inspect on Linux/Unix targets, and binds these properties to
 * LinuxDiskPartition_Check through CheckType. Each run of the check is passed unchanged to
 * SSH.Instance.LinuxDiskPartition.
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
    [CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Checks the state of mounted drives on the Linux/Unix based target computer(s)"), CT("Disk partition"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxDiskPartition_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Required non-blank text; the default is only a sample name.
        /// </summary>
        [DataMember, DefaultValue("SS01_Pri_NetSrv"), NotNullOrWhiteSpace]
		public string PartitionName { get { return GetProperty(() => PartitionName); } set { SetProperty(() => PartitionName, value); } }
    }

    [CheckType(typeof(LinuxDiskPartition_Check))]
    [Serializable, DataContract]
    public class LinuxDiskPartition_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxDiskPartition_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxDiskPartition_Check : Check<LinuxDiskPartition_AllProperties>
    {
        public LinuxDiskPartition_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // The run arguments carry the properties from which the partition name is read.
            SSH.Instance.LinuxDiskPartition(args, result);
        }
    }
}
