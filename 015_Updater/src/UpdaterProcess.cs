using System.Collections.Generic;
using System.IO;
using UpdaterLib;

namespace Updater
{
    /// <summary>
    /// The updater's work on the files of Data\AutoUpdate (UpdaterLib.Configuration).
    /// </summary>
    public class UpdaterProcess
    {
        private Configuration configuration = new Configuration();
        private Operations operations = new Operations();

        /// <summary>
        /// The updates of the product (ProductCode = productSignature) installed so far, as the
        /// update history lists them; none while there is no history.
        /// </summary>
        public List<ESMUpdatePackage> LoadUpdateHistory(string productSignature)
        {
            List<ESMUpdatePackage> history = new List<ESMUpdatePackage>();
            if (File.Exists(configuration.UpdateHistoryFilePath))
                history = operations.LoadMissingUpdates(configuration.UpdateHistoryFilePath, history);
            return history.FindAll(delegate(ESMUpdatePackage package) { return package.ProductCode == productSignature; });
        }
    }
}
