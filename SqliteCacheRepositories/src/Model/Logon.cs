/*
 * Holds a cached logon count: the computer, user and date, int fields for work hours and success,
 * and the number of records.
 */
using System;

namespace SqliteCacheRepositories.Model
{
    public class Logon
    {
        public string Computer { get; set; }

        public DateTime EventDate { get; set; }

        public long Id { get; set; }

        public int InWorkHours { get; set; }

        public long Records { get; set; }

        public int Succeeded { get; set; }

        public string Username { get; set; }
    }
}
