using CalvaTro.UI;

namespace CommonUtils
{
    /// <summary>
    /// A task pad header without the separator line under its title.
    /// </summary>
    public class TaskPadHeaderNoLine : TaskPadHeader
    {
        public TaskPadHeaderNoLine()
        {
            ShowSepartor = false;
        }
    }
}
