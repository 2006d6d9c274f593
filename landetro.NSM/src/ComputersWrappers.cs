using System;
using System.Collections.Generic;
using System.Linq;
using selmcrmi.ComputersSettings;

namespace landetro.NSM
{
    /// <summary>
    /// What a check needs of the computer it runs on: its name and the logins, the group's where
    /// the computer inherits its credentials.
    /// </summary>
    [Serializable]
    public class ComputerInfoWrapper
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SSHUser { get; set; }
        public string SSHPrivateKey { get; set; }
        public string SSHKeyPassphrase { get; set; }
    }

    /// <summary>
    /// The computers and groups of the event sources settings (selmcrmi.ComputersSettings) as the
    /// checks and the monitoring page use them.
    /// </summary>
    public static class ComputersManagerWrapper
    {
        private static ComputersManager Manager
        {
            get { return new ComputersManager(); }
        }

        public static ComputerGroupInfo[] GetGroups()
        {
            return ComputersManager.GetGroups().ToArray();
        }

        public static ComputerGroupInfo GetGroupById(Guid id)
        {
            return Manager.GetGroup(id);
        }

        public static ComputerGroupInfo GetGroup(ComputerInfo computer)
        {
            return Manager.GetGroup(computer.GroupId);
        }

        public static ComputerInfo[] GetComputers(Guid groupId)
        {
            return Manager.GetComputers(groupId).ToArray();
        }

        public static ComputerInfo[] GetAllComputers()
        {
            return Manager.GetAllComputers().ToArray();
        }

        public static ComputerInfo GetComputerById(Guid id)
        {
            return Manager.GetComputerById(id);
        }

        /// <summary>
        /// The computers the ids stand for, each once: a computer's own id, or every computer of a
        /// group; ids of neither are left out.
        /// </summary>
        public static List<Guid> GetVerifiedList(Guid[] ids)
        {
            List<Guid> ret = new List<Guid>();
            foreach (Guid id in ids)
            {
                IEnumerable<Guid> computers = GetComputerById(id) != null
                    ? new[] { id }
                    : GetComputers(id).Select(c => c.Id);
                ret.AddRange(computers.Where(c => !ret.Contains(c)));
            }
            return ret;
        }

        /// <summary>
        /// The computer with its logins; null for an unknown id.
        /// </summary>
        public static ComputerInfoWrapper GetComputerInfo(Guid id)
        {
            ComputerInfo computer = GetComputerById(id);
            if (computer == null)
                return null;
            EventSourceSettings login = computer;
            if (computer.InheritCredentials)
                login = (EventSourceSettings)GetGroup(computer) ?? computer;
            return new ComputerInfoWrapper
            {
                Id = computer.Id,
                Name = computer.Name,
                UserName = login.UserName,
                Password = login.Password,
                SSHUser = login.SSHUser,
                SSHPrivateKey = login.SSHPrivateKey,
                SSHKeyPassphrase = login.SSHKeyPassphrase
            };
        }
    }
}
