using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Xml.Serialization;
using CmdLineCommon;
using UpdaterLib;

namespace Updater
{
    /// <summary>
    /// The updater's work on the files of Data\AutoUpdate (UpdaterLib.Configuration).
    /// </summary>
    public class UpdaterProcess
    {
        private Configuration configuration = new Configuration();
        private Operations operations = new Operations();

        /// <summary>
        /// The updates of the product (ProductCode = productSignature) installed so far, as the
        /// update history lists them; none while there is no history.
        /// </summary>
        public List<ESMUpdatePackage> LoadUpdateHistory(string productSignature)
        {
            return LoadList(configuration.UpdateHistoryFilePath).FindAll(delegate(ESMUpdatePackage package) { return package.ProductCode == productSignature; });
        }

        /// <summary>
        /// One pass of the updater. First it records the update the installer (ESMUpdateInstaller.exe)
        /// has put in place. Then it reads the update list at DownloadURL (a gzip'ed XML list of
        /// ESMUpdatePackage), downloads each package of the product that the history lacks into
        /// Patches and checks its hash; a package whose hash differs is deleted. The packages
        /// downloaded stay in the missing updates until installed: with installNow, or when the
        /// configuration installs automatically, the first is unpacked and handed to the installer,
        /// which moves it into the home folder and starts the updater again for the next.
        /// LastUpdate is saved at the end of every pass; the monitor service waits for it.
        /// </summary>
        public void Update(bool installNow)
        {
            ESMAutoUpdateConfiguration updateConfiguration = operations.LoadAutoUpdateConfiguration(configuration.UpdateConfigFilePath);
            UpdaterState state = operations.LoadUpdaterStateConfiguration(configuration.UpdaterStateFilePath, operations.InitializeUpdaterStateClass());
            List<ESMUpdatePackage> history = LoadList(configuration.UpdateHistoryFilePath);
            List<ESMUpdatePackage> missing = LoadList(configuration.UpdatesMissingFilePath);
            ProgressUtils.ProgressInfo = new ProgressInfo();
            ShowProgress("Checking for updates", 0);
            try
            {
                if (state.UpdatePath != "0")
                    RecordInstallation(state, updateConfiguration, history, missing);

                List<ESMUpdatePackage> updates = DownloadUpdateList(updateConfiguration.DownloadURL).FindAll(delegate(ESMUpdatePackage package)
                {
                    return package.ProductCode == updateConfiguration.ProductCode
                        && !history.Exists(delegate(ESMUpdatePackage installed) { return installed.PatchID == package.PatchID; });
                });
                updates.Sort(delegate(ESMUpdatePackage a, ESMUpdatePackage b) { return string.CompareOrdinal(a.PatchID, b.PatchID); });
                if (updates.Count == 0)
                {
                    LANDETROLog.LogInfo("No updates available");
                    ShowProgress("No updates available", 100);
                }

                List<ESMUpdatePackage> downloaded = new List<ESMUpdatePackage>();
                foreach (ESMUpdatePackage package in updates)
                {
                    ShowProgress("Downloading " + package.Name, 100 * downloaded.Count / updates.Count);
                    if (!Download(updateConfiguration.DownloadURL, package))
                        continue;
                    downloaded.Add(package);
                    missing.RemoveAll(delegate(ESMUpdatePackage known) { return known.PatchID == package.PatchID; });
                    missing.Add(package);
                }
                operations.SaveAutoUpdatePackageData(configuration.UpdatesMissingFilePath, missing);

                bool install = installNow || (updateConfiguration.InstallUpdatesAutomatically && !updateConfiguration.OnlyNotify && state.Retries > 0);
                if (downloaded.Count > 0 && !install)
                {
                    LANDETROLog.LogInfo("{0} updates are missing", missing.Count);
                    ShowProgress(downloaded.Count + " updates downloaded, not installed", 100);
                }
                if (downloaded.Count > 0 && install)
                    StartInstaller(downloaded[0], state);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                ShowProgress("Update failed: " + ex.Message, 100);
            }

            state.LastUpdate = DateTime.UtcNow;
            operations.SaveUpdaterStateConfiguration(configuration.UpdaterStateFilePath, state);
        }

        /// <summary>
        /// After the installer: an installed package moves from the missing updates into the
        /// history and what it stopped is started again; a failed one stays missing.
        /// </summary>
        private void RecordInstallation(UpdaterState state, ESMAutoUpdateConfiguration updateConfiguration, List<ESMUpdatePackage> history, List<ESMUpdatePackage> missing)
        {
            ESMUpdatePackage package = missing.Find(delegate(ESMUpdatePackage p) { return p.UpdateURL == state.UpdateURL; });
            if (state.UpdateInstalled && package != null)
            {
                LANDETROLog.LogInfo("Update {0} installed", package.PatchID);
                ShowProgress("Update " + package.Name + " installed", 100);
                package.InstallDate = DateTime.Now;
                history.Add(package);
                missing.Remove(package);
                operations.SaveAutoUpdatePackageData(configuration.UpdateHistoryFilePath, history);
                operations.SaveAutoUpdatePackageData(configuration.UpdatesMissingFilePath, missing);
                updateConfiguration.UpdatesInstalled = true;
                operations.SaveAutoUpdateConfiguration(configuration.UpdateConfigFilePath, updateConfiguration);
                state.Retries = 3;
            }
            else
            {
                LANDETROLog.LogError("Update {0} was not installed, {1} retries left", state.UpdatePath, state.Retries);
            }

            if ((state.StartType & (int)TotalRestartTypes.Service) != 0)
                operations.StartService(configuration.EsmServiceName);
            if ((state.StartType & (int)TotalRestartTypes.UpdaterService) != 0)
                operations.StartService(configuration.EsmUpdateServiceName);
            if ((state.StartType & (int)TotalRestartTypes.Application) != 0)
                operations.StartUI();
            state.UpdatePath = "0";
            state.UpdateURL = "0";
            state.UpdateInstalled = false;
            operations.SaveUpdaterStateConfiguration(configuration.UpdaterStateFilePath, state);
        }

        /// <summary>
        /// The packages of a history or missing updates file; none while there is no file.
        /// </summary>
        private List<ESMUpdatePackage> LoadList(string file)
        {
            List<ESMUpdatePackage> packages = new List<ESMUpdatePackage>();
            return File.Exists(file) ? operations.LoadMissingUpdates(file, packages) : packages;
        }

        private List<ESMUpdatePackage> DownloadUpdateList(string downloadURL)
        {
            LANDETROLog.LogInfo("Download {0}", downloadURL);
            new WebClient().DownloadFile(downloadURL, configuration.DownloadTo);
            using (GZipStream stream = new GZipStream(File.OpenRead(configuration.DownloadTo), CompressionMode.Decompress))
                return (List<ESMUpdatePackage>)new XmlSerializer(typeof(List<ESMUpdatePackage>)).Deserialize(stream);
        }

        /// <summary>
        /// Downloads the package (UpdateURL, relative to the update list's address or absolute)
        /// into Patches as FileName; false, and the file deleted, when a hash given differs.
        /// </summary>
        private bool Download(string downloadURL, ESMUpdatePackage package)
        {
            Directory.CreateDirectory(configuration.PatchesFolder);
            string file = Path.Combine(configuration.PatchesFolder, package.FileName);
            LANDETROLog.LogInfo("Download update {0} to {1}", package.PatchID, file);
            new WebClient().DownloadFile(new Uri(new Uri(downloadURL), package.UpdateURL), file);
            if (HashDiffers(MD5.Create(), file, package.Md5Hash) || HashDiffers(SHA256.Create(), file, package.SHA256))
            {
                LANDETROLog.LogError("Update {0} refused: its hash is wrong", package.PatchID);
                ShowProgress("Update " + package.Name + " refused: its hash is wrong", 100);
                File.Delete(file);
                return false;
            }
            return true;
        }

        private static bool HashDiffers(HashAlgorithm algorithm, string file, string hash)
        {
            if (string.IsNullOrEmpty(hash))
                return false;
            using (FileStream stream = File.OpenRead(file))
                return !string.Equals(BitConverter.ToString(algorithm.ComputeHash(stream)).Replace("-", ""), hash, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Unpacks the package (a cabinet, with Debian's gcab) into the Patches folder of its
        /// name, stops what its RestartType names and starts ESMUpdateInstaller.exe with this
        /// process's id, which it waits for.
        /// </summary>
        private void StartInstaller(ESMUpdatePackage package, UpdaterState state)
        {
            string file = Path.Combine(configuration.PatchesFolder, package.FileName);
            string folder = Path.Combine(configuration.PatchesFolder, Path.GetFileNameWithoutExtension(file));
            ShowProgress("Installing " + package.Name, 100);
            Directory.CreateDirectory(folder);
            Process unpack = Process.Start(new ProcessStartInfo("gcab", "-x -C \"" + NativePath(folder) + "\" \"" + NativePath(file) + "\"") { UseShellExecute = false });
            unpack.WaitForExit();
            if (unpack.ExitCode != 0)
                throw new InvalidDataException("Cannot unpack " + file);

            if ((package.RestartType & (int)TotalRestartTypes.Service) != 0)
                operations.StopService(configuration.EsmServiceName);
            if ((package.RestartType & (int)TotalRestartTypes.UpdaterService) != 0)
                operations.StopService(configuration.EsmUpdateServiceName);
            if ((package.RestartType & (int)TotalRestartTypes.Application) != 0)
                operations.KillProcess(configuration.EsmUIProcessName);
            state.UpdatePath = folder;
            state.UpdateURL = package.UpdateURL;
            state.StartType = package.RestartType;
            state.UpdateInstalled = false;
            operations.SaveUpdaterStateConfiguration(configuration.UpdaterStateFilePath, state);
            LANDETROLog.LogInfo("Start {0} for {1}", configuration.EsmUpdateInstallerExePath, folder);
            Process.Start(new ProcessStartInfo(NativePath(configuration.EsmUpdateInstallerExePath), "00" + Process.GetCurrentProcess().Id) { UseShellExecute = false });
        }

        /// <summary>
        /// A path of Configuration for a program started from here: MONO_IOMAP maps its '\\'
        /// for this process only.
        /// </summary>
        private static string NativePath(string path)
        {
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static void ShowProgress(string operation, int value)
        {
            ProgressUtils.ProgressInfo.Operation = operation;
            ProgressUtils.ProgressInfo.ProgressValue = value;
            ProgressUtils.DisplayProgress();
        }
    }
}
