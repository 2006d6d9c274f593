using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace selmcrmi
{
    /// <summary>
    /// Where a check writes its result (Check.ResultType).
    /// </summary>
    public static class CheckResultConstants
    {
        public const int CheckResultLogTypeLocal = 0;
        public const int CheckResultLogTypeRemote = 1;
    }

    /// <summary>
    /// The header of an audit check file.
    /// </summary>
    public class Check
    {
        public int resultType;

        /// <summary>Identifies the check in the dashboard's check results.</summary>
        public ulong checkID;

        /// <summary>The set of checks the check belongs to.</summary>
        public uint setID;

        /// <summary>The event a raised check writes: its id, category and text.</summary>
        public int eventID;
        public int eventCategory;
        public string eventDescription;

        public string CheckCategory { get; set; }

        public string CheckInfo { get; set; }

        [XmlIgnore]
        public int ResultType
        {
            get { return resultType; }
            set { resultType = value; }
        }
    }

    /// <summary>
    /// The audit checks the computers can run: one file per check, &lt;name&gt;.xml in
    /// Data\Checks (a serialized Check), internal checks being those the product ships.
    /// </summary>
    public static class ChecksMgr
    {
        public static string ChecksFolder
        {
            get { return Path.Combine(Config.DataFolder, "Checks"); }
        }

        public static List<string> GetInternalChecks()
        {
            List<string> names = new List<string>();
            if (Directory.Exists(ChecksFolder))
                foreach (string file in Directory.GetFiles(ChecksFolder, "*.xml"))
                    names.Add(Path.GetFileNameWithoutExtension(file));
            names.Sort();
            return names;
        }

        /// <summary>
        /// The check of that name; null when there is no such file.
        /// </summary>
        public static Check LoadCheckFile(string name, bool isInternal)
        {
            string file = Path.Combine(ChecksFolder, name + ".xml");
            if (!File.Exists(file))
                return null;
            using (StreamReader reader = new StreamReader(file))
                return (Check)new XmlSerializer(typeof(Check)).Deserialize(reader);
        }

        public static void SaveCheckFile(string name, Check check, bool isInternal)
        {
            Directory.CreateDirectory(ChecksFolder);
            using (StreamWriter writer = new StreamWriter(Path.Combine(ChecksFolder, name + ".xml")))
                new XmlSerializer(typeof(Check)).Serialize(writer, check);
        }
    }
}
