/*
 * Checks that the updater's history lookup returns only the stored packages of the given product,
 * in file order, and returns an empty list when no history file exists.
 */
using System.Collections.Generic;
using System.IO;
using Updater;
using UpdaterLib;
using Xunit;

namespace ESMTests
{
    public class UpdaterTests
    {
        [Fact]
        public void UpdateHistoryListsTheInstalledUpdatesOfTheProduct()
        {
            Configuration cfg = new Configuration();
            Directory.CreateDirectory(cfg.AutoUpdatePath);
            File.Delete(cfg.UpdateHistoryFilePath);
            Assert.Empty(new UpdaterProcess().LoadUpdateHistory("ESM11"));

            new Operations().SaveAutoUpdatePackageData(cfg.UpdateHistoryFilePath, new List<ESMUpdatePackage> {
                new ESMUpdatePackage { ProductCode = "ESM11", PatchID = "1100" },
                new ESMUpdatePackage { ProductCode = "OTHER", PatchID = "9000" },
                new ESMUpdatePackage { ProductCode = "ESM11", PatchID = "1200", CumulativePatch = true } });
            try
            {
                List<ESMUpdatePackage> history = new UpdaterProcess().LoadUpdateHistory("ESM11");
                // 9000 of OTHER is dropped and the order is kept, and 1200 stays although it is
                // cumulative.
                Assert.Equal(new[] { "1100", "1200" }, history.ConvertAll(p => p.PatchID));
            }
            finally
            {
                // The finally block deletes the history file even when the assertion fails, so no
                // other test reads this history.
                File.Delete(cfg.UpdateHistoryFilePath);
            }
        }
    }
}
