/*
 * SettingsMgr loads the server settings once, when the static class is first used, from
 * dlibsrv.ini in the directory of the executing assembly. Despite its extension, the file holds
 * XML that is deserialized into DLibSrvSettings. If the file is missing, defaults are written to
 * that path and an error is logged, so the next start reads the saved file.
 */
using System;
using MiscUtils.Object;
using System.Reflection;

namespace DLibCommon.Settings
{
    public static class SettingsMgr
    {
        public const string DEFAULT_HOSTNAME = "localhost";
        public const string DEFAULT_URI = "DLibSrv";
        public const int DEFAULT_PORT = 9191;

        static SettingsMgr()
        {
            m_settingsPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location), @"dlibsrv.ini");

            if (System.IO.File.Exists(m_settingsPath))
            {
                Settings = ObjectUtils.ObjectFromXMLStr<DLibSrvSettings>(System.IO.File.ReadAllText(m_settingsPath));
            }
            else
            {
                Settings = new DLibSrvSettings();

                Settings.Hostname = DEFAULT_HOSTNAME;
                Settings.Port = DEFAULT_PORT;
                Settings.Uri = DEFAULT_URI;

                SaveSettings();

                LANDETROLog.LogError("Null settings file found, using defaults: hostname - {0}, port - {1}, uri - {2}", Settings.Hostname, Settings.Port, Settings.Uri);
            }
        }

        public static void SaveSettings()
        {
            // The whole current Settings object is written as XML, overwriting the file.
            System.IO.File.WriteAllText(m_settingsPath, ObjectUtils.ObjectToXMLStr<DLibSrvSettings>(Settings));
        }

        static private string m_settingsPath;
        public static DLibSrvSettings Settings { get; set;} 
    }
}
