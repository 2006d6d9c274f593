/*
 * Exposes group and user lookups through one UsersManager, held in a static field and shared by
 * every instance. The list methods copy the manager's results into arrays.
 */
using System;
using System.Linq;
using selmcrmi.UsersSettings;

namespace landetro.NSM
{
    /// <summary>
    /// This is a wrapper for the main functions in selmcrmi.UsersSettings assembly.
    /// </summary>
    public class UsersAndGroupsWrappers
    {
        private static UsersManager __usersManager = null;

        public static UsersManager Manager
        {
            get
            {
                // The manager is created on the first read of Manager and reused after that.
                if (__usersManager == null)
                {
                    __usersManager = new UsersManager();
                }
                
                return __usersManager;
            }
        }

        public Group[] GetGroups()
        {
            return Manager.GetGroups().ToArray();
        }
        public User[] GetUsers()
        {
            return Manager.GetUsers().ToArray();
        }

        public Group GetGroupById(Guid id)
        {
            return Manager.GetGroupById(id);
        }

        public User GetUserById(Guid id)
        {
            return Manager.GetUserById(id);
        }

    }
}
