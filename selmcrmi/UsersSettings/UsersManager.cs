using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Filtering;
using selmcrmi.FilteringConfig;

namespace selmcrmi.UsersSettings
{
    /// <summary>
    /// A user alerts are sent to.
    /// </summary>
    public class User
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string EmailAddress { get; set; }

        /// <summary>
        /// The events this user may see (stored as XML in the user's value "EventsFilter"); none
        /// set means all events.
        /// </summary>
        public Filter EventsFilter { get; set; }

        /// <summary>
        /// The filter every query of the user on the events table is ANDed with.
        /// </summary>
        public Filter GetUserFilter()
        {
            return EventsFilter ?? new Filter();
        }
    }

    public class Group
    {
        public Guid Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// The ids of the group's users (stored as the group's value "UsersIds", separated by '|').
        /// </summary>
        public List<Guid> UsersIds { get; set; } = new List<Guid>();
    }

    /// <summary>
    /// Users and groups, kept in the settings objects "ESM Settings.Users And Groups.Users" and
    /// "...Groups" with one child per id. Until other users are stored there is the administrator
    /// (NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator) in the group
    /// EventsManagerAdministrators, with ids fixed so that every program names them alike.
    /// </summary>
    public class UsersManager
    {
        private static readonly Guid AdministratorId = new Guid("6e0ad9a4-1f3b-4c52-9d1e-2a7f3c5b8e01");
        private static readonly Guid AdministratorsId = new Guid("6e0ad9a4-1f3b-4c52-9d1e-2a7f3c5b8e02");

        private static DObj Users
        {
            get { return ConfigMgr.GetObject("ESM Settings.Users And Groups.Users"); }
        }

        private static DObj Groups
        {
            get { return ConfigMgr.GetObject("ESM Settings.Users And Groups.Groups"); }
        }

        public List<User> GetUsers()
        {
            List<User> users = new List<User>();
            if (Users.Objs.Count == 0)
                users.Add(new User() { Id = AdministratorId, Name = NSESMSettings.NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator, EmailAddress = "" });
            foreach (DObj obj in Users.Objs.Values)
                users.Add(new User() { Id = obj.Id, Name = obj.Get("Name", ""), EmailAddress = obj.Get("EmailAddress", ""), EventsFilter = ReadFilter(obj.Get("EventsFilter", "")) });
            return users;
        }

        private static Filter ReadFilter(string xml)
        {
            return xml.Length == 0 ? null : (Filter)new XmlSerializer(typeof(Filter)).Deserialize(new StringReader(xml));
        }

        public List<Group> GetGroups()
        {
            List<Group> groups = new List<Group>();
            if (Groups.Objs.Count == 0)
                groups.Add(new Group() { Id = AdministratorsId, Name = "EventsManagerAdministrators", UsersIds = new List<Guid>() { AdministratorId } });
            foreach (DObj obj in Groups.Objs.Values)
            {
                Group group = new Group() { Id = obj.Id, Name = "" };
                DObjMapper.Read(obj, group);
                groups.Add(group);
            }
            return groups;
        }

        public User GetUserById(Guid id)
        {
            return GetUsers().Find(u => u.Id == id);
        }

        public User GetUserByName(string name)
        {
            return GetUsers().Find(u => string.Compare(u.Name, name, true) == 0);
        }

        public Group GetGroupById(Guid id)
        {
            return GetGroups().Find(g => g.Id == id);
        }

        public Group GetGroupByName(string name)
        {
            return GetGroups().Find(g => string.Compare(g.Name, name, true) == 0);
        }

        /// <summary>
        /// Stores the user's name, address and events filter under its id; FlushSettings writes them.
        /// </summary>
        public void UpdateUser(User user)
        {
            DObj obj = Users.GetObj(user.Id.ToString());
            obj.Id = user.Id;
            obj.Set("Name", user.Name);
            obj.Set("EmailAddress", user.EmailAddress);
            obj.Set("EventsFilter", user.EventsFilter == null ? "" : Utils.ObjectToXMLStr(user.EventsFilter));
        }
    }
}
