namespace Filtering
{
    /// <summary>
    /// The periods an INTERVAL line tests a date against, counted back from the current UTC time.
    /// The lines themselves (selmcrmi.FilteringConfig.FilterLine, its operators and field types)
    /// are kept with the rest of the filter model in selmcrmi.
    /// </summary>
    public enum TimeInterval
    {
        TODAY,
        YESTERDAY,
        LAST_WEEK,
        LAST_MONTH,
        THIS_MONTH,
        THIS_YEAR,
        LAST_SIX_MONTHS
    }
}
