using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using selmcrmi.FilteringConfig;

namespace selmcrmi.RulesConfig
{
    /// <summary>
    /// An event processing rule of a rule folder: the events it takes (log formats, log names,
    /// work hours, filter conditions, threshold), the importance it gives them (Classification,
    /// stored in the events' "importance" column) and what is done with them (ActionProfile).
    /// Stored as XML (XmlSerializer) by RulesConfig.
    /// </summary>
    [Serializable]
    public class Rule
    {
        public enum NOTTypes
        {
            Both,
            eInWorkHours,
            eOutOfWorkHours
        }

        public enum ThresoldModes
        {
            /// <summary>ThresholdOccurences events within ThresholdInterval seconds.</summary>
            eCount,
            /// <summary>ThresholdOccurences events, or the first after ThresholdInterval seconds.</summary>
            eTimeInterval
        }

        /// <summary>
        /// The values of the events' "importance" column.
        /// </summary>
        public enum Classifications
        {
            eUnclassified = 0,
            eCritical = 1,
            eHigh = 2,
            eMedium = 3,
            eLow = 4,
            eNoise = 5
        }

        public Rule()
        {
            Id = Guid.NewGuid();
            Name = "";
            Description = "";
            Enabled = true;
            LogFormats = new List<string>();
            LogNames = new List<string>();
            Filter = new Filter();
            NOTTypeMatch = NOTTypes.Both;
            ThresholdOccurences = 1;
            ActionProfile = new ActionProfile();
        }

        public Guid Id { get; set; }
        public Guid FolderId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }

        /// <summary>Orders the rules of a folder; lower first. The first rule an event matches classifies it.</summary>
        public int Priority { get; set; }

        /// <summary>"windows", "syslog", "text", "snmp", "sql", "oracle".</summary>
        public List<string> LogFormats { get; set; }

        /// <summary>The logs whose events the rule takes ("security", "application", ...); empty: all.</summary>
        public List<string> LogNames { get; set; }

        public Filter Filter { get; set; }
        public NOTTypes NOTTypeMatch { get; set; }
        public Classifications Classification { get; set; }

        public bool ThresholdEnabled { get; set; }
        public ThresoldModes ThresholdMode { get; set; }

        /// <summary>Seconds.</summary>
        public int ThresholdInterval { get; set; }
        public int ThresholdOccurences { get; set; }

        public ActionProfile ActionProfile { get; set; }
    }

    /// <summary>
    /// What is done with the events a rule classifies: kept in the database (Archive), a command
    /// run (RunFilePath: the program in quotes, then its arguments, where %field% stands for the
    /// event's value), alerts sent to users and groups (UsersSettings ids).
    /// </summary>
    [Serializable]
    public class ActionProfile
    {
        public ActionProfile()
        {
            Archive = true;
            RunFilePath = "";
            EmailNotificationUsers = new List<Guid>();
            EmailNotificationGroups = new List<Guid>();
            NetMessageUsers = new List<Guid>();
            NetMessageGroups = new List<Guid>();
            SmsMessageUsers = new List<Guid>();
            SmsMessageGroups = new List<Guid>();
        }

        public bool Archive { get; set; }
        public bool RunFile { get; set; }
        public string RunFilePath { get; set; }
        public bool SendEmailNotification { get; set; }
        public List<Guid> EmailNotificationUsers { get; set; }
        public List<Guid> EmailNotificationGroups { get; set; }
        public bool SendNetMessage { get; set; }
        public List<Guid> NetMessageUsers { get; set; }
        public List<Guid> NetMessageGroups { get; set; }
        public bool SendSMSNotification { get; set; }
        public List<Guid> SmsMessageUsers { get; set; }
        public List<Guid> SmsMessageGroups { get; set; }
        public bool SendSNMPTrapsAlert { get; set; }
    }
}
