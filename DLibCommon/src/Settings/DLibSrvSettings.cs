/*
 * A plain holder for the server host name, URI path and port.
 */
using System;

namespace DLibCommon.Settings
{
    public class DLibSrvSettings
    {
        public String Hostname { get; set; }
        public String Uri { get; set; }
        public int Port { get; set; }
    }
}
