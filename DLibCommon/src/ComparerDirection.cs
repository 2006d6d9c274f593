namespace DLibCommon
{
    /// <summary>
    /// The value is what ByteTypeComparer returns when the first value is the smaller one.
    /// </summary>
    public enum ComparerDirection
    {
        Ascending = -1,
        Descending = 1
    }
}
