/*
 * Carries out the updater's side effects: stopping and starting Windows services, finding, killing
 * and launching processes, and saving and loading XML for settings, updater state and package
 * lists. Each persistence method builds an XmlSerializer for its type and logs and swallows
 * failures instead of throwing, except SaveUpdaterState. The settings and state loaders keep their
 * last result in fields, so an instance returns its earlier object when a later read fails.
 * StopService likewise keeps its ServiceController in a field. Default objects for a first run
 * come from the two Initialize methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using System.Reflection;

namespace UpdaterLib
{
    public class Operations
    {
        /// <summary>
        /// Shared by StopService's try and catch blocks so the catch can re-read the status of the
        /// controller created in the try. It is replaced on each call that gets as far as
        /// constructing one.
        /// </summary>
        private ServiceController serviceEngine;
        /// <summary>
        /// Last object read by LoadAutoUpdateConfiguration, returned again when a later load on
        /// this instance fails; it stays null until a load succeeds.
        /// </summary>
        private ESMAutoUpdateConfiguration updateConfiguration;
        /// <summary>
        /// Last object read by LoadUpdaterStateConfiguration, kept and returned the same way as the
        /// configuration field above.
        /// </summary>
        private UpdaterState updaterState;

        public Operations()
        {

        }

        /// <summary>
        /// Returns true once the service is stopped or was not running. A stop request goes out
        /// only when the status is neither Stopped nor StopPending, after which the method blocks,
        /// polling every 500 ms.
        /// </summary>
        public bool StopService(string serviceName)
        {
            LANDETROLog.LogInfo("Stop Service {0} >>", serviceName);
            bool result = true;

            try
            {
                serviceEngine = new ServiceController(serviceName);
                if (serviceEngine != null)
                {
                    serviceEngine.Refresh();
                    if (serviceEngine.Status != ServiceControllerStatus.Stopped && serviceEngine.Status != ServiceControllerStatus.StopPending)
                    {
                        LANDETROLog.LogInfo("Service is running. Stop service.");
                        serviceEngine.Stop();
                    }
                    // Polling ends only when a refresh reports a status other than StopPending,
                    // for example Stopped, or Running if the stop did not take; the result is true
                    // in either case.
                    while (serviceEngine.Status == ServiceControllerStatus.StopPending)
                    {
                        System.Threading.Thread.Sleep(500);
                        serviceEngine.Refresh();
                    }
                }

                LANDETROLog.LogInfo("<< Stop Service");
            }
            catch (Exception exe)
            {
                //Let's check the service status again. The Service Controller is buggy, an exception is thrown but in fact 
                //the service is stopped in some cases
                System.Threading.Thread.Sleep(500);
                // After the half-second wait the status decides the result: Stopped gives true,
                // and anything else gives false with the first exception's message logged. An
                // exception while re-checking is swallowed and also gives true.
                try
                {
                    if (serviceEngine.Status == ServiceControllerStatus.Stopped)
                    {
                        result = true;
                        LANDETROLog.LogInfo("<< Stop Service");
                    }
                    else
                    {
                        result = false;
                        LANDETROLog.LogError("Couldn't stop service {0}, {1}", serviceName, exe.Message);
                    }
                }
                catch (Exception)
                {
                    //The goal here is to prevent exceptions
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns 0 or -1 rather than a bool. A start request goes out only from the Stopped
        /// state, so a paused service, or one already starting or running, is left as it is.
        /// </summary>
        public int StartService(string serviceName)
        {
            LANDETROLog.LogInfo("Start Service {0} >>", serviceName);
            int result = 0;

            try
            {
                ServiceController service = new ServiceController(serviceName);
                if (service != null)
                {
                    if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        LANDETROLog.LogInfo("Service is stopped. Starting service.");
                        service.Start();
                    }
                }

                // This fixed two-second pause follows whether or not a start was requested. The
                // method never waits for Running, so 0 means no exception occurred, not that the
                // service is up.
                System.Threading.Thread.Sleep(2000);

                LANDETROLog.LogInfo("<< Start Service");
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Couldn't start service {0}, {1}", serviceName, exe.Message);
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Matches by case-sensitive substring of Process.ProcessName, which has no .exe suffix, so
        /// the name esm matches a process called esmproc as well as one called esmui. The search
        /// stops at the first match.
        /// </summary>
        public bool CheckProcessIsOpened(string processName)
        {
            bool result = false;
            Process[] processes = Process.GetProcesses();
            LANDETROLog.LogInfo("Check if process {0} is opened", processName);
            foreach (Process process in processes)
            {
                if (process.ProcessName.Contains(processName))
                {
                    result = true;
                    break;
                }
            }
            LANDETROLog.LogInfo("Process is opened: {0}", result);
            return result;
        }

        /// <summary>
        /// Kills only the first process whose name contains the given text, then stops looking, so
        /// any further matching instance keeps running. It returns true when nothing matched and
        /// false only when listing or killing throws.
        /// </summary>
        public bool KillProcess(string processName)
        {
            bool result = true;
            try
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    if (process.ProcessName.Contains(processName))
                    {
                        LANDETROLog.LogInfo("{0} is running. Proccess will be killed.", processName);
                        process.Kill();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError("Couldn't kill {0}, {1}.", processName, e.Message);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Launches esmui.exe from the folder of the assembly holding this class, built here rather
        /// than taken from Configuration, with the whole path wrapped in double quotes. A failure
        /// is logged with its stack trace and returns false.
        /// </summary>
        public bool StartUI()
        {
            bool result = true;
            string path = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = "\"" + path + "\\esmui.exe\"";
                startInfo.CreateNoWindow = true;
                LANDETROLog.LogInfo("Starting {0} ", startInfo.FileName);
                Process.Start(startInfo);
            }
            catch (Exception e)
            {
                LANDETROLog.LogInfo("Exception invoking esmui {0}, {1}", e.Message, e.StackTrace);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Reads a list of packages from the given XML file. On any failure, including a missing
        /// file, it returns the missingPatches argument unchanged, so the caller picks the
        /// fallback: null to detect failure, or an empty list to carry on.
        /// </summary>
        public List<ESMUpdatePackage> LoadMissingUpdates(string updatesMissingFilePath, List<ESMUpdatePackage> missingPatches)
        {
            try
            {
                LANDETROLog.LogInfo("Load {0}", updatesMissingFilePath);
                StreamReader sr = new StreamReader(updatesMissingFilePath);
                XmlSerializer xs = new XmlSerializer(typeof(List<ESMUpdatePackage>));
                missingPatches = (List<ESMUpdatePackage>)xs.Deserialize(sr);
                sr.Close();
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Failed to load update configuration from file: {0}, {1}", updatesMissingFilePath, exe.Message);
            }

            return missingPatches;
        }

        public void SaveAutoUpdateConfiguration(string updateConfgFilePath, ESMAutoUpdateConfiguration config)
        {
            try
            {
                // A StreamWriter opened on a path replaces an existing file, so the old settings
                // are overwritten by this object. Failures are only logged, and the caller cannot
                // tell that the save did not happen.
                StreamWriter sw = new StreamWriter(updateConfgFilePath);
                XmlSerializer xs = new XmlSerializer(typeof(ESMAutoUpdateConfiguration));
                xs.Serialize(sw, config);
                sw.Close();
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Failed to save update configuration to fie: {0}, {1}", updateConfgFilePath, exe.Message);
            }
        }

        /// <summary>
        /// Returns the settings just read or, on failure, whatever this instance loaded before,
        /// which is null on a fresh instance.
        /// </summary>
        public ESMAutoUpdateConfiguration LoadAutoUpdateConfiguration(string updateConfigFilePath)
        {
            try
            {
                LANDETROLog.LogInfo("Load {0}", updateConfigFilePath);
                StreamReader sr = new StreamReader(updateConfigFilePath);
                XmlSerializer xs = new XmlSerializer(typeof(ESMAutoUpdateConfiguration));
                updateConfiguration = (ESMAutoUpdateConfiguration)xs.Deserialize(sr);
                sr.Close();
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Failed to load update configuration from file: {0}, {1}", updateConfigFilePath, exe.Message);
            }

            return updateConfiguration;
        }

        public void SaveUpdaterStateConfiguration(string updaterStateFilePath, UpdaterState state)
        {
            try
            {
                StreamWriter sw = new StreamWriter(updaterStateFilePath);
                XmlSerializer xs = new XmlSerializer(typeof(UpdaterState));
                xs.Serialize(sw, state);
                sw.Close();
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Failed to save updater state to fie: {0}, {1}", updaterStateFilePath, exe.Message);
            }
        }

        /// <summary>
        /// The state argument is used only when the file is missing: it is written first and then
        /// read back, so the caller gets a copy rather than the object passed in. On failure this
        /// returns the instance's previous result or null, never the argument.
        /// </summary>
        public UpdaterState LoadUpdaterStateConfiguration(string updaterStateFilePath, UpdaterState state)
        {
            try
            {
                // Writing before reading sends a first run through the same deserialization as
                // later runs. If this save fails, it logs its own error, the read below then fails
                // as well, and that is logged too.
                if (!File.Exists(updaterStateFilePath))
                {
                    this.SaveUpdaterStateConfiguration(updaterStateFilePath, state);
                }

                LANDETROLog.LogInfo("Load {0}", updaterStateFilePath);
                StreamReader sr = new StreamReader(updaterStateFilePath);
                XmlSerializer xs = new XmlSerializer(typeof(UpdaterState));
                updaterState = (UpdaterState)xs.Deserialize(sr);
                sr.Close();
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Failed to load updater state from file: {0}, {1}", updaterStateFilePath, exe.Message);
            }

            return updaterState;
        }

        /// <summary>
        /// Replaces the whole file with the given list, so to extend a stored list the caller must
        /// pass the existing entries together with the new ones.
        /// </summary>
        public void SaveAutoUpdatePackageData(string fileToWritePackageData, List<ESMUpdatePackage> package)
        {
            try
            {
                LANDETROLog.LogInfo("Save auto update package to local update history");
                StreamWriter sw = new StreamWriter(fileToWritePackageData);
                XmlSerializer xs = new XmlSerializer(typeof(List<ESMUpdatePackage>));
                xs.Serialize(sw, package);
                sw.Close();
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Failed to save update package data to fie: {0}, {1}", fileToWritePackageData, exe.Message);
            }
        }

        /// <summary>
        /// Unlike the other save methods, this one has no catch, so IO and serialization errors
        /// reach the caller. It always writes the defaults from InitializeUpdaterStateClass, never
        /// a caller's state.
        /// </summary>
        public void SaveUpdaterState(string updaterStateFilePath)
        {
            StreamWriter sw = new StreamWriter(updaterStateFilePath);
            XmlSerializer xs = new XmlSerializer(typeof(UpdaterState));
            xs.Serialize(sw, InitializeUpdaterStateClass());
            sw.Close();
        }

        public UpdaterState InitializeUpdaterStateClass()
        {
            UpdaterState state = new UpdaterState();
            state.LastUpdate = DateTime.Now;
            // StartType stores a TotalRestartTypes value as an int; Updater is 16.
            state.StartType = (int)TotalRestartTypes.Updater;
            state.Updater = false;
            // Path and URL start as the string "0" rather than null or empty, and Retries starts
            // at 3.
            state.UpdatePath = "0";
            state.UpdateURL = "0";
            state.UpdateInstalled = false;
            state.Retries = 3;

            return state;
        }

        public void SaveAutoUpdateConfigurationInitialization(string updateConfgFilePath)
        {
            try
            {
                StreamWriter sw = new StreamWriter(updateConfgFilePath);
                XmlSerializer xs = new XmlSerializer(typeof(ESMAutoUpdateConfiguration));
                xs.Serialize(sw, InitializeUpdateConfigClass());
                sw.Close();
            }
            catch (Exception exe)
            {
                LANDETROLog.LogError("Failed to save update configuration to fie: {0}, {1}", updateConfgFilePath, exe.Message);
            }
        }

        /// <summary>
        /// Returns a new object on each call with these defaults: daily automatic checking and
        /// installing, in-app messages and administrator alerts on, and notify-only off.
        /// </summary>
        public ESMAutoUpdateConfiguration InitializeUpdateConfigClass()
        {
            ESMAutoUpdateConfiguration config = new ESMAutoUpdateConfiguration();
            config.ProductCode = "ESM11";
            config.DownloadURL = "http://updates.example/ESMUpdateInfo.xml.gz";
            config.CheckUpdatesAutomatically = true;
            config.Interval = ESMAutoUpdateConfiguration.UpdateInterval.Daily;
            config.InstallUpdatesAutomatically = true;
            config.OnlyNotify = false;
            config.ShowMessagesInTheApplication = true;
            config.SendAlertsToAdministrator = true;
            config.UpdatesInstalled = false;

            return config;
        }

        /// <summary>
        /// What the installed updates (the update history file) need from the database server: the
        /// highest of their minimum builds and all their server updates. No history file: nothing
        /// needed; an unreadable one gives null.
        /// </summary>
        public Dependencies GetDependenciesOfInstalledUpdates(string updateHistoryFilePath)
        {
            Dependencies dependencies = new Dependencies();
            if (!File.Exists(updateHistoryFilePath))
                return dependencies;
            List<ESMUpdatePackage> installed = LoadMissingUpdates(updateHistoryFilePath, null);
            // LoadMissingUpdates was given null as its fallback, so null here means the file
            // exists but could not be read.
            if (installed == null)
                return null;
            foreach (ESMUpdatePackage package in installed)
            {
                // Builds are compared as culture-sensitive strings, not as numbers. With a current
                // value of "9" and a package value of "10", "10" ranks lower and "9" is kept.
                // String.CompareTo ranks any string above null.
                if (!string.IsNullOrEmpty(package.MinRequiredDLibBuild) && package.MinRequiredDLibBuild.CompareTo(dependencies.MinRequiredDLibBuild) > 0)
                    dependencies.MinRequiredDLibBuild = package.MinRequiredDLibBuild;
                // A null dependency list counts as empty. The Contains check keeps each patch id
                // once, compared case-sensitively, in the order first seen.
                foreach (string update in package.DLibDependencies ?? new List<string>())
                {
                    if (!dependencies.DLibDependencies.Contains(update))
                        dependencies.DLibDependencies.Add(update);
                }
            }
            return dependencies;
        }
    }

  }
