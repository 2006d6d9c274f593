/*
 * Declares the cache operations for network-filtering records: a bulk upsert, seven queries that
 * return NetFiltering rows and share one filter set, five lookups that list distinct computers,
 * users, ports, applications or protocols, and deletion before a date. The dates are nullable and
 * every other filter has a default, with direction defaulting to -1 and the strings to empty.
 */
using System;
using System.Collections.Generic;
using SqliteCacheRepositories.Model;
namespace SqliteCacheRepositories.Data
{
    public interface INetFilteringRepository
    {
        void UpdateOrInsertMultipleNetFilterings(IEnumerable<NetFiltering> netFilterings);

        /// <summary>
        /// The seven GetNetFilteringsBy methods take identical parameters, so the same filter
        /// values can be passed to whichever grouping is wanted; port is a string here although
        /// NetFiltering.Port is an int.
        /// </summary>
        List<NetFiltering> GetNetFilteringsBySourceAddress(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1, string appName ="");

        List<NetFiltering> GetNetFilteringsByDestinationAddress(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        List<NetFiltering> GetNetFilteringsByApplication(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        List<NetFiltering> GetNetFilteringsByPorts(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        List<NetFiltering> GetNetFilteringsByProtocol(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        List<NetFiltering> GetNetFilteringsByComputer(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        List<NetFiltering> GetNetFilteringsByUser(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        /// <summary>
        /// Each lookup leaves out the filter for the value it returns: computers have no Computer
        /// parameter, users no user, ports no port, applications no appName, and protocols no
        /// protocol.
        /// </summary>
        List<string> GetAvailableComputers(DateTime? startDate, DateTime? fixDate, string user = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        List<string> GetAvailableUsers(DateTime? startDate, DateTime? fixDate, string Computer = "", string port = "", string protocol = "", int direction = -1, string appName = "");

        /// <summary>
        /// Ports and protocols come back as ints, matching NetFiltering.Port and
        /// NetFiltering.Protocol.
        /// </summary>
        List<int> GetAvailablePorts(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string protocol = "", int direction = -1, string appName = "");

        List<string> GetAvailableApplications(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", string protocol = "", int direction = -1);

        List<int> GetAvailableProtocols(DateTime? startDate, DateTime? fixDate, string Computer = "", string user = "", string port = "", int direction = -1, string appName = "");

        void DeleteExpiredEvents(DateTime startDate);
    }
}
