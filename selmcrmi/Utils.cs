using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace selmcrmi
{
    public static class Utils
    {
        /// <summary>
        /// Joins the items with commas, as the settings and the text boxes show lists.
        /// </summary>
        public static string StringArrayToString(List<string> items)
        {
            return string.Join(",", items.ToArray());
        }

        public static List<string> StringToStringArray(string text)
        {
            return StringToStringArray(text, ",");
        }

        /// <summary>
        /// Splits the text at each separator; items are trimmed and empty ones left out.
        /// </summary>
        public static List<string> StringToStringArray(string text, string separator)
        {
            List<string> items = new List<string>();
            foreach (string item in (text ?? "").Split(new string[] { separator }, System.StringSplitOptions.None))
            {
                if (item.Trim().Length > 0)
                    items.Add(item.Trim());
            }
            return items;
        }

        /// <summary>
        /// The object as XmlSerializer writes it.
        /// </summary>
        public static string ObjectToXMLStr(object obj)
        {
            StringWriter writer = new StringWriter();
            new XmlSerializer(obj.GetType()).Serialize(writer, obj);
            return writer.ToString();
        }

        /// <summary>
        /// Makes a name usable as the key of a settings object: every character other than a
        /// letter, a digit, '-' or '_' becomes '_' (so "smtp.example.com" gives "smtp_example_com").
        /// </summary>
        public static string SanitizeString(string name)
        {
            StringBuilder sb = new StringBuilder(name);
            for (int i = 0; i < sb.Length; i++)
            {
                if (!char.IsLetterOrDigit(sb[i]) && sb[i] != '-' && sb[i] != '_')
                    sb[i] = '_';
            }
            return sb.ToString();
        }
    }
}
