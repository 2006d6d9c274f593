using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace landetro.NSM.WinForms.Helpers
{
    /// <summary>
    /// The user manual: the help file and the topics of Data\toolcfg_helpTopics.xml
    /// (/HelpTopics/HelpFile, /HelpTopics/&lt;topic name&gt;), shown through Help.ShowHelp as the
    /// other pages show theirs.
    /// </summary>
    public static class UserManual
    {
        private static string helpFile = string.Empty;

        /// <summary>
        /// The topic ids the named entry holds (separated by ','); an unreadable file is logged,
        /// or thrown when throwErrors.
        /// </summary>
        public static List<string> LoadHelpTopics(string topicName, bool throwErrors)
        {
            List<string> topics = new List<string>();
            selmcrmi.GlobalConfig config = new selmcrmi.GlobalConfig();
            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.Load(Path.Combine(config.DataFolder, "toolcfg_helpTopics.xml"));
                XmlNode file = document.SelectSingleNode("/HelpTopics/HelpFile");
                helpFile = config.HomeFolder + (file == null ? string.Empty : file.InnerText);
                XmlNode topic = document.SelectSingleNode("/HelpTopics/" + topicName);
                if (topic != null)
                    foreach (string id in topic.InnerText.Split(','))
                        if (id.Trim().Length > 0)
                            topics.Add(id.Trim());
            }
            catch (Exception ex)
            {
                if (throwErrors)
                    throw;
                LANDETROLog.LogError(ex.Message);
            }
            return topics;
        }

        /// <summary>
        /// Opens the help at the first topic: a number is a topic id, other text a keyword.
        /// </summary>
        public static void LaunchHelp(List<string> topicIds)
        {
            if (topicIds == null || topicIds.Count == 0)
                return;
            int id;
            if (int.TryParse(topicIds[0], out id))
                Help.ShowHelp(null, helpFile, HelpNavigator.TopicId, topicIds[0]);
            else
                Help.ShowHelp(null, helpFile, topicIds[0]);
        }
    }
}
