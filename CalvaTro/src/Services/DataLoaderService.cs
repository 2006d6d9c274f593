using System;
using System.IO;
using System.Windows.Forms;
using GarreNo;
using System.Xml.Serialization;

namespace CalvaTro.Services
{
    /// <summary>
    /// Class that loads the configuration from the configuration file.
    /// </summary>
    internal class DataLoaderService
    {

        /// <summary>
        /// Method that loads into the passed Settings object structures from the given xml file.
        /// </summary>
        /// <param name="filePath">the path to the configuration file</param>
        /// <param name="result">the settings object that is loaded with the info from configutration file</param>
        /// <returns>True if it loaded successfully</returns>
        public bool LoadData(string filePath, out Settings result)
        {
            LANDETROLog.LogEntry(LANDETROLogType.Information, "Loading configuration file...");
            result = null;
            XmlSerializer serializer = new XmlSerializer(typeof(Settings));
            try
            {
                
                // The reader is not disposed; the file stays open until the reader is collected.
                TextReader reader = new StreamReader(filePath);
                Settings settings = (Settings) serializer.Deserialize(reader);
                // Pages is required. A file with no Pages element is rejected even if it has menu
                // items or page parts.
                if( settings == null || settings.Configuration == null || settings.Configuration.Pages == null)
                {
                    LANDETROLog.LogEntry(LANDETROLogType.Error, "The configuration file " + filePath + " is invalid.");                    
                    result = null;
                    return false;
                }
                else
                {                 
                    result = settings;
                }


            }
            catch (FileNotFoundException ex)
            {
                // A missing file is logged separately from other load failures; both return false
                // with result null.
                LANDETROLog.LogEntry(LANDETROLogType.Error, "The " + filePath + " doesn't exist. Exception message: " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogEntry(LANDETROLogType.Error, "Failed to load the configurations file. Exception message: " + ex.Message);                
                return false;
            }
            LANDETROLog.LogEntry(LANDETROLogType.Information, "The configuration file was loaded successfully.");
            return true;
        }
    }
}
