using System;
using System.Collections.Generic;
using selmcrmi.ProfilesSettings;

namespace selmcrmi.RulesSettings
{
    /// <summary>
    /// A rule of a legacy profile.
    /// </summary>
    public class RuleInfo
    {
        public Guid Id { get; set; }
        public Guid ProfileId { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// The rules of the legacy profiles: "ESM Settings.Profile Rules", one child per rule id with
    /// the properties of RuleInfo.
    /// </summary>
    public class RulesManager
    {
        public List<RuleInfo> GetRulesForProfile(Guid profileId)
        {
            return ProfilesManager.Load<RuleInfo>("ESM Settings.Profile Rules").FindAll(r => r.ProfileId == profileId);
        }
    }
}
