using System.Collections.Generic;
using System.IO;
using SelmInterface;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// A plug-in as the service provider finds it in a DLL of its dependencies file (this test
    /// assembly): it registers one protocol and answers with what it was sent.
    /// </summary>
    public class EchoPlugin : IPluginInterface
    {
        public static List<string> Calls = new List<string>();

        public string ImplementorName { get { return "Echo"; } }

        public ulong Initialize(object initializeObject)
        {
            ConfigurationObject configuration = (ConfigurationObject)initializeObject;
            configuration.DataProtocols.Add("Echo");
            Calls.Add("Initialize " + (configuration.ServiceProvider is ServiceProvider));
            return 0;
        }

        public ulong UnInitialize(object uninitializeObject)
        {
            Calls.Add("UnInitialize");
            return 0;
        }

        public object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync)
        {
            Calls.Add(dataProtocol + " " + inputObject + " from " + senderName);
            return "echo " + inputObject;
        }
    }

    public class ServiceProviderTests
    {
        [Fact]
        public void LoadsThePluginsOfTheDependenciesFileAndRoutesEachProtocolToItsPlugin()
        {
            EchoPlugin.Calls.Clear();
            string depFile = Path.GetTempFileName();
            File.WriteAllLines(depFile, new[] { "ESMTests.dll", "", "NoSuchPlugin.dll" });
            try
            {
                ServiceProvider sp = new ServiceProvider();
                Assert.Same(sp, ServiceProvider.LastSp);
                // The DLL that is not there is counted as a failure; the other is loaded.
                Assert.Equal(1UL, sp.Initialize(depFile));
                Assert.Equal("echo x", sp.ProcessData("Echo", "x", true, "test", true));
                Assert.Equal((ulong)uint.MaxValue, sp.ProcessData("TextSendAlert", "<alert/>", false, "test", false));
                sp.UnInitialize(null);
                Assert.Equal((ulong)uint.MaxValue, sp.ProcessData("Echo", "y", true, "test", true));
                Assert.Equal(new[] { "Initialize True", "Echo x from test", "UnInitialize" }, EchoPlugin.Calls);
            }
            finally
            {
                File.Delete(depFile);
            }
        }
    }
}
