using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;

namespace selmcrmi
{
    /// <summary>
    /// The settings store. Each top-level settings object (an O_* class of the NS*Settings trees,
    /// or any object a settings class asks for by path) lives in its own file
    /// Data\Settings\&lt;path&gt;.xml. A process loads an object on first use and keeps it until
    /// RefreshSettings; FlushSettings writes the objects it changed, so a value one program flushes
    /// is read by another on its next load. A settings file (also one that holds several objects,
    /// such as an exported one) reads:
    /// &lt;Settings&gt;
    ///   &lt;Obj path="General Settings.Alerting Options.Email.Servers" id="guid"&gt;
    ///     &lt;Value name="..."&gt;invariant text&lt;/Value&gt;
    ///     &lt;Obj key="smtp_example_com" id="guid"&gt;&lt;Value name="Port"&gt;25&lt;/Value&gt;&lt;/Obj&gt;
    ///   &lt;/Obj&gt;
    /// &lt;/Settings&gt;
    /// </summary>
    public static class ConfigMgr
    {
        /// <summary>
        /// Guards the settings and the files the programs hand to each other (named, so one
        /// semaphore per machine where the runtime shares named objects between processes).
        /// </summary>
        public static readonly Semaphore CfgMutex = new Semaphore(1, 1, "Global\\ESMCfgMutex");

        /// <summary>
        /// Settings files that stand beside the store in the data folder (file names relative to
        /// it); a folder import copies them with CopyAuxSettingsFiles. The licence file is not one
        /// of them: imports handle the licence themselves.
        /// </summary>
        public static readonly List<string> AuxSettingsFiles = new List<string> { "toolcfg_authentication" };

        private static Dictionary<string, DObj> s_objects = new Dictionary<string, DObj>();

        public static string SettingsFolder
        {
            get { return Path.Combine(Config.DataFolder, "Settings"); }
        }

        /// <summary>
        /// The stored object with the given path, loaded on first use; an empty object when nothing
        /// is stored yet.
        /// </summary>
        public static DObj GetObject(string path)
        {
            lock (s_objects)
            {
                DObj obj;
                if (!s_objects.TryGetValue(path, out obj))
                {
                    LoadObjects(SettingsFile(path)).TryGetValue(path, out obj);
                    s_objects[path] = obj = obj ?? new DObj(path);
                }
                return obj;
            }
        }

        /// <summary>
        /// Writes every changed object to its file and raises LastUIActivity, which tells the
        /// services that the settings changed.
        /// </summary>
        public static void FlushSettings()
        {
            bool written = false;
            CfgMutex.WaitOne();
            try
            {
                lock (s_objects)
                {
                    foreach (DObj obj in s_objects.Values)
                    {
                        if (obj.IsModified)
                        {
                            SaveObjects(SettingsFile(obj.Path), new DObj[] { obj });
                            obj.ClearModified();
                            written = true;
                        }
                    }
                }
            }
            finally
            {
                CfgMutex.Release();
            }
            if (written)
                LastUIActivity = DateTime.Now;
        }

        /// <summary>
        /// Drops the loaded objects, unflushed changes included, so that the next use reads the
        /// files again.
        /// </summary>
        public static void RefreshSettings()
        {
            lock (s_objects)
                s_objects.Clear();
        }

        /// <summary>
        /// Drops one loaded object, so that the next use reads its file again.
        /// </summary>
        public static void RefreshObject(string path)
        {
            lock (s_objects)
                s_objects.Remove(path);
        }

        /// <summary>
        /// Merges loaded objects (keyed by path, as LoadObjects gives them) into the store: values
        /// and children of each imported object overwrite those of the stored one and the rest
        /// stays. With replaceObjects an imported object replaces the stored one whole; with
        /// newObjectsOnly objects that are already stored are left as they are.
        /// </summary>
        public static void MergeObjects(Dictionary<string, DObj> objs, bool replaceObjects, bool newObjectsOnly)
        {
            foreach (DObj src in objs.Values)
            {
                // Children are merged with their parent.
                if (src.Parent != null || (newObjectsOnly && File.Exists(SettingsFile(src.Path))))
                    continue;
                DObj dst = GetObject(src.Path);
                if (replaceObjects)
                {
                    dst.Values.Clear();
                    dst.Objs.Clear();
                }
                Merge(src, dst);
            }
        }

        private static void Merge(DObj src, DObj dst)
        {
            dst.Id = src.Id;
            foreach (KeyValuePair<string, string> value in src.Values)
                dst.Values[value.Key] = value.Value;
            foreach (KeyValuePair<string, DObj> child in src.Objs)
                Merge(child.Value, dst.GetObj(child.Key));
            dst.MarkModified();
        }

        /// <summary>
        /// Copies the AuxSettingsFiles found in another data folder into this one.
        /// </summary>
        public static void CopyAuxSettingsFiles(string sourceFolder)
        {
            foreach (string name in AuxSettingsFiles)
            {
                string source = Path.Combine(sourceFolder, name);
                if (File.Exists(source))
                {
                    LANDETROLog.LogInfo("Copying settings file {0}", source);
                    File.Copy(source, Path.Combine(Config.DataFolder, name), true);
                }
            }
        }

        /// <summary>
        /// Reads a settings file: its objects and all their children, keyed by path. A missing file
        /// gives no objects.
        /// </summary>
        public static Dictionary<string, DObj> LoadObjects(string file)
        {
            Dictionary<string, DObj> objs = new Dictionary<string, DObj>();
            if (!File.Exists(file))
                return objs;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            foreach (XmlElement element in doc.DocumentElement.SelectNodes("Obj"))
                ReadObj(element, new DObj(element.GetAttribute("path")), objs);
            return objs;
        }

        private static void ReadObj(XmlElement element, DObj obj, Dictionary<string, DObj> objs)
        {
            obj.Id = new Guid(element.GetAttribute("id"));
            objs[obj.Path] = obj;
            foreach (XmlElement value in element.SelectNodes("Value"))
                obj.Values[value.GetAttribute("name")] = value.InnerText;
            foreach (XmlElement childElement in element.SelectNodes("Obj"))
            {
                DObj child = new DObj("");
                obj.AddObj(childElement.GetAttribute("key"), child);
                ReadObj(childElement, child, objs);
            }
        }

        /// <summary>
        /// Writes objects to a settings file. The file is written beside and then moved into place,
        /// so a reader never sees half of it.
        /// </summary>
        public static void SaveObjects(string file, IEnumerable<DObj> objs)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("Settings"));
            foreach (DObj obj in objs)
                WriteObj(doc.DocumentElement, obj, "path", obj.Path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            string temp = file + "." + System.Diagnostics.Process.GetCurrentProcess().Id + ".tmp";
            doc.Save(temp);
            if (File.Exists(file))
                File.Replace(temp, file, null);
            else
                File.Move(temp, file);
        }

        private static void WriteObj(XmlElement parent, DObj obj, string keyName, string key)
        {
            XmlDocument doc = parent.OwnerDocument;
            XmlElement element = doc.CreateElement("Obj");
            element.SetAttribute(keyName, key);
            element.SetAttribute("id", obj.Id.ToString());
            foreach (KeyValuePair<string, string> value in obj.Values)
            {
                XmlElement valueElement = doc.CreateElement("Value");
                valueElement.SetAttribute("name", value.Key);
                valueElement.InnerText = value.Value;
                element.AppendChild(valueElement);
            }
            foreach (KeyValuePair<string, DObj> child in obj.Objs)
                WriteObj(element, child.Value, "key", child.Key);
            parent.AppendChild(element);
        }

        private static string SettingsFile(string path)
        {
            return Path.Combine(SettingsFolder, path + ".xml");
        }

        /// <summary>
        /// Last settings change by any program (raised by FlushSettings).
        /// </summary>
        public static DateTime LastUIActivity
        {
            get { return GetStamp("LastUIActivity"); }
            set { SetStamp("LastUIActivity", value); }
        }

        public static DateTime LastServiceActivity
        {
            get { return GetStamp("LastServiceActivity"); }
            set { SetStamp("LastServiceActivity", value); }
        }

        public static DateTime LastEventSourcesChange
        {
            get { return GetStamp("LastEventSourcesChange"); }
            set { SetStamp("LastEventSourcesChange", value); }
        }

        public static DateTime LastEventProcessingRulesChange
        {
            get { return GetStamp("LastEventProcessingRulesChange"); }
            set { SetStamp("LastEventProcessingRulesChange", value); }
        }

        // A stamp is the write time of an empty file in the operational folder, which every
        // process reads at the cost of one look-up.
        private static DateTime GetStamp(string name)
        {
            string file = Path.Combine(Config.DataFolder_Operational, name + ".stamp");
            return File.Exists(file) ? File.GetLastWriteTime(file) : DateTime.MinValue;
        }

        private static void SetStamp(string name, DateTime value)
        {
            Directory.CreateDirectory(Config.DataFolder_Operational);
            string file = Path.Combine(Config.DataFolder_Operational, name + ".stamp");
            File.WriteAllText(file, "");
            File.SetLastWriteTime(file, value);
        }
    }
}
