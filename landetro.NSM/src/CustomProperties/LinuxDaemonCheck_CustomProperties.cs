/*
 * Holds the settings of a Linux daemon check: which daemon to look for and which status to test it
 * for. Both are serialized data members whose values are kept by the CustomCheckPropeties base
 * through GetProperty and SetProperty.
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
    /// <summary>
    /// CheckResultHelper.Publish looks for this Linux attribute on the type to set the dashboard
    /// item's IsLinux flag.
    /// </summary>
    [Linux]
	[CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check if the target daemon is running on the target Linux computer(s)"), CT("Daemon"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxDaemonCheck_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// A new check starts with the ssh daemon.
        /// </summary>
        [DataMember, DefaultValue("ssh"), NotNullOrWhiteSpace]
        public string DaemonName
        {
            get { return GetProperty(() => DaemonName); }
			set { SetProperty(() => DaemonName, value); }
        }

        /// <summary>
        /// The default status is IsRunning.
        /// </summary>
        [DataMember, DefaultValue(DaemonStatusTypes.IsRunning)]
        public DaemonStatusTypes Status
        {
            get { return GetProperty(() => Status); }
            set { SetProperty(() => Status, value); }
        }
    }
}
