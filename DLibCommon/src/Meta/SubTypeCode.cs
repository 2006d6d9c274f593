namespace DLibCommon.Meta
{
    /// <summary>
    /// Narrows a DateTime column: Date (DateOnly) keeps only the day, Time (TimeOnly) only the time
    /// of day; the two names of each are one value.
    /// </summary>
    public enum SubTypeCode
    {
        None,
        Date,
        DateOnly = Date,
        Time,
        TimeOnly = Time,
        Unknown,
        UTCDateTime,
        Raw
    }
}
