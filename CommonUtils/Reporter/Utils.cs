using DLibCommon.Interfaces;
using DLibConnector;

namespace CommonUtils.Reporter
{
    public static class Utils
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
