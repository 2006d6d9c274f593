
/*
 * One enum names two on-disk snapshot actions: removing a snapshot or loading one.
 */
namespace CheckAdmin
{
    public enum SnapshotOperationOnDisk
    {
        removeSnapshot,
        loadSnapshot
    };
}
