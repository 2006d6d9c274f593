using System;
using System.Collections.Generic;
using selmcrmi.FiltersSettings;
using selmcrmi.ProfilesSettings;
using selmcrmi.RulesConfig;

namespace selmcrmi.RulesSettings
{
    /// <summary>
    /// A rule of a legacy profile.
    /// </summary>
    public class RuleInfo
    {
        public RuleInfo()
        {
            Conditions = new List<FilterCondition>();
        }

        public Guid Id { get; set; }
        public Guid ProfileId { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public bool Enabled { get; set; }
        public Rule.Classifications Classification { get; set; }

        /// <summary>The events the rule takes, its conditions ANDed (one child each, in order).</summary>
        public List<FilterCondition> Conditions { get; private set; }
    }

    /// <summary>
    /// The rules of the legacy profiles: "ESM Settings.Profile Rules", one child per rule id with
    /// the properties of RuleInfo and its conditions (FiltersSettings).
    /// </summary>
    public class RulesManager
    {
        public List<RuleInfo> GetRulesForProfile(Guid profileId)
        {
            DObj stored = ConfigMgr.GetObject("ESM Settings.Profile Rules");
            List<RuleInfo> rules = ProfilesManager.Load<RuleInfo>(stored.Path).FindAll(r => r.ProfileId == profileId);
            foreach (RuleInfo rule in rules)
                rule.Conditions.AddRange(FiltersSettings.FiltersSettings.ReadConditions(stored.Objs[rule.Id.ToString()]));
            return rules;
        }
    }
}
