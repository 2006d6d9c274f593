/*
 * Buffers dashboard event rows in memory and periodically writes them to a SQL Server Compact
 * database, pruning old rows. The constructor opens the database, recreating it from a blank copy
 * if the first open fails. It fills a synchronized Hashtable with one GraphicsCacheObject per
 * table name and starts a background thread only when a connection was made. The public Add
 * methods turn an incoming event into a new row in the matching cache, under a lock on that cache.
 * MaintainCaches calls SaveData on every cache inside one transaction every 30 seconds, and every
 * six hours deletes rows older than seven days. Computer group names come from the selmcrmi
 * computers manager and are cached by upper-cased computer name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Net;
using System.Threading;

namespace EvtMgrs
{
	/// <summary>
	/// Only the constructor writes the cacheObjects keys; the Add methods and the maintenance
	/// thread then read the caches concurrently.
	/// </summary>
	public class GraphicsCacheMgr
	{
		protected const int MAINTENANCE_INTERVAL = 21600;		// seconds, 6 hours
		protected const int MAINTENANCE_TIMEFRAME = 7;			// days
		/// <summary>
		/// Minimum gap between passes in GetComputerGroupForComputer that re-query every cached
		/// computer; lookups inside the gap use the cache or query a single computer.
		/// </summary>
		protected const int CRMI_CACHE_REFRESH_INTERVAL = 60;	// seconds

		/// <summary>
		/// Placeholder {0} is a table name and {1} a cutoff timestamp; CONVERT style 120 parses a
		/// year-month-day hour:minute:second string.
		/// </summary>
		protected const string SQL_MAINTENANCE = "DELETE FROM {0} WHERE EVENT_DATE < CONVERT(datetime, '{1}', 120)";

		/// <summary>
		/// Values stored in the FLAGS column of cache_services rows by AddServiceEvent.
		/// </summary>
		protected const int SERVICE_STARTED = 1;
		protected const int SERVICE_FAILED_TO_START = 2;
		protected const int SERVICE_STOPPED = 3;
		protected const int SERVICE_STOPPED_UNEXPECTEDLY = 4;
		protected const int SERVICE_HUNG_ON_START = 5;

		/// <summary>
		/// Static, so the refresh timer is shared by every instance; the early default makes the
		/// first lookup run a full refresh pass.
		/// </summary>
		protected static DateTime lastCRMICheck = new DateTime(1980, 1, 1);

		/// <summary>
		/// Maps table name to its GraphicsCacheObject; every value is null when the database could
		/// not be opened.
		/// </summary>
		protected Hashtable cacheObjects;
		/// <summary>
		/// Maps an upper-cased computer name to its group name; empty group names are never stored.
		/// </summary>
		protected Hashtable cacheComputerGroupInfo;

		protected Thread maintainDashboardCache = null;

		protected bool maintainCache = true;
		/// <summary>
		/// Early default makes the first pass of MaintainCaches run maintenance before any save.
		/// </summary>
		protected DateTime lastMaintenanceTime = new DateTime(1980, 1, 1);

		private selmcrmi.ComputersSettings.ComputersManager computerMgr = new selmcrmi.ComputersSettings.ComputersManager();

		/// <summary>
		/// If both the first open and the recovery open fail, the instance still works, but every
		/// Add method logs a warning and returns false because each cache is null.
		/// </summary>
		public GraphicsCacheMgr()
		{
			LANDETROLog.LogInfo("GraphicsCacheMgr ctor.");

			SqlCeConnection conn = null;

			// Open connection
			try
			{
				LANDETROLog.LogInfo("GraphicsCacheMgr ctor - DashboardCacheConnectionString == {0}", selmcrmi.Config.DashboardCacheConnectionString);

				conn = new SqlCeConnection(selmcrmi.Config.DashboardCacheConnectionString);
				conn.Open();

				LANDETROLog.LogInfo("GraphicsCacheMgr ctor - Connection opened...");

				// Only an Open connection is kept; a null conn selects the null-cache branch
				// below.
				if (conn.State != ConnectionState.Open)
					conn = null;
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("Error establishing database connection {0}, {1}. Connection string: {2}",
					e.Message, e.InnerException != null ? e.InnerException.Message : "", selmcrmi.Config.DashboardCacheConnectionString);
				LANDETROLog.LogInfo("Attempting recovery");
				try
				{
					// Recovery deletes the existing database file and copies the blank database
					// over its name, so all cached history in the file is lost before the second
					// open attempt.
					if (File.Exists(selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardDbName))
						File.Delete(selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardDbName);

					File.Copy(selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardBlankDbName,
						selmcrmi.Config.DataFolder_OperationalDashboard + "\\" + selmcrmi.Config.DashboardDbName);

					conn = new SqlCeConnection(selmcrmi.Config.DashboardCacheConnectionString);
					conn.Open();
				}
				catch (Exception innerE)
				{
					LANDETROLog.LogError("Error opening cache database: {0}", innerE.ToString());
					conn = null;
				}
			}

			// Hashtable.Synchronized makes single reads and writes thread-safe; the explicit lock
			// statements cover multi-step work such as enumerating keys.
			cacheObjects = Hashtable.Synchronized(new Hashtable());
			cacheComputerGroupInfo = Hashtable.Synchronized(new Hashtable());

			if (conn != null)
			{
				LANDETROLog.LogInfo("GraphicsCacheMgr ctor 1.");

				// Each cache object receives the open connection; the connection is closed further
				// down, after all four objects and the thread exist.
				cacheObjects["cache_logons"] = new GraphicsCacheObject("cache_logons", conn);

				LANDETROLog.LogInfo("GraphicsCacheMgr ctor 2.");

				cacheObjects["cache_critical_events"] = new GraphicsCacheObject("cache_critical_events", conn);

				LANDETROLog.LogInfo("GraphicsCacheMgr ctor 3.");

				cacheObjects["cache_netfiltering"] = new GraphicsCacheObject("cache_netfiltering", conn);

				LANDETROLog.LogInfo("GraphicsCacheMgr ctor 4.");

				cacheObjects["cache_services"] = new GraphicsCacheObject("cache_services", conn);

				LANDETROLog.LogInfo("GraphicsCacheMgr ctor - Cache rowsets created");

				// The thread opens its own connections from the connection string on every pass
				// rather than reusing conn.
				maintainDashboardCache = new Thread(new ThreadStart(MaintainCaches));
				maintainDashboardCache.Name = "Maintain Dashboard Cache";
				// A background thread does not keep the process alive on shutdown.
				maintainDashboardCache.IsBackground = true;
				maintainDashboardCache.Start();

				LANDETROLog.LogInfo("GraphicsCacheMgr ctor - Maintenance thread created. Initialization done.");

				// Close connection
				try
				{
					conn.Close();
				}
				catch (Exception e)
				{
					LANDETROLog.LogError("GraphicsCacheMgr ctor - Could not close databse connection - Type: {0}, Message: {1}, Inner exception: {2}",
						e.GetType(), e.Message, e.InnerException != null ? e.InnerException.Message : "");
				}
			}
			else
			{
				// Storing null keeps the keys present, so the Add methods find a null cache and
				// return false instead of failing.
				cacheObjects["cache_logons"] = null;
				cacheObjects["cache_critical_events"] = null;
				cacheObjects["cache_netfiltering"] = null;
				cacheObjects["cache_services"] = null;

				LANDETROLog.LogInfo("GraphicsCacheMgr ctor - since a database connection could not be created, cache objects will be null and no maintenance thread is required.");
			}
		}

		/// <summary>
		/// Returns the group name for a computer, or an empty string when none is known or an
		/// exception is logged. Keys are upper-cased, so "pc1" and "PC1" share one entry.
		/// </summary>
		protected string GetComputerGroupForComputer(string _computer)
		{
			string groupName = "";

			try
			{
				// Refresh the known computers from CRMI once the refresh interval has elapsed
				if ((DateTime.Now - lastCRMICheck).TotalSeconds > CRMI_CACHE_REFRESH_INTERVAL)
				{
					string tmpGroupName = "";

					// Set before the refresh loop, so callers arriving while CRMI is being queried
					// use the cached branch instead of starting a second refresh.
					lastCRMICheck = DateTime.Now;
					
					// Check all the computers we know
					lock (cacheComputerGroupInfo)
					{
						// Enumerates a copy of the keys because assigning
						// cacheComputerGroupInfo[computer] inside the loop changes the Hashtable
						// and would invalidate a live enumerator.
						foreach (string computer in new ArrayList(cacheComputerGroupInfo.Keys))
						{
							tmpGroupName = GetComputerInfoFromCRMI(computer);

							if (!string.IsNullOrEmpty(tmpGroupName))
								cacheComputerGroupInfo[computer] = tmpGroupName;

							if (computer == _computer.ToUpperInvariant())
							{
								// The requested computer is refreshed as part of the loop, so its
								// result is taken here instead of being queried again below.
								groupName = tmpGroupName;

								// Perhaps this is a computer we already know but that couldn't be find on CRMI this time: try to use the cache
								if (string.IsNullOrEmpty(tmpGroupName))
									groupName = (string) cacheComputerGroupInfo[computer];
							}
						}

						// The computer information isn't cached: query CRMI
						if (!cacheComputerGroupInfo.ContainsKey(_computer.ToUpperInvariant()))
						{
							// Reached during a refresh pass only for a computer not yet in the
							// cache; an empty answer is returned but not stored, so it is asked
							// again on the next call.
							groupName = GetComputerInfoFromCRMI(_computer);

							if (!string.IsNullOrEmpty(groupName))
								cacheComputerGroupInfo[_computer.ToUpperInvariant()] = groupName;
						}
					}
				}
				else
				{
					// Between refresh passes a cached name is returned without contacting CRMI; a
					// cached name is replaced only when a later refresh returns a non-empty value.
					if (cacheComputerGroupInfo.ContainsKey(_computer.ToUpperInvariant()))
					{
						groupName = (string) cacheComputerGroupInfo[_computer.ToUpperInvariant()];
					}
					else
					{
						// The computer information isn't cached: query CRMI
						groupName = GetComputerInfoFromCRMI(_computer);

						if (!string.IsNullOrEmpty(groupName))
						{
							lock (cacheComputerGroupInfo)
							{
								cacheComputerGroupInfo[_computer.ToUpperInvariant()] = groupName;
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogException(e);
			}

			return groupName;
		}

		/// <summary>
		/// Two lookups: computer by name, then group by the computer's GroupId. Returns an empty
		/// string when either lookup yields null or throws.
		/// </summary>
		protected string GetComputerInfoFromCRMI(string computer)
		{
			string groupName = "";

			try
			{
				selmcrmi.ComputersSettings.ComputerInfo computerInfo = computerMgr.GetComputerByName(computer);
				if (computerInfo != null)
				{
					selmcrmi.ComputersSettings.ComputerGroupInfo groupInfo = computerMgr.GetGroup(computerInfo.GroupId);

					if (groupInfo != null)
						return groupInfo.Name;
				}
			}
			catch (Exception ex)
			{
				LANDETROLog.LogException(ex);
			}

			return groupName;
		}

		/// <summary>
		/// Ignores the event when AnonymizeData is set. The _extTags positions for user name and
		/// domain depend on the event ID, and a list too short for them throws, which the catch
		/// logs.
		/// </summary>
		public bool AddLogonEvent(int _eventID, DateTime _eventTime, string _computer, bool _inWorkHours, List<string> _extTags)
		{
			if (selmcrmi.EncryptionSettings.AnonymizeData)
				return false;

			bool success = false;

			try
			{
				// Get the cache
				GraphicsCacheObject cache = (GraphicsCacheObject)cacheObjects["cache_logons"];
				if (cache == null)
				{
					LANDETROLog.LogWarning("Cannot get cache for logons");
					return false;
				}

				LANDETROLog.LogInfo("Processing logon event {0}", _eventID);

				// Process the event
				bool isSuccess = false;

				string userName = "";
				string ntDomain = "";
				// IDs in the first and fourth groups mark the row CATEGORY 1, the other listed IDs
				// CATEGORY 0; 538 and any unlisted ID add no row.
				switch (_eventID)
				{
					case 528: case 540:
						userName = _extTags[0];
						ntDomain = _extTags[1];
						isSuccess = true;
						break;

					case 529: case 530: case 531: case 532: case 533: case 534: case 535: case 536: case 537: case 539:
						userName = _extTags[0];
						ntDomain = _extTags[1];
						break;

					case 538:
						return success;

					case 4624:
						userName = _extTags[5];
						ntDomain = _extTags[6];
						isSuccess = true;
						break;

					case 4625:
						userName = _extTags[5];
						ntDomain = _extTags[6];
						break;

					default:
						return success;
				}

				if (ntDomain.Length > 0)
					userName = ntDomain + "\\" + userName;
				
				// Add to the cache
				lock (cache)
				{
					// AddRow may return null, in which case nothing is written and no error is
					// logged.
					DataRow row = cache.AddRow();
					if (row != null)
					{
						row["EVENTID"] = _eventID;
						row["IN_WORK_HOURS"] = (_inWorkHours ? 1 : 0);
						
						if (isSuccess)
							row["CATEGORY"] = 1;
						else
							row["CATEGORY"] = 0;
							
						row["SCANNED_COMPUTER"] = _computer;

						if (userName.Length > 0)
							row["USERNAME"] = userName;
						else
							row["USERNAME"] = "N/A";
							
						// Always fix up the date to be midday, which simplifies grouping in SQL
						DateTime eventDate = new DateTime(_eventTime.Year, _eventTime.Month, _eventTime.Day, 12, 0, 0);
						// Splits the timestamp: EVENT_DATE keeps the day at 12:00:00, EVENT_TIME
						// keeps the clock time on 1980-01-01. For example, 17:42:09 on any day
						// gives that day at 12:00:00 and 1980-01-01 17:42:09.
						DateTime eventTime = new DateTime(1980, 1, 1, _eventTime.Hour, _eventTime.Minute, _eventTime.Second);
						row["EVENT_DATE"] = eventDate;
						row["EVENT_TIME"] = eventTime;
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error adding logon event to cache {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
			}

			return success;
		}

		public bool AddImportantEvent(int _eventID, DateTime _eventTime, string _computer, string _ruleName, string _tableSource, int _securityLevel)
		{
			if (selmcrmi.EncryptionSettings.AnonymizeData)
				return false;

			bool success = false;

			try
			{
				// Get the cache
				GraphicsCacheObject cache = (GraphicsCacheObject)cacheObjects["cache_critical_events"];
				if (cache == null)
				{
					LANDETROLog.LogWarning("Cannot get cache for important events");
					return false;
				}

				LANDETROLog.LogInfo("Processing critical event {0}", _eventID);

				// Add to the cache
				lock (cache)
				{
					DataRow row = cache.AddRow();
					if (row != null)
					{
						row["EVENTID"] = _eventID;
						row["PC_ALERT_LEVEL"] = _securityLevel;

						// The format of the computer could be a DNS name or an IP address...
						int firstDot = _computer.IndexOf('.');
						// ... if there's no dot is an invalid DNS name or an IP, use an as-is name
						if (firstDot < 0)
						{
							row["COMPUTER_NAME"] = _computer;
					
						}
						else
						{
							// If there's a dot, and the input is an IP address, use the IP as the computer name
							IPAddress ipAddressHolder;
							// A dotted string that parses as an IP address is kept whole;
							// otherwise "name.suffix" is cut to "name".
							if (IPAddress.TryParse(_computer, out ipAddressHolder))
							{
								row["COMPUTER_NAME"] = _computer;
							}
							else
							{
								// In any other case, use the host name
								row["COMPUTER_NAME"] = _computer.Substring(0, firstDot);
							}
						}

						row["TABLE_SOURCE"] = _tableSource;
						row["RULE_NAME"] = _ruleName;
						row["COMPUTER_GROUP"] = "N/A";
						// The group lookup receives the full _computer value, not the shortened
						// COMPUTER_NAME, and may contact CRMI while the cache lock is held.
						row["COMPUTER_GROUP"] = GetComputerGroupForComputer(_computer);

						// Always fix up the date to be midday, which simplifies grouping in SQL
						DateTime eventDate = new DateTime(_eventTime.Year, _eventTime.Month, _eventTime.Day, 12, 0, 0);
						DateTime eventTime = new DateTime(1980, 1, 1, _eventTime.Hour, _eventTime.Minute, _eventTime.Second);
						row["EVENT_DATE"] = eventDate;
						row["EVENT_TIME"] = eventTime;
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error adding important event to cache {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
			}

			return success;
		}

		public bool AddNetworkEvent(int _eventID, DateTime _eventTime, string _computer, string _userName, List<string> _relExtTags)
		{
			if (selmcrmi.EncryptionSettings.AnonymizeData)
				return false;

			bool success = false;

			try
			{
				// Only event 5156 is cached; any other ID returns before the cache is looked up.
				if (_eventID != 5156)
					return success;

				// Get the cache
				GraphicsCacheObject cache = (GraphicsCacheObject)cacheObjects["cache_netfiltering"];
				if (cache == null)
				{
					LANDETROLog.LogWarning("Cannot get cache for network events");
					return success;
				}

				LANDETROLog.LogInfo("Processing network event {0}", _eventID);

				// Add to the cache
				lock (cache)
				{
					DataRow row = cache.AddRow();
					if (row != null)
					{
						int parsedNumber = 0;

						row["EVENTID"] = _eventID;
					
						// DIRECTION is 0 when tag 2 starts with an uppercase "I" and 1 otherwise;
						// the check is case-sensitive.
						row["DIRECTION"] = (_relExtTags[2].StartsWith("I") ? 0 : 1);
						// TryParse sets parsedNumber to 0 when parsing fails, so a port or protocol that
						// cannot be read is stored as 0.
						int.TryParse(_relExtTags[6], out parsedNumber);
						row["PORT"] = parsedNumber;
						int.TryParse(_relExtTags[7], out parsedNumber);
						row["PROTOCOL"] = parsedNumber;

						row["COMPUTER"] = _computer;
						row["USERNAME"] = _userName;
						row["SOURCEADDR"] = _relExtTags[3];
						row["DESTADDR"] = _relExtTags[5];
						row["APPNAME"] = _relExtTags[1];

						// Always fix up the date to be midday, which simplifies grouping in SQL
						DateTime eventDate = new DateTime(_eventTime.Year, _eventTime.Month, _eventTime.Day, 12, 0, 0);
						DateTime eventTime = new DateTime(1980, 1, 1, _eventTime.Hour, _eventTime.Minute, _eventTime.Second);
						row["EVENT_DATE"] = eventDate;
						row["EVENT_TIME"] = eventTime;
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error adding network event to cache {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
			}

			return success;
		}

		public bool AddServiceEvent(int _eventID, DateTime _eventTime, string _computer, List<string> _relExtTags)
		{
			if (selmcrmi.EncryptionSettings.AnonymizeData)
				return false;

			LANDETROLog.LogInfo("Processing service event {0}", _eventID);

			bool success = false;

			try
			{
				// Get the cache
				GraphicsCacheObject cache = (GraphicsCacheObject)cacheObjects["cache_services"];
				if (cache == null)
				{
					LANDETROLog.LogWarning("Cannot get cache for service events");
					return false;
				}

				int serviceState = 0;
				string serviceName = "";

				// Every case that fills serviceName reads tag 0; cases that only break leave
				// serviceName empty, so the length test below skips the row for them.
				switch (_eventID)
				{
					// Each of these IDs is stored with FLAGS SERVICE_FAILED_TO_START.
					case 7000: case 7001: case 7002: case 7003: case 7019: case 7020: case 7038: case 7039: case 7041:
						serviceName = _relExtTags[0];
						serviceState = SERVICE_FAILED_TO_START;
						LANDETROLog.LogInfo("Service {0} failed to start", serviceName);
						break;

					case 7022:
						serviceName = _relExtTags[0];
						serviceState = SERVICE_HUNG_ON_START;
						break;

					// Each of these IDs is stored with FLAGS SERVICE_STOPPED_UNEXPECTEDLY.
					case 7023: case 7024: case 7031: case 7034:
						serviceName = _relExtTags[0];
						serviceState = SERVICE_STOPPED_UNEXPECTEDLY;
						LANDETROLog.LogInfo("Service {0} failed to start", serviceName);
						break;

					case 7021:
						break;

					case 7032:
						break;

					case 7033:
						break;

					case 7035:
						break;

					case 7036:
						serviceName = _relExtTags[0];
						string serviceNewState = _relExtTags[1];
						// Tag 1 carries the new state text; only its first letter is examined.
						LANDETROLog.LogInfo("Got service name {0}, state {1} from {2}", serviceName, serviceNewState, _relExtTags[0]);
						
						// Only store status changes
						if (serviceNewState.ToUpperInvariant().StartsWith("R"))
							serviceState = SERVICE_STARTED;
						else
							serviceState = SERVICE_STOPPED;

						// A state text starting with "R" in any case counts as started, and any
						// other text counts as stopped.
						break;

					case 7037:
						break;

					case 7040:
						break;

					default:
						return false;
				}

				// Add to the cache
				if (serviceName.Length > 0)
				{
					// Rows are added only when a service name was extracted, so the
					// accepted-but-ignored IDs return false without touching the cache.
					lock (cache)
					{
						DataRow row = cache.AddRow();
						if (row != null)
						{
							row["EVENTID"] = _eventID;
							row["FLAGS"] = serviceState;
							row["SCANNED_COMPUTER"] = _computer;
							row["SERVICENAME"] = serviceName;

							// Always fix up the date to be midday, which simplifies grouping in SQL
							DateTime eventDate = new DateTime(_eventTime.Year, _eventTime.Month, _eventTime.Day, 12, 0, 0);
							DateTime eventTime = new DateTime(1980, 1, 1, _eventTime.Hour, _eventTime.Minute, _eventTime.Second);
							row["EVENT_DATE"] = eventDate;
							row["EVENT_TIME"] = eventTime;
						}
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error adding service event to cache {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
			}

			return success;
		}

		public bool AddCheckData(UInt64 _checks, UInt64 _checksResults, int _flags, DateTime _checkTime, string _computer, string _computerGroup, string _extTags)
		{
			bool success = false;

			try
			{
				// Get the cache
				GraphicsCacheObject cache = (GraphicsCacheObject)cacheObjects["cache_checks"];
				// The constructor sets no "cache_checks" key; the Hashtable indexer returns null
				// for a missing key, so this branch then returns false.
				if (cache == null)
				{
					LANDETROLog.LogWarning("Cannot get cache for checks");
					return false;
				}

				// Add to the cache
				lock (cache)
				{
					DataRow row = cache.AddRow();
					if (row != null)
					{
						// The UInt64 counts are cast to long; values above long.MaxValue wrap to
						// negative numbers.
						row["CHECKS_EXECUTED"] = (long)_checks;
						row["CHECKS_RESULT"] = (long)_checksResults;
						row["FLAGS"] = _flags;
						row["COMPUTER"] = _computer;
						row["COMPUTER_GROUP"] = _computerGroup;

						// Always fix up the date to be midday, which simplifies grouping in SQL
						DateTime eventDate = new DateTime(_checkTime.Year, _checkTime.Month, _checkTime.Day, 12, 0, 0);
						DateTime eventTime = new DateTime(1980, 1, 1, _checkTime.Hour, _checkTime.Minute, _checkTime.Second);
						row["EVENT_DATE"] = eventDate;
						row["EVENT_TIME"] = eventTime;

						success = true;
					}
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error adding checks {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
			}

			return success;
		}

		/// <summary>
		/// Calls SaveData on each cache with the caller's connection and transaction and stops at
		/// the first false. The caller commits only when this returns true; otherwise the
		/// transaction is disposed uncommitted.
		/// </summary>
		protected bool SaveEventsIntoDB(SqlCeConnection conn, SqlCeTransaction tx)
		{
			bool saved = true;

			try
			{
				// Save to database
				foreach (GraphicsCacheObject cache in cacheObjects.Values)
				{
					// Every value is non-null here because the thread that calls this is started
					// only when all four caches were created.
					saved = cache.SaveData(conn, tx);
					if (!saved)
						break;
				}

				if (saved)
					LANDETROLog.LogInfo("Successfully saved data for all caches.");
				else
					LANDETROLog.LogInfo("Data was NOT successfully saved for all caches.");
			}
			catch (Exception e)
			{
				LANDETROLog.LogError("ERROR: unexpected error saving event into db, error: {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
				saved = false;
			}

			return saved;
		}

		protected void MaintainCaches()
		{
			// One pass either runs maintenance or saves and then sleeps 30 seconds; an exception
			// anywhere still sleeps, so failures retry at the same pace.
			while (maintainCache)
			{
				try
				{
					// Perform maintenance every 6 hours
					if ((DateTime.Now - lastMaintenanceTime).TotalSeconds >= MAINTENANCE_INTERVAL)
					{
						// A fresh connection per pass avoids holding the database open between
						// passes.
						using (SqlCeConnection conn = new SqlCeConnection(selmcrmi.Config.DashboardCacheConnectionString))
						{
							conn.Open();

							if (conn != null)
							{
								LANDETROLog.LogInfo("Performing maintenance - last time was on {0}", lastMaintenanceTime.ToLongTimeString());

								// Updated before the deletes run, so a failed maintenance is not
								// retried until the next six-hour interval.
								lastMaintenanceTime = DateTime.Now;

								// Cutoff is now minus MAINTENANCE_TIMEFRAME days; rows whose
								// EVENT_DATE is earlier are deleted.
								DateTime minDate = lastMaintenanceTime.AddDays(-MAINTENANCE_TIMEFRAME);
								try
								{
									// All four deletes share one transaction and are committed
									// together; an exception before Commit leaves none of them
									// applied.
									using (SqlCeTransaction tx = conn.BeginTransaction(IsolationLevel.Serializable))
									{
										using (SqlCeCommand cmd = conn.CreateCommand())
										{
											cmd.Transaction = tx;

											// The cutoff string is built from unpadded date and
											// time parts in the order that CONVERT style 120
											// reads.
											cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_logons", string.Format("{0}-{1}-{2} {3}:{4}:{5}", minDate.Year, minDate.Month, minDate.Day, minDate.Hour, minDate.Minute, minDate.Second));
											cmd.ExecuteNonQuery();

											cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_critical_events", string.Format("{0}-{1}-{2} {3}:{4}:{5}", minDate.Year, minDate.Month, minDate.Day, minDate.Hour, minDate.Minute, minDate.Second));
											cmd.ExecuteNonQuery();

											cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_netfiltering", string.Format("{0}-{1}-{2} {3}:{4}:{5}", minDate.Year, minDate.Month, minDate.Day, minDate.Hour, minDate.Minute, minDate.Second));
											cmd.ExecuteNonQuery();

											cmd.CommandText = string.Format(SQL_MAINTENANCE, "cache_services", string.Format("{0}-{1}-{2} {3}:{4}:{5}", minDate.Year, minDate.Month, minDate.Day, minDate.Hour, minDate.Minute, minDate.Second));
											cmd.ExecuteNonQuery();

											tx.Commit(CommitMode.Immediate);
										}

										LANDETROLog.LogInfo("Cache tables maintenance done.");
									}
								}
								catch (Exception e)
								{
									LANDETROLog.LogError("Could not perform maintenance on the cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
										e.GetType(), e.Message, e.InnerException != null ? e.InnerException.Message : "");
								}
							}

							conn.Close();
						}

						// Skips saving and the sleep, so the next pass saves at once.
						continue;
					}

					// Save events
					try
					{
						using (SqlCeConnection conn = new SqlCeConnection(selmcrmi.Config.DashboardCacheConnectionString))
						{
							conn.Open();

							// A Serializable transaction wraps the saves of all caches so they are
							// committed together or not at all.
							using (SqlCeTransaction tx = conn.BeginTransaction(IsolationLevel.Serializable))
							{
								bool saved = true;
								saved = SaveEventsIntoDB(conn, tx);

								// When any cache fails to save, disposing tx without Commit rolls
								// back every cache's writes for this pass.
								if (saved)
									tx.Commit(CommitMode.Immediate);
							}

							conn.Close();
						}
					}
					catch (Exception e)
					{
						LANDETROLog.LogError("Could not save to cache database, exception - Type: {0}, Message: {1}, Inner exception: {2}",
							e.GetType(), e.Message, e.InnerException != null ? e.InnerException.Message : "");
					}

					// Saves run about every 30 seconds plus the time each pass takes.
					Thread.Sleep(30 * 1000);
				}
				catch (Exception e)
				{
					LANDETROLog.LogError("ERROR: unexpected maintaining cache, error: {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
					Thread.Sleep(30 * 1000);
				}
			}

			LANDETROLog.LogInfo("Maintenance thread finished");
		}
	}

	#region Event classes for caches

	/// <summary>
	/// Base class to handle all event TOs.
	/// </summary>
	[Serializable()]
	public class LANguardEvent
	{
		/// <summary>
		/// "N/A" marks an event whose computer was never set.
		/// </summary>
		public string computer = "N/A";

		public int highVulnerabilities = 0;
		public int mediumVulnerabilities = 0;
		public int lowVulnerabilities = 0;
		public int potentialVulnerabilities = 0;

		public int missingServicePacks = 0;

		public int missingPatches = 0;

		public int openTCPDangerousPorts = 0;
		public int openUDPDangerousPorts = 0;

		public int passwordMinimunLength = 0;
		/// <summary>
		/// String defaults describe the password policy when no setting was recorded.
		/// </summary>
		public string passwordForceLogoff = "never force";
		public int passwordMinimumAge = 0;
		public int passwordMaximumAge = 0;
		public string passwordHistory = "no history";

		public int installedApplications = 0;
		public int unauthorizedApplications = 0;
		public int antivirusApplications = 0;
		public int antivirusApplicationsUpToDate = 0;

		public int successAudit = 0;
		public int failureAudit = 0;

		/// <summary>
		/// Initialized empty, so callers can add entries without a null check.
		/// </summary>
		public List<string> topTenVulnerabilities = new List<string>();

		/// <summary>
		/// Sum of the four severity counters; all default to 0.
		/// </summary>
		public int GetNumberOfVulnerabilities()
		{
			return highVulnerabilities + mediumVulnerabilities + lowVulnerabilities + potentialVulnerabilities;
		}

		/// <summary>
		/// Sum of open dangerous TCP and UDP ports.
		/// </summary>
		public int GetNumberOfDangerousPorts()
		{
			return openTCPDangerousPorts + openUDPDangerousPorts;
		}
	}
	#endregion
}
