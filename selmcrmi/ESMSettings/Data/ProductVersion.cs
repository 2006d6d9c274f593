using System.IO;
using System.Xml;

namespace selmcrmi.ESMSettings.Data
{
    /// <summary>
    /// The version of the product a data folder belongs to: the major version and the build of the
    /// branding strings of its string table (resstrings.xml), which every installation ships in
    /// its data folder.
    /// </summary>
    public class ProductVersion
    {
        public string Major { get; private set; }
        public string Build { get; private set; }

        /// <summary>
        /// The version of the data folder; null when it holds no string table.
        /// </summary>
        public static ProductVersion FromDataFolder(string folder)
        {
            string file = Path.Combine(folder, "resstrings.xml");
            if (!File.Exists(file))
                return null;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(file);
            return new ProductVersion { Major = Branding(doc, "ProductMajorVer"), Build = Branding(doc, "BuildNumber") };
        }

        private static string Branding(XmlDocument doc, string id)
        {
            XmlNode node = doc.SelectSingleNode("/ResStrings/Module[@name='branding']/String[@id='" + id + "']");
            return node != null ? node.InnerText : "";
        }

        /// <summary>
        /// "11.1": the major version, a dot and the build.
        /// </summary>
        public override string ToString()
        {
            return Major + "." + Build;
        }
    }
}
