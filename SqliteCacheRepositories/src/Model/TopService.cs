/*
 * Holds one TopServices row; GetTopServices fills Records with a sum over service and date, and
 * the upsert adds to it.
 */
using System;

namespace SqliteCacheRepositories.Model
{
    public class TopService
    {
        public string Computer { get; set; }

        public DateTime EventDate { get; set; }

        public int Flag { get; set; }

        public long Id { get; set; }

        public long Records { get; set; }

        public string ServiceName { get; set; }
    }
}
