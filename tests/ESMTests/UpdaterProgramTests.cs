/*
 * Runs the real updater programs under mono against a local HTTP server. UpdateServer packs given
 * files into cabinets with gcab and serves them by name, along with a gzipped XML list of the
 * packages. It answers 404 for anything else. Each test writes an auto-update configuration
 * pointing at that list and runs updater.exe. It then checks the progress lines, the missing and
 * history files, the patches and backup folders and the home folder. Installs finish in later
 * processes, so InstalledHistory polls the files, and Clean removes them all before and after each
 * test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using ConfigUpdater;
using selmcrmi.Authentication;
using UpdaterLib;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The update server on a free loopback port: the files it is given, by name.
    /// </summary>
    class UpdateServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Maps a request path, without its leading slash, to the bytes returned for it. Serve
        /// fills it and the listener thread reads it.
        /// </summary>
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly string Url;

        public UpdateServer()
        {
            // The server is bound to loopback on a port from FreePort, so parallel test instances
            // each get their own address.
            Url = "http://127.0.0.1:" + DLibServerFixture.FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread serves one request at a time until the listener stops, and being
            // a background thread it never keeps the test process alive.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once Dispose closes the listener, which is how the thread
                    // ends.
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    byte[] data;
                    // A request for /ESM11_1100.cab looks up the key ESM11_1100.cab, which is the
                    // UpdateURL that Package sets.
                    if (Files.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out data))
                        context.Response.OutputStream.Write(data, 0, data.Length);
                    else
                        context.Response.StatusCode = 404;
                    // Closing the response sends it, with status 200 by default or the 404 set
                    // above.
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Serves the update list (gzip'ed) and the packages of it, each a cabinet made of files
        /// (name, text) with gcab; hash "wrong" puts a wrong MD5 into the list.
        /// </summary>
        public void Serve(params Tuple<ESMUpdatePackage, string, string[]>[] packages)
        {
            foreach (Tuple<ESMUpdatePackage, string, string[]> p in packages)
            {
                string folder = Path.Combine(Path.GetTempPath(), "esm-package-" + Guid.NewGuid().ToString("N"));
                // Item3 alternates names and contents, so i steps by two. For example
                // {"a.txt","a"} writes a.txt holding "a", and a name such as
                // Data/update-sample.txt has its folder created first.
                for (int i = 0; i < p.Item3.Length; i += 2)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, p.Item3[i])));
                    File.WriteAllText(Path.Combine(folder, p.Item3[i]), p.Item3[i + 1]);
                }
                // gcab gets only the even-indexed entries, which are the names, and runs inside
                // the package folder so the cabinet keeps paths relative to it.
                Process gcab = Process.Start(new ProcessStartInfo("gcab", "-c package.cab " + string.Join(" ", p.Item3.Where((f, i) => i % 2 == 0))) { WorkingDirectory = folder, UseShellExecute = false });
                gcab.WaitForExit();
                byte[] cab = File.ReadAllBytes(Path.Combine(folder, "package.cab"));
                Directory.Delete(folder, true);
                // The cabinet is served under the package's UpdateURL.
                Files[p.Item1.UpdateURL] = cab;
                // The MD5 goes into the list as uppercase hex without dashes. Passing "wrong"
                // writes a string of zeros instead, so the updater's hash check fails for that
                // package.
                p.Item1.Md5Hash = p.Item2 == "wrong" ? new string('0', 32) : BitConverter.ToString(MD5.Create().ComputeHash(cab)).Replace("-", "");
            }
            // The list is serialized after the loop so every package already carries the hash set
            // above.
            MemoryStream list = new MemoryStream();
            using (GZipStream zip = new GZipStream(list, CompressionMode.Compress))
                new XmlSerializer(typeof(List<ESMUpdatePackage>)).Serialize(zip, packages.Select(p => p.Item1).ToList());
            Files["ESMUpdateInfo.xml.gz"] = list.ToArray();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }

    /// <summary>
    /// updater.exe, ESMUpdateInstaller.exe and ProcessOutputViewer.exe beside the tests, which
    /// are their home folder, with the update server above.
    /// </summary>
    public class UpdaterProgramTests : IDisposable
    {
        /// <summary>
        /// Static because Clean and the helpers are static. Configuration gives the same paths the
        /// programs use.
        /// </summary>
        static readonly Configuration cfg = new Configuration();
        static readonly Operations ops = new Operations();
        /// <summary>
        /// Each test instance gets its own server and port, and Dispose closes it after the test.
        /// </summary>
        readonly UpdateServer server = new UpdateServer();

        public UpdaterProgramTests()
        {
            // Every test starts with no history, missing-list, state or patch files and with a
            // notify-only configuration. Tests that install call Configure(false) again.
            Clean();
            Configure(true);
        }

        public void Dispose()
        {
            server.Dispose();
            Clean();
        }

        static void Clean()
        {
            // Besides the library's files, this removes the two files the served packages install
            // into the home folder. The patches and backup folders are deleted whole.
            foreach (string file in new[] { cfg.UpdateHistoryFilePath, cfg.UpdatesMissingFilePath, cfg.UpdaterStateFilePath, Home("update-notes.txt"), Home("Data", "update-sample.txt") })
                File.Delete(file);
            foreach (string folder in new[] { cfg.PatchesFolder, cfg.BackupFolder })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }

        static string Home(params string[] names)
        {
            // Builds paths under the home folder: Home("Data", "update-sample.txt") joins the home
            // folder, Data and the file name.
            return Path.Combine(new[] { cfg.HomeFolder }.Concat(names).ToArray());
        }

        /// <summary>
        /// The options of the options dialog (043), with the update server's list.
        /// </summary>
        void Configure(bool onlyNotify)
        {
            ESMAutoUpdateConfiguration config = ops.InitializeUpdateConfigClass();
            // The list URL names the file Serve registers, so the updater downloads from this
            // test's server.
            config.DownloadURL = server.Url + "ESMUpdateInfo.xml.gz";
            config.OnlyNotify = onlyNotify;
            // Notify-only and automatic install are set opposite each other, so Configure(false)
            // makes the updater install what it downloads.
            config.InstallUpdatesAutomatically = !onlyNotify;
            ops.SaveAutoUpdateConfiguration(cfg.UpdateConfigFilePath, config);
        }

        static Tuple<ESMUpdatePackage, string, string[]> Package(string patchId, string hash, params string[] files)
        {
            // UpdateURL and FileName are both ESM11_<id>.cab, so the server key, the file in the
            // patches folder and the asserted name all match. ProductCode ESM11 equals the
            // initializer's default product, so these packages count as this product's.
            ESMUpdatePackage package = new ESMUpdatePackage { ProductCode = "ESM11", Name = "Patch " + patchId, PatchID = patchId, UpdateURL = "ESM11_" + patchId + ".cab", FileName = "ESM11_" + patchId + ".cab", RestartType = (int)TotalRestartTypes.Updater };
            return Tuple.Create(package, hash, files);
        }

        /// <summary>
        /// The output lines of updater.exe, and of the installer and the updater it starts again.
        /// </summary>
        static string[] RunUpdater(string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Home("updater.exe") + "\" " + args);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            // MONO_IOMAP=all lets mono resolve the programs' Windows-style paths, with backslashes
            // and any letter case, on this file system.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process p = Process.Start(psi);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // Splitting on '\n' and trimming '\r' makes lines ending in either style compare
            // equal.
            return output.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();
        }

        static string[] Operations(string[] lines)
        {
            // Keeps only progress lines, which start with "!#:", and takes the text between the
            // Operation tags. A line holding <Operation>No updates available</Operation> gives "No
            // updates available".
            return lines.Where(l => l.StartsWith("!#:")).Select(l => System.Text.RegularExpressions.Regex.Match(l, "<Operation>(.*)</Operation>").Groups[1].Value).ToArray();
        }

        static List<ESMUpdatePackage> Load(string file)
        {
            return ops.LoadMissingUpdates(file, new List<ESMUpdatePackage>());
        }

        /// <summary>
        /// The history once the installer's restarts of the updater have recorded that many
        /// packages.
        /// </summary>
        static List<ESMUpdatePackage> InstalledHistory(int packages = 1)
        {
            // Polls every 500 ms, up to 120 times, until the history holds the wanted count and
            // the state's UpdatePath is back to "0". It returns the history either way, so a
            // timeout surfaces as the caller's failed assertion.
            for (int i = 0; i < 120 && (Load(cfg.UpdateHistoryFilePath).Count < packages || ops.LoadUpdaterStateConfiguration(cfg.UpdaterStateFilePath, null).UpdatePath != "0"); i++)
                Thread.Sleep(500);
            return Load(cfg.UpdateHistoryFilePath);
        }

        [Fact]
        public void WithNoUpdatesTheHistoryStaysAndTheProgressSaysSo()
        {
            // The history already lists 1100. The server offers 1100 again plus 1300 under another
            // product code, so nothing on the list is new for ESM11.
            ops.SaveAutoUpdatePackageData(cfg.UpdateHistoryFilePath, new List<ESMUpdatePackage> { Package("1100", "").Item1 });
            string history = File.ReadAllText(cfg.UpdateHistoryFilePath);
            Tuple<ESMUpdatePackage, string, string[]> other = Package("1300", "", "a.txt", "a");
            other.Item1.ProductCode = "OTHER";
            server.Serve(Package("1100", "", "a.txt", "a"), other);
            DateTime before = DateTime.UtcNow;

            string[] lines = RunUpdater("/DisplayProgress");

            Assert.Equal(new[] { "Checking for updates", "No updates available" }, Operations(lines));
            // The history file is unchanged byte for byte, yet the state's LastUpdate still passes
            // the start time, so even an empty check is recorded.
            Assert.Equal(history, File.ReadAllText(cfg.UpdateHistoryFilePath));
            Assert.True(ops.LoadUpdaterStateConfiguration(cfg.UpdaterStateFilePath, null).LastUpdate >= before);
        }

        [Fact]
        public void ANewPackageIsDownloadedAndCheckedAndWithNotifyOnlyRecordedAsMissing()
        {
            // 1100 downloads with a matching hash, while 1200's listed hash is wrong.
            server.Serve(Package("1100", "", "update-notes.txt", "new"), Package("1200", "wrong", "update-notes.txt", "bad"));

            string[] lines = RunUpdater("/DisplayProgress");

            Assert.Contains("Update Patch 1200 refused: its hash is wrong", Operations(lines));
            // In notify-only mode the good package is downloaded and listed as missing but not
            // installed. That leaves no history and no update-notes.txt in the home folder.
            Assert.Equal(new[] { "1100" }, Load(cfg.UpdatesMissingFilePath).Select(p => p.PatchID));
            Assert.Equal(new[] { "ESM11_1100.cab" }, Directory.GetFiles(cfg.PatchesFolder).Select(Path.GetFileName));
            Assert.False(File.Exists(cfg.UpdateHistoryFilePath));
            Assert.False(File.Exists(Home("update-notes.txt")));
        }

        [Fact]
        public void InstallHandsEachPackageToTheInstallerWhichMovesItIntoTheHomeFolderAndTheHistoryRecordsIt()
        {
            Configure(false);
            // An existing file lets the test check that the installer backs it up before replacing
            // it.
            File.WriteAllText(Home("update-notes.txt"), "old");
            server.Serve(Package("1100", "", "update-notes.txt", "new"), Package("1200", "", "Data/update-sample.txt", "sample"));

            // The output is ignored because the installs finish in other processes, which
            // InstalledHistory waits for.
            RunUpdater("");

            // One run: the second installer finds the updater that started it ended.
            List<ESMUpdatePackage> history = InstalledHistory(2);
            Assert.Equal(new[] { "1100", "1200" }, history.Select(p => p.PatchID));
            // Each recorded package gets an install date, so a default value would mean it was
            // recorded without one.
            Assert.NotEqual(default(DateTime), history[0].InstallDate);
            Assert.Empty(Load(cfg.UpdatesMissingFilePath));
            Assert.Equal("new", File.ReadAllText(Home("update-notes.txt")));
            Assert.Equal("sample", File.ReadAllText(Home("Data", "update-sample.txt")));
            // The backup folder may nest the file, so it is searched recursively. Single shows
            // exactly one copy was kept, with the old text.
            Assert.Equal("old", File.ReadAllText(Directory.GetFiles(cfg.BackupFolder, "update-notes.txt", SearchOption.AllDirectories).Single()));
            // The installer deletes the unpacked package and its cabinet.
            Assert.Empty(Directory.GetFileSystemEntries(cfg.PatchesFolder));
            // After installing, the updater marks UpdatesInstalled in the configuration file.
            Assert.True(ops.LoadAutoUpdateConfiguration(cfg.UpdateConfigFilePath).UpdatesInstalled);
        }

        [Fact]
        public void AnUnknownArgumentPrintsTheUsage()
        {
            // An unknown switch is refused before any state file is written, which the assertion
            // below checks.
            string[] lines = RunUpdater("/Now");

            // Blank lines are dropped so that only the two usage lines remain.
            Assert.Equal(new[] { "Wrong parameter /Now", "To install updates use the /InstallNow command" }, lines.Where(l => l != "").ToArray());
            Assert.False(File.Exists(cfg.UpdaterStateFilePath));
        }

        /// <summary>
        /// Update Now of the options dialog runs the viewer with Updater.exe /InstallNow, which
        /// installs though the options only notify.
        /// </summary>
        [Fact]
        public void UpdateNowInstallsThroughTheViewer()
        {
            server.Serve(Package("1100", "", "update-notes.txt", "new"));
            UpdaterConfigPage page = new UpdaterConfigPage();
            page.Framework = Dialogs.Framework(Rights.Read | Rights.Write);
            // stage goes from 0 to 1 to 2 as the step callback sees the options dialog, then the
            // question box, then the dialog reporting new updates.
            int stage = 0;
            // The viewer, the updater, the installer and the updater again start one after
            // another, which takes long on a busy machine.
            Dialogs.Drive(() =>
            {
                // The updater's worker ends through the thread's context, as in ComputersTests.Run.
                bool autoInstall = WindowsFormsSynchronizationContext.AutoInstall;
                // Automatic install is turned off and the host form's context is set by hand so
                // the worker completes on this thread. Both are restored in finally even if
                // OnRequest throws.
                WindowsFormsSynchronizationContext.AutoInstall = false;
                using (Form host = new Form())
                {
                    SynchronizationContext.SetSynchronizationContext(new HostContext(host));
                    try
                    {
                        page.OnRequest("test", "select", "properties");
                    }
                    finally
                    {
                        WindowsFormsSynchronizationContext.AutoInstall = autoInstall;
                        SynchronizationContext.SetSynchronizationContext(null);
                    }
                }
            }, () =>
            {
                // Drive calls this repeatedly until it returns true. Each call looks at the
                // windows open now and acts on at most one stage.
                DConfig dialog = UiThread.Form<DConfig>();
                Form question = Dialogs.MessageBox();
                if (stage == 0 && dialog != null)
                {
                    Dialogs.ClickLater(dialog, "btUpdate");
                    stage = 1;
                }
                else if (stage == 1 && question != null)
                {
                    // Setting DialogResult on a modal form closes it, which answers the question
                    // with Yes.
                    question.DialogResult = DialogResult.Yes;
                    stage = 2;
                }
                else if (stage == 2 && dialog.NewUpdates)
                {
                    dialog.Close();
                    return true;
                }
                return false;
            }, 4);

            // The package is installed although Configure(true) left the options notify-only.
            Assert.Equal(new[] { "1100" }, InstalledHistory().Select(p => p.PatchID));
            Assert.Equal("new", File.ReadAllText(Home("update-notes.txt")));
        }
    }
}
