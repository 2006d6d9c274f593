using System.Collections.Generic;
using System.IO;
using System.Linq;
using SelmInterface;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// A plug-in as the service provider finds it in a DLL of its dependencies file (this test
    /// assembly): it registers the protocols of the collectors and the alerter, keeps what it is
    /// sent and answers "Echo" with what it was sent.
    /// </summary>
    public class RecordingPlugin : IPluginInterface
    {
        /// <summary>
        /// Only while set does the plug-in register its protocols (other tests load this assembly
        /// too).
        /// </summary>
        public static bool Enabled;
        public static List<KeyValuePair<string, object>> Calls = new List<KeyValuePair<string, object>>();

        public static List<object> Inputs(string protocol)
        {
            lock (Calls)
                return Calls.Where(c => c.Key == protocol).Select(c => c.Value).ToList();
        }

        public string ImplementorName { get { return "Recording"; } }

        public ulong Initialize(object initializeObject)
        {
            if (!Enabled)
                return 0;
            ConfigurationObject configuration = (ConfigurationObject)initializeObject;
            configuration.DataProtocols.AddRange(new[] { "Echo", "VistaProtocols", "W3celffScanStart", "TextSendAlert", "SendEmailAlert" });
            lock (Calls)
                Calls.Add(new KeyValuePair<string, object>("Initialize", configuration.ServiceProvider));
            return 0;
        }

        public ulong UnInitialize(object uninitializeObject)
        {
            lock (Calls)
                Calls.Add(new KeyValuePair<string, object>("UnInitialize", null));
            return 0;
        }

        public object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync)
        {
            lock (Calls)
                Calls.Add(new KeyValuePair<string, object>(dataProtocol, inputObject));
            return "echo " + inputObject;
        }

        /// <summary>
        /// A dependencies file that names this assembly.
        /// </summary>
        public static string DependenciesFile()
        {
            string depFile = Path.GetTempFileName();
            File.WriteAllLines(depFile, new[] { "ESMTests.dll" });
            return depFile;
        }
    }

    public class ServiceProviderTests
    {
        [Fact]
        public void LoadsThePluginsOfTheDependenciesFileAndRoutesEachProtocolToItsPlugin()
        {
            RecordingPlugin.Calls.Clear();
            RecordingPlugin.Enabled = true;
            string depFile = Path.GetTempFileName();
            File.WriteAllLines(depFile, new[] { "ESMTests.dll", "", "NoSuchPlugin.dll" });
            try
            {
                ServiceProvider sp = new ServiceProvider();
                Assert.Same(sp, ServiceProvider.LastSp);
                // The DLL that is not there is counted as a failure; the other is loaded.
                Assert.Equal(1UL, sp.Initialize(depFile));
                Assert.Same(sp, RecordingPlugin.Inputs("Initialize").Single());
                Assert.Equal("echo x", sp.ProcessData("Echo", "x", true, "test", true));
                Assert.Equal((ulong)uint.MaxValue, sp.ProcessData("SNMPTrapsStopListening", null, false, "test", false));
                sp.UnInitialize(null);
                Assert.Equal((ulong)uint.MaxValue, sp.ProcessData("Echo", "y", true, "test", true));
                Assert.Equal(new[] { "Initialize", "Echo", "UnInitialize" }, RecordingPlugin.Calls.Select(c => c.Key));
            }
            finally
            {
                RecordingPlugin.Enabled = false;
                File.Delete(depFile);
            }
        }
    }
}
