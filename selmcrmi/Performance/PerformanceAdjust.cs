using System.Threading;

namespace selmcrmi.Performance
{
    /// <summary>
    /// Lets the collectors and the event processing yield to other work: every call pauses for the
    /// milliseconds of "ProcessingDelay" in "ESM Settings.Advanced Settings.Performance" (0, the
    /// default: no pause).
    /// </summary>
    public static class PerformanceAdjust
    {
        public static int ProcessingDelay
        {
            get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Performance").Get("ProcessingDelay", 0); }
        }

        public static void Delay()
        {
            DelayByFactor(100);
        }

        /// <summary>
        /// Pauses for factor percent of the delay (25: a quarter), for loops that call it often.
        /// </summary>
        public static void DelayByFactor(int factor)
        {
            int delay = ProcessingDelay * factor / 100;
            if (delay > 0)
                Thread.Sleep(delay);
        }
    }
}
