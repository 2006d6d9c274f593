/*
 * Starts ESMCmdConfig.exe under mono with an /op argument, then reads the stored settings, licence
 * and computer list back through the same libraries to see what the operation changed. Each test
 * begins and ends with the settings folder and the licence file deleted and ConfigMgr refreshed.
 * The program runs in a temporary folder for each test, so any files it writes land there. Run
 * refreshes the settings after the process exits, because the program writes them from another
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using NSESMSettings.NSAdvancedSettings.NSMainApp;
using NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.UsersSettings;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// ESMCmdConfig.exe (019) run as a user runs it, on the settings of the tests' home folder.
    /// </summary>
    public class ESMCmdConfigTests : IDisposable
    {
        /// <summary>
        /// xunit creates one instance per test, so each test has its own working folder.
        /// </summary>
        readonly string m_folder = Path.Combine(Path.GetTempPath(), "esmcmdconfig-" + Guid.NewGuid().ToString("N"));

        public ESMCmdConfigTests()
        {
            Directory.CreateDirectory(m_folder);
            // Starting from empty settings means each assert sees only what the program wrote
            // during this test.
            EmptySettings();
        }

        public void Dispose()
        {
            EmptySettings();
            Directory.Delete(m_folder, true);
        }

        static void EmptySettings()
        {
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            // The licence file is removed as well, so a key stored by another test cannot show up.
            File.Delete(Licensing.FileName);
            // Refreshing makes this process's view of the settings match the emptied storage.
            ConfigMgr.RefreshSettings();
        }

        /// <summary>
        /// Runs the program in the test's own folder; its printed lines, the settings reloaded.
        /// </summary>
        string Run(string arguments)
        {
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Config.HomeFolder, "ESMCmdConfig.exe") + "\" " + arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.WorkingDirectory = m_folder;
            Process p = Process.Start(psi);
            // Standard output is read to the end before WaitForExit, so a full pipe cannot block
            // the child process.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // The child wrote the settings in its own process; refreshing lets this process see
            // them.
            ConfigMgr.RefreshSettings();
            return output;
        }

        [Fact]
        public void DisableWithAMessageThenEnableStoresTheStateEachTime()
        {
            string output = Run("/op:disable /message:\"Maintenance\"");
            Assert.Contains("The operation completed successfully", output);
            Assert.False(O_MainApp.Enabled);
            Assert.Equal("Maintenance", O_MainApp.DisabledMessage);

            // Operation names are matched without regard to case, so both "disable" and "Enable"
            // work.
            Run("/op:Enable");
            Assert.True(O_MainApp.Enabled);
        }

        [Fact]
        public void ConfigureAlertingStoresOneMailServerWithThePasswordEncryptedAsTheAlerterReadsIt()
        {
            // A server stored before the run must be gone afterwards, because configureAlerting
            // leaves exactly one server.
            new C_Server("old_example_com").Name = "old.example.com";
            ConfigMgr.FlushSettings();

            Run("/op:configureAlerting /Server:smtp.example.com /SenderEmail:esm@example.com /Port:2525 /RequiresAuthentication:true /User:mailer /Pass:s3cret");

            // The key under which the server is stored is its host name with the dots turned into
            // underscores.
            Assert.Equal(new[] { "smtp_example_com" }, new System.Collections.Generic.List<string>(O_Servers._DObj.Objs.Keys).ToArray());
            C_Server server = new C_Server("smtp_example_com");
            Assert.Equal("smtp.example.com", server.Name);
            Assert.Equal(2525, server.Port);
            Assert.Equal("esm@example.com", server.SenderEmail);
            Assert.True(server.LogonRequired);
            Assert.Equal("mailer", server.Username);
            // The stored password is not the plain text, but it decrypts back to the plain text
            // with the shared encrypter.
            Assert.NotEqual("s3cret", server.Password);
            Assert.Equal("s3cret", EncryptionModule.Encrypter.Decrypt(server.Password));
        }

        [Fact]
        public void SetAdminEmailStoresTheAdministratorsAddress()
        {
            Run("/op:setAdminEmail /email:admin@example.com");
            // The address is stored on the user named EventsManagerAdministrator.
            Assert.Equal("admin@example.com", new UsersManager().GetUserByName("EventsManagerAdministrator").EmailAddress);
        }

        [Fact]
        public void SetLicenseStoresTheKeyThatTheValidatorStillJudges()
        {
            Run("/op:setLicense /licenseKey:ESM-1234-5678");
            string key = new Licensing().LicenseKey;
            Assert.Equal("ESM-1234-5678", key);
            // The key is stored even though the validator judges it not valid.
            Assert.False(new General.LicenseValidator(key).IsValid);
        }

        [Fact]
        public void GetComputersWritesTheServersAndWorkstationsToTheFileInTheCurrentFolder()
        {
            ComputersManager manager = new ComputersManager();
            ComputerGroupInfo group = new ComputerGroupInfo { Name = "Office" };
            manager.AddGroup(group);
            // Only SRV1 sets InheritIsServer to false and IsServer to true, so the counts are one
            // server and two workstations.
            manager.AddComputer(new ComputerInfo { Name = "SRV1", GroupId = group.Id, InheritIsServer = false, IsServer = true });
            manager.AddComputer(new ComputerInfo { Name = "PC1", GroupId = group.Id });
            manager.AddComputer(new ComputerInfo { Name = "PC2", GroupId = group.Id });

            string output = Run("/op:GetComputers /filename:counts.xml");

            Assert.Contains("Servers: 1", output);
            XmlDocument doc = new XmlDocument();
            // The relative /filename resolved against the child's working folder, which is the
            // test's own folder.
            doc.Load(Path.Combine(m_folder, "counts.xml"));
            Assert.Equal("1", doc.SelectSingleNode("/CountComputers/Servers").InnerText);
            Assert.Equal("2", doc.SelectSingleNode("/CountComputers/Workstations").InnerText);
        }

        [Fact]
        public void AnOperationForTheConsoleRefusesWhileAnEsmuiProcessRuns()
        {
            // A process named esmui, as the console's is on Windows.
            string esmui = Path.Combine(m_folder, "esmui");
            // A copy of sleep gives a running process the name esmui, which the program looks for
            // before an operation for the console.
            File.Copy("/bin/sleep", esmui);
            Process console = Process.Start(esmui, "30");
            try
            {
                string output = Run("/op:setLicense /licenseKey:ESM-1234-5678");
                Assert.Contains("Console Management is opened", output);
                // The key is still empty, so the refusal came before anything was stored.
                Assert.Equal("", new Licensing().LicenseKey);
            }
            finally
            {
                console.Kill();
                console.WaitForExit();
            }
        }

        [Fact]
        public void AnUnknownOperationIsReportedWithTheSyntax()
        {
            string output = Run("/op:frobnicate");
            // For an unknown operation the printed syntax includes the line for another operation,
            // registerService.
            Assert.Contains("ESMCmdConfig.exe /op:registerService", output);
            Assert.Contains("The operation failed", output);
        }
    }
}
