using System;

namespace selmcrmi.DbConnections
{
    /// <summary>
    /// Where an event database lives on the database server: its folder (Path) and name, and the
    /// password when it is encrypted.
    /// </summary>
    [Serializable]
    public class DbConnInfo
    {
        public Guid Id { get; set; }
        public string Path { get; set; }
        public string DbName { get; set; }
        public bool EncryptDb { get; set; }
        public string EncryptionPassword { get; set; }
    }

    /// <summary>
    /// The event database connections, kept in the settings object "ESM Settings.Database
    /// Connections" with one child per connection id (the password encrypted); its value
    /// "MainDLibDb" is the id of the main database, the one collectors write to.
    /// </summary>
    public static class DbConnsMgr
    {
        private static DObj Conns
        {
            get { return ConfigMgr.GetObject("ESM Settings.Database Connections"); }
        }

        /// <summary>
        /// The main database; until one is stored its Path and DbName are empty (DLibConnector
        /// then stores the server's default path and the name "esmstg"). Setting it writes it.
        /// </summary>
        public static DbConnInfo MainDLibDb
        {
            get
            {
                return GetDbConnById(Conns.Get("MainDLibDb", Guid.Empty))
                    ?? new DbConnInfo() { Id = Guid.NewGuid(), Path = "", DbName = "" };
            }
            set
            {
                DObj obj = Conns.GetObj(value.Id.ToString());
                obj.Set("Path", value.Path);
                obj.Set("DbName", value.DbName);
                obj.Set("EncryptDb", value.EncryptDb);
                obj.Set("EncryptionPassword", EncryptionModule.Encrypter.Encrypt(value.EncryptionPassword ?? ""));
                Conns.Set("MainDLibDb", value.Id);
                ConfigMgr.FlushSettings();
            }
        }

        /// <summary>
        /// The main database under the name the console's storage page uses.
        /// </summary>
        public static DbConnInfo MainFileStorage
        {
            get { return MainDLibDb; }
            set { MainDLibDb = value; }
        }

        /// <summary>
        /// The stored connection with this id, or null.
        /// </summary>
        public static DbConnInfo GetDbConnById(Guid id)
        {
            DObj obj;
            if (!Conns.Objs.TryGetValue(id.ToString(), out obj))
                return null;
            return new DbConnInfo()
            {
                Id = id,
                Path = obj.Get("Path", ""),
                DbName = obj.Get("DbName", ""),
                EncryptDb = obj.Get("EncryptDb", false),
                EncryptionPassword = EncryptionModule.Encrypter.Decrypt(obj.Get("EncryptionPassword", ""))
            };
        }
    }
}
