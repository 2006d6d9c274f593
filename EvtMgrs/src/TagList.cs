/*
 * Holds a list of tag entries, each linking an event ID and OS version to a tag ID and name, and
 * reads or writes the whole list as XML with XmlSerializer. LoadTags builds a new TagList from a
 * file and SaveTags writes the current one; both log failures instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;

namespace EvtMgrs
{
    [System.Serializable]
    public class TagEntry
    {
        public int eventID;
        public string tagID;
        public String osVersion;
        public String tagName;
    }

    [System.Serializable]
    public class TagList
    {
        /// <summary>
        /// This is a public field so that XmlSerializer includes it; the constructor makes it empty
        /// rather than null.
        /// </summary>
        public List<TagEntry> entries;

        public TagList()
        {
            entries = new List<TagEntry>();
        }

        /// <summary>
        /// Returns null when the file cannot be opened or deserialized; the reader is closed after
        /// the try block whether or not deserialization succeeded.
        /// </summary>
        public static TagList LoadTags(string _path)
        {
            TagList list = null;
            StreamReader sr = null;

            try
            {
                LANDETROLog.LogInfo("Loading tag entries from {0}", _path);
                sr = new StreamReader(_path);
                XmlSerializer serializer = new XmlSerializer(typeof(TagList));
                list = (TagList)serializer.Deserialize(sr);
                
                LANDETROLog.LogInfo("Loaded {0} tag entries from {1}", list.entries.Count, _path);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }

            if (sr != null)
                sr.Close();

            return list;
        }

        /// <summary>
        /// Overwrites any existing file at _destPath and returns true only when serialization
        /// completed; the writer is flushed and closed afterwards in both cases.
        /// </summary>
        public bool SaveTags(string _destPath)
        {
            bool succeeded = false;

            StreamWriter sw = null;

            try
            {
                sw = new StreamWriter(_destPath);

                XmlSerializer serializer = new XmlSerializer(typeof(TagList));
                serializer.Serialize(sw, this);

                LANDETROLog.LogInfo("Saved {0} entried to {1}", entries.Count, _destPath); 

                succeeded = true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }

            if (sw != null)
            {
                sw.Flush();
                sw.Close();
            }

            return succeeded;
        }
    }

}
