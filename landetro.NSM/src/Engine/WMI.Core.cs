/*
 * Runs WQL queries against a computer's WMI namespace and turns each returned row into a typed
 * wrapper that is handed to a callback, which decides whether to keep reading. EnumerateWMI builds
 * the query from the wrapper's ClassName, a field list and an optional where clause. The MOW
 * subclasses supply those field lists and read row properties through Get. The private helper
 * classes hold what a check gathers across callbacks, such as a searched process, printer or
 * group, and their OnRow methods are passed as handlers. ExecuteVBScript runs script code on the
 * host through a temporary folder, reached over the C$ share or locally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Text;

namespace landetro.NSM.Engine
{
    /// <summary>
    /// Called for each row a WMI query returns; false ends the enumeration.
    /// </summary>
    public delegate bool EnumerateWMIHandler<T>(T data) where T : MOW, new();

    /// <summary>
    /// Core of the WMI engine: the queries the Windows checks run on a computer's root\CIMV2.
    /// </summary>
    public partial class WMI : BaseEngine
    {
        /// <summary>
        /// The only instance, since the constructor is private.
        /// </summary>
        public static readonly WMI Instance = new WMI();
        public static readonly TimeSpan ONE_MIN = TimeSpan.FromMinutes(1);
        public static readonly TimeSpan ONE_SEC = TimeSpan.FromSeconds(1);

        private WMI()
        {
        }

        /// <summary>
        /// Runs "SELECT fields FROM class where" on the namespace path (\\host\root\CIMV2) with the
        /// connection options, and hands each row to the handler until it returns false.
        /// </summary>
        public void EnumerateWMI<T>(string path, ConnectionOptions options, string fields, TimeSpan timeout, string where, EnumerateWMIHandler<T> handler) where T : MOW, new()
        {
            ManagementScope scope = new ManagementScope(path, options);
            // The timeout is set on the scope before Connect, so the connection attempt itself is
            // bounded. It is then given again to the enumeration options for the query.
            scope.Options.Timeout = timeout;
            scope.Connect();
            // new T() only supplies ClassName. where is pasted after the class name as it is, so
            // it must carry its own WHERE keyword or be MOW.NO_WHERE; e.g. Win32_Service_MOW with
            // FIELDS_ONE_MIN and NO_WHERE gives "SELECT Name, Started, State FROM Win32_Service ".
            string wql = string.Format("SELECT {0} FROM {1} {2}", fields, new T().ClassName, where);
            // ReturnImmediately with Rewindable false gives a forward-only result that is read as
            // it arrives. The rows can be walked only once, and stopping early leaves the rest
            // unread.
            EnumerationOptions enumerationOptions = new EnumerationOptions { Timeout = timeout, ReturnImmediately = true, Rewindable = false };
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, new ObjectQuery(wql), enumerationOptions))
            using (ManagementObjectCollection rows = searcher.Get())
            {
                foreach (ManagementBaseObject row in rows)
                {
                    // A fresh wrapper per row, so a handler may keep the object it was given
                    // without it being overwritten by the next row.
                    T data = new T();
                    data.Row = row;
                    // A handler returning false ends the loop; the using blocks still dispose the
                    // collection and the searcher.
                    if (!handler(data))
                        break;
                }
            }
        }

        /// <summary>
        /// Adds a disk's status to the message; a status other than "OK" fails the check. Every disk
        /// is looked at.
        /// </summary>
        private static bool CollectPhisicalDiskCondition(Win32_DiskDrive_MOW data, string template, ref bool successfully, ref string endMessage)
        {
            // The comparison ignores case, so "ok" passes too. A null Status compares unequal and
            // fails the check.
            if (string.Compare(data.Status, "OK", StringComparison.InvariantCultureIgnoreCase) != 0)
                successfully = false;
            // Disks after the first go on their own line. successfully is only ever cleared here,
            // so one disk that isn't OK fails the whole check.
            if (!string.IsNullOrEmpty(endMessage))
                endMessage += Environment.NewLine;
            // template gets {0} = Caption and {1} = Status.
            endMessage += string.Format(template, data.Caption, data.Status);
            // Always true, so every disk is reported, unlike the handlers that stop at their first
            // match.
            return true;
        }

        /// <summary>
        /// Runs a function of a VBScript file on the host with cscript: the file is copied with a
        /// call of the function that writes OK_MARKER and the function's result to an output file
        /// beside it, in a folder on the host's C$ share (this machine's temporary folder for the
        /// local host). Returns the output file's text.
        /// </summary>
        private string ExecuteVBScript(string host, string user, string password, ConnectionOptions options, string scriptFile, string function, string parameters)
        {
            bool local = Ex.IsCurrentHost(host);
            // A random file name with its dot removed gives a new folder for each call, so two
            // runs on one host don't share files.
            string folderName = "GFINSM_" + Path.GetRandomFileName().Replace(".", string.Empty);
            // local picks both the root (this machine's temporary folder, or \\host\C$) and,
            // below, the path the script itself sees.
            string root = local ? Path.GetTempPath() : string.Format(@"\\{0}\C$", host);
            using (ConnectToFolderManager2 folderManager = new ConnectToFolderManager2())
            {
                // Only the remote share gets credentials. The finally below deletes the folder
                // before the using block disposes the manager.
                if (!local)
                    folderManager.ConnectToFolder(root, user, password);
                string folder = Path.Combine(root, folderName);
                // folder is the path this process uses; hostFolder is the same folder as the host
                // sees it. E.g. \\srv\C$\GFINSM_x here is C:\GFINSM_x there, and only hostFolder
                // goes into the script and the command line.
                string hostFolder = local ? folder : @"C:\" + folderName;
                Directory.CreateDirectory(folder);
                try
                {
                    // With function F and parameters "a, b" the call is F(a, b); with empty or
                    // whitespace parameters it is F alone.
                    string call = string.IsNullOrWhiteSpace(parameters) ? function : function + "(" + parameters + ")";
                    StringBuilder script = new StringBuilder(File.ReadAllText(scriptFile));
                    script.AppendLine();
                    script.AppendLine("Dim gfinsmFso, gfinsmOut");
                    script.AppendLine("Set gfinsmFso = CreateObject(\"Scripting.FileSystemObject\")");
                    script.AppendLine("Set gfinsmOut = gfinsmFso.CreateTextFile(\"" + hostFolder + "\\result.txt\", True)");
                    // The marker and the call's result go out in one Write, so the marker is in
                    // the file only if the call returned.
                    script.AppendLine("gfinsmOut.Write \"" + OK_MARKER + "\" & " + call);
                    script.AppendLine("gfinsmOut.Close");
                    File.WriteAllText(Path.Combine(folder, "script.vbs"), script.ToString());
                    // cscript runs on the host with the folder as working directory. The output
                    // file is read right after this call, so the read relies on RunProcessAndWait
                    // waiting for the process.
                    RunProcessAndWait(host, options, "cscript.exe //NoLogo \"" + hostFolder + "\\script.vbs\"", hostFolder, 0);
                    string output = Path.Combine(folder, "result.txt");
                    // A missing output file gives an empty string rather than an exception.
                    return File.Exists(output) ? File.ReadAllText(output) : string.Empty;
                }
                finally
                {
                    // Failures to delete are logged and swallowed, so they neither replace the
                    // returned text nor hide an exception already in flight.
                    try
                    {
                        Directory.Delete(folder, true);
                    }
                    catch (Exception ex)
                    {
                        NSMLog.LogException(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the process the process properties check looks for (Win32_Process rows).
        /// </summary>
        private class ProcessPropertiesWMIClass
        {
            public string processName;
            public bool running;
            public uint currentThreadCount;
            public uint processID;
            public uint currentHandleCount;

            /// <summary>
            /// Rows with other names are skipped. The first row whose name matches fills the fields
            /// and returns false to stop, so with several processes of that name only the first one
            /// seen is taken. running stays false when none matches.
            /// </summary>
            public bool Win32_Process_OnRow(Win32_Process_MOW data)
            {
                if (string.Compare(data.Name, processName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    return true;
                running = true;
                processID = data.ProcessId;
                currentThreadCount = data.ThreadCount;
                currentHandleCount = data.HandleCount;
                return false;
            }
        }

        /// <summary>
        /// Takes the raw performance counters of the process in the first (nr 1) or second sample.
        /// </summary>
        private class CalculatePerformanceProcess
        {
            /// <summary>
            /// Must already hold the processID found by ProcessPropertiesWMIClass; rows are matched
            /// on IDProcess against it.
            /// </summary>
            public ProcessPropertiesWMIClass process;
            /// <summary>
            /// 1 fills the fields ending in 1; any other value fills those ending in 2.
            /// </summary>
            public int nr;
            public double percentProcessorTime1, percentUserTime1, percentPrivilegedTime1, nano1, virtualBytes1, workingSet1;
            public double percentProcessorTime2, percentUserTime2, percentPrivilegedTime2, nano2, virtualBytes2, workingSet2;

            /// <summary>
            /// Stops at the matching process's row. Raw counters such as PercentProcessorTime are
            /// cumulative, so a rate needs two samples, with Timestamp_Sys100NS (100 ns units)
            /// giving the elapsed time. E.g. a counter rising by 2,000,000 while the timestamp
            /// rises by 10,000,000 is 20% of one processor.
            /// </summary>
            public bool Win32_PerfRawData_PerfProc_Process_OnRow(Win32_PerfRawData_PerfProc_Process_MOW data)
            {
                if (data.IDProcess != process.processID)
                    return true;
                if (nr == 1)
                {
                    percentProcessorTime1 = data.PercentProcessorTime;
                    percentUserTime1 = data.PercentUserTime;
                    percentPrivilegedTime1 = data.PercentPrivilegedTime;
                    nano1 = data.Timestamp_Sys100NS;
                    virtualBytes1 = data.VirtualBytes;
                    workingSet1 = data.WorkingSet;
                }
                else
                {
                    percentProcessorTime2 = data.PercentProcessorTime;
                    percentUserTime2 = data.PercentUserTime;
                    percentPrivilegedTime2 = data.PercentPrivilegedTime;
                    nano2 = data.Timestamp_Sys100NS;
                    virtualBytes2 = data.VirtualBytes;
                    workingSet2 = data.WorkingSet;
                }
                return false;
            }
        }

        /// <summary>
        /// Keeps the state of the printer the printer check looks for and lists all printers.
        /// </summary>
        private class PrinterAvailabilityWMIClass
        {
            public string printerName;
            public int currentPrinterStatus;
            public int detectedErrorState;
            public int printerState;
            public int printerStatus;
            public bool found;
            public string detectedPrinters;

            public bool Printer_Win32_OnRow(Win32_Printer_MOW data)
            {
                // Every row is appended, even after the match, so the list names all printers,
                // e.g. "A, B".
                detectedPrinters += (string.IsNullOrEmpty(detectedPrinters) ? string.Empty : ", ") + data.Name;
                // found makes only the first name match count. The handler always returns true, so
                // the whole list is read.
                if (found || string.Compare(data.Name, printerName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    return true;
                found = true;
                currentPrinterStatus = data.PrinterStatus;
                printerStatus = data.PrinterStatus;
                detectedErrorState = data.DetectedErrorState;
                printerState = data.PrinterState;
                return true;
            }
        }

        /// <summary>
        /// Collects the members of the group of the domain (Win32_GroupUser rows).
        /// </summary>
        private class UserAndGroupMembershipWMIClass
        {
            /// <summary>
            /// GetGroupAndUser is an instance method, so the handler needs the engine that runs it.
            /// </summary>
            public WMI parent;
            public string domainName;
            public string groupName;
            /// <summary>
            /// Used as a set of user names: values are null, and a user met twice is kept once. It
            /// must be created before the enumeration.
            /// </summary>
            public Dictionary<string, object> currentList;
            public bool domainFound;
            public bool groupFound;

            public bool Win32_GroupUser_OnRow(Win32_GroupUser_MOW data)
            {
                string domain, group, user, domainFromUser;
                parent.GetGroupAndUser(data.GroupComponent, data.PartComponent, out domain, out group, out user, out domainFromUser);
                // The separate flags record whether the domain was seen at all and whether the
                // group in it was, apart from whether any user was added.
                if (string.Compare(domain, domainName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    return true;
                domainFound = true;
                if (string.Compare(group, groupName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    return true;
                groupFound = true;
                currentList[user] = null;
                return true;
            }
        }
    }

    /// <summary>
    /// Base of the typed WMI rows (management object wrappers): the class they read and typed
    /// access to the row's properties.
    /// </summary>
    public abstract class MOW
    {
        /// <summary>
        /// Passed as where for an unfiltered query; it adds nothing after the class name.
        /// </summary>
        public const string NO_WHERE = "";

        /// <summary>
        /// Set by EnumerateWMI before the wrapper reaches a handler; Get reads from it.
        /// </summary>
        public ManagementBaseObject Row { get; set; }

        /// <summary>
        /// The WMI class named in the FROM clause.
        /// </summary>
        public abstract string ClassName { get; }

        protected T Get<T>(string name)
        {
            // Convert.ChangeType lets a property be read as another type, e.g. a uint32 counter as
            // double. A null value gives default(T): null, 0 or false.
            object value = Row[name];
            return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
        }
    }

    public class Win32_Service_MOW : MOW
    {
        /// <summary>
        /// Field lists are WQL select lists; "*" selects every property.
        /// </summary>
        public const string FIELDS_ALL = "*";
        public const string FIELDS_ONE_MIN = "Name, Started, State";
        public override string ClassName { get { return "Win32_Service"; } }
        public string Name { get { return Get<string>("Name"); } }
        public bool Started { get { return Get<bool>("Started"); } }
    }

    public class Win32_EncryptableVolume_MOW : MOW
    {
        public const string FIELDS_ALL = "*";
        public override string ClassName { get { return "Win32_EncryptableVolume"; } }
        public string DriveLetter { get { return Get<string>("DriveLetter"); } }
        public uint ProtectionStatus { get { return Get<uint>("ProtectionStatus"); } }
    }

    public class Win32_LogicalDisk_MOW : MOW
    {
        public const string FIELDS_ONE_DAY = "DeviceID, Size";
        /// <summary>
        /// FreeSpace is selected only by the per-minute list.
        /// </summary>
        public const string FIELDS_ONE_MINUTE = "DeviceID, Size, FreeSpace";
        public override string ClassName { get { return "Win32_LogicalDisk"; } }
        public string DeviceID { get { return Get<string>("DeviceID"); } }
        public ulong Size { get { return Get<ulong>("Size"); } }
        public ulong FreeSpace { get { return Get<ulong>("FreeSpace"); } }
    }

    public class CIM_DataFile_MOW : MOW
    {
        public const string FIELDS_ONE_MIN = "Name, FileSize";
        public override string ClassName { get { return "CIM_DataFile"; } }
        public string Name { get { return Get<string>("Name"); } }
        public ulong FileSize { get { return Get<ulong>("FileSize"); } }
    }

    public class Win32_Process_MOW : MOW
    {
        public const string FIELDS_ONE_MIN = "Name, ProcessId, ThreadCount, HandleCount";
        public override string ClassName { get { return "Win32_Process"; } }
        public string Name { get { return Get<string>("Name"); } }
        public uint ProcessId { get { return Get<uint>("ProcessId"); } }
        public uint ThreadCount { get { return Get<uint>("ThreadCount"); } }
        public uint HandleCount { get { return Get<uint>("HandleCount"); } }
    }

    public class Win32_DiskDrive_MOW : MOW
    {
        public const string FIELDS_ONE_MIN = "Caption, Status";
        public override string ClassName { get { return "Win32_DiskDrive"; } }
        public string Caption { get { return Get<string>("Caption"); } }
        public string Status { get { return Get<string>("Status"); } }
    }

    public class Win32_Processor_MOW : MOW
    {
        public const string FIELDS_ONE_MIN = "DeviceID, LoadPercentage";
        public override string ClassName { get { return "Win32_Processor"; } }
        /// <summary>
        /// The processor's device id, "CPU0" for the first.
        /// </summary>
        public string Name { get { return Get<string>("DeviceID"); } }
        public int LoadPercentage { get { return Get<int>("LoadPercentage"); } }
    }

    public class Win32_PerfRawData_PerfProc_Process_MOW : MOW
    {
        /// <summary>
        /// These are the counters CalculatePerformanceProcess stores for each sample.
        /// </summary>
        public const string FIELDS_ONE_MIN = "IDProcess, PercentProcessorTime, PercentUserTime, PercentPrivilegedTime, Timestamp_Sys100NS, VirtualBytes, WorkingSet";
        public override string ClassName { get { return "Win32_PerfRawData_PerfProc_Process"; } }
        public uint IDProcess { get { return Get<uint>("IDProcess"); } }
        public double PercentProcessorTime { get { return Get<double>("PercentProcessorTime"); } }
        public double PercentUserTime { get { return Get<double>("PercentUserTime"); } }
        public double PercentPrivilegedTime { get { return Get<double>("PercentPrivilegedTime"); } }
        /// <summary>
        /// In 100 ns units.
        /// </summary>
        public double Timestamp_Sys100NS { get { return Get<double>("Timestamp_Sys100NS"); } }
        public double VirtualBytes { get { return Get<double>("VirtualBytes"); } }
        public double WorkingSet { get { return Get<double>("WorkingSet"); } }
    }

    public class Win32_Printer_MOW : MOW
    {
        public const string FIELDS_ONE_MIN = "Name, PrinterStatus, DetectedErrorState, PrinterState";
        public override string ClassName { get { return "Win32_Printer"; } }
        public string Name { get { return Get<string>("Name"); } }
        public int PrinterStatus { get { return Get<int>("PrinterStatus"); } }
        public int DetectedErrorState { get { return Get<int>("DetectedErrorState"); } }
        public int PrinterState { get { return Get<int>("PrinterState"); } }
    }

    public class Win32_GroupUser_MOW : MOW
    {
        /// <summary>
        /// Both are WMI object paths, one to the group and one to the member; WMI.GetGroupAndUser
        /// splits them.
        /// </summary>
        public const string FIELDS_ONE_MIN = "GroupComponent, PartComponent";
        public override string ClassName { get { return "Win32_GroupUser"; } }
        public string GroupComponent { get { return Get<string>("GroupComponent"); } }
        public string PartComponent { get { return Get<string>("PartComponent"); } }
    }
}
