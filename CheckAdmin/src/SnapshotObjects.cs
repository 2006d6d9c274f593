using System;
using System.Collections;
using System.Collections.Generic;

using System.Management; // for querying WMI

namespace CheckAdmin
{
	/// <summary>
	/// This object holds all of the snapshotted objects:
	/// users
	/// groups
	/// 
	/// it exposes these through methods for manipulations
	/// all collections are threadsafe.  see: http://msdn.microsoft.com/en-us/library/system.collections.hashtable.synchronized(VS.80).aspx
	/// </summary>
	public class SnapshotObjects
	{
		private Hashtable users;
		private Hashtable groups;

		public SnapshotObjects()
		{
			// Synchronized wrappers make single reads and writes thread-safe, but enumerating Keys
			// or Values is not; a concurrent add or remove during a foreach throws.
			users = Hashtable.Synchronized(new Hashtable());
			groups = Hashtable.Synchronized(new Hashtable());
		}

		public List<GroupAccount> Groups
		{
			get 
			{ 
				List<GroupAccount> retval = new List<GroupAccount>();
				// Copies into a new list so callers can change the result without touching the
				// table. A cast fails if a group entry is not a GroupAccount.
				foreach(GroupAccount grp in groups.Values)
				{
					retval.Add(grp);
				}
				return retval;
			}
		}

		public bool AddUserAccount(Account _account)
		{
			bool retval = false;
			try
			{				
				// Indexer assignment, so a duplicate name replaces the earlier account instead of
				// throwing. A null name throws and is only logged.
				users[_account.Name] = _account;				
			}
			catch(Exception ex)
			{
                Logger.LANDETROLog.LogError("ERROR: unexpected error adding user account {0}, error: {1}", _account.Name, ex.Message);
			}
			// Always false, even on success; callers cannot use it to detect failure.
			return retval;
		}

		public bool AddGroupAccount(Account _account)
		{
			bool retval = false;
			try
			{				
				groups[_account.Name] = _account;				
			}
			catch(Exception ex)
			{
				Logger.LANDETROLog.LogError("ERROR: unexpected error adding group account {0}, error: {1}", _account.Name, ex.Message);
			}
			return retval;
		}

		public void RemoveMemberFromGroup(string _userName, string _groupName)
		{
			// An unknown group name is ignored silently.
			if(groups.ContainsKey(_groupName))
			{
				((GroupAccount)groups[_groupName]).RemoveMember(_userName);
			}
		}

		public bool RemoveUserAccount(string _accountName)
		{
			bool retval = false;
			try
			{
				if(users.ContainsKey(_accountName))
				{
					users.Remove(_accountName);					
				}

				// Runs even when the user was not in the table, so stale memberships are still
				// cleared.
				foreach(string grpName in groups.Keys)
				{
					RemoveMemberFromGroup(_accountName, grpName);
				}
			}
			catch(Exception ex)
			{
				Logger.LANDETROLog.LogError("ERROR: unexpected error removing user account {0}, error: {1}", _accountName, ex.Message);
			}
			return retval;
		}

		public bool RemoveGroupAccount(string _accountName)
		{
			bool retval = false;
			try
			{
				if(groups.ContainsKey(_accountName))
				{
					// Removed before the loop so the group is not scanned for itself.
					groups.Remove(_accountName);					
				}

				//if its a group we also need to make sure that it is removed from all the OTHER groups
				foreach(string grpName in groups.Keys)
				{
					RemoveMemberFromGroup(_accountName, grpName);
				}
			}
			catch(Exception ex)
			{
				Logger.LANDETROLog.LogError("ERROR: unexpected error removing group account {0}, error: {1}", _accountName, ex.Message);
			}
			return retval;
		}
		
		public Account GetAccountObject(string _name)
		{
            Logger.LANDETROLog.LogInfo("Getting account object {0}", _name);
			// Users are checked first, so a name present in both tables resolves to the user.
			if(users.ContainsKey(_name))
			{
                Logger.LANDETROLog.LogInfo("Found account object {0} in users", _name);
				return (Account)users[_name];
			}
			else if(groups.ContainsKey(_name))
			{
                Logger.LANDETROLog.LogInfo("Found account object {0} in groups", _name);
				return (Account)groups[_name];
			}
			else
			{
                Logger.LANDETROLog.LogInfo("NOT found account object {0}", _name);
				return null;
			}
		}

		/// <summary>
		/// clone is designed so that you can create a new SnapshotObjects object from data being read into memory
		/// or you can do a snapshot of the current state of things
		/// </summary>
		/// <returns></returns>
		public SnapshotObjects Clone()
		{
			// Each account is cloned, so the copy does not share Account objects with this
			// snapshot.
			SnapshotObjects clone = new SnapshotObjects();
			
			//clone all the users first
			foreach(string key in users.Keys)
			{
                clone.users[key] = ((Account)users[key]).Clone();
			}

			//clone all the groups now
			foreach(string key in groups.Keys)
			{
				clone.groups[key] = ((Account)groups[key]).Clone();
			}

			return clone;
		}

		public bool IsGroup(string _accountName)
		{
			return groups.ContainsKey(_accountName);
		}

		public void RemoveAll()
		{
			groups.Clear();
			users.Clear();
		}
	}
}
