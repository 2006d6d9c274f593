using System.Collections.Generic;

namespace SelmInterface
{
    /// <summary>
    /// What the service provider hands each plug-in's Initialize: the plug-in adds the protocols
    /// it handles to DataProtocols, and sends its own requests through ServiceProvider.
    /// </summary>
    public class ConfigurationObject
    {
        public List<string> DataProtocols = new List<string>();

        public IPluginInterface ServiceProvider;

        public ConfigurationObject(IPluginInterface serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }
    }
}
