using System.Windows.Forms;

using DraroRoMetaFramework.Wizards;
using DraroRoMetaFramework.Logging;
using DraroRoMetaFramework.Utils;
using DraroRoMetaFramework.SupportedPackages;
using DevExpress.Utils;
using DraroRoMetaFramework.Configuration;

namespace Computers.Wizards
{
    public enum StatusType
    {
        Error = -1,
        /// <summary>
        /// Warning is 0, so an unassigned StatusType reads as Warning.
        /// </summary>
        Warning,
        Information,
    }
    
}
