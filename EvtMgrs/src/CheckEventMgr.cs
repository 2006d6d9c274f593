/*
 * Turns event IDs and category numbers into category and description text, and pulls the computer
 * name and detail tags out of XML event descriptions. For event 10000 the text comes from the
 * "monitor" resource strings. Other IDs are matched against the shared check cache, which each
 * lookup fetches from EvtManagers itself when Initialize has not run yet. GetComputer reuses
 * GetExtendedTags and keeps only the computer name it writes back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Xml.Serialization;

using selmcrmi;
using System.IO;

using System.Xml;
namespace EvtMgrs
{
    public class CheckEventMgr
    {
        /// <summary>
        /// Shared cache of check definitions; it stays null until Initialize or the first lookup
        /// sets it.
        /// </summary>
        protected ChecksCacheMgr mgr;

        public CheckEventMgr()
        {
        }
        
        /// <summary>
        /// Calling this first is optional, because each lookup below fetches the cache when mgr is
        /// still null.
        /// </summary>
        public void Initialize()
        {
            if (mgr == null)
            {
                mgr = EvtManagers.GetChecksCacheMgr();
            }
        }

        public string GetCategory(int _eventID, int _categoryNumber)
        {
            // Only 10000 in the 10000 to 11000 range has its own text; the rest fall through to
            // the check lookup.
            if (_eventID >= 10000 && _eventID <= 11000)
            {
                if (_eventID == 10000)
                {
                    // A new ResStrings is built on each call and set to the "monitor" module
                    // before the string is read.
                    ResStrings rs = new ResStrings();
                    rs.SetModule("monitor");
                    return (rs.GetString("IDS_ESM_EVENT_SCAN_FAILED_CATEGORY"));
                }
            }


            // Lazy fetch in case Initialize was not called.
            if (mgr == null)
            {
                mgr = EvtManagers.GetChecksCacheMgr();
            }
            LANDETROLog.LogInfo("Getting category for event {0}, category number {1}", _eventID, _categoryNumber);
            try
            {
                // The cache returns a check whose header matches both the event ID and the
                // category number, or null when none does.
                CheckInfo info = mgr.GetCheckInfo(_eventID, _categoryNumber);

                if (info != null)
                {
                    LANDETROLog.LogInfo("Category for event {0}, category number {1} is  {2}", _eventID, _categoryNumber, info.header.CheckCategory);
                    return info.header.CheckCategory;
                }
                else
                {
                    LANDETROLog.LogInfo("Category for event {0}, category number {1} is  {2}", _eventID, _categoryNumber, "");
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: unexpected error getting category from number {0}. Error: {1}, {2}", _categoryNumber, e.Message, e.InnerException != null ? e.InnerException.Message : "");
            }
            // Reached both when no check matches and when the lookup throws, so callers get "" in
            // either case.
            return "";
        }

        /// <summary>
        /// _eventDescription must be a serialized CheckResults. The tags are its resultDetails, and
        /// _importantField is overwritten only when a computer name is present. Any parse failure
        /// gives an empty list.
        /// </summary>
        public List<string> GetExtendedTags(int _eventID, string _eventDescription, ref string _importantField)
        {
            // Starts empty, so invalid XML gives an empty list rather than null.
            List<string> tags = new List<string>();
            if (mgr == null)
            {
                mgr = EvtManagers.GetChecksCacheMgr();
            }
            try
            {
                LANDETROLog.LogInfo("Getting ext tags for event {0}, desc {1}", _eventID, _eventDescription);
                StringReader stringReader = new StringReader(_eventDescription);
                // Deserialize throws when the XML does not match CheckResults, which sends control
                // to the catch below.
                XmlSerializer serializer = new XmlSerializer(typeof(CheckResults));

                XmlReaderSettings settings = new XmlReaderSettings();
                // DTDs are refused and external resolution is off, so the input cannot pull in
                // outside entities.
                settings.DtdProcessing = DtdProcessing.Prohibit;
                settings.XmlResolver = null;
                XmlReader xmlReader = XmlReader.Create(stringReader, settings);
   
                CheckResults result = (CheckResults)serializer.Deserialize(xmlReader);
                xmlReader.Close();
                stringReader.Close();

                // If the XML has no computer element the constructor default "" is kept, so this
                // does not throw on null.
                if (result.computer.Length > 0)
                {
                    _importantField = result.computer;
                }

                // The tags are copied into a new list rather than returned as the deserialized
                // object's own list.
                tags = new List<string>(result.resultDetails);
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: unexpected error getting extended tags from {0}. Error: {1}, {2}", _eventDescription, e.Message, e.InnerException != null ? e.InnerException.Message : "");
            }
            return tags;
        }

        public string GetDescription(int _eventID, int _categoryNumber)
        {
            // This is the same special case as in GetCategory: only 10000 gets the scan-failed
            // text, and 10001 to 11000 go on to the check lookup.
            if (_eventID >= 10000 && _eventID <= 11000)
            {
                if (_eventID == 10000)
                {
                    ResStrings rs = new ResStrings();
                    rs.SetModule("monitor");
                    return (rs.GetString("IDS_ESM_EVENT_SCAN_FAILED_DESCRIPTION"));
                }
            }
            
            if (mgr == null)
            {
                mgr = EvtManagers.GetChecksCacheMgr();
            }
            LANDETROLog.LogInfo("Getting event desc for event {0}, category number {1}", _eventID, _categoryNumber);
            // Unlike GetCategory, this lookup has no try/catch.
            CheckInfo info = mgr.GetCheckInfo(_eventID, _categoryNumber);
            // A null result can mean no match or an error that the cache logged itself; both give
            // "".
            if (info != null)
            {
                LANDETROLog.LogInfo("Desc for event {0}, category number {1} is: {2}", _eventID, _categoryNumber, info.header.eventDescription);
                return info.header.eventDescription;
            }
            LANDETROLog.LogInfo("No desc for event {0}, category number {1}", _eventID, _categoryNumber);
            return "";
        }

        public string GetComputer(string _eventDescription)
        {
            // Starts as "" and is changed only when the parsed XML has a non-empty computer
            // element, so invalid input returns "".
            string computer = "";
            try
            {
                // Only __computer__ gives us back the computer 
                GetExtendedTags(0, _eventDescription, ref computer);
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("ERROR: unexpected error getting computer from {0}. Error: {1}, {2}", _eventDescription, e.Message, e.InnerException != null ? e.InnerException.Message : "");
            }
            // GetExtendedTags catches its own parse errors, so the result is "" for bad XML rather
            // than an exception.
            return computer;
        }
    }
}
