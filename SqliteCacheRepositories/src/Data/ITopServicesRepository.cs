/*
 * Declares the top-services cache operations that TopServicesRepository implements: deletion
 * before a date, lists of distinct computers and service names, summed service records, and a bulk
 * upsert that adds to stored counts.
 */
using System;
using System.Collections.Generic;
using SqliteCacheRepositories.Model;

namespace SqliteCacheRepositories.Data
{
    public interface ITopServicesRepository
    {
        void DeleteExpiredEvents(DateTime startDate);

        List<string> GetAvailableComputers(DateTime? startDate, DateTime? fixDate, string serviceName = "", int flag = -1);

        List<string> GetAvailableServiceNames(DateTime? startDate, DateTime? fixDate, string computer = "", int flag = -1);

        List<TopService> GetTopServices(DateTime? startDate, DateTime? fixDate, string computer = "", int flag = -1, string serviceName = "");

        void UpdateOrInsertMultipleTopServices(IEnumerable<TopService> topServices);
    }
}
