namespace Nagware
{
    /// <summary>
    /// The periodic licence check-in with the vendor (the monitor service calls it daily).
    /// </summary>
    public static class AdvancedCallHome
    {
        /// <summary>
        /// Sends the key's state as the start-up check does (check type 1); false when requests
        /// are off or the call fails.
        /// </summary>
        public static bool CallLandetroKey()
        {
            return StaticFunctions.MakeRequest(1);
        }
    }
}
