using DLibCommon.Interfaces;
using DLibConnector;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// Internal (seen by esmreport alone) so that the parts importing both CommonUtils.Reporter and
    /// selmcrmi (012) keep meaning selmcrmi.Utils by Utils.
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// The database the reports read their shared tables (descriptions) from: the main one.
        /// </summary>
        public static IDBase ReportDB
        {
            get { return DLibAPI.GetMainDBase(); }
        }
    }
}
