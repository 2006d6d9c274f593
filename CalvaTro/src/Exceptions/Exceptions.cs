using System;

namespace CalvaTro.Exceptions
{
    /// <summary>
    /// Thrown by FormApplication when another copy of the console already runs.
    /// </summary>
    public class InstanceAlreadyRunningException : Exception
    {
        public InstanceAlreadyRunningException()
            : base("Another instance of the application is already running.")
        {
        }
    }

    /// <summary>
    /// Thrown by FormApplication.Run when the framework controller could not initialize (for
    /// example an invalid toolcfg_frameworkConfig.xml); the log says why.
    /// </summary>
    public class FailedToInitializeException : Exception
    {
        public FailedToInitializeException()
            : base("The application failed to initialize.")
        {
        }
    }
}
