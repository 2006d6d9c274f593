using System;
using System.Collections.Generic;
using System.Text;

namespace selmcrmi.DataStructure
{
    /// <summary>
    /// How the names of event fields become column names of the events table: lower case, with
    /// only letters, digits and single spaces (SanitizeFieldName), old names renamed (NameMap),
    /// and the type a column keeps where collectors would otherwise give one name two types
    /// (TagConflictMapper).
    /// </summary>
    public static class FieldMappings
    {
        private static Dictionary<string, string> nameMap;

        /// <summary>
        /// Former field names and the columns that replaced them (alert templates still write the
        /// former ones between '%'), and the Oracle audit trail's names of the events' columns.
        /// </summary>
        public static Dictionary<string, string> NameMap
        {
            get
            {
                if (nameMap == null)
                {
                    nameMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
                    {
                        { "event_id", "event id" },
                        { "event_source", "source" },
                        { "computer", "monitored machine" },
                        { "machine", "monitored machine" },
                        { "event_type", "type" },
                        { "category_id", "category" },
                        { "user_name", "user" },
                        { "description_id", "description id" },
                        { "log_name", "log name" },
                        { "rule_name", "rule name" },
                        { "sessionid", "session id" },
                        { "entryid", "entry id" },
                        { "statementid", "statement id" },
                        { "returncode", "return code" },
                        { "proxy_sessionid", "proxy session id" },
                        { "transactionid", "transaction id" }
                    };
                }
                return nameMap;
            }
        }

        public static Dictionary<string, string> NameMapper()
        {
            return NameMap;
        }

        /// <summary>
        /// "Target User-Name" gives "target user name".
        /// </summary>
        public static string SanitizeFieldName(string fieldName)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in fieldName.Trim().ToLowerInvariant())
            {
                char ch = char.IsLetterOrDigit(c) ? c : ' ';
                if (ch != ' ' || (sb.Length > 0 && sb[sb.Length - 1] != ' '))
                    sb.Append(ch);
            }
            return sb.ToString().TrimEnd();
        }

        /// <summary>
        /// Fields that events of one source give as numbers and of another as text; their
        /// columns keep the type given here.
        /// </summary>
        public static Dictionary<string, TypeCode> TagConflictMapper()
        {
            return new Dictionary<string, TypeCode>
            {
                { "logon type", TypeCode.Int32 },
                { "status", TypeCode.String },
                { "sub status", TypeCode.String },
                { "process id", TypeCode.String },
                { "port", TypeCode.String }
            };
        }
    }
}
