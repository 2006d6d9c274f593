namespace selmcrmi
{
    /// <summary>
    /// Names of the mutexes that programs of the suite take around files they share.
    /// </summary>
    public static class MutexNames
    {
        /// <summary>
        /// The active monitoring checks file (Data\GFINSM_Checks_Properties.xml).
        /// </summary>
        public const string CHECK_MONITORING = "LANDETRO_ESM_CHECK_MONITORING";
    }
}
