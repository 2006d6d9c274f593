using System.Collections.Generic;
using System.Collections;

namespace CheckAdmin
{
    /// <summary>
    /// This class represents an account: user-account or group-account.
    /// It's an base of all accounts - it's identical to an account that can not have members (users)
    /// but can belong to other groups.
    /// </summary>
    public class Account
    {
        /// <summary>
        /// The name of the account, domain\short-name or just short name.
        /// </summary>
        protected string name;

        /// <summary>
        /// SID of the account which authorise this account.
        /// </summary>
        protected string sid;

        /// <summary>
        /// The type of the account: user account or group accont.
        /// </summary>
        protected AccountType accountType;

        /// <summary>
        /// Location of the account: on machine or in the domain.
        /// </summary>
        protected LocationType locationType;

        // Properties
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        // Properties
        public string AccountSID
        {
            get { return sid; }
            set { sid = value; }
        }

        public LocationType LocationOfTheAccount
        {
            get { return locationType; }
            set { locationType = value; }
        }

        /// <summary>
        /// Delegates to the static overload, passing the stored full name.
        /// </summary>
        public string GetShortName()
        {
            return GetShortName(name);
        }

        public string GetMachineOrDomain()
        {
            return GetMachineOrDomain(name);
        }

        /// <summary>
        /// Always returns an empty string for any input, so callers get no short name from the
        /// account name.
        /// </summary>
        public static string GetShortName(string _userName)
        {
            return "";
        }

        /// <summary>
        /// Always returns an empty string for any input, so callers get no machine or domain part
        /// from the account name.
        /// </summary>
        public static string GetMachineOrDomain(string _userName)
        {
            return "";
        }

        /// <summary>
        /// Create an account.
        /// </summary>
        /// <param name="_name">Full account name.</param>
        /// <param name="_sid">SId of the account.</param>
        /// <param name="_locationType">Is it a domain account or a local machine account?</param>
        /// <param name="_accountType">Is it a user account or a group account?</param>
        public Account(string _name, string _sid, LocationType _locationType, AccountType _accountType)
        {
            name = _name;
            sid = _sid;
            locationType = _locationType;
            accountType = _accountType;
        }

        public void AddLocationsWhereAccountHasSpecialRole(Hashtable _listOfLocationsAndRoles)
        {
        }

        public void RemoveLocationsWhereAccountHasSpecialRole(Hashtable _listOfLocationsAndRoles)
        {
        }

        /// <summary>
        /// Make a clone of the account.
        /// </summary>
        /// <returns></returns>
        public virtual Account Clone()
        {
            // The copy carries only name, SID, location and account type; a subclass with more
            // state has to override this to keep that state.
            return new Account(name, sid, locationType, accountType);
        }
    }

    /// <summary>
    /// Specialised account.
    /// </summary>
    public class UserAccount : Account
    {
        /// <summary>
        /// The account type is fixed to userAccount, so callers only supply the name, SID and
        /// location.
        /// </summary>
        public UserAccount(string _name, string _sid, LocationType _locationType)
            : base(_name, _sid, _locationType, AccountType.userAccount)
        {
        }
    }

    /// <summary>
    /// Specialised account.
    /// </summary>
    public class GroupAccount : Account
    {
        /// <summary>
        /// The list with members of the group.
        /// </summary>
        protected List<string> members;

        /// <summary>
        /// The account type is fixed to groupAccount; members start as an empty list.
        /// </summary>
        public GroupAccount(string _name, string _sid, LocationType _locationType)
            : base(_name, _sid, _locationType, AccountType.groupAccount)
        {
            // Created here so AddMember, RemoveMember and GetMemberNames never meet a null list.
            members = new List<string>();
        }

        public void AddMember(string _newMember)
        {
            // No duplicate check: the same member name added twice is stored twice.
            members.Add(_newMember);
        }

        public void RemoveMember(string _member)
        {
            // List.Remove drops only the first matching entry and does nothing if the name is
            // absent, so a name added twice needs two removals.
            members.Remove(_member);
        }

        public List<string> GetMemberNames()
        {
            // A new list is built on every call, so callers can change the result without touching
            // the group's own membership.
            List<string> result = new List<string>();
            foreach(string member in members)
            {
                result.Add(member);
            }
            return result;
        }

        public override Account Clone()
        {
            // The clone gets its own member list through GetMemberNames, so later member changes
            // on either group do not reach the other.
            GroupAccount clone = new GroupAccount(name, sid, locationType);
            clone.members = GetMemberNames();
            return clone;
        }
    }
}
