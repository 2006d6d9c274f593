using System;
using System.Windows.Forms;
using CalvaTro.UI;
using System.IO;
using System.Reflection;

namespace CalvaTro.Services
{
    /// <summary>
    /// Class that instantiates plugin given knowing their file path.
    /// </summary>
    class PluginLoaderService
    {
        /// <summary>
        /// Instantiate a plugin by using reflection
        /// </summary>
        /// <param name="dllPath">The string that represents the path to the external dll that contains the implementation of the form(at the moment only the path to the plugin can be passed as param).</param>
        /// <returns>The Control corresponding to the plugin.</returns>
        public PageControl LoadPlugin(string dllPath)
        {
            if (File.Exists(dllPath))
            {
                Assembly assembly = Assembly.LoadFrom(dllPath);
                // The first public, non-abstract type marked with PageAttribute or
                // PagePartAttribute wins; any other such types in the dll are ignored.
                foreach (Type classType in assembly.GetTypes())
                {
                    if (classType.IsPublic)
                    {
                        if (!classType.IsAbstract)
                        {
                            object[] attr = classType.GetCustomAttributes(typeof(PageAttribute), false);
                            if (attr != null && attr.Length > 0)
                            {
                                // If that type is not a PageControl, null is returned and later
                                // types are not tried.
                                return CreateObject(assembly.GetType(classType.ToString()));
                            }
                            attr = classType.GetCustomAttributes(typeof(PagePartAttribute),false);
                            if (attr != null && attr.Length > 0)
                            {
                                return CreateObject(assembly.GetType(classType.ToString()));
                            }
                        }

                    }
                }
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.Error, "Failed to load the plugin implementation from the module " + dllPath);
            }
            else
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.Error, "The plugin " + dllPath + " doesn't exist");
            }
            return null;
        }

        /// <summary>
        /// Helper method that creates the control instance given the plugin's type.
        /// </summary>
        /// <param name="type">The type of the plugin.</param>
        /// <returns>The Control corresponding to the plugin.</returns>
        private PageControl CreateObject(Type type)
        {
            try
            {
                // Needs a public parameterless constructor; constructor exceptions are logged and
                // give null.
                object instance = Activator.CreateInstance(type);

                if (instance is PageControl)
                {
                    return (PageControl)instance;
                }
                else
                {
                    GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.Error, "The plugin control is not a PageControl");
                    return null;
                }
            }
            catch (Exception ex)
            {
                GarreNo.LANDETROLog.LogEntry(GarreNo.LANDETROLogType.Error, "Failed to create plugin object. {0}", ex.Message);
                return null;
            }
        }

    }
}
