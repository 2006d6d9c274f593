using System.Collections.Generic;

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
    /// How the lines of a text log are read.
    /// </summary>
    public class TextLogParseSchema
    {
        public string Name { get; set; }
        public ParseSchemaType Type { get; set; }
    }

    /// <summary>
    /// The text log schemas a computer's TextLogParseSchema indexes. The W3C extended log format
    /// describes its own fields (its #Fields line), so it needs no more than its type.
    /// </summary>
    public static class TextLogSchemaManager
    {
        public static List<TextLogParseSchema> Schemas
        {
            get { return new List<TextLogParseSchema> { new TextLogParseSchema { Name = "W3C Extended Log File Format", Type = ParseSchemaType.W3C } }; }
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
