namespace DLibCommon
{
    /// <summary>
    /// What a DBaseOperation asks IServer.RunOps to do with the database its parameters name.
    /// </summary>
    public enum DBaseOperationType
    {
        EClearPools,
        EDelete
    }
}
