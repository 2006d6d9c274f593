namespace DLibCommon
{
    /// <summary>
    /// Error codes of the table operations; IDTable.ErrorCodeToString gives their text.
    /// </summary>
    public enum RetCodes
    {
        EOK,
        EUnsuportedFieldFiltering
    }
}
