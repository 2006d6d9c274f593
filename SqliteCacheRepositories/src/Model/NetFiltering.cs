/*
 * Holds one cached network-filtering count: date, computer, user, port, protocol, source and
 * destination addresses, direction, application and number of records.
 */
using System;

namespace SqliteCacheRepositories.Model
{
    public class NetFiltering
    {
        public long Id { get; set; }

        public DateTime EventDate { get; set; }

        public string Computer { get; set; }

        public string Username { get; set; }

        public int Port { get; set; }

        public int Protocol { get; set; }

        public string SourceAddress { get; set; }

        public string DestinationAddress { get; set; }
        public int Direction { get; set; }
        public string ApplicationName { get; set; }
        public long Records { get; set; }
    }
}
