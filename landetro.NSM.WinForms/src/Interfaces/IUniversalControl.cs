namespace landetro.NSM.Interfaces
{
    /// <summary>
    /// A control of an editor as its helper sees it (UIHelper.Controls, IUI.UniversalControl): the
    /// control itself, its enabled and visible state, the cursor shown while it works.
    /// </summary>
    public interface IUniversalControl
    {
        object ControlInstance { get; }
        bool Enabled { get; set; }
        bool Visible { get; set; }
        void ShowWaitCursor();
        void ShowDefaultCursor();
    }
}
