using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CalvaTro.UI;

namespace CalvaTro
{
    /// <summary>
    /// Service manager, basically it uses reflection to installs services and retrieve them.
    /// </summary>
    public class ServicesManager
    {
        /// <summary>
        /// Maps the lookup type to the concrete type to create; the instance is made lazily on the
        /// first GetService call.
        /// </summary>
        private Dictionary<Type,Type> registerdTypes;
        private Dictionary<Type,object> services;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ServicesManager()
        {
            registerdTypes = new Dictionary<Type,Type>();
            services = new Dictionary<Type,object>();
        }

        /// <summary>
        /// Retrieves a service by the type it was registered with, creating it on first use.
        /// </summary>
        /// <param name="type">The type the service was registered by.</param>
        /// <returns>The service object, or null if the type is not registered.</returns>
        public object GetService(Type type)
        {
            if (services.ContainsKey(type))
            {
                return services[type];
            }
            if (registerdTypes.ContainsKey(type))
            {
                // The concrete type needs a public parameterless constructor. Every later call
                // returns the same cached instance.
                object service = Activator.CreateInstance(registerdTypes[type]);
                services.Add(type, service);
                return service;
            }
            return null;
        }

        /// <summary>
        /// Registers a service from a given type
        /// </summary>
        /// <param name="type">The type of service to be registered</param>
        public void RegisterService(Type type)
        {
            RegisterService(type, type);
        }

        /// <summary>
        /// Registers a service from a type
        /// </summary>
        /// <param name="registeredType">Type to register the object by</param>
        /// <param name="objectType">Type of the object to create</param>
        public void RegisterService(Type registeredType, Type objectType)
        {
            // Dictionary.Add throws ArgumentException if the same lookup type is registered twice.
            registerdTypes.Add(registeredType, objectType);
        }
    }
}
