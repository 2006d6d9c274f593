/*
 * Writes an import_commands.dat of program and argument line pairs into the operational data
 * folder. It then starts commandrunner.exe under mono with /DisplayProgress as a separate process.
 * Finally it checks the exit code, the order in which the commands wrote, and the progress values
 * printed.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ESMTests
{
    public class CommandRunnerTests
    {
        [Fact]
        public void RunsEachCommandPairOfTheImportFileInOrderAndPrintsProgress()
        {
            string home = Path.GetDirectoryName(typeof(selmcrmi.Config).Assembly.Location);
            string outFile = Path.Combine(home, "commandrunner.out");
            // Removed first so that lines left by an earlier run cannot make the order check pass.
            File.Delete(outFile);
            Directory.CreateDirectory(selmcrmi.Config.DataFolder_Operational);
            // The first command sleeps a second before writing, so "first" still coming before
            // "second" shows that each command waited for the one before it.
            File.WriteAllLines(Path.Combine(selmcrmi.Config.DataFolder_Operational, "import_commands.dat"), new[] {
                "sh", "-c \"sleep 1; echo first >> '" + outFile + "'\"",
                "sh", "-c \"echo second >> '" + outFile + "'\"" });

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(home, "commandrunner.exe") + "\" /DisplayProgress");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process p = Process.Start(psi);
            string[] lines = p.StandardOutput.ReadToEnd().Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
            p.WaitForExit();

            Assert.Equal(0, p.ExitCode);
            // Each command waits for the one before it, so the file holds them in order.
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(outFile));
            string[] progress = lines.Where(l => l.StartsWith("!#:")).Select(l => System.Text.RegularExpressions.Regex.Match(l, "<ProgressValue>(\\d+)<").Groups[1].Value).ToArray();
            // The expected values fit two commands in steps of 50, with 100 printed twice at the
            // end.
            Assert.Equal(new[] { "0", "50", "100", "100" }, progress);
            Assert.Contains(lines, l => l.StartsWith("Executing sh -c"));
        }
    }
}
