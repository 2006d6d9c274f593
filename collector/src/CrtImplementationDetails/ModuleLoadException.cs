/*
 * Defines the exception raised when a C++ module fails to load, with the usual message,
 * inner-exception and serialization constructors.
 */
namespace CrtImplementationDetails
{
    using System;
    using System.Runtime.Serialization;
    using System.Security;

    [Serializable]
    internal class ModuleLoadException : Exception
    {
        /// <summary>
        /// Message text for a failure that happened after the primary failure that stopped the
        /// module from loading.
        /// </summary>
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        protected ModuleLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ModuleLoadException(string message) : base(message)
        {
        }

        public ModuleLoadException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
