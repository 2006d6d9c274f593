using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace SelmInterface
{
    /// <summary>
    /// The processor service's plug-in host. Initialize loads the plug-ins named in the
    /// dependencies file (one DLL a line, found beside this assembly unless the line is a full
    /// path): each public plug-in class of the DLL is created and initialized with a
    /// ConfigurationObject, and the protocols it adds there are routed to it. ProcessData hands a
    /// request to the plug-in of its protocol; a protocol no plug-in added is refused with
    /// 0xFFFFFFFF, the value the plug-ins refuse with.
    /// </summary>
    public class ServiceProvider : IPluginInterface
    {
        public const ulong PROTOCOL_REFUSED = UInt32.MaxValue;

        /// <summary>
        /// The provider created last, for code that is not handed one (the classification rules'
        /// alerts).
        /// </summary>
        public static ServiceProvider LastSp;

        private List<IPluginInterface> m_plugins = new List<IPluginInterface>();
        private Dictionary<string, IPluginInterface> m_protocols = new Dictionary<string, IPluginInterface>();

        public ServiceProvider()
        {
            LastSp = this;
        }

        public string ImplementorName
        {
            get { return "Service provider"; }
        }

        /// <summary>
        /// Loads the plug-ins of the dependencies file whose path is given; returns how many could
        /// not be loaded or initialized (1 when the file cannot be read).
        /// </summary>
        public ulong Initialize(object initializeObject)
        {
            string[] dlls;
            try
            {
                dlls = File.ReadAllLines((string)initializeObject);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot read the plug-ins file {0}: {1}", initializeObject, ex.Message);
                return 1;
            }

            string homeFolder = Path.GetDirectoryName(typeof(ServiceProvider).Assembly.Location);
            ulong failures = 0;
            foreach (string line in dlls)
            {
                string dll = line.Trim();
                if (dll.Length == 0)
                    continue;
                try
                {
                    Assembly assembly = Assembly.LoadFrom(Path.Combine(homeFolder, dll));
                    foreach (Type type in assembly.GetExportedTypes())
                    {
                        if (type.IsAbstract || type.IsInterface || !typeof(IPluginInterface).IsAssignableFrom(type))
                            continue;
                        IPluginInterface plugin = (IPluginInterface)Activator.CreateInstance(type);
                        ConfigurationObject configuration = new ConfigurationObject(this);
                        if (plugin.Initialize(configuration) != 0)
                        {
                            LANDETROLog.LogError("Plug-in {0} of {1} failed to initialize", plugin.ImplementorName, dll);
                            failures++;
                            continue;
                        }
                        lock (m_protocols)
                        {
                            m_plugins.Add(plugin);
                            foreach (string protocol in configuration.DataProtocols)
                                m_protocols[protocol] = plugin;
                        }
                        LANDETROLog.LogInfo("Plug-in {0} of {1} loaded, protocols: {2}", plugin.ImplementorName, dll,
                            string.Join(", ", configuration.DataProtocols));
                    }
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Cannot load plug-in {0}: {1}", dll, ex.Message);
                    failures++;
                }
            }
            return failures;
        }

        /// <summary>
        /// Uninitializes every plug-in; no protocol is routed afterwards.
        /// </summary>
        public ulong UnInitialize(object uninitializeObject)
        {
            List<IPluginInterface> plugins;
            lock (m_protocols)
            {
                plugins = m_plugins;
                m_plugins = new List<IPluginInterface>();
                m_protocols.Clear();
            }
            foreach (IPluginInterface plugin in plugins)
            {
                try
                {
                    plugin.UnInitialize(uninitializeObject);
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogError("Plug-in {0} failed to uninitialize: {1}", plugin.ImplementorName, ex.Message);
                }
            }
            return 0;
        }

        public object ProcessData(string dataProtocol, object inputObject, bool expectResults, string senderName, bool sync)
        {
            IPluginInterface plugin;
            lock (m_protocols)
                m_protocols.TryGetValue(dataProtocol, out plugin);
            if (plugin == null)
            {
                LANDETROLog.LogWarning("Protocol {0} from {1} refused: no plug-in handles it", dataProtocol, senderName);
                return PROTOCOL_REFUSED;
            }
            try
            {
                LANDETROLog.LogInfo("Protocol {0} from {1} handed to plug-in {2}", dataProtocol, senderName, plugin.ImplementorName);
                return plugin.ProcessData(dataProtocol, inputObject, expectResults, senderName, sync);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Plug-in {0} failed on protocol {1} sent by {2}: {3}", plugin.ImplementorName,
                    dataProtocol, senderName, ex.Message);
                return PROTOCOL_REFUSED;
            }
        }
    }
}
