using System.Collections.Generic;

namespace MiscUtils.FileSystem
{
    /// <summary>
    /// The database server's file system as a client sees it (IServer.GetFileSystem), for the
    /// folder browser.
    /// </summary>
    public interface IFileSystem
    {
        /// <summary>
        /// The full paths of the folders in the given folder; for a null or empty path, the roots
        /// (drives).
        /// </summary>
        List<string> GetSubFolders(string path);
    }
}
