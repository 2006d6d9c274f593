using System.Collections.Generic;

namespace UpdaterLib
{
    /// <summary>
    /// What the installed updates need from the database server (Operations.GetDependenciesOfInstalledUpdates).
    /// </summary>
    public class Dependencies
    {
        public Dependencies()
        {
            MinRequiredDLibBuild = "";
            DLibDependencies = new List<string>();
        }

        public string MinRequiredDLibBuild { get; set; }

        public List<string> DLibDependencies { get; set; }
    }
}
