using System.Runtime.InteropServices;

namespace EvtMgrs
{
    /// <summary>
    /// The parts of an extended tag "%@id@value~id~%" as ExtTagsMgr.GetExtTagsFromString reads
    /// them.
    /// </summary>
    public enum ParseState
    {
        getTag,
        getHash,
        getValue
    }

    /// <summary>
    /// A network resource for mpr.dll's WNetAddConnection2 (the Windows NETRESOURCE structure).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct NETRESOURCE
    {
        public int dwScope;
        public int dwType;
        public int dwDisplayType;
        public int dwUsage;
        public string lpLocalName;
        public string lpRemoteName;
        public string lpComment;
        public string lpProvider;
    }
}
