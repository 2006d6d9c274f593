namespace CalvaTro
{
    /// <summary>
    /// Interface for class exposing product information for use by the Core
    /// projects. This is required to keep coding conventions when using Autocheck.
    /// </summary>
    public interface IProductInformation
    {
        /// <summary>
        /// Returns the 'short' name of the software.
        /// </summary>
        string ShortName { get; }

        /// <summary>
        /// Returns the identification string used by the Autocheck program. Normally this
        /// consists of the company name and product name.
        /// </summary>
        string AutocheckId { get; }

        /// <summary>
        /// Returns the path to the output folder to which the software was installed. This
        /// is where example, main executable and settings are located.
        /// </summary>
        string HomePath { get; }

        /// <summary>
        /// Returns the application data folder. This is the folder to which user settings
        /// and other temporary streaming data should be written.
        /// </summary>
        string DataPath { get; }

        /// <summary>
        /// Returns the build value as an integer number, if parsable. Otherwise zero is returned.
        /// </summary>
        int BuildNumber { get; }

        /// <summary>
        /// Read the update download location from the settings.xml-file.
        /// </summary>
        string DownloadLocation { get; }

        /// <summary>
        /// Read the language id from the settings.xml-file.
        /// </summary>
        string LanguageId { get; }
        
        /// <summary>
        /// Device whether this is an evaluation build or a full version. The information is taken from the
        /// settings.xml file.
        /// </summary>
        bool IsEvaluation { get; }
    }
}
