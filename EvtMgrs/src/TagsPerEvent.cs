/*
 * Caches tag entries for one event, grouped by OS version string. AddEntryToCache appends each
 * entry to the list for its OS and creates that list on first use. GetTag and GetTagName read the
 * tagID or tagName at a position in that list, where positions follow insertion order. Failures
 * are logged and swallowed, and lookups then return null.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace EvtMgrs
{
	public class TagsPerEvent
	{
		protected Int32 eventID;
		/// <summary>
		/// Keys are OS version strings; values are List&lt;TagEntry&gt; kept in the order entries
		/// were added.
		/// </summary>
		protected Hashtable lstTagsPerEvent;

		public TagsPerEvent(Int32 eventid)
		{
			eventID = eventid;
			 // The synchronized wrapper covers single Hashtable calls, not the lists stored in it.
			 lstTagsPerEvent = Hashtable.Synchronized(new Hashtable());
		}

		public String GetTag(String osVersion, Int32 index)
		{
			try
			{
				List<TagEntry> lstTags;
				// A null osVersion makes ContainsKey throw, which ends in the catch and returns
				// null.
				if (lstTagsPerEvent.ContainsKey(osVersion) == false)
				{
					LANDETROLog.LogError("Cannot find tags for os {0}", osVersion);
					return null;
				}

				lstTags = (List<TagEntry>)lstTagsPerEvent[osVersion];

				// Example: with three entries for an OS, index 2 returns the third entry and index
				// 3 logs a warning and returns null.
				if (lstTags.Count <= index)
				{
					LANDETROLog.LogWarning("Cannot find tags for {2}, index {0} on os {1}",
						index, osVersion, eventID);
					return null;
				}

				// A negative index passes the check above but throws here, so the catch logs it
				// and null is returned.
				return lstTags[index].tagID;

			}
			catch (System.Exception ex)
			{
				LANDETROLog.LogError("ERROR: unexpected error getting tag per event {0}, {1}, os {2}, index {3}/{4}",
					ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", osVersion, index, eventID);
			}
			return null;
		}

		public String GetTagName(String osVersion, Int32 index)
		{
			try
			{
				List<TagEntry> lstTags;
				if (lstTagsPerEvent.ContainsKey(osVersion) == false)
				{
					LANDETROLog.LogError("Cannot find tags for os {0}", osVersion);
					return null;
				}

				lstTags = (List<TagEntry>)lstTagsPerEvent[osVersion];

				if (lstTags.Count <= index)
				{
					LANDETROLog.LogWarning("Cannot find tags for {2}, index {0} on os {1}",
						index, osVersion, eventID);
					return null;
				}

				return lstTags[index].tagName;

			}
			catch (System.Exception ex)
			{
				LANDETROLog.LogError("ERROR: unexpected error getting tag per event {0}, {1}, os {2}, index {3}/{4}",
					ex.Message, ex.InnerException != null ? ex.InnerException.Message : "", osVersion, index, eventID);
			}
			return null;
		}

		public void AddEntryToCache(TagEntry entry)
		{
			List<TagEntry> lstTags = null;

			try
			{
				// The first entry for an OS creates its list, and later entries reuse it.
				if (lstTagsPerEvent.ContainsKey(entry.osVersion) == false)
				{
					lstTags = new List<TagEntry>();
					lstTagsPerEvent.Add(entry.osVersion, lstTags);
					LANDETROLog.LogInfo("Added list for evid {0}, on os:{1}", entry.eventID, entry.osVersion);
				}
				else
				{
					lstTags = (List<TagEntry>)lstTagsPerEvent[entry.osVersion];
				}

				lstTags.Add(entry);
			}
			catch (System.Exception ex)
			{
				// A null entry fails before anything is added and is logged with event id -1.
				LANDETROLog.LogError("ERROR: unexpected error to add entry to cache for event id {2}, error: {0}, {1}", ex.Message,
					ex.InnerException != null ? ex.InnerException.Message :"", entry != null ? entry.eventID : -1);
			}
		}

	}

}
