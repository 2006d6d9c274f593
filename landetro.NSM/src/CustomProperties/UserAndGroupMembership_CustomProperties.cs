/*
 * Defines the group membership check, whose CustomRun hands its arguments to
 * WMI.Instance.UserAndGroupMembership. The settings name a domain, a group and the allowed
 * members. Every setting is marked NotNullOrWhiteSpace, and the class does not override
 * ValidateProperty.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(UserAndGroupMembership_Check))]
    public class UserAndGroupMembership_AllProperties : landetro.NSM.Properties.CheckAllProperties<UserAndGroupMembership_CustomProperties>
    {

    }

    [Serializable]
    [WMI]
    [DataContract]
    [TPC("Custom properties")]
    [CT("Users and groups members")]
    [CD("Check group allowed members on the target computer(s)")]
    [CH("Only the names in the 'Allowed members' list are supposed to be member of the group")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class UserAndGroupMembership_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to DomainName, and Group below defaults to NSMAdministrators; both pass
        /// NotNullOrWhiteSpace as they stand.
        /// </summary>
        [DataMember]
        [DefaultValue("DomainName")]
        [NotNullOrWhiteSpace]
        public string Domain { get { return this.GetProperty(() => Domain); } set { this.SetProperty(() => Domain, value); } }

        [DataMember]
        [DefaultValue("NSMAdministrators")]
        [NotNullOrWhiteSpace]
        public string Group { get { return this.GetProperty(() => Group); } set { this.SetProperty(() => Group, value); } }

        /// <summary>
        /// A single string holds the whole member list. The default separates names with a comma
        /// and a space, and this class does no splitting or trimming of it.
        /// </summary>
        [DataMember]
        [DefaultValue("SampleUserA, SampleUserB")]
        [NotNullOrWhiteSpace]
        public string AllowedMembers { get { return this.GetProperty(() => AllowedMembers); } set { this.SetProperty(() => AllowedMembers, value); } }
    }

    [Serializable]
    public class UserAndGroupMembership_Check : Check<UserAndGroupMembership_AllProperties>
    {
        public UserAndGroupMembership_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        /// <summary>
        /// args and result go unchanged to UserAndGroupMembership; the check adds no logic of its
        /// own.
        /// </summary>
        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.UserAndGroupMembership(args, result);
        }
    }
}
