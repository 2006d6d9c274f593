/*
 * Declares the cache operations for critical-event counts: a bulk upsert, lookups that list
 * distinct computers, rule names or group names, several event queries that share one filter set,
 * and deletion of events older than a date. Every filter after the two nullable dates has a
 * default, so callers name only the filters they need.
 */
using System;
using System.Collections.Generic;
using SqliteCacheRepositories.Model;

namespace SqliteCacheRepositories.Data
{
    public interface ICriticalEventRepository
    {
        void UpdateOrInsertMultipleCriticalEvents(IEnumerable<CriticalEvent> criticalEvents);

        /// <summary>
        /// Each GetAvailable method leaves out the filter for the value it lists: this one has no
        /// computer parameter, the rule-name lookup has no ruleName, and the group-name lookup has
        /// no computerGroup.
        /// </summary>
        List<string> GetAvailableComputers(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string ruleName = "", string computerGroup = "");

        List<string> GetAvailableRuleNames(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string computer = "", string computerGroup = "");

        List<string> GetAvailableGroupNames(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string computer = "", string ruleName = "");

        /// <summary>
        /// The five event queries have identical signatures, so a caller can switch grouping
        /// without changing its arguments.
        /// </summary>
        List<CriticalEvent> GetCriticalEventsByRuleName(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string computer = "", string computerGroup = "", string ruleName = "");

        List<CriticalEvent> GetCriticalEventsByComputer(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string computer = "", string computerGroup = "", string ruleName = "");

        List<CriticalEvent> GetCriticalEventsByComputerGroup(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string computer = "", string computerGroup = "", string ruleName = "");

        List<CriticalEvent> GetCriticalEventsByRuleNameAndComputerGroup(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string computer = "", string computerGroup = "", string ruleName = "");

        List<CriticalEvent> GetCriticalEventsByRuleNameAndComputer(DateTime? startDate, DateTime? fixDate, int alertLevel = 0, string tableSource = "", string computer = "", string computerGroup = "", string ruleName = "");

        void DeleteExpiredEvents(DateTime startDate);
    }
}
