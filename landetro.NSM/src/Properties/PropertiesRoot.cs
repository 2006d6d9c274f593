using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interfaces;
using MiscUtils.Sync;
using selmcrmi;

namespace landetro.NSM.Properties
{
	/// <summary>
	/// Root of the check tree. It is loaded from the properties XML under the Data folder next to
	/// the executing assembly, and default checks missing from that file are merged in.
	/// </summary>
	[Serializable()]
	[DataContract()]
	public class PropertiesRoot : AllProperties
	{
		/// <summary>
		/// This is the cached tree for ServiceInstance. It is reset to null when the file watcher
		/// sees the properties file change, so the next access reads the file again.
		/// </summary>
		private static PropertiesRoot _lastRead = null;
		private static readonly object syncRoot = new object();

		#region All Properties Changed
		public static event EventHandler<AllPropertiesChangedEventArgs> AllPropertiesChanged;
		/// <summary>
		/// Raises AllPropertiesChanged with a null sender. Exceptions thrown by handlers are logged
		/// and swallowed, so one failing subscriber never reaches the caller.
		/// </summary>
		public static void OnAllPropertiesChanged(AllProperties item)
		{
			if (null == AllPropertiesChanged)
			{
				// no one is connected we can just exit.
				return;
			}
			try
			{
				AllPropertiesChangedEventArgs e = new AllPropertiesChangedEventArgs(item);
				AllPropertiesChanged(null, e);
			}
			catch (Exception ex)
			{
				LANDETROLog.LogError("[OnAllPropertiesChanged]: {0}", ex.ToString());
			}
		}
		#endregion

		private const string PROPERTIES_FILE_NAME = "GFINSM_Checks_Properties.xml";
		private static PropertiesRoot __root;
		private const string DEFAULT_FILE_NAME = "GFINSM_Default_Checks.xml";
		/// <summary>
		/// The Data folder is resolved from the executing assembly's location, not from the working
		/// directory.
		/// </summary>
		public static readonly string OUTPUT_PATH = new FileInfo(Assembly.GetExecutingAssembly().Location).DirectoryName;
		public static readonly string DATA_PATH = Path.Combine(OUTPUT_PATH, "Data");

		private static readonly string OUTPUT_FILE_NAME = Path.Combine(DATA_PATH, PROPERTIES_FILE_NAME);
		private static readonly string EXCHANGE_DEFAULT_CHECKS = Path.Combine(DATA_PATH, DEFAULT_FILE_NAME);

		public static readonly Guid EXCHANGE_FOLDER_ID = new Guid("82eddd67-a902-4cba-9439-32afd4d0c86c");
		public static readonly Guid EXCHANGE_2007_FOLDER_ID = new Guid("edee918a-1af0-4469-a9bd-7959b6d846f5");
		public static readonly Guid EXCHANGE_2010_FOLDER_ID = new Guid("6e1f63f4-5b6b-42e9-9dc9-faa2ea5aaa0e");
		public static readonly Guid EXCHANGE_2013_FOLDER_ID = new Guid("b7f3fd19-3ba3-4a87-a485-a1eb8fa6f97c");
		private static PropertiesRoot _defaultsChecks = null;

		#region Events
		/// <summary>
		/// True for the generic Exchange folder and for each of the three versioned Exchange folder
		/// ids.
		/// </summary>
		public static bool IsExchangeFolder(Guid id)
		{
			bool bRet = id == EXCHANGE_FOLDER_ID;
			bRet = bRet || id == EXCHANGE_2007_FOLDER_ID;
			bRet = bRet || id == EXCHANGE_2010_FOLDER_ID;
			bRet = bRet || id == EXCHANGE_2013_FOLDER_ID;
			return bRet;
		}

		/// <summary>
		/// Loads the tree lazily on first access without any lock. Two threads that arrive together
		/// can each call Read, and the last one to finish wins.
		/// </summary>
		public static PropertiesRoot Instance
		{
			get
			{
				if (null == __root)
					__root = Read();
				return __root;
			}
		}
		#region Private calls for propert construction

		/// <summary>
		/// Read properties from file GFINSM_Checks_Properties.xml
		/// </summary>
		/// <returns></returns>
		private static PropertiesRoot Read()
		{
			PropertiesRoot ret = null;
			// This named mutex serializes file access with Save and with any other holder of the
			// same name, including other processes.
			SafeMutex sm = new SafeMutex(selmcrmi.MutexNames.CHECK_MONITORING);
			try
			{
				sm.WaitOne();
				string propertiesFileName = OUTPUT_FILE_NAME;
				if (File.Exists(propertiesFileName))
				{
					try
					{
						string content = File.ReadAllText(propertiesFileName);
						// A corrupt or unreadable file is only logged. The code then falls through
						// to a fresh empty root, so Read always returns a non-null tree.
						ret = Ex.DCDeserialize<PropertiesRoot>(content);
					}
					catch (Exception ex)
					{
						LANDETROLog.LogException(ex);//Here might throws excetions of thread abort as well
					}
				}
				if (null == ret)
				{
					ret = new PropertiesRoot();
				}
				try
				{
					// Defaults are merged on every read. The file is written back only when it did
					// not exist yet, so merged defaults reach an existing file only through a
					// later Save.
					ReadDefaultChecks(ret);
					//Save the file
					if (!File.Exists(OUTPUT_FILE_NAME))
					{
						var content = Ex.DCSerilalize(ret);
						File.WriteAllText(OUTPUT_FILE_NAME, content);
					}
				}
				catch (Exception ex)
				{
					LANDETROLog.LogException(ex);//Here might throws excetions of thread abort as well
				}
			}
			finally
			{
				sm.Release();
			}
			return ret;
		}

		/// <summary>
		/// Copy exchange folders to the roots based on NSM Exchange
		/// </summary>
		/// <param name="ret"></param>
		private static void CopyExchangeFolders(PropertiesRoot ret)
		{
			// Each Find result is cast with "as", so a missing folder gives null and the
			// CopyFolder and Children calls below would throw.
			FolderAllProperties eFolder2007 = (ret.Find(EXCHANGE_2007_FOLDER_ID) as FolderAllProperties);
			FolderAllProperties eFolder2010 = (ret.Find(EXCHANGE_2010_FOLDER_ID) as FolderAllProperties);
			FolderAllProperties eFolder2013 = (ret.Find(EXCHANGE_2013_FOLDER_ID) as FolderAllProperties);

			// The 2010 and 2013 folders receive detached clones of the 2007 children. The clones
			// then get fresh ids so they never collide with the 2007 ids in Find.
			CopyFolder(eFolder2007, eFolder2010);
			CopyFolder(eFolder2007, eFolder2013);

			foreach (AllProperties item in eFolder2010.Children)
				ChangeTheId(item);
			foreach (AllProperties item in eFolder2013.Children)
				ChangeTheId(item);
		}

		private static void DumpExchangCheckIds(FolderAllProperties folderAllProperties)
		{
			System.Diagnostics.Trace.WriteLine(string.Format("#region {0}", folderAllProperties.GeneralPropeties.Name));
			foreach (AllProperties item in folderAllProperties.Children)
			{
				string msg = string.Format("{0}: {1}", item.Id.ToString(), item.GeneralPropeties.Name);
				System.Diagnostics.Trace.WriteLine(msg);
			}
			System.Diagnostics.Trace.WriteLine("#endregion");
		}
		/// <summary>
		/// Gives the item and each of its sub-objects a new Guid. Anything that looked them up by
		/// their old ids no longer matches.
		/// </summary>
		private static void ChangeTheId(AllProperties item)
		{
			item.Id = Guid.NewGuid();
			item.GeneralPropeties.Id = Guid.NewGuid();
			item.ActionEvents.Id = Guid.NewGuid();
			item.TargetComputers.Id = Guid.NewGuid();
			item.ScheduleScaning.Id = Guid.NewGuid();
			item.CustomPropertiesObject.Id = Guid.NewGuid();
		}

		/// <summary>
		/// Read Defaults checks and if the check is not in the root then add it.
		/// This will make sure that emailaction list is there.
		/// If email action list is empty then there is no checks to this checks.
		/// </summary>
		/// <param name="root"></param>
		private static void ReadDefaultChecks(PropertiesRoot root)
		{
			// Walks only the top-level children of the defaults. The recursive overload descends
			// into the rest of the tree.
			foreach (AllProperties exchange in DefaultsChecks.Children)
				ReadDefaultChecks(root, exchange);
		}
		/// <summary>
		/// Create new instance of the default checks
		/// </summary>
		public static PropertiesRoot DefaultsChecks
		{
			get
			{
				// Cached after the first call. The file is still read when it is missing, and the
				// exception from that read is what falls back to an empty root in the catch.
				if (_defaultsChecks == null)
				{
					if (!File.Exists(EXCHANGE_DEFAULT_CHECKS))
					{
						_defaultsChecks = new PropertiesRoot();
					}
					try
					{
						string content = File.ReadAllText(EXCHANGE_DEFAULT_CHECKS);
						_defaultsChecks = Ex.DCDeserialize<PropertiesRoot>(content);
						// This one default check is normalized before use: it gets a description
						// if it has none, it is disabled, and any FileExistence file name is
						// cleared.
						var check = _defaultsChecks.Find(new Guid("90f9522c-2053-4c47-afcc-5408932e9ed1"));
						if (check != null)
						{
							if (string.IsNullOrWhiteSpace(check.GeneralPropeties.Description))
								check.GeneralPropeties.Description = "Check that the file exists, and optionally check if it contains a particular text";
							if (check.GeneralPropeties.Enable)
								check.GeneralPropeties.Enable = false;
							var fileExistence = check.CustomPropertiesObject as CustomProperties.FileExistence_CustomProperties;
							if (fileExistence != null)
							{
								if (!string.IsNullOrWhiteSpace(fileExistence.FileName))
									fileExistence.FileName = string.Empty;
							}
						}
					}
					catch (Exception ex)
					{
						LANDETROLog.LogError("[PropertiesRoot].[DefaultsChecks] {0}", ex.ToString());
						_defaultsChecks = new PropertiesRoot();
					}
				}
				return _defaultsChecks;
			}
		}

		/// <summary>
		/// Walks up the Parent chain, starting at child itself, and returns the first T that
		/// satisfies cond. A null cond accepts the first T found. It returns null if the chain ends
		/// without a match.
		/// </summary>
		public static T FindFirstAllProprtiesType<T>(IChild child, Func<T, Boolean> cond) where T : AllProperties
		{
			if (null == child)
				return default(T);
			T findItem = child as T;
			if (null != findItem)
				if (null != cond)
					if (cond(findItem))
						return findItem;
					else
						//continue to find the other items.
						;
				else
					return findItem;
			IChild parent = child.Parent as IChild;
			if (null == parent)
				return default(T);
			return FindFirstAllProprtiesType<T>(parent, cond);
		}


		public static void CopyFolder(FolderAllProperties from, FolderAllProperties to)
		{
			foreach (AllProperties item in from.Children)
			{
				var clonedObj = item.GetDetachedClone();
				to.AddChildren(clonedObj);
			}
		}

		/// <summary>
		/// This method gives the ability to find out if the node 
		/// in exchange folder.
		/// </summary>
		/// <param name="child"></param>
		/// <returns></returns>
		public static bool IsInExchangeFolder(IChild child)
		{
			if (child == null)
				return false;

			var folder = FindFirstAllProprtiesType<FolderAllProperties>(child,
				(f) =>
					f.Id == EXCHANGE_FOLDER_ID);
			if (folder!=null)
				return true;
			return false;
		}
		private static void ReadDefaultChecks(PropertiesRoot root, AllProperties exchange)
		{
			Guid currentExchange = exchange.Id;
			// Only a default that is missing is added, and it is added under the node in root
			// whose id matches its grandparent in the defaults tree. If no such node exists, it is
			// added at the root. The recursion below still visits its children, but once this
			// clone is in place Find locates them, so they are not added a second time.
			if (null == root.Find(currentExchange))
			{
				IChild exchangeParent = ((IChild)exchange).Parent as IChild;
				// The first Parent is the children collection, so the node that owns it is one
				// level further up.
				BaseClass parentBase = exchangeParent.Parent as BaseClass;
				Guid parent = parentBase.Id;
				AllProperties parentProperties = (root as AllProperties).Find(parent);
				if (null == parentProperties)
					parentProperties = root;

				CustomCheckPropeties child = exchange.CustomPropertiesObject as CustomCheckPropeties;
				if (child != null)
				{
					// Test credentials and configuration logins are blanked on the default object
					// before cloning, so the stored file never receives them from the defaults.
					child.TestHostName = string.Empty;
					child.TestUserName = string.Empty;
					child.TestPassword = string.Empty;
				}
				PerformanceCounter_CustomProperties _performanceCounter = child as PerformanceCounter_CustomProperties;
				if (_performanceCounter != null)
				{
					_performanceCounter.ConfigurationComputer = ".";
					_performanceCounter.ConfigurationEncryptedPassword = string.Empty;
					_performanceCounter.ConfigurationPassword = string.Empty;
					_performanceCounter.ConfigurationUser = string.Empty;
				}

				AllProperties cloned = exchange.GetDetachedClone();
				string name = cloned.GeneralPropeties.Name;
				try
				{
					// Strips everything up to the first "]". When there is no "]", IndexOf returns
					// -1 and the name is kept whole; for example, "[X] Disk" becomes " Disk".
					int indexOfBrackets = name.IndexOf("]");
					name = name.Substring(indexOfBrackets + 1);
					cloned.GeneralPropeties.Name = name;
				}
				catch
				{ }
				parentProperties.Children.Add(cloned);
			}

			foreach (AllProperties check in exchange.Children)
			{
				ReadDefaultChecks(root, check);
			}
		}

		/// <summary>
		/// Will get the parent of given instance. 
		/// If Instance is IChild and its Parent is AllProperties it will return parent 
		/// otherwise null
		/// </summary>
		/// <param name="instance">the instance that parent will be returned</param>
		/// <returns>parent of AllProperties is instance is IChild otherwise null</returns>
		public static AllProperties GetAllPropertiesParent(object instance)
		{
			// The Parent of a check is usually its children collection, so this keeps climbing
			// until it reaches an AllProperties.
			IChild instanceAsIChild = instance as IChild;
			if (instanceAsIChild == null)
				return null;
			object parent = instanceAsIChild.Parent;
			AllProperties parentAsAllProperties = parent as AllProperties;
			if (parentAsAllProperties != null)
				return parentAsAllProperties;
			return GetAllPropertiesParent(parent);
		}

		/// <summary>
		/// Will get ActionEventsItem instance up the tree that opints to the correct ActionEvents instance.
		/// </summary>
		/// <param name="instance">an AllProperties instance</param>
		/// <returns>ActionEvents instance of null if inherit from parent and the parent is null. Do not use as is but make a clon</returns>
		public static ActionEvents GetActionEvents(AllProperties instance)
		{
			if (instance == null)
				return null;
			// A null ActionEvents or one set to inherit defers to the nearest ancestor. The result
			// is null when no ancestor defines its own.
			ActionEvents ret = instance.ActionEvents;
			if (ret != null && !ret.InheritFromParent)
				//have the requested instance!
				return ret;
			//try to go up the tree
			AllProperties parent = GetAllPropertiesParent(instance);
			if (parent == null)
				//no idea what to edit.
				return null;
			//have a parent
			return GetActionEvents(parent);
		}
		private static void fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			lock (syncRoot)
			{
				// When changes are done they will fire twice. So here is to prevent the 
				// second fire to regenerate the object again. Because the second one is not done yet.
				// file is not ready for processing.
				// so each invalidation will only fire once, which is what we want.
				FileSystemWatcher fsWatcher = sender as FileSystemWatcher;
				// Each watcher fires at most once. It unsubscribes and is disabled, and the next
				// ServiceInstance access creates a new watcher.
				fsWatcher.Changed -= new FileSystemEventHandler(fileSystemWatcher_Changed);
				fsWatcher.EnableRaisingEvents = false;
				_lastRead = null;
			}
		}
		/// <summary>
		/// Unlike Instance, this reloads after the properties file changes on disk. Both the read
		/// and the reset happen under syncRoot.
		/// </summary>
		public static PropertiesRoot ServiceInstance
		{
			get
			{
				lock (syncRoot)
				{
					if (null == _lastRead)
					{
						_lastRead = Read();
						FileSystemWatcher fsWatcher = new FileSystemWatcher();
						fsWatcher.Path = DATA_PATH;
						fsWatcher.Filter = PROPERTIES_FILE_NAME;
						fsWatcher.Changed += new FileSystemEventHandler(fileSystemWatcher_Changed);
						fsWatcher.EnableRaisingEvents = true;
					}
				}
				return _lastRead;
			}
		}
		#endregion

		public void Save()
		{
			SafeMutex sm = new SafeMutex(selmcrmi.MutexNames.CHECK_MONITORING);
			try
			{
				sm.WaitOne();
				//Since we cannot write to the output file the thread will 
				//Save in temporary file name and then move it to the real name.
				string tempFilePathName = Path.Combine(OUTPUT_PATH, System.IO.Path.GetTempFileName());
				var content = Ex.DCSerilalize(this);

				File.WriteAllText(tempFilePathName, content);
				// The old file is deleted before the copy because File.Copy without overwrite
				// throws when the target exists.
				if (File.Exists(OUTPUT_FILE_NAME))
				{
					File.Delete(OUTPUT_FILE_NAME);
				}
				File.Copy(tempFilePathName, OUTPUT_FILE_NAME);
				File.Delete(tempFilePathName);
			}
			finally
			{
				sm.Release();
			}
		}

		public GeneralPropeties FindParent(GeneralPropeties generalPropeties)
		{
			// No need to parse something if it is not there.
			AllProperties node = GetAllProperties(generalPropeties);
			if (node == null)
				return null;
			AllProperties parent = FindParent(node);
			if (parent == null)
				return null;
			return parent.GeneralPropeties;
		}
		public AllProperties GetAllProperties(GeneralPropeties generalPropeties)
		{
			return GetAllProperties(this, generalPropeties);
		}
		AllProperties GetAllProperties(AllProperties allProp, GeneralPropeties generalPropeties)
		{
			Guid generalPropertiesId = generalPropeties.Id;
			foreach (AllProperties item in allProp.Children)
			{
				if (item.GeneralPropeties.Id == generalPropertiesId)
					return item;
				AllProperties innerProperties = GetAllProperties(item, generalPropeties);
				if (innerProperties != null)
					return innerProperties;
			}
			return null;
		}
		public AllProperties FindParent(AllProperties allProperties)
		{
			return FindParent(this, allProperties);
		}
		AllProperties FindParent(AllProperties parent, AllProperties allProperties)
		{
			if (parent == null)
				return null;
			// The root itself has no parent.
			if (allProperties == this)
				return null;

			foreach (var item in parent.Children)
			{
				if (item == allProperties)
					return parent;

				var ret = FindParent(item, allProperties);
				if (ret != null)
					return ret;
			}
			return null;
		}
		public void EnableDisableAll(AllProperties selectedItem, bool enable)
		{
			EnableDisable(selectedItem, enable);
			foreach (AllProperties child in selectedItem.Children)
			{
				EnableDisableAll(child, enable);
			}
		}
		public void EnableDisable(AllProperties selectedItem, bool enable)
		{
			if (selectedItem == null)
				return;
			// Folders have no enabled state of their own, so EnableDisableAll still descends into
			// their children while skipping the folder.
			if (selectedItem is FolderAllProperties)
				return;
			selectedItem.GeneralPropeties.Enable = enable;
			OnAllPropertiesChanged(selectedItem);
		}
		public AllProperties Find(Guid id)
		{
			return Find(this, id);
		}
		AllProperties Find(AllProperties parent, Guid id)
		{
			if (parent == null)
				return null;
			if (parent.Id == id)
				return parent;
			foreach (AllProperties child in parent.Children)
			{
				AllProperties ret = Find(child, id);
				if (ret == null)
					continue;
				return ret;
			}
			return null;
		}

		/// <summary>
		/// Collects check ids depth first. It does not descend below a check, and with onlyEnabled
		/// set it leaves out disabled checks.
		/// </summary>
		public Guid[] GetCheckPropertiesList(bool onlyEnabled)
		{
			List<Guid> ret = new List<Guid>();
			GetCheckPropertiesList(this, ret, onlyEnabled);
			return ret.ToArray();
		}
		void GetCheckPropertiesList(AllProperties parent, List<Guid> list, bool onlyEnabled)
		{
			foreach (AllProperties child in parent.Children)
			{
				if (child is ICheckAllProperties)
				{
					if (onlyEnabled && !child.GeneralPropeties.Enable)
						continue;
					list.Add(child.Id);
					continue;
				}
				GetCheckPropertiesList(child, list, onlyEnabled);

			}
		}


		public static event EventHandler<EventArgs> ListChanged;

		private static void OnListChanged()
		{
			if (null == ListChanged)
			{
				// no one is connected we can just exit.
				return;
			}
			ListChanged(null, EventArgs.Empty);
		}
		#endregion
	}
}
