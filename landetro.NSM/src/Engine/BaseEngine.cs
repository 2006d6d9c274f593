using System.Net.Sockets;

namespace landetro.NSM.Engine
{
    /// <summary>
    /// Base of the check engines: the texts their results share.
    /// </summary>
    public abstract class BaseEngine
    {
        public string ComputerNotFound
        {
            get { return Ex.Translate("Computer not found: "); }
        }

        public string CheckSucceded
        {
            get { return Ex.Translate("Check succeeded"); }
        }

        public string CheckFailed
        {
            get { return Ex.Translate("Check failed"); }
        }

        public string CouldNotResolveIpAddress
        {
            get { return Ex.Translate("Could not resolve the IP address"); }
        }

        /// <summary>
        /// The text of a socket error, with its code.
        /// </summary>
        public static string GetSocketError(SocketError error)
        {
            return Ex.Translate("Socket error {0}: {1}", (int)error, new SocketException((int)error).Message);
        }
    }
}
