/*
 * Holds one cached critical-event count: when it happened, on which computer and group, at what
 * alert level, under which rule and table source, and how many records it covers.
 */
using System;

namespace SqliteCacheRepositories.Model
{
    public class CriticalEvent
    {
        public long Id { get; set; }

        public DateTime EventDate { get; set; }

        public string Computer { get; set; }

        public string ComputerGroup { get; set; }
        public int AlertLevel { get; set; }

        public string RuleName { get; set; }

        public string TableSource { get; set; }

        public int Records { get; set; }
    }
}
