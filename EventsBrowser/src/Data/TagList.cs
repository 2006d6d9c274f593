/*
 * An ArrayList filled on creation, in a fixed order, with nineteen tag names as strings, from Name
 * through Version.
 */
using System;
using System.Collections;

namespace EventsBrowser.Data
{
    public class TagList : ArrayList
    {
        /// <summary>
        /// Entries are plain strings; because this is an ArrayList, callers can still add, remove
        /// or reorder entries afterwards.
        /// </summary>
        public TagList()
            : base()
        {
            this.Add("Name");
            this.Add("Guid");
            this.Add("EventSourceName");
            this.Add("EventID");
            this.Add("Qualifiers");
            this.Add("Level");
            this.Add("Task");
            this.Add("Opcode");
            this.Add("Keywords");
            this.Add("SystemTime");
            this.Add("EventRecordID");
            this.Add("ActivityID");
            this.Add("RelatedActivityID");
            this.Add("ProcessID");
            this.Add("ThreadID");
            this.Add("Channel");
            this.Add("Computer");
            this.Add("UserSID");
            this.Add("Version");
        }
    }
}
