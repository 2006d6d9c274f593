using selmcrmi.ComputersSettings;

/// <summary>
/// The result codes of a connection to a machine (EvtMgrs.ConnectionsMgr.OpenConnection).
/// </summary>
public static class ConnectorInterface
{
    public static class LE_RESULT
    {
        public const int SUCCESS = 0;
        public const int FAILURE = -1;
    }
}

public static class GlobalFunctions
{
    /// <summary>
    /// The credentials the event sources settings give for the machine: its own, or its group's
    /// when it inherits them. False for a machine that is not in the settings.
    /// </summary>
    public static bool GetESMCredentials(string machine, ref string user, ref string password)
    {
        ComputersManager manager = new ComputersManager();
        ComputerInfo computer = manager.GetComputerByName(machine);
        if (computer == null)
            return false;
        EventSourceSettings settings = computer.InheritCredentials ? (EventSourceSettings)manager.GetGroup(computer.GroupId) : computer;
        if (settings == null)
            return false;
        user = settings.UserName;
        password = settings.Password;
        return true;
    }
}

namespace LANDETROBaseStructMgr
{
    public static class Module1
    {
        /// <summary>
        /// The error code of the last failed system call of this thread.
        /// </summary>
        public static uint GetLastError()
        {
            return (uint)System.Runtime.InteropServices.Marshal.GetLastWin32Error();
        }
    }
}
