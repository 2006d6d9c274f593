/*
 * Defines a module load exception that keeps two failures: the primary one in the base
 * InnerException and a second one in NestedException. The nested exception is serialized along
 * with the base data, and ToString prints the type, the message and both exceptions in labelled
 * sections.
 */
namespace CrtImplementationDetails
{
    using System;
    using System.Runtime.Serialization;
    using System.Security;

    /// <summary>
    /// Carries the primary exception as InnerException and a second one in NestedException.
    /// </summary>
    [Serializable]
    internal class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// {0} is the runtime type, {1} the message, {2} the primary exception's text and {3} the
        /// nested one's.
        /// </summary>
        private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        private Exception nestedException;

        protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The key "NestedException" must match the one written in GetObjectData, or
            // deserialization fails.
            this.NestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException) : base(message, innerException)
        {
            this.NestedException = nestedException;
        }

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first, so the message and inner exception are kept
            // alongside the nested one.
            base.GetObjectData(info, context);
            info.AddValue("NestedException", this.NestedException, typeof(Exception));
        }

        public override string ToString()
        {
            string innerExceptionString;
            string nestedExceptionString;
            // A missing primary exception prints as an empty section.
            if (base.InnerException != null)
            {
                innerExceptionString = base.InnerException.ToString();
            }
            else
            {
                innerExceptionString = string.Empty;
            }
            if (this.NestedException != null)
            {
                nestedExceptionString = this.NestedException.ToString();
            }
            else
            {
                nestedExceptionString = string.Empty;
            }
            // Null texts become empty, so the format always gets four arguments for {0} to {3}.
            object[] formatArgs = new object[] { base.GetType(), (base.Message != null) ? base.Message : string.Empty, (innerExceptionString != null) ? innerExceptionString : string.Empty, (nestedExceptionString != null) ? nestedExceptionString : string.Empty };
            return string.Format(formatString, formatArgs);
        }

        public Exception NestedException
        {
            get
            {
                return this.nestedException;
            }
            set
            {
                this.nestedException = value;
            }
        }
    }
}
