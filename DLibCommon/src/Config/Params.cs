/*
 * Holds tunable limits and their defaults as public fields, which XmlSerializer can read and
 * write. CREATION_DATE is set whenever an instance is constructed, so a new Params carries the
 * current UTC time unless a loaded value replaces it.
 */
using System;
using System.Xml.Serialization;

namespace DLibCommon.Config
{
    [Serializable]
    public class Params
    {
        /// <summary>
        /// Default
        /// </summary>
        public int FILE_BUFFER = 10240; //file buffer size

        /// <summary>
        /// Default. The default is 8
        /// </summary>
        public Int32 NUM_THREADS = 8; //number of threads on each call

        /// <summary>
        /// Default 2^30 = 1 073 741 824 rows per table
        /// </summary>
        public UInt32 MAX_ROWS_PER_TABLE = 1073741824;

        public UInt32 MAX_ROWS_PER_DB = 1073741824;

        /// <summary>
        /// Default is 1000 MB (in bytes)
        /// </summary>
        public UInt32 ROTATE_THRESHOLD = 1000 * 1024*1024;

        /// <summary>
        /// Default
        /// </summary>
        public int FF_THRESHOLD = 86500;

        /// <summary>
        /// Initial creation date
        /// </summary>
        public DateTime CREATION_DATE = DateTime.UtcNow;
    }
}
