namespace selmcrmi
{
    /// <summary>
    /// The work hours of a group (ComputerGroupInfo, SQLGroupInfo NormalOperationTime): 168
    /// characters, '1' for a work hour, day after day from Monday, 24 hours a day. The indexer
    /// takes the day (0 Monday ... 6 Sunday) and the hour of the day counted from 1 (1 is
    /// 00:00-00:59, 24 is 23:00-23:59). An empty or shorter text leaves the missing hours out of
    /// work time.
    /// </summary>
    public class NormalOpTimeEncoder
    {
        private readonly bool[,] hours = new bool[7, 24];

        public NormalOpTimeEncoder(string normalOperationTime)
        {
            normalOperationTime = normalOperationTime ?? "";
            for (int i = 0; i < normalOperationTime.Length && i < 7 * 24; i++)
                hours[i / 24, i % 24] = normalOperationTime[i] == '1';
        }

        public bool this[int day, int hour]
        {
            get { return hours[day, hour - 1]; }
            set { hours[day, hour - 1] = value; }
        }

        /// <summary>
        /// The hours as NormalOperationTime stores them.
        /// </summary>
        public override string ToString()
        {
            char[] text = new char[7 * 24];
            for (int i = 0; i < text.Length; i++)
                text[i] = hours[i / 24, i % 24] ? '1' : '0';
            return new string(text);
        }
    }
}
