/*
 * Caches admin-check and check-definition data for incoming events and audit results.
 * AdminUsersMgr reads a custom event file once into a map from event ID to a list of integer tags,
 * and hands event processing and session ends to AdminChecker. ChecksCacheMgr keeps check
 * definitions keyed by check name, loaded from ChecksMgr at Initialize and added on demand. It
 * decodes raw hex results into GraphicsCacheMgr entries and picks the checks a computer should
 * run, subject to an audit interval threshold. Initialize must run before AddCheckResults, because
 * that method writes through the cache manager Initialize obtains.
 */
using System;
using System.Collections;
using System.IO;
using selmcrmi;
using System.Collections.Generic;
using System.Xml.Serialization;

using CheckAdmin;

namespace EvtMgrs
{
   //---------------------------------------------------------------------
   // Users groups manager
   //---------------------------------------------------------------------

   #region CAdminUsersMgr
   public class AdminUsersMgr
   {
      /// <summary>
      /// Joined to Config.DataFolder with a backslash to form the full path that is read.
      /// </summary>
      protected const string USER_IS_ADMIN_CONFIG_FILE = @"toolcfg_customEvt.dat";

      /// <summary>
      /// Maps a domain name to its own Hashtable; ResetCache clears the inner table before removing
      /// its entry.
      /// </summary>
      protected Hashtable computerDomainList;
      /// <summary>
      /// Maps an event ID to its List&lt;int&gt; of tags; it is filled only by the constructor.
      /// </summary>
      protected Hashtable customEventProcessingList;
      protected CheckAdmin.AdminChecker adminChecker;

      public AdminUsersMgr()
      {
         computerDomainList = Hashtable.Synchronized(new Hashtable());
         customEventProcessingList = Hashtable.Synchronized(new Hashtable());
         adminChecker = new CheckAdmin.AdminChecker();

         #region ReadEventIDsAndTags

         List<int> extTags = null;
         try
         {
            // Any failure to open or read the file lands in the catch below, which logs it; lines
            // accepted before the failure stay in the map.
            System.IO.StreamReader reader = new System.IO.StreamReader(Config.DataFolder + @"\" + USER_IS_ADMIN_CONFIG_FILE);
            string[] values;
            string line = "";
            char[] separator = new char[] { '/' };
            int eventID = 0;
            int extTag = 0;
            bool success;
            LANDETROLog.LogInfo("Reading event entries from {0}", Config.DataFolder + @"\" + USER_IS_ADMIN_CONFIG_FILE);
            while (!reader.EndOfStream)
            {
               success = true;
               line = reader.ReadLine();
               // A line has the form eventID/tag/tag...; "100/5/1/8/2" gives event 100 with tags
               // [5,1,8,2], while "100/5/1/8" (odd count) and "100/5/x" (non-integer tag) are
               // dropped.
               values = line.Split(separator);
               if (values.Length > 1 && int.TryParse(values[0], out eventID))
               {
                  // Each accepted line gets its own list, so entries never share a tag list.
                  extTags = new List<int>();
                  for (int i = 1; i < values.Length; i++)
                  {
                     if (!int.TryParse(values[i], out extTag))
                     {
                        success = false;
                        break;
                     }
                     extTags.Add(extTag);
                  }
                  if (extTags.Count % 2 == 0)
                  {
                     if (success)
                     {
                        // Hashtable.Add throws on a repeated event ID, which ends reading at that
                        // line through the catch below.
                        customEventProcessingList.Add(eventID, extTags);
                        LANDETROLog.LogInfo("Added {0} entries for event id {1}", extTags.Count, eventID);
                     }
                  }
               }
            }
            reader.Close();
         }
         catch (Exception e)
         {
            LANDETROLog.LogError("ERROR: error reading the custom event file {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
         }
         #endregion
      }

      public void ResetCache(string computerDomain)
      {
         // Null or empty input leaves every cache untouched.
         if (computerDomain == null || computerDomain.Length == 0)
         {
            return;
         }
         // "*" clears every domain: each inner table is emptied first, then the outer map.
         if (computerDomain == "*")
         {
            lock (computerDomainList)
            {
               foreach (Hashtable domainCache in computerDomainList.Values)
               {
                  domainCache.Clear();
               }
               computerDomainList.Clear();
            }
         }
         else
         {
            // See if this is a known domain and remove it
            if (computerDomainList.ContainsKey(computerDomain))
            {
               lock (computerDomainList)
               {
                  ((Hashtable)computerDomainList[computerDomain]).Clear();
                  computerDomainList.Remove(computerDomain);
               }
            }
         }
      }      // END ResetCache

      public bool IsUserAdmin(Int32 _eventID, string _machineName, DateTime _when, string _extTags)
      {
         return false;
      }

      public bool IsUserAdmin(string username, string machineName, DateTime _when)
      {
         return false;
      }

      /// <summary>
      /// Passes the event straight to AdminChecker and returns its answer.
      /// </summary>
      public bool ProcessEvent(UInt32 _eventID, string _machine, string _relExtTags, DateTime _when)
      {
         return adminChecker.ProcessEvent(_eventID, _machine, _relExtTags, _when);

      }

      public bool FinishCheckingSessionOnMachine(string _machine)
      {
         if (!string.IsNullOrEmpty(_machine))
         {

            // The machine name is upper-cased before it is passed on; null or empty returns false
            // without calling the checker.
            adminChecker.FinishCheckingSessionOnMachine(_machine.ToUpperInvariant());
            return true;

         }
         return false;

      }

   }
   #endregion

   [Serializable()]
   public class CheckResults
   {
      public ulong checkID;   // Uniquely identify a check
      public uint setID;      // Uniquely identify a set of checks on a CA run.
      public int checkResult; // The actual result of the check, which the graphs display

      /// <summary>
      /// Category and description are left out of XML output; they are copied from the check header
      /// in the constructor.
      /// </summary>
      [XmlIgnore()]
      public string checkCategory;
      [XmlIgnore()]
      public string eventDescription;

      public List<string> resultDetails;
      public String computer = "";

      /// <summary>
      /// XmlSerializer needs a public parameterless constructor to rebuild this type.
      /// </summary>
      public CheckResults()
      {
         this.resultDetails = new List<string>();
      }
      public CheckResults(CheckInfo _info)
      {
         this.resultDetails = new List<string>();
         // A failure while reading the header is swallowed, leaving the IDs at zero and the
         // strings null.
         try
         {
            if (_info != null)
            {
               this.checkID = _info.header.checkID;
               this.setID = _info.header.setID;
               this.checkCategory = _info.header.CheckCategory;
               this.eventDescription = _info.header.eventDescription;
            }
         }
         catch (Exception)
         {

         }

      }
   }

   public class CheckInfo
   {
      public Check header;
      public string checkName; // the name of the XML file with the check description
      public bool existsInBD; // True when check was saved in db
   }

   public class ChecksCacheMgr
   {
      /// <summary>
      /// Maps a check name to its CheckInfo; code that enumerates it or checks and then adds does
      /// so under a lock on it.
      /// </summary>
      protected Hashtable checkIDs;
      /// <summary>
      /// Set to false when GetChecksForComputer adds a check on demand; UpdateCheckIDs only sets it
      /// back to true.
      /// </summary>
      protected bool checkIDsUpToDate;
      protected GraphicsCacheMgr cacheMgr;

      public ChecksCacheMgr()
      {
         checkIDs = Hashtable.Synchronized(new Hashtable());
      }

      /// <summary>
      /// Loads only once, on the first call, when the cache manager reference is still null.
      /// </summary>
      public void Initialize()
      {
         if (cacheMgr == null)
         {
            cacheMgr = EvtManagers.GetGraphicsCacheMgr();

            LoadChecksFromCRMI();
         }

      }      // END Initialize

      protected bool LoadChecksFromCRMI()
      {
         bool success = false;

         try
         {
            // An exception from any check file stops the loop; checks loaded before it stay cached
            // and false is returned.
            List<string> checkNames = ChecksMgr.GetInternalChecks();
            Check header;
            CheckInfo info;
            lock (checkIDs)
            {
               foreach (string checkName in checkNames)
               {
                  header = ChecksMgr.LoadCheckFile(checkName, true);
                  info = new CheckInfo();
                  info.header = header;
                  info.checkName = checkName;
                  // A name that is already cached keeps its earlier CheckInfo.
                  if (!checkIDs.ContainsKey(checkName))
                  {
                     checkIDs[checkName] = info;
                  }

                  // Set inside the loop, so an empty name list leaves the flag as it was.
                  checkIDsUpToDate = true;
               }
            }

            LANDETROLog.LogInfo("Loaded {0} check names from crmi", checkIDs.Count);
            success = true;

         }
         catch (Exception e)
         {
            LANDETROLog.LogError("ERROR: unexpected error loading check ids: {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
         }
         return success;
      }// END LoadChecksFromCRMI

      protected bool LoadCheckIDsFromDB()
      {
         return true;
      }// END LoadCheckIDsFromDB

      protected bool UpdateCheckIDs()
      {

         checkIDsUpToDate = true;
         return true;
      }// END UpdateCheckIDs

      public bool AddCheckResults(Hashtable _checkResults, string _computer, string _computerGroup, DateTime _checkTime)
      {
         bool success = false;
         try
         {
            UInt64 result;
            string resultText;
            CheckInfo info;
            foreach (string key in _checkResults.Keys)
            {
               result = 0;
               resultText = (string)_checkResults[key];
               // The first 16 characters hold a 64-bit hex value and the rest is passed on as
               // detail text: "00000000000000FFabc" gives 255 and "abc". A text shorter than 16
               // characters throws in Substring, and the catch then ends processing of the
               // remaining keys.
               if (!UInt64.TryParse(resultText.Substring(0, 16), System.Globalization.NumberStyles.HexNumber, null, out result))
               {
                  LANDETROLog.LogError("ERROR decoding results from {0}", resultText);
               }
               else
               {
                  // Results for check names not in the cache are skipped without a log entry.
                  info = GetCheckInfo(key);
                  if (info != null)
                  {
                     cacheMgr.AddCheckData(info.header.checkID, result, (int)info.header.setID, _checkTime, _computer, _computerGroup,
                           resultText.Length > 16 ? resultText.Substring(16) : "");
                  }
               }
            }

         }
         catch (Exception e)
         {
            LANDETROLog.LogError("ERROR: unexpected error adding check results from machine {2}: {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "", _computer);
         }
         return success;
      }      // END AddCheckResults

      public CheckInfo GetCheckInfo(string _checkName)
      {
         CheckInfo checkInfo = null;

         // Returns null when the name is not cached.
         if (checkIDs.ContainsKey(_checkName))
         {
            checkInfo = (CheckInfo)checkIDs[_checkName];
         }
         return checkInfo;
      }

      // Get CheckInfo for _eventID, _category
      public CheckInfo GetCheckInfo(int _eventID, int _category)
      {
         try
         {
            lock (checkIDs)
            {
               // A linear scan; the first check matching both event ID and category is returned,
               // or null if none matches.
               foreach (CheckInfo checkInfo in checkIDs.Values)
               {
                  if (checkInfo == null || checkInfo.header == null)
                  {
                     LANDETROLog.LogWarning("Found null check info");
                     continue;
                  }
                  if (checkInfo.header.eventCategory == _category && checkInfo.header.eventID == _eventID)
                  {
                     return checkInfo;
                  }
               }

            }
         }
         catch (Exception e)
         {
            LANDETROLog.LogError("ERROR: unexpected error getting cache info for category {0}, {1}, {2}", _category, e.Message, e.InnerException != null ? e.InnerException.Message : "");
         }
         return null;
      }      // END GetCheckInfo

      public List<string> GetCheckInputParams(string _checkName, string _computer)
      {
         return new List<string>();
      }

      public Hashtable GetChecksForComputer(string _computer)
      {
         try
         {
            // A null name list is logged and yields null, the same value returned when the
            // threshold blocks the audit or an error occurs.
            List<string> checkNames = ComputersSettings.ComputersManager.GetChecksForComputer(_computer);
            if (checkNames == null)
            {
               LANDETROLog.LogError("ERROR: error getting checks for computer {0}", _computer);
               return null;
            }

            ComputersSettings.ComputersManager manager = new ComputersSettings.ComputersManager();
            ComputersSettings.ComputerInfo compInfo = manager.GetComputerByName(_computer);

            // -1 means no threshold. A computer that inherits checks uses its group's threshold
            // setting; otherwise it uses its own.
            int auditThresholdSeconds = -1;
            if (compInfo.InheritChecks)
            {
               ComputersSettings.ComputerGroupInfo groupInfo = manager.GetGroup(compInfo.GroupId);
               if (groupInfo.AuditThresholdEnabled)
               {
                  auditThresholdSeconds = groupInfo.AuditThresholdInterval;
               }
            }
            else if (compInfo.AuditThresholdEnabled)
            {
               auditThresholdSeconds = compInfo.AuditThresholdInterval;
            }

            if (auditThresholdSeconds >= 0)
            {
               DateTime lastAudit = ServiceState.ServiceStateVars.GetLastAuditTime(compInfo.Id);
               TimeSpan span = DateTime.Now - lastAudit;
               // With a threshold of 300 seconds and a last audit 120 seconds ago, null is
               // returned; at 300 seconds or more the checks are returned.
               if (span.TotalSeconds < auditThresholdSeconds)
               {
                  LANDETROLog.LogInfo("Audit cannot be triggered yet as threshold is set to {0} seconds; last audit happened {1} seconds ago", auditThresholdSeconds, span.TotalSeconds);
                  return null;
               }
            }

            Hashtable checkInfoList = Hashtable.Synchronized(new Hashtable());
            CheckInfo checkInfo;
            foreach (string checkName in checkNames)
            {
               checkInfo = null;
               // The lock is held while an unknown check file is loaded, so concurrent callers
               // wait for that load.
               lock (checkIDs)
               {
                  if (checkIDs.ContainsKey(checkName))
                  {
                     checkInfo = (CheckInfo)checkIDs[checkName];
                  }
                  else
                  {
                     try
                     {

                        // A check loaded on demand is marked as not saved in the database and
                        // clears the up-to-date flag.
                        checkInfo = new CheckInfo();
                        checkInfo.header = ChecksMgr.LoadCheckFile(checkName, true);
                        checkInfo.existsInBD = false;
                        checkIDs.Add(checkName, checkInfo);
                        checkIDsUpToDate = false;
                        LANDETROLog.LogInfo("Added a new check to check names {0}", checkName);
                     }
                     catch (Exception e)
                     {
                        LANDETROLog.LogError("ERROR getting check info from {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "");
                        // A failed load is not cached, so the same check is tried again on the
                        // next call.
                        continue;
                     }
                  }
               }

               if (checkInfo != null)
               {
                  // A name repeated in the computer's list makes Add throw, and the outer catch
                  // then returns null.
                  checkInfoList.Add(checkName, checkInfo);
               }
            }

            // See if the DB has new checks
            if (!checkIDsUpToDate)
            {
               UpdateCheckIDs();
            }

            LANDETROLog.LogInfo("Returned {0} checks info for machine {1}", checkInfoList.Count, _computer);
            return checkInfoList;
         }
         catch (Exception e)
         {
            LANDETROLog.LogError("ERROR: unexpected getting check info for computer {2}: {0}, {1}", e.Message, e.InnerException != null ? e.InnerException.Message : "", _computer);
         }
         return null;

      }      // END GetChecksForComputer

   }// END ChecksCacheMgr
}// END namespace
