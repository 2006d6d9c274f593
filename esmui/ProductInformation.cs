/*
 * Supplies the console framework's product facts through IProductInformation: names, signature and
 * download location come from one Branding instance, folders from Config, build number and
 * language from a new GlobalConfig on each read, and evaluation state from the licence key.
 */
using General;
using CalvaTro;
using selmcrmi;

namespace esmui
{
    /// <summary>
    /// The console's product information, from the selmcrmi settings: names and build from the
    /// branding strings, folders from Config, evaluation from the licence key.
    /// </summary>
    public class ProductInformation : IProductInformation
    {
        private Branding branding = new Branding();

        public string ShortName
        {
            get { return branding.GetProperty("ProductNameShort"); }
        }

        public string AutocheckId
        {
            get { return branding.GetProperty("ProductSignature"); }
        }

        public string HomePath
        {
            get { return Config.HomeFolder; }
        }

        public string DataPath
        {
            get { return Config.DataFolder; }
        }

        public int BuildNumber
        {
            get
            {
                int build;
                // A build string that does not parse as an integer gives 0 rather than an
                // exception, e.g. "1234" gives 1234 and "abc" gives 0.
                return int.TryParse(new GlobalConfig().BuildNumber, out build) ? build : 0;
            }
        }

        public string DownloadLocation
        {
            get { return branding.GetProperty("DownloadLocation"); }
        }

        public string LanguageId
        {
            get { return new GlobalConfig().LanguageId; }
        }

        public bool IsEvaluation
        {
            // A new Licensing and LicenseValidator are made on every read; nothing is kept between
            // calls.
            get { return new LicenseValidator(new Licensing().LicenseKey).IsEvaluation; }
        }
    }
}
