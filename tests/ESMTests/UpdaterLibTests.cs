/*
 * Checks the update library's file round trips and defaults. The auto-update configuration, the
 * updater state and the update history are each saved through Operations and read back by a fresh
 * instance. The two initializers are then checked for their default values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UpdaterLib;
using Xunit;

namespace ESMTests
{
    public class UpdaterLibTests
    {
        [Fact]
        public void SavesAndLoadsConfigStateAndHistoryUnderDataAutoUpdate()
        {
            Configuration cfg = new Configuration();
            // The auto-update folder may not exist in a fresh home folder. Deleting the state file
            // makes the state load below take its missing-file path.
            Directory.CreateDirectory(cfg.AutoUpdatePath);
            File.Delete(cfg.UpdaterStateFilePath);
            Operations ops = new Operations();

            ESMAutoUpdateConfiguration config = ops.InitializeUpdateConfigClass();
            config.Interval = ESMAutoUpdateConfiguration.UpdateInterval.Weekly;
            config.OnlyNotify = true;
            ops.SaveAutoUpdateConfiguration(cfg.UpdateConfigFilePath, config);
            // A new Operations instance reads the file, so the values come from disk and not from
            // the saving instance.
            ESMAutoUpdateConfiguration loaded = new Operations().LoadAutoUpdateConfiguration(cfg.UpdateConfigFilePath);
            Assert.Equal(ESMAutoUpdateConfiguration.UpdateInterval.Weekly, loaded.Interval);
            Assert.True(loaded.OnlyNotify);

            // A missing state file is written from the state given, then read back.
            UpdaterState state = ops.InitializeUpdaterStateClass();
            state.UpdatePath = "Patches\\p1";
            state.Retries = 1;
            // With no state file, LoadUpdaterStateConfiguration writes the state it is given and
            // returns it. That is why the values set above come back and the file exists
            // afterwards.
            UpdaterState read = new Operations().LoadUpdaterStateConfiguration(cfg.UpdaterStateFilePath, state);
            Assert.Equal("Patches\\p1", read.UpdatePath);
            Assert.Equal(1, read.Retries);
            Assert.True(File.Exists(cfg.UpdaterStateFilePath));

            ESMUpdatePackage package = new ESMUpdatePackage();
            package.PatchID = "P-7";
            package.UpdateSize = 1234;
            ops.SaveAutoUpdatePackageData(cfg.UpdateHistoryFilePath, new List<ESMUpdatePackage> { package });
            // The history file is the same package-list format, so LoadMissingUpdates reads it
            // here. PatchID and UpdateSize both survive the round trip.
            List<ESMUpdatePackage> history = ops.LoadMissingUpdates(cfg.UpdateHistoryFilePath, null);
            Assert.Equal("P-7", Assert.Single(history).PatchID);
            Assert.Equal(1234, history[0].UpdateSize);
        }

        [Fact]
        public void InitializersGiveTheDefaults()
        {
            Operations ops = new Operations();
            UpdaterState state = ops.InitializeUpdaterStateClass();
            Assert.Equal(16, state.StartType);
            Assert.Equal(3, state.Retries);
            // An UpdatePath of "0" is also what UpdaterProgramTests.InstalledHistory waits for
            // once installs have finished.
            Assert.Equal("0", state.UpdatePath);
            Assert.False(state.UpdateInstalled);

            ESMAutoUpdateConfiguration config = ops.InitializeUpdateConfigClass();
            Assert.Equal("ESM11", config.ProductCode);
            Assert.Equal(ESMAutoUpdateConfiguration.UpdateInterval.Daily, config.Interval);
            Assert.True(config.CheckUpdatesAutomatically && config.InstallUpdatesAutomatically);
            Assert.False(config.OnlyNotify);
        }
    }
}
