/*
 * Declares whether a list can be modified, and status notification outcomes.
 */
namespace EventsBrowser.Data
{
    public interface IListUtils
    {
        bool CanBeModified { get; }
    }
    public enum StatusNotificationType
    {
        Ok,
        Error,
        Cancel
    }
}
