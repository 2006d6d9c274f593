/*
 * Runs the prerequisites checker in a new setup folder that holds an empty Prerequisites
 * directory, then checks its exit code and the steps it prints. The first test leaves the folder
 * bare, so the C runtime step cannot start its installer. The second places an executable script
 * where the C runtime installer is expected, so that step succeeds and the run stops at the
 * imaging components step. Each test deletes its folder in a finally block, so a failed assertion
 * leaves no folder behind.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The setup bootstrapper (010) run in a setup folder, as the installer runs it.
    /// </summary>
    public class CheckPrerequisitesTests
    {
        [Fact]
        public void RunInASetupFolderPrintsEachCheckAndFailsAtTheInstallerThatCannotRun()
        {
            // A fresh GUID in the name keeps concurrent or leftover runs from sharing a folder.
            string folder = Path.Combine(Path.GetTempPath(), "esmsetup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Prerequisites"));
            try
            {
                string output;
                // Runs the checker for the setup folder. An exit status is one byte on Unix, so
                // the -1 exit is seen as 255 below.
                int exitCode = ImportSettingsTests.Run("CheckPrerequisites.exe", "", out output, folder);

                // -1: the VC++ runtime is not in the registry, and its installer is a Windows program.
                Assert.Equal(255, exitCode);
                Assert.Contains("Prerequisites paths are:", output);
                Assert.Contains("Installing C Runtime.", output);
                Assert.Contains("This step cannot run: ", output);
                // The checker creates the MSSQL subfolder itself, because the test made only
                // Prerequisites.
                Assert.True(Directory.Exists(Path.Combine(folder, "Prerequisites", "MSSQL")));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TheImagingComponentsStepDoesNotRunTheCRuntimeInstallerAgain()
        {
            string folder = Path.Combine(Path.GetTempPath(), "esmsetup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "Prerequisites"));
            try
            {
                // A C runtime installer that succeeds; the imaging components' installer is missing.
                string vcredist = Path.Combine(folder, "Prerequisites", "vcredist_x86.exe");
                // Once marked executable, this shebang script can be started like a program, and
                // its echo line lands in the checker's output.
                File.WriteAllText(vcredist, "#!/bin/sh\necho vcredist ran\n");
                Process.Start("chmod", "+x \"" + vcredist + "\"").WaitForExit();
                string output;
                int exitCode = ImportSettingsTests.Run("CheckPrerequisites.exe", "", out output, folder);

                Assert.Equal(255, exitCode);
                // EndsWith pins the order of the steps: the script's line sits between the two
                // step headers, so the C runtime installer ran once and the imaging step failed on
                // its missing file.
                Assert.EndsWith("Installing C Runtime.\nvcredist ran\nInstalling Windows Imaging Components.\nThis step cannot run: Cannot find the specified file\n", output);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
