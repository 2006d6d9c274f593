using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace selmcrmi
{
    /// <summary>
    /// One settings object: named values kept as invariant-culture text, and child objects (the
    /// C_* items of a collection) keyed by id. A top-level object is stored in its own settings
    /// file by ConfigMgr; a child's path is its parent's path, a dot and its key.
    /// </summary>
    public class DObj
    {
        public DObj(string path)
        {
            Path = path;
            Id = Guid.NewGuid();
            Values = new Dictionary<string, string>();
            Objs = new Dictionary<string, DObj>();
        }

        public string Path { get; internal set; }

        public Guid Id { get; set; }

        /// <summary>
        /// Set by every change made through Set or GetObj, on the object and its parents; a top-level
        /// object that is modified is written by the next ConfigMgr.FlushSettings.
        /// </summary>
        public bool IsModified { get; set; }

        public Dictionary<string, string> Values { get; private set; }

        public Dictionary<string, DObj> Objs { get; private set; }

        public DObj Parent { get; internal set; }

        /// <summary>
        /// Returns the stored value converted to T, or defaultValue when none is stored.
        /// </summary>
        public T Get<T>(string name, T defaultValue)
        {
            string text;
            if (!Values.TryGetValue(name, out text))
                return defaultValue;
            if (typeof(T) == typeof(DateTime))
                return (T)(object)DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }

        public void Set(string name, object value)
        {
            Values[name] = value == null ? ""
                : value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture)
                : TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
            MarkModified();
        }

        /// <summary>
        /// Returns the child with the given key, adding an empty one when there is none.
        /// </summary>
        public DObj GetObj(string key)
        {
            DObj child;
            if (!Objs.TryGetValue(key, out child))
            {
                child = new DObj(Path + "." + key);
                AddObj(key, child);
                MarkModified();
            }
            return child;
        }

        internal void AddObj(string key, DObj child)
        {
            child.Path = Path + "." + key;
            child.Parent = this;
            Objs[key] = child;
        }

        internal void MarkModified()
        {
            for (DObj o = this; o != null; o = o.Parent)
                o.IsModified = true;
        }

        internal void ClearModified()
        {
            IsModified = false;
            foreach (DObj child in Objs.Values)
                child.ClearModified();
        }
    }
}
