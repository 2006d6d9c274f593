using System;
using System.Collections.Generic;

namespace EvtMgrs
{
    /// <summary>
    /// The events the network security scanner writes (source "LANDETRO LANguard"): their
    /// description holds one "name: value" line per detail, the details are the event's extended
    /// tags and the "Computer" line names the scanned computer. They carry their own texts, so no
    /// description or category is looked up for them.
    /// </summary>
    public class LANguardMgr
    {
        protected const string COMPUTER_FIELD = "computer";

        public string GetCategory(int _eventID, int _categoryNumber)
        {
            return "";
        }

        public string GetDescription(int _eventID, int _categoryNumber)
        {
            return "";
        }

        public List<string> GetExtendedTags(int _eventID, string _eventDescription, ref string _importantField)
        {
            List<string> tags = new List<string>();
            foreach (string line in (_eventDescription ?? "").Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = line.IndexOf(':');
                if (colon < 0)
                    continue;
                string value = line.Substring(colon + 1).Trim();
                tags.Add(value);
                if (line.Substring(0, colon).Trim().ToLowerInvariant() == COMPUTER_FIELD)
                    _importantField = value;
            }
            return tags;
        }

        public string GetComputer(string _eventDescription)
        {
            string computer = "";
            GetExtendedTags(0, _eventDescription, ref computer);
            return computer;
        }
    }
}
