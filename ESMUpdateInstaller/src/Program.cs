/*
 * Waits for the process whose id is passed on the command line to exit, killing it after about a
 * minute, then installs a patch folder named in an XML state file over the folder this program
 * runs from. Each file from the patch replaces its counterpart in the home folder, and the
 * counterpart is first moved into a fresh backup folder. An optional batch script is then run and
 * deleted, and the patch folder and its .cab are removed. The state file is rewritten to record
 * success or failure and to lower the retry count, and updater.exe is started unless Main returned
 * early.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;

using UpdaterLib;

namespace ESMUpdateInstaller
{
    class Program
    {
        /// <summary>
        /// Shared by Main and LoadUpdaterStateConfiguration, which assigns this field as well as
        /// returning the loaded object.
        /// </summary>
        static UpdaterState state;
        static void Main(string[] args)
        {
            int pid = -1;
            state = new UpdaterState();
            string esmHomeFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string esmBackupFolder = esmHomeFolder + @"\Data\AutoUpdate\Backup";
            string esmUpdateStatePath = esmHomeFolder + @"\Data\AutoUpdate\updaterState.xml";
            string backupFolderName;
            string patchName;
            string patchFolder;
            // Single-digit months and days keep no leading zero, so month 3 day 7 adds 37 after
            // the four-digit year.
            string dateFormat = "yyyyMd";
            DateTime date;

            // Stays null unless a lookup succeeds, and the kill below runs only after at least one
            // successful lookup saw the process running.
            Process esmUpdaterInstallerProcess = null;
            bool processRunning = true;
            int counter = 60;

            #region ParseArgs
            // The argument is accepted only when it begins with "00", and Int32.Parse then drops
            // the zeros, so "001234" gives pid 1234.
            if ( args.Length > 0 && (args[0].IndexOf("00") == 0) )
            {
                try
                {
                    pid = Int32.Parse(args[0]);
                }
                catch (Exception ex)
                {
                    // Parsing fails on non-digits or values beyond Int32, and Main returns before
                    // the state file is touched.
                    LANDETROLog.LogError("Wrong parameters {0}, {1}", args[0], ex.Message);
                    return;
                }
            }
            else
            {
                LANDETROLog.LogError("Wrong parameters {0}", (args.Length > 0) ? args[0] : "no args");
                return;
            }
            #endregion

            // Polls once a second for up to 60 seconds. A failed lookup, or a process found that
            // has exited (Mono's lookup still answers for it), means the process has already
            // exited, so the loop stops early and nothing is killed. If the process still runs
            // after 60 polls, it is killed below.
            while (processRunning && counter-- > 0)
            {
                Thread.Sleep(1000);
                try
                {
                    esmUpdaterInstallerProcess = Process.GetProcessById(pid);
                    processRunning = !esmUpdaterInstallerProcess.HasExited;
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogWarning("Cannot get process by id {0}, {1}", pid, ex.Message);
                    processRunning = false;
                    break;
                }
            }

            if (processRunning)
            {
                try
                {
                    esmUpdaterInstallerProcess.Kill();
                }
                catch (Exception ex)
                {
                    // The state is read from disk first, so the saved file keeps its update path
                    // and has Retries lowered by one.
                    state = LoadUpdaterStateConfiguration(esmUpdateStatePath);
                    state.UpdateInstalled = false;
                    state.Retries--;
                    SaveUpdaterStateConfiguration(esmUpdateStatePath, state);
                    LANDETROLog.LogError("Exception killing ESM service {0}, {1}", ex.Message, ex.StackTrace);
                    return;
                }
            }

            // This load is outside the try below, so a missing or unreadable state file ends Main
            // with an exception and updater.exe is not started.
            state = LoadUpdaterStateConfiguration(esmUpdateStatePath);
            patchFolder = state.UpdatePath;
            try
            {
                // When the folder is missing, including when UpdatePath is null, nothing is moved,
                // yet the state is still saved as installed with Retries lowered.
                if (Directory.Exists(patchFolder))
                {
                    patchName = Path.GetFileNameWithoutExtension(patchFolder);
                    date = DateTime.Now;
                    // A patch folder named patch7 and process id 512 give Backup\ followed by the
                    // date text, then patch7_512, so runs on the same day get separate folders.
                    backupFolderName = esmBackupFolder + @"\" + date.ToString(dateFormat) + patchName + "_" + Process.GetCurrentProcess().Id;
                    // Errors are logged inside CopyFiles and rethrown, so the steps below are
                    // skipped after a partial move.
                    CopyFiles(patchFolder, esmHomeFolder, backupFolderName);

                    // The script may have arrived with the patch, since CopyFiles moves the
                    // patch's top-level files into the home folder.
                    if (File.Exists(esmHomeFolder + @"\ESMUpdateInstaller.bat"))
                    {
                        LANDETROLog.LogInfo("Execute ESMUpdateInstaller.bat for patch {0}", patchFolder);
                        ExecuteBat(esmHomeFolder + @"\ESMUpdateInstaller.bat");
                        LANDETROLog.LogInfo("Delete ESMUpdateInstaller.bat after execution from {0}", esmHomeFolder);
                        File.Delete(esmHomeFolder + @"\ESMUpdateInstaller.bat");
                    }

                    LANDETROLog.LogInfo("Delete patch {0}", patchFolder);
                    // The recursive delete is needed because CopyFiles moves files but leaves the
                    // patch's subfolders behind, empty.
                    Directory.Delete(patchFolder, true);
                    LANDETROLog.LogInfo("Delete patch {0}.cab", patchFolder);
                    File.Delete(patchFolder + ".cab");
                }

                // Retries drops on success as well as on failure.
                state.UpdateInstalled = true;
                state.Retries--;
                SaveUpdaterStateConfiguration(esmUpdateStatePath, state);
            }
            catch (Exception ex)
            {
                state.UpdateInstalled = false;
                state.Retries--;
                SaveUpdaterStateConfiguration(esmUpdateStatePath, state);
                LANDETROLog.LogError("Exception killing ESM service {0}, {1}", ex.Message, ex.StackTrace);
            }

            StartUpdater(esmHomeFolder);
        }

        /// <summary>
        /// Moves, not copies, every file under sourceFolder into the matching path under
        /// destinationFolder, recursing per subfolder so the tree is mirrored in both the
        /// destination and the backup. An existing destination file is moved into the backup first,
        /// because File.Move fails when its target exists. Any error is logged with the paths of
        /// the level where it happened and rethrown, so each enclosing level logs it again and Main
        /// sees it.
        /// </summary>
        private static void CopyFiles(string sourceFolder, string destinationFolder, string backupFolder)
        {
            try
            {
                if (!Directory.Exists(destinationFolder))
                {
                    LANDETROLog.LogInfo("Create directory {0}", destinationFolder);
                    Directory.CreateDirectory(destinationFolder);
                }
                if (!Directory.Exists(backupFolder))
                {
                    LANDETROLog.LogInfo("Create backup directory {0}", backupFolder);
                    Directory.CreateDirectory(backupFolder);
                }

                string[] files = System.IO.Directory.GetFiles(sourceFolder);
                foreach (string sourcePath in files)
                {
                    string fileName = Path.GetFileName(sourcePath);
                    string destinationPath = Path.Combine(destinationFolder, fileName);
                    string backupPath = Path.Combine(backupFolder, fileName);

                    if (File.Exists(destinationPath))
                    {
                        LANDETROLog.LogInfo("Backup files from {0} to {1}", destinationPath, backupPath);
                        File.Move(destinationPath, backupPath);
                    }
                    LANDETROLog.LogInfo("Move files from {0} to {1}", sourcePath, destinationPath);
                    File.Move(sourcePath, destinationPath);
                }

                string[] directories = System.IO.Directory.GetDirectories(sourceFolder);
                foreach (string sourcePath in directories)
                {
                    string directoryName = Path.GetFileName(sourcePath);
                    string destinationPath = Path.Combine(destinationFolder, directoryName);
                    string backupPath = Path.Combine(backupFolder, directoryName);

                    CopyFiles(sourcePath, destinationPath, backupPath);
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Copy files operation from {0} to {1} with bacup in {2} failed! {3}", sourceFolder, destinationFolder, backupFolder, ex.Message);
                throw;
            }

        }
        /// <summary>
        /// Runs the script through cmd.exe with its path quoted, with the script's own folder as
        /// working directory, and blocks until it ends. Errors are logged and swallowed, so Main
        /// goes on to delete the script either way.
        /// </summary>
        private static void ExecuteBat(String pathToBat)
        {
            try
            {
                LANDETROLog.LogInfo("File to execute: {0}", pathToBat);
                ProcessStartInfo pInfo = new ProcessStartInfo();
                pInfo.FileName = @"cmd.exe";
                pInfo.UseShellExecute = false;

                pInfo.Arguments = string.Format(@"/c ""{0}""", pathToBat);
                pInfo.WorkingDirectory = Path.GetDirectoryName(pathToBat);

                LANDETROLog.LogInfo("Starting {0}", pInfo.FileName);
                Process.Start(pInfo).WaitForExit();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Exception invoking {0}, {1}", ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// Overwrites the whole file with the serialized state.
        /// </summary>
        private static void SaveUpdaterStateConfiguration(string updaterStateFilePath, UpdaterState state)
        {
            StreamWriter writer = new StreamWriter(updaterStateFilePath);
            XmlSerializer serializer = new XmlSerializer(typeof(UpdaterState));

            serializer.Serialize(writer, state);
            writer.Close();
        }

        /// <summary>
        /// Besides returning the loaded state, this replaces the static field, so callers holding
        /// the field see the disk copy afterwards.
        /// </summary>
        private static UpdaterState LoadUpdaterStateConfiguration(string updaterStateFilePath)
        {
            StreamReader reader = new StreamReader(updaterStateFilePath);
            XmlSerializer serializer = new XmlSerializer(typeof(UpdaterState));

            state = (UpdaterState)serializer.Deserialize(reader);
            reader.Close();

            return state;
        }
        /// <summary>
        /// Starts updater.exe without waiting for it; a start failure is logged at info level and
        /// not rethrown.
        /// </summary>
        private static void StartUpdater(string homeFolder)
        {
            try
            {
                ProcessStartInfo pInfoUpdater = new ProcessStartInfo();
                // Without quotes or a backslash, which Mono takes as part of the file name.
                pInfoUpdater.FileName = Path.Combine(homeFolder, "updater.exe");

                LANDETROLog.LogInfo("Starting {0} ", pInfoUpdater.FileName);
                Process.Start(pInfoUpdater);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogInfo("Exception invoking updater.exe {0}, {1}", ex.Message, ex.StackTrace);
            }
        }
        /// <summary>
        /// True as soon as any running process has a name containing "updater", compared
        /// case-sensitively.
        /// </summary>
        private static bool CheckUpdaterOpened()
        {
            bool result = false;
            Process[] processes = Process.GetProcesses();

            foreach (Process process in processes)
            {
                if (process.ProcessName.Contains("updater"))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Kills only the first process whose name contains "updater", in the order
        /// Process.GetProcesses returns them.
        /// </summary>
        private static void KillUpdater()
        {
            try
            {
                Process[] processes = Process.GetProcesses();

                foreach (Process process in processes)
                {
                    if (process.ProcessName.Contains("updater"))
                    {
                        process.Kill();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't kill Updater.", ex.Message);
            }
        }
    }
}
