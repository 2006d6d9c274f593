using System;

namespace SyslogDataProtocols
{
    // start syslog server : file protocol for start syslog server request
    [Serializable]
    public class SyslogStartServer
    {
        /// <summary>
        /// An empty type whose only purpose is to mark a request to start the syslog server.
        /// </summary>
        public SyslogStartServer()
        { }
    }


    // stop syslog server : file protocol for stop syslog server request
    [Serializable]
    public class SyslogStopServer
    {
        /// <summary>
        /// An empty type whose only purpose is to mark a request to stop the syslog server.
        /// </summary>
        public SyslogStopServer()
        { }
    }
}
