/*
 * Declares the cache operations for logon counts: listing computers, fetching one logon by id or
 * many by date and filters, single and bulk saves, a bulk upsert, and deletion before a date.
 */
using SqliteCacheRepositories.Model;
using System;
using System.Collections.Generic;
namespace SqliteCacheRepositories.Data
{
    public interface ILogonsRepository
    {
        List<string> GetAvailableComputers(DateTime? logonStartDate, DateTime? logonFixDate, int inWorkHours = 2, int succeeded = 2);

        Logon GetLogon(long id);

        List<Logon> GetLogons(DateTime? logonStartDate, DateTime? logonFixDate, string computer = "", int inWorkHours = 2, int succeeded = 2);

        void SaveLogon(Logon logon);

        void SaveMultipleLogons(List<Logon> logons);

        void UpdateOrInsertMultipleLogons(IEnumerable<Logon> logons);

        void DeleteExpiredEvents(DateTime startDate);
    }
}
