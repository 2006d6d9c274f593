using System;
using System.IO;
using selmcrmi.UsersSettings;

namespace selmcrmi.Authentication
{
    [Flags]
    public enum Rights
    {
        None = 0,
        Read = 1,
        Write = 2,
        Update = 4,
        DBAccess = 8
    }

    /// <summary>
    /// The console login and the credentials used to reach other machines, stored in
    /// Data\toolcfg_authentication (passwords encrypted). UserId and Rights belong to the login of
    /// this process.
    /// </summary>
    public static class AuthenticationSettings
    {
        private static DObj s_data;

        private static DObj Data
        {
            get
            {
                if (s_data == null)
                {
                    ConfigMgr.LoadObjects(FileName).TryGetValue("Authentication", out s_data);
                    s_data = s_data ?? new DObj("Authentication");
                }
                return s_data;
            }
        }

        public static string FileName
        {
            get { return Path.Combine(Config.DataFolder, "toolcfg_authentication"); }
        }

        private static void Set(string name, object value)
        {
            Data.Set(name, value);
            ConfigMgr.SaveObjects(FileName, new DObj[] { Data });
        }

        /// <summary>
        /// Off by default: then every login gets full rights.
        /// </summary>
        public static bool AuthenticationEnabled
        {
            get { return Data.Get("AuthenticationEnabled", false); }
        }

        public static string DefaultUser
        {
            get { return Data.Get("DefaultUser", "EventsManagerAdministrator"); }
        }

        public static string DefaultPass
        {
            get { return EncryptionModule.Encrypter.Decrypt(Data.Get("DefaultPass", "")); }
        }

        public static string AutoDiscoveryUser
        {
            get { return Data.Get("AutoDiscoveryUser", ""); }
            set { Set("AutoDiscoveryUser", value); }
        }

        public static string AutoDiscoveryPass
        {
            get { return EncryptionModule.Encrypter.Decrypt(Data.Get("AutoDiscoveryPass", "")); }
            set { Set("AutoDiscoveryPass", EncryptionModule.Encrypter.Encrypt(value)); }
        }

        public static Guid UserId { get; private set; }

        /// <summary>
        /// Rights of the logged-in user as Rights flags; 7 is full (read, write, update).
        /// </summary>
        public static int Rights { get; private set; }

        /// <summary>
        /// With authentication enabled only the stored login (DefaultUser, DefaultPass) is accepted.
        /// A user accepted gets the stored Rights (full rights, 7, when none are stored) and, when
        /// the users settings know the name, its id.
        /// </summary>
        public static bool LoginUser(string user, string password)
        {
            bool valid = !AuthenticationEnabled ||
                (string.Compare(user, DefaultUser, true) == 0 && password == DefaultPass);
            User known = valid ? new UsersManager().GetUserByName(user) : null;
            UserId = known != null ? known.Id : Guid.Empty;
            Rights = valid ? Data.Get("Rights", (int)(Authentication.Rights.Read | Authentication.Rights.Write | Authentication.Rights.Update)) : 0;
            return valid;
        }
    }
}
