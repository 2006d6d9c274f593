/*
 * Settings for a Linux group-membership check: a group name and the members allowed in it.
 * CheckType binds these properties to LinuxUserAndGroupMembership_Check, which hands each run to
 * SSH.Instance.LinuxUserAndGroupMembership.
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
	[CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check group member on the target computer(s)"), CT("Users and groups members"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxUserAndGroupMembership_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Required non-blank text; the default is only a sample value.
        /// </summary>
        [DataMember, DefaultValue("NSMAdm_Grp"), NotNullOrWhiteSpace]
		public string Group { get { return GetProperty(() => Group); } set { SetProperty(() => Group, value); } }

        /// <summary>
        /// Several names are held in one string; the default separates them with a comma and a
        /// space.
        /// </summary>
        [DefaultValue("UserOne, UserTwo"), NotNullOrWhiteSpace, DataMember]
        public string AllowedMembers
		{
			get { return GetProperty(() => AllowedMembers); }
			set { SetProperty(() => AllowedMembers, value); }
		}
    }

    [CheckType(typeof(LinuxUserAndGroupMembership_Check))]
    [Serializable, DataContract]
    public class LinuxUserAndGroupMembership_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxUserAndGroupMembership_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxUserAndGroupMembership_Check : Check<LinuxUserAndGroupMembership_AllProperties>
    {
        public LinuxUserAndGroupMembership_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }
        /// <summary>
        /// The base Run catches exceptions thrown here and counts the attempt as failed.
        /// </summary>
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            SSH.Instance.LinuxUserAndGroupMembership(args, result);
        }
    }
}
