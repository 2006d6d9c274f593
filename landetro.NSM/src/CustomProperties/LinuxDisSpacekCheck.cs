/*
 * Defines the settings for a Linux disk space check and the check that runs with them.
 * LinuxDiskSpace_AllProperties names LinuxDiskSpace_Check as its check type, and that check passes
 * args and result to SSH.Instance.LinuxDiskSpace. The settings name a disk, a comparison kind, a
 * threshold and the threshold's unit.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization; 

using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
	[CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem)]
	[Serializable, DataContract, TPC("Custom properties"), CD("Check for free disk space on local and remote computer(s)"), Linux, CT("Disk space"), CH("")]
	public class LinuxDiskSpace_CustomProperties: CustomCheckPropeties
	{
		/// <summary>
		/// Marked NotNullOrWhiteSpace and defaulting to sda1. This class has no ValidateProperty
		/// override that could skip it.
		/// </summary>
		[DataMember, DefaultValue("sda1"), NotNullOrWhiteSpace]
		public string Disk
		{
			get { return this.GetProperty<string>(() => Disk); }
			set { this.SetProperty<string>(() => Disk, value); }
		}
		
		[DataMember, DefaultValue(DiskSpace_CheckTypes.HasAtLeast)]
		public DiskSpace_CheckTypes CheckType
		{
			get { return this.GetProperty<DiskSpace_CheckTypes>(() => CheckType); }
			set { this.SetProperty<DiskSpace_CheckTypes>(() => CheckType, value); }
		}
		
		/// <summary>
		/// Threshold read together with UMType. With the defaults it is 1024 in MB units, paired
		/// with the HasAtLeast check type.
		/// </summary>
		[DataMember, MinimIntValue(1), NotNullOrWhiteSpace]
		[DefaultValue(1024)]
		public long Value
		{
			get { return this.GetProperty<long>(() => Value); }
			set { this.SetProperty<long>(() => Value, value); }
		}

		[DefaultValue(UMTypes.MB)] 
		[DataMember]
		public UMTypes UMType 
		{ 
			get { return this.GetProperty<UMTypes>(() => UMType); } 
			set { this.SetProperty<UMTypes>(() => UMType, value); }
		}
		
		public LinuxDiskSpace_CustomProperties() 
		{
		}
	}

	[CheckType(typeof(LinuxDiskSpace_Check))]
	[Serializable, DataContract]
	public class LinuxDiskSpace_AllProperties: CheckAllProperties<LinuxDiskSpace_CustomProperties>
	{
	}
	
	[Serializable]
	public class LinuxDiskSpace_Check: Check<LinuxDiskSpace_AllProperties>
	{
		public LinuxDiskSpace_Check(Guid propertiesId, Guid computerId): base(propertiesId, computerId)
		{
		}
		
		protected override void CustomRun(ICheckRunArguments args, CheckResult result)
		{
			landetro.NSM.Engine.SSH.Instance.LinuxDiskSpace(args, result);
		}
	}
}
