/*
 * Names database field kinds, each with a fixed integer code from 0 to 8.
 */
using ODBCModule;

namespace ODBCModuleWrapper
{
    #region Records
    /// <summary>
    /// Types of DB fields
    /// </summary>
    public enum FieldTypeWr
    {
        /// <summary>
        /// Members are listed out of numeric order, so only the explicit values matter.
        /// </summary>
        ftTime = 4,
        ftInt64 = 8,
        ftNumber = 7,
        ftString = 6,
        ftTimeStamp = 5,
        ftDate = 3,
        ftDouble = 2,
        ftInteger = 1,
        ftBookmark = 0
    }
    #endregion

}
