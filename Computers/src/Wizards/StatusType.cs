/*
 * Message severity levels numbered from -1: Error -1, Warning 0, Information 1.
 */
using System.Windows.Forms;


namespace Computers.Wizards
{
    public enum StatusType
    {
        Error = -1,
        Warning,
        Information,
    }
    
}
