/*
 * Starts a private sshd on port 22 of a random loopback address, with freshly generated host and
 * client keys, and runs the monitoring engine's SSH Linux checks against it as root. The fixture
 * is shared by all tests of the class; at the end sshd is killed and its folder deleted. Each test
 * sets a check's properties and hands them, with the engine method, to Run, which points the check
 * at the fixture's address and key. Tests then assert on Success, EndMessage and the browse
 * columns. Files under test are written into the fixture folder on this machine, where the checks
 * reach them over SSH.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using landetro.NSM;
using landetro.NSM.Checks;
using landetro.NSM.CustomProperties;
using landetro.NSM.Engine;
using landetro.NSM.Properties;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// This machine's SSH server (Debian's openssh-server) for the Linux checks, on port 22 of a
    /// free loopback address (the checks connect to port 22), with its own host key and a key of
    /// root's that only this server accepts.
    /// </summary>
    public class SshServerFixture : IDisposable
    {
        /// <summary>
        /// Holds the keys, sshd_config, the pid file and the tests' own files; Dispose deletes all
        /// of it.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "esm-sshd-" + Guid.NewGuid().ToString("N"));
        public readonly string Address;
        public readonly string Key;
        private readonly Process server;

        public SshServerFixture()
        {
            Directory.CreateDirectory(Folder);
            // sshd refuses to start without its privilege-separation directory, and
            // CreateDirectory does nothing when the directory already exists.
            Directory.CreateDirectory("/run/sshd");
            Key = Path.Combine(Folder, "id_rsa");
            // An RSA client key with no passphrase (-N ""), written in PEM format (-m PEM) rather
            // than OpenSSH's own key format.
            Run("ssh-keygen", "-q -t rsa -b 2048 -m PEM -N \"\" -f " + Key);
            Run("ssh-keygen", "-q -t ed25519 -N \"\" -f " + Path.Combine(Folder, "host_key"));
            // The matching public key becomes the only authorized key, so only the generated key
            // logs in by key.
            File.Copy(Key + ".pub", Path.Combine(Folder, "authorized_keys"));
            Random random = new Random();
            // Each byte is drawn from 1 to 254, with the last from 2 to 254, giving an address
            // such as 127.41.7.200. A new address is drawn while something already accepts
            // connections on port 22 there.
            do
                Address = string.Format("127.{0}.{1}.{2}", random.Next(1, 255), random.Next(1, 255), random.Next(2, 255));
            while (Accepts());
            // sshd listens on that address only. StrictModes is off so the temp folder's
            // permissions are not checked. With prohibit-password, root may log in by key but any
            // root password is refused. The trailing empty element ends the file with a newline.
            File.WriteAllText(Path.Combine(Folder, "sshd_config"), string.Join("\n",
                "ListenAddress " + Address + ":22",
                "HostKey " + Path.Combine(Folder, "host_key"),
                "AuthorizedKeysFile " + Path.Combine(Folder, "authorized_keys"),
                "PidFile " + Path.Combine(Folder, "sshd.pid"),
                "StrictModes no",
                "LogLevel ERROR",
                "UsePAM no",
                "PermitRootLogin prohibit-password",
                "PasswordAuthentication yes",
                "Subsystem sftp internal-sftp", ""));
            // -D keeps sshd in the foreground so this Process is sshd itself and can be killed; -e
            // sends its log to stderr.
            server = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + Path.Combine(Folder, "sshd_config")) { UseShellExecute = false });
            // Polls at most 100 times, 100 ms apart (about 10 s), until the port accepts. If it
            // never does, the constructor continues anyway.
            for (int i = 0; i < 100 && !Accepts(); i++)
                System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Opens and immediately closes a TCP connection to port 22. A refused connection raises
        /// SocketException, which is read as false.
        /// </summary>
        private bool Accepts()
        {
            try
            {
                using (TcpClient client = new TcpClient(Address, 22))
                    return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        private static void Run(string program, string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false }))
                process.WaitForExit();
        }

        public void Dispose()
        {
            // Kills sshd only if it is still running, and waits for it to end before deleting the
            // folder that holds its files.
            if (!server.HasExited)
                server.Kill();
            server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    /// <summary>
    /// Linux checks over SSH against this machine's SSH server: the disk space, process and generic
    /// script checks return their values and pass or fail by their thresholds; a wrong password fails
    /// with the SSH error.
    /// </summary>
    public class LinuxChecksTests : IClassFixture<SshServerFixture>
    {
        private readonly SshServerFixture ssh;

        public LinuxChecksTests(SshServerFixture ssh)
        {
            this.ssh = ssh;
        }

        /// <summary>
        /// Runs the engine's method as the check does, on the test computer: this machine's SSH
        /// server with root's key.
        /// </summary>
        private CheckResult Run<T>(CheckAllProperties<T> check, Action<ICheckRunArguments, CheckResult> engine) where T : CustomCheckPropeties
        {
            // Switches the check to key-based testing against the fixture: its address, user root,
            // and the generated private key file.
            check.CustomProperties.IsPrivaterKeyTest = true;
            check.CustomProperties.PrivateKeyHost = ssh.Address;
            check.CustomProperties.PrivateKeyUserName = "root";
            check.CustomProperties.PrivateKey = ssh.Key;
            CheckResult result = new CheckResult(check, Guid.Empty, 1, false);
            // The engine method fills the result in place, and Run returns it.
            engine(new CheckRunArguments { AllProperties = check }, result);
            return result;
        }

        [Fact]
        public void DiskSpaceCheckGivesTheDiskAndPassesByItsThreshold()
        {
            // Takes the first /proc/mounts device under /dev/ and strips the prefix, so
            // "/dev/sda1" becomes "sda1".
            string disk = File.ReadAllLines("/proc/mounts").Select(l => l.Split(' ')[0]).First(d => d.StartsWith("/dev/")).Substring(5);
            LinuxDiskSpace_AllProperties check = new LinuxDiskSpace_AllProperties();
            check.CustomProperties.Disk = disk;
            // A 1 KB threshold is met by any real disk. The second run asks for 1,000,000 TB,
            // which no disk has free, so it must fail.
            check.CustomProperties.Value = 1;
            check.CustomProperties.UMType = UMTypes.KB;
            CheckResult result = Run(check, SSH.Instance.LinuxDiskSpace);
            Assert.True(result.Success, result.EndMessage);
            Assert.Equal(disk, result.BrowseColumns["check drive"]);
            Assert.True((ulong)result.BrowseColumns["check free space"] > 1024UL);

            check.CustomProperties.Value = 1000000;
            check.CustomProperties.UMType = UMTypes.TB;
            Assert.False(Run(check, SSH.Instance.LinuxDiskSpace).Success);
        }

        [Fact]
        public void ProcessCheckPassesForARunningProcessOnly()
        {
            LinuxProcessRunning_AllProperties check = new LinuxProcessRunning_AllProperties();
            // sshd is running because the fixture started it.
            check.CustomProperties.ProcessName = "sshd";
            CheckResult result = Run(check, SSH.Instance.LinuxProcessRunning);
            Assert.True(result.Success, result.EndMessage);
            Assert.Contains("script exit code: 0", result.EndMessage);

            check.CustomProperties.ProcessName = "no_such_process";
            result = Run(check, SSH.Instance.LinuxProcessRunning);
            Assert.False(result.Success);
            Assert.Contains("Process 'no_such_process' is not running", result.EndMessage);
        }

        [Fact]
        public void FileExistenceCheckFindsItsTextInAnyCase_FailsForAMissingFile()
        {
            string file = Path.Combine(ssh.Folder, "notes.txt");
            File.WriteAllText(file, "backup done\n");
            LinuxFileExistence_AllProperties check = new LinuxFileExistence_AllProperties();
            check.CustomProperties.FileName = file;
            check.CustomProperties.FileExistence_Types = FileExistence_Types.Exists;
            check.CustomProperties.MustContainsString = true;
            // The file holds "backup done", so the success with "Backup" shows the text match
            // ignores case.
            check.CustomProperties.StringInFile = "Backup";
            CheckResult result = Run(check, SSH.Instance.LinuxFileExistence);
            Assert.True(result.Success, result.EndMessage);

            check.CustomProperties.FileName = file + ".missing";
            Assert.False(Run(check, SSH.Instance.LinuxFileExistence).Success);
        }

        [Fact]
        public void FileSizeCheckComparesTheFileWithItsLimitInKilobytes()
        {
            string file = Path.Combine(ssh.Folder, "small.log");
            // 100 bytes is under the 1 KB limit and passes. 3000 bytes is over a 2 KB limit (2000
            // or 2048 bytes alike), so the second run fails.
            File.WriteAllBytes(file, new byte[100]);
            LinuxFileSize_AllProperties check = new LinuxFileSize_AllProperties();
            check.CustomProperties.FileName = file;
            check.CustomProperties.SizeValue = 1;
            check.CustomProperties.UMType = UMTypes.KB;
            CheckResult result = Run(check, SSH.Instance.LinuxFileSize);
            Assert.True(result.Success, result.EndMessage);

            File.WriteAllBytes(file, new byte[3000]);
            check.CustomProperties.SizeValue = 2;
            Assert.False(Run(check, SSH.Instance.LinuxFileSize).Success);
        }

        [Fact]
        public void DaemonCheckPassesOnlyByTheStatusItReads()
        {
            LinuxDaemonCheck_AllProperties check = new LinuxDaemonCheck_AllProperties();
            check.CustomProperties.DaemonName = "ssh";
            Assert.Equal(DaemonStatusTypes.IsRunning, check.CustomProperties.Status);
            CheckResult result = Run(check, SSH.Instance.LinuxDaemonCheck);
            Assert.Contains("running", result.EndMessage);
            // Whether the ssh service counts as running depends on this machine, so success is
            // only required to agree with the status named in the message.
            Assert.Equal(!result.EndMessage.Contains("not running"), result.Success);
        }

        [Fact]
        public void GenericScriptPassesByItsExitCode()
        {
            string script = Path.Combine(ssh.Folder, "check.sh");
            // The script prints a fixed marker line, then "checked $1", and exits with $2.
            // Parameters "42 0" give exit 0 and output ending "checked 42"; "42 3" gives exit 3
            // and a failure.
            File.WriteAllText(script, "echo \"86EFB927-9657-44D5-A01B-2F6945918C36 answer $1\"\necho \"checked $1\"\nexit $2\n");
            GenericSSHScript_AllProperties check = new GenericSSHScript_AllProperties();
            check.CustomProperties.ScriptFile = script;
            check.CustomProperties.Parameters = "42 0";
            CheckResult result = Run(check, SSH.Instance.GenericSSHScript);
            Assert.True(result.Success, result.EndMessage);
            Assert.EndsWith("checked 42", result.EndMessage.Trim());

            check.CustomProperties.Parameters = "42 3";
            result = Run(check, SSH.Instance.GenericSSHScript);
            Assert.False(result.Success);
            Assert.Contains("script exit code: 3", result.EndMessage);
        }

        [Fact]
        public void WrongPasswordFailsWithTheSshError()
        {
            LinuxProcessRunning_AllProperties check = new LinuxProcessRunning_AllProperties();
            check.CustomProperties.ProcessName = "sshd";
            // Uses password testing instead of the key. Because sshd_config sets
            // prohibit-password, root's password login is refused whatever the password.
            check.CustomProperties.TestHostName = ssh.Address;
            check.CustomProperties.TestUserName = "root";
            check.CustomProperties.TestPassword = "wrong";
            MonitoringTests.WaitForMessage(check.CustomProperties.TestWithTestProperties, m => m == "Check failed: Permission denied (password).");
        }
    }
}
