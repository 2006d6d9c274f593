/*
 * Links the LinuxDaemonCheck_CustomProperties settings type to LinuxDaemonCheck_Check through the
 * CheckType attribute on LinuxDaemonCheck_AllProperties. Running the check hands args and result
 * to SSH.Instance.LinuxDaemonCheck.
 */
using System;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
	[Serializable, CheckType(typeof(LinuxDaemonCheck_Check)), DataContract]
	public class LinuxDaemonCheck_AllProperties: landetro.NSM.Properties.CheckAllProperties<LinuxDaemonCheck_CustomProperties>
	{
	}
	
	[Serializable]
	public class LinuxDaemonCheck_Check: Check<LinuxDaemonCheck_AllProperties>
	{
		/// <summary>
		/// Both ids go unchanged to the Check base constructor.
		/// </summary>
		public LinuxDaemonCheck_Check(Guid propertiesId, Guid computerId): base(propertiesId, computerId)
		{
		}
		
		protected override void CustomRun(ICheckRunArguments args, CheckResult result)
		{
			landetro.NSM.Engine.SSH.Instance.LinuxDaemonCheck(args, result);
		}
	}
}
