/*
 * Defines a process-running check for Linux targets with one setting, the process name. Here the
 * CheckType attribute points to LinuxProcessRunning_UIHelperCheck, so that is the class
 * CreateCheck builds, and it forwards runs to SSH.Instance.LinuxProcessRunning.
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
	[CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check processes running on the target computer(s)"), CT("Process running"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxProcessRunning_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Must not be blank; defaults to init.
        /// </summary>
        [NotNullOrWhiteSpace, DefaultValue("init"), DataMember]
        public string ProcessName
        {
			get { return GetProperty(() => ProcessName); }
            set { SetProperty(() => ProcessName, value); }
        }
    }

    [CheckType(typeof(LinuxProcessRunning_UIHelperCheck))]
    [Serializable, DataContract]
    public class LinuxProcessRunning_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxProcessRunning_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxProcessRunning_UIHelperCheck : Check<LinuxProcessRunning_AllProperties>
	{
		/// <summary>
		/// Its (Guid, Guid) signature is the one CreateCheck passes to Activator.CreateInstance.
		/// </summary>
		public LinuxProcessRunning_UIHelperCheck(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
		{
		}
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            SSH.Instance.LinuxProcessRunning(args, result);
        }
    }
}
