using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace selmcrmi.TextLogsConfig
{
    public enum ParseSchemaType
    {
        None,
        W3C,
        CSV,
        Custom
    }

    /// <summary>
    /// How the lines of a text log are read: W3C by its own #Fields line; CSV split at
    /// LineSeparator into the columns of its header lines (or of Fields when IgnoreHeader); Custom
    /// by the first of Formats whose FileMask takes the file's name and whose Regex matches the
    /// line, Fields naming the regex groups (GroupName) that fill the columns (Name).
    /// </summary>
    public class TextLogParseSchema
    {
        public TextLogParseSchema()
        {
            HeaderSeparator = ",";
            LineSeparator = ",";
            Fields = new List<Field>();
            Formats = new List<Format>();
        }

        public string Name { get; set; }
        public ParseSchemaType Type { get; set; }
        public int HeaderLineCount { get; set; }
        public bool IgnoreHeader { get; set; }
        public string HeaderSeparator { get; set; }
        public string LineSeparator { get; set; }
        /// <summary>A CSV line's values past the last column are joined into it.</summary>
        public bool ConcatenateLastValue { get; set; }
        public List<Field> Fields { get; set; }
        public List<Format> Formats { get; set; }
        /// <summary>XML logs: the XPath of the event nodes, and whether each node's attributes
        /// make the columns (else the Query of each field).</summary>
        public string EventsQuery { get; set; }
        public bool UseDefaultProcessing { get; set; }
    }

    /// <summary>
    /// A column a schema fills: its name in the events table and type (String, Int32, DateTime,
    /// ...), the regex group (Custom) or XPath (XML) that gives its value.
    /// </summary>
    public class Field
    {
        public string Name { get; set; }
        public TypeCode Type { get; set; }
        public string GroupName { get; set; }
        public string Query { get; set; }
    }

    /// <summary>
    /// A line format of a Custom schema, for the files whose name matches FileMask ('*' any text,
    /// '?' any character).
    /// </summary>
    public class Format
    {
        public string FileMask { get; set; }
        public string Regex { get; set; }
    }

    /// <summary>
    /// The text log schemas a computer's TextLogParseSchema indexes. The W3C extended log format
    /// describes its own fields (its #Fields line), so it needs no more than its type; the CSV and
    /// Custom schemas follow it, as Data\textlogschemas.xml lists them (an XmlSerializer list of
    /// TextLogParseSchema).
    /// </summary>
    public static class TextLogSchemaManager
    {
        public static string SchemasFile
        {
            get { return Path.Combine(Config.DataFolder, "textlogschemas.xml"); }
        }

        public static List<TextLogParseSchema> Schemas
        {
            get
            {
                List<TextLogParseSchema> schemas = new List<TextLogParseSchema> { new TextLogParseSchema { Name = "W3C Extended Log File Format", Type = ParseSchemaType.W3C } };
                try
                {
                    if (File.Exists(SchemasFile))
                        using (StreamReader reader = new StreamReader(SchemasFile))
                            schemas.AddRange((List<TextLogParseSchema>)new XmlSerializer(typeof(List<TextLogParseSchema>)).Deserialize(reader));
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Cannot read the text log schemas of {0}: {1}", SchemasFile, ex.Message);
                }
                return schemas;
            }
        }

        public static List<string> SchemaNames
        {
            get { return Schemas.ConvertAll(s => s.Name); }
        }
    }
}

namespace selmcrmi.SyslogConfig
{
    /// <summary>
    /// The syslog message formats a computer's SyslogParseSchema indexes.
    /// </summary>
    public class SchemaCollection
    {
        public static readonly SchemaCollection Instance = new SchemaCollection();

        public List<string> GetNames()
        {
            return new List<string> { "BSD syslog (RFC 3164)", "Syslog protocol (RFC 5424)" };
        }
    }
}
