/*
 * Declares an enum naming five cache kinds: logon, criticals, service, network and check.
 */
using System.Xml.XPath;


namespace EvtMgrs
{
    /// <summary>
    /// With no explicit values, members are numbered 0 to 4 in order.
    /// </summary>
    enum CacheType { logonCache, criticalsCache, serviceCache, networkCache, checkCache }
}
