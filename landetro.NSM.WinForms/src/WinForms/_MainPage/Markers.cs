namespace landetro.NSM.WinForms._MainPage
{
    /// <summary>
    /// Marks the page's folder tree as the sender of a selection (NewCommands).
    /// </summary>
    public interface IMonitoringTreeMarker
    {
    }

    /// <summary>
    /// Marks the page's check list as the sender of a selection (NewCommands.SetVisibleOrEnable).
    /// </summary>
    public interface IMonitoringListViewMarker
    {
    }
}
