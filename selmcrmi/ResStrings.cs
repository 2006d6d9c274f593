using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace selmcrmi
{
    /// <summary>
    /// The suite's string table, Data\resstrings.xml: modules ("monitor", "alerter",
    /// "importSettings", "branding") of strings by id. It is read once per process.
    /// </summary>
    public class ResStrings
    {
        private static Dictionary<string, Dictionary<string, string>> s_modules;

        private Dictionary<string, string> m_module = new Dictionary<string, string>();

        public void SetModule(string module)
        {
            if (!Modules.TryGetValue(module, out m_module))
                m_module = new Dictionary<string, string>();
        }

        /// <summary>
        /// The text of the id in the current module; the id itself when the module has none.
        /// </summary>
        public string GetString(string id)
        {
            string text = Find(id);
            if (text != null)
                return text;
            LANDETROLog.LogWarning("String {0} not found", id);
            return id;
        }

        internal string Find(string id)
        {
            string text;
            return m_module.TryGetValue(id, out text) ? text : null;
        }

        private static Dictionary<string, Dictionary<string, string>> Modules
        {
            get
            {
                lock (typeof(ResStrings))
                {
                    if (s_modules == null)
                    {
                        s_modules = new Dictionary<string, Dictionary<string, string>>();
                        XmlDocument doc = new XmlDocument();
                        doc.XmlResolver = null;
                        doc.Load(Path.Combine(Config.DataFolder, "resstrings.xml"));
                        foreach (XmlElement module in doc.DocumentElement.SelectNodes("Module"))
                        {
                            Dictionary<string, string> strings = new Dictionary<string, string>();
                            foreach (XmlElement text in module.SelectNodes("String"))
                                strings[text.GetAttribute("id")] = text.InnerText;
                            s_modules[module.GetAttribute("name")] = strings;
                        }
                    }
                    return s_modules;
                }
            }
        }
    }

    /// <summary>
    /// Product names and identifiers: the "branding" module of the string table.
    /// </summary>
    public class Branding
    {
        private ResStrings m_strings = new ResStrings();

        public Branding()
        {
            m_strings.SetModule("branding");
        }

        /// <summary>
        /// The property's value, or null when the product has none of that name.
        /// </summary>
        public string GetProperty(string name)
        {
            return m_strings.Find(name);
        }

        public override string ToString()
        {
            return GetProperty("ProductNameLong") + " (" + GetProperty("ProductSignature") + ")";
        }
    }
}
