namespace MiscUtils.FileSystem
{
    /// <summary>
    /// The database server's file system as a client sees it (IServer.GetFileSystem). The members
    /// come with the folder browser that reads it.
    /// </summary>
    public interface IFileSystem
    {
    }
}
