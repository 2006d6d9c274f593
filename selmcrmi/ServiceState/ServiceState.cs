using System;

namespace selmcrmi.ServiceState
{
    /// <summary>
    /// What the processor service remembers about its licence mails (settings object
    /// "Service State.Nagware"); each change is written at once.
    /// </summary>
    public static class NagwareStateVars
    {
        private static DObj State
        {
            get { return ConfigMgr.GetObject("Service State.Nagware"); }
        }

        public static DateTime LastNagwareEmailDate
        {
            get { return State.Get("LastNagwareEmailDate", DateTime.MinValue); }
            set { State.Set("LastNagwareEmailDate", value); ConfigMgr.FlushSettings(); }
        }

        public static int LastLicenseState
        {
            get { return State.Get("LastLicenseState", 0); }
            set { State.Set("LastLicenseState", value); ConfigMgr.FlushSettings(); }
        }
    }

    /// <summary>
    /// Per computer state kept by the services ("Service State.Computers", one child per computer
    /// id).
    /// </summary>
    public static class ComputersInfo
    {
        private static DObj Computers
        {
            get { return ConfigMgr.GetObject("Service State.Computers"); }
        }

        /// <summary>
        /// Whether the computer is left out of scanning because the licence does not cover it.
        /// </summary>
        public static bool GetIsDisabled(Guid computerId)
        {
            DObj computer;
            return Computers.Objs.TryGetValue(computerId.ToString(), out computer) && computer.Get("IsDisabled", false);
        }

        public static int DisabledMachinesCount
        {
            get
            {
                int count = 0;
                foreach (DObj computer in Computers.Objs.Values)
                    count += computer.Get("IsDisabled", false) ? 1 : 0;
                return count;
            }
        }
    }

    public static class ServiceStateVars
    {
        public static DateTime GetLastAuditTime(Guid computerId)
        {
            DObj computer;
            return ConfigMgr.GetObject("Service State.Computers").Objs.TryGetValue(computerId.ToString(), out computer)
                ? computer.Get("LastAuditTime", DateTime.MinValue) : DateTime.MinValue;
        }
    }
}
