using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net;

using selmcrmi.TextLogsConfig;

namespace W3CelffCollectorPlugin
{
    /// <summary>
    /// Utility class for copying remote files from one location to local computer. It takes care of
    /// passing credentials
    /// </summary>
    public static class NetFileManager
    {
        /// <summary>
        /// Describes a network resource
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NETRESOURCE
        {
            /// <summary>
            /// Field order and types mirror the native NETRESOURCE structure that
            /// WNetAddConnection2 reads. With sequential layout, reordering, adding or removing a
            /// field shifts every later field, and the call receives the wrong data.
            /// </summary>
            public ResourceScope dwScope;
            public ResourceType dwType;
            public ResourceDisplayType dwDisplayType;
            public ResourceUsage dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        /// <summary>
        /// Displays how the resource will be enumerated.
        /// </summary>
        public enum ResourceDisplayType
        {
            /// <summary>
            /// The method used for enumeration is not defined.
            /// </summary>
            RESOURCEDISPLAYTYPE_GENERIC,
            /// <summary>
            /// Enumeration displays the contents of a domain. The domain is specified by the 
            /// lpProvider member.
            /// </summary>
            RESOURCEDISPLAYTYPE_DOMAIN,
            /// <summary>
            /// Enumeration displays the servers in a domain. The domain is specified by the 
            /// lpProvider member.
            /// </summary>
            RESOURCEDISPLAYTYPE_SERVER,
            /// <summary>
            /// Enumeration displays the resource types: disk, print, and reserved.
            /// </summary>
            RESOURCEDISPLAYTYPE_SHARE,
            /// <summary>
            /// Enumeration displays files in a share. An enumeration with this value is always a
            /// share enumeration.
            /// </summary>
            RESOURCEDISPLAYTYPE_FILE,
            /// <summary>
            /// Enumeration displays a group. The provider specifies whether the group is a 
            /// workgroup, a domain, or a server.
            /// </summary>
            RESOURCEDISPLAYTYPE_GROUP,
            /// <summary>
            /// Enumeration displays all servers on the network.
            /// </summary>
            RESOURCEDISPLAYTYPE_NETWORK,
            /// <summary>
            /// Enumeration displays the root of the network.
            /// </summary>
            RESOURCEDISPLAYTYPE_ROOT,
            /// <summary>
            /// Enumeration displays shares that are exported by a server.
            /// </summary>
            RESOURCEDISPLAYTYPE_SHAREADMIN,
            /// <summary>
            /// Enumeration displays directories.
            /// </summary>
            RESOURCEDISPLAYTYPE_DIRECTORY,
            /// <summary>
            /// Enumeration displays a tree (used in a directory service name hierarchy).
            /// </summary>
            RESOURCEDISPLAYTYPE_TREE,
            /// <summary>
            /// These values are implicit and count up from 0, so each member's position is its
            /// native value. Inserting a member anywhere but the end changes the numbers passed to
            /// the API.
            /// </summary>
            RESOURCEDISPLAYTYPE_NDSCONTAINER,
        }

        /// <summary>
        /// Specifies the reference scope of the enumeration.
        /// </summary>
        public enum ResourceScope
        {
            /// <summary>
            /// Enumerate currently connected resources.
            /// </summary>
            RESOURCE_CONNECTED = 1,
            /// <summary>
            /// Enumerate all resources on the network.
            /// </summary>
            RESOURCE_GLOBALNET,
            /// <summary>
            /// Enumerate remembered (persistent) connections.
            /// </summary>
            RESOURCE_REMEMBERED,
            /// <summary>
            /// Enumerate recent connections.
            /// </summary>
            RESOURCE_RECENT,
            /// <summary>
            /// Enumerate resources in a network context.
            /// </summary>
            RESOURCE_CONTEXT,
        }

        /// <summary>
        /// Specifies the type of resource being requested.
        /// </summary>
        public enum ResourceType
        {
            /// <summary>
            /// All resources
            /// </summary>
            RESOURCETYPE_ANY,
            /// <summary>
            /// Disk resources.
            /// </summary>
            RESOURCETYPE_DISK,
            /// <summary>
            /// Print resources.
            /// </summary>
            RESOURCETYPE_PRINT,
            /// <summary>
            /// ANY, DISK and PRINT take 0, 1 and 2 by position. RESERVED is set explicitly to 8 and
            /// UNKNOWN to -1, so these two do not follow the sequence.
            /// </summary>
            RESOURCETYPE_RESERVED = 0x00000008,
            /// <summary>
            /// Unknown type.
            /// </summary>
            RESOURCETYPE_UNKNOWN = -1,
        }

        /// <summary>
        /// Contains flag definitions that are combined with the dwType, dwDisplayType, and dwScope
        /// members to specify characteristics of a NETRESOURCE structure.
        /// </summary>
        public enum ResourceUsage
        {
            /// <summary>
            /// The resource returned in the calling function is a connectable resource.
            /// </summary>
            RESOURCEUSAGE_CONNECTABLE = 0x00000001,
            /// <summary>
            /// The resource returned in the calling function is usually more specific, and can
            /// contain connectable resources. Passing this resource back to the enumerated
            /// function may result in not finding any connectable resources.
            /// </summary>
            RESOURCEUSAGE_CONTAINER = 0x00000002,
            /// <summary>
            /// The resource returned is a local resource not requiring a network device.
            /// </summary>
            RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
            /// <summary>
            /// The resource returned is a sibling, not a direct descendant.
            /// </summary>
            RESOURCEUSAGE_SIBLING = 0x00000008,
            /// <summary>
            /// The resource returned is attached.
            /// </summary>
            RESOURCEUSAGE_ATTACHED = 0x00000010,
            /// <summary>
            /// The value indicated by the bitwise OR of the
            /// RESOURCEUSAGE_CONNECTABLE, RESOURCEUSAGE_CONTAINER, and
            /// RESOURCEUSAGE_ATTACHED flags.
            /// </summary>
            RESOURCEUSAGE_ALL = (RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED),
        }

        /// <summary>
        /// Connects to a network resource.
        /// </summary>
        /// <param name="netResource">
        /// Network resource containing remote and local details
        /// </param>
        /// <param name="password">
        /// Can be NULL. If this parameter is NULL, the function uses the current default password
        /// associated with the user specified by the username parameter. Otherwise, this
        /// parameter should point to the password to be used when making the connection.
        /// </param>
        /// <param name="username">
        /// Can be NULL. If this parameter is NULL, the function uses the default user name associated with the current thread, process, or device.
        /// </param>
        /// <param name="flags">
        /// Connection options.
        /// </param>
        /// <returns>
        /// Result
        /// </returns>
        [DllImport("mpr.dll")]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flags);

        /// <summary>
        /// Cancels an existing network connection. You can also call this method to remove remembered
        /// network connections that are not currently connected.
        /// </summary>
        /// <param name="name">
        /// For connections that are not remembered, the name can be the name of a redirected local
        /// device or the remote network name used to make the connection.
        /// </param>
        /// <param name="flags">
        /// Connection type.
        /// </param>
        /// <param name="force">
        /// Specifies whether the disconnection should occur if there are open files or jobs on the
        /// connection. If this parameter is FALSE, the function fails if there are open files or
        /// jobs.
        /// </param>
        /// <returns>
        /// Result of the operation.
        /// </returns>
        [DllImport("mpr.dll")]
        private static extern int WNetCancelConnection2(string name, int flags, bool force);

        /// <summary>
        /// Returns the raw ip address of the given machine name
        /// </summary>
        /// <param name="machineName"></param>
        /// <returns></returns>
        public static string GetIPAddress(string machineName)
        {
            try
            {
                // Only the first resolved address is used, so a host with several addresses always
                // maps to whichever comes first. An empty address list throws and ends up in the
                // catch.
                IPHostEntry hostEntry = Dns.GetHostByName(machineName);
                return hostEntry.AddressList[0].ToString();
            }
            catch (Exception ex)
            {
                // On failure this returns an empty string, never null, so callers must test for ""
                // before building a path from the result.
                LANDETROLog.LogExceptionEx("Unable to resolve hostname " + machineName + ": ", ex);
                return "";
            }
        }

        /// <summary>
        /// Composes a path from machine name and path to make it valid for a network location
        /// </summary>
        /// <param name="machineAddress"></param>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static string ComposePath(string machineAddress, string mask)
        {
            string dirPart = System.IO.Path.GetDirectoryName(mask);
            return @"\\" + machineAddress + @"\" + dirPart.Replace(":", "$");
        }

        /// <summary>
        /// Connects to a remote folder
        /// </summary>
        /// <param name="remotePath"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public static bool ConnectToFolder(string remotePath, string userName, string password)
        {
            //
            // Create a NETRESOURCE structure and initialize it; prepare to make the connection
            //
            NETRESOURCE netResource = new NETRESOURCE();

            // Only the type and remote name are filled in; the other fields keep their defaults. A
            // null local name makes the connection without assigning a drive letter, so it is
            // reached by the UNC path alone.
            netResource.dwType = ResourceType.RESOURCETYPE_DISK;
            netResource.lpLocalName = null;
            netResource.lpRemoteName = remotePath;
            netResource.lpProvider = null;

            //
            // if the username contains a domain then strip it off
            //
            if (!String.IsNullOrEmpty(userName))
            {
                userName = userName.Substring(userName.IndexOf(@"\") + 1);
            }

            //
            // Call the net api method that will do the connection
            //
            int result = WNetAddConnection2(netResource, 
                                            (String.IsNullOrEmpty(password)) ? null : password,
                                            (String.IsNullOrEmpty(userName)) ? null : userName,
                                            0);

            // Flags of 0 make a connection that is not remembered. A non-zero result is the Win32
            // error code and is only logged; callers decide whether to go on without the
            // connection.
            if (result != 0)
            {
                LANDETROLog.LogError("Unable to connect to remote path {0} - win32 error code {1}", remotePath, result);
                return false;
            }

            LANDETROLog.LogInfo("Successfully connected to remote path {0}", remotePath);

            return true;
        }

        /// <summary>
        /// Disconnects from existing remote folder
        /// </summary>
        /// <param name="remotePath"></param>
        public static void DisconnectFromFolder(string remotePath)
        {
            // The result is ignored and force is true, so the connection is dropped even with
            // files still open on it, and a failed disconnect goes unreported.
            WNetCancelConnection2(remotePath, 0, true);
        }

        /// <summary>
        /// Gets the file names of possible log files based on mask and checks with persisted info
        /// to know whether there are new events or not, returning the list of files that should be
        /// processed
        /// </summary>
        /// <param name="mask"></param>
        /// <returns></returns>
        public static List<TextLogFile> GetFilesToProcess(string mask, string machineName, string machineAddress, bool recurse)
        {
            var filesToProcess = new List<TextLogFile>();

            // Compose the path (may not necessarily be the complete path ...)
            string fileNameAndFolder = string.Format(@"\\{0}\{1}", machineAddress, mask.Replace(":", "$"));

            // Get the file names
            List<string> fileNames = new List<string>();            
            // Example: mask @"C:\logs\*.log" on "srv1" searches @"\\srv1\C$\logs" for "*.log". An
            // unreachable share or a missing folder throws out of this method, since nothing here
            // catches it.
            // The folder is taken as ComposePath gives it (\\srv1\C$/logs under Mono, whose
            // GetDirectoryName of the whole UNC path, \\srv1/C$/logs, it refuses as a share).
            string[] foundFiles = System.IO.Directory.GetFiles(ComposePath(machineAddress, mask),
                                                               System.IO.Path.GetFileName(fileNameAndFolder),
                                                               (recurse) ? System.IO.SearchOption.AllDirectories : System.IO.SearchOption.TopDirectoryOnly);
            foreach (string fileName in foundFiles)
            {
                // Names are lowercased so they match the persisted names, which are saved from
                // this same list. Keys in the store must stay lowercase for the lookups below to
                // find them.
                fileNames.Add(fileName.ToLowerInvariant());
            }

            // Get the file info saved in persisted file store
            Dictionary<string, TextLogFile> savedFiles =
                TextLogFilesMgr.ToDictionary(TextLogFilesMgr.LoadFilesForMachine(machineName));

            Dictionary<string, TextLogFile> savedFilesClone = new Dictionary<string, TextLogFile>();

            // Keep saved files that belong to other folders, or that are still found in the current search (deleted files are dropped)
            string maskNormalized = ComposePath(machineAddress, mask).ToLowerInvariant();
            foreach (TextLogFile savedFile in savedFiles.Values)
            {
                // The substring test leaves records of files under other masks untouched. Records
                // under this search folder survive only if the file was found again, so a deleted
                // file loses its saved position.
                if ((!savedFile.Name.Contains(maskNormalized)) ||
                    (fileNames.Contains(savedFile.Name)))
                {
                    savedFilesClone[savedFile.Name] = savedFile;
                }
            }
         
            // Update persisted info and save
            TextLogFilesMgr.SaveFilesForMachine(machineName, TextLogFilesMgr.FromDictionary(savedFilesClone));

            // The pruned set was saved above before any file is read, so dropped records stay
            // dropped even if the scan later fails.
            savedFiles = savedFilesClone;

            // Check for new files or files that have a different size from the persisted info, if so record the changes and add the file to process
            foreach (string filePath in fileNames)
            {
                // Get file info
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);

                // Get info for file, if not found create new
                TextLogFile textLogFile = new TextLogFile() { Name = filePath, Size = fileInfo.Length };
                TextLogFile savedFile;
                // A known file keeps its saved record, so its read offset, line count and header
                // fields carry over and only Size is refreshed. This method does not save that
                // size change.
                if (savedFiles.ContainsKey(filePath))
                {
                    savedFile = savedFiles[filePath];
                    savedFile.Size = textLogFile.Size;
                    textLogFile = savedFile;
                }
                
                // If file size has changed since last check, add file to files pending to collect
                if (textLogFile.Size != textLogFile.LastPosition)
                {
                    filesToProcess.Add(textLogFile);
                }
            }            
            return filesToProcess;
        }

        /// <summary>
        /// Updates info about the files that were processed
        /// </summary>
        /// <param name="machineName"></param>
        /// <param name="processedFiles"></param>
        public static void UpdateProcessedFiles(string machineName, List<TextLogFile> processedFiles)
        {
            // Update persisted info
            Dictionary<string, TextLogFile> savedFiles =
                TextLogFilesMgr.ToDictionary(TextLogFilesMgr.LoadFilesForMachine(machineName));
            // The store is reloaded here. Each processed file replaces the saved record with the
            // same name, and all other records stay as they are.
            foreach (TextLogFile processedFile in processedFiles)
            {
                savedFiles[processedFile.Name] = processedFile;
            }
            TextLogFilesMgr.SaveFilesForMachine(machineName, TextLogFilesMgr.FromDictionary(savedFiles));
        }
    }
}
