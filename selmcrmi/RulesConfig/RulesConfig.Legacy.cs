using System;
using System.Collections.Generic;
using selmcrmi.DataStructure;
using selmcrmi.DbStructure;
using selmcrmi.FilteringConfig;
using selmcrmi.FiltersSettings;
using selmcrmi.ProfilesSettings;
using selmcrmi.RulesSettings;
using Filter = selmcrmi.FilteringConfig.Filter;
using LegacyFilter = selmcrmi.FiltersSettings.Filter;

namespace selmcrmi.RulesConfig
{
    /// <summary>
    /// The conversion of the legacy queries (FiltersSettings) and the rules of the legacy profiles
    /// (ProfilesSettings, RulesSettings), which importsettings runs after an upgrade.
    /// </summary>
    public static partial class RulesConfig
    {
        /// <summary>
        /// The log format of the events of each kind of legacy profile, in the order of ProfileType.
        /// </summary>
        private static readonly string[] ProfileLogFormats = { "windows", "sql", "snmp", "oracle", "syslog", "text" };

        /// <summary>
        /// The kind of legacy profile (rule type) that made the rules for the logs of the type.
        /// </summary>
        public static ProfileType LogTypeToRuleType(LogType type)
        {
            switch (type)
            {
                case LogType.LT_SQLAudit:
                    return ProfileType.Mssql;
                case LogType.LT_SNMPTrap:
                    return ProfileType.Snmp;
                case LogType.LT_OracleAudit:
                    return ProfileType.Oracle;
                case LogType.LT_Syslog:
                    return ProfileType.Syslog;
                case LogType.LT_W3C:
                    return ProfileType.W3C;
                default:
                    return ProfileType.WindowsEvent;
            }
        }

        /// <summary>
        /// A legacy query as a query of the tree (without its sub-queries), named and ordered as it
        /// was, its conditions as lines (see ConvertLegacyLines). The rule type is the kind of
        /// source of the query's log; the conditions of every kind convert alike.
        /// </summary>
        public static Filter ConvertLegacyFilter(LegacyFilter legacy, ProfileType ruleType, Dictionary<string, List<FieldOperator>> opMap)
        {
            Filter filter = new Filter() { Name = legacy.Name, Priority = legacy.Priority };
            filter.Lines.AddRange(ConvertLegacyLines(legacy.Conditions, opMap));
            return filter;
        }

        /// <summary>
        /// A rule of a legacy profile as a rule taking the events of its profile's kind.
        /// </summary>
        public static Rule ConvertLegacyRule(RuleInfo legacy, Dictionary<string, List<FieldOperator>> opMap)
        {
            Rule rule = new Rule() { Name = legacy.Name, Priority = legacy.Priority, Enabled = legacy.Enabled, Classification = legacy.Classification };
            ProfilesManager profiles = new ProfilesManager();
            foreach (ProfileType type in Enum.GetValues(typeof(ProfileType)))
                foreach (ProfileFolder folder in profiles.GetProfileFoldersByType(type))
                    if (profiles.GetProfiles(folder.Id).Exists(p => p.Id == legacy.ProfileId))
                        rule.LogFormats.Add(ProfileLogFormats[(int)type]);
            rule.Filter.Lines.AddRange(ConvertLegacyLines(legacy.Conditions, opMap));
            return rule;
        }

        /// <summary>
        /// The conditions as lines ANDed: a field of a former name is renamed to its column
        /// (FieldMappings.NameMap), and the operator is the one at the condition's place among
        /// those opMap gives the column (those of "&lt;default&gt;" for a column opMap lacks).
        /// </summary>
        private static List<FilterLine> ConvertLegacyLines(List<FilterCondition> conditions, Dictionary<string, List<FieldOperator>> opMap)
        {
            List<FilterLine> lines = new List<FilterLine>();
            foreach (FilterCondition condition in conditions)
            {
                string field;
                if (!FieldMappings.NameMap.TryGetValue(condition.FieldName, out field))
                    field = condition.FieldName;
                List<FieldOperator> operators;
                if (!opMap.TryGetValue(field, out operators))
                    operators = opMap["<default>"];
                lines.Add(new FilterLine()
                {
                    FieldName = field,
                    FieldOperator = operators[condition.Operator],
                    FieldType = FieldType.fString,
                    StringValue = condition.Value,
                    NegateResult = condition.Negate,
                    LineLinkOperator = LineLinkOperator.And,
                    DisplayName = "",
                    DisplayValue = ""
                });
            }
            return lines;
        }
    }
}
