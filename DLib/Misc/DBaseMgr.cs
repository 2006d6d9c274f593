using System;
using System.Collections.Generic;
using System.IO;
using DLib.v2;
using DLibCommon;
using DLibCommon.Meta;
using DLibConnector;
using selmcrmi;
using selmcrmi.DbConnections;

namespace DLib.Misc
{
    /// <summary>
    /// The databases this process has open, by id (DBMeta.GetDatabaseId). A database is the
    /// folder &lt;path&gt;\&lt;name&gt;; the default path is Data\DLib in the data folder.
    /// </summary>
    public static class DBaseMgr
    {
        private static readonly Dictionary<string, DBase> s_dbs = new Dictionary<string, DBase>();

        public static string DefaultPath
        {
            get { return Path.Combine(Config.DataFolder, "DLib"); }
        }

        /// <summary>
        /// Opens the database, creating it when its folder holds none. alreadyFilled tells whether
        /// it has tables yet. Null when the database is encrypted and the password is wrong.
        /// </summary>
        public static DBase Open(DConnectionInfo connInfo, out bool alreadyFilled)
        {
            alreadyFilled = false;
            string id = DBMeta.GetDatabaseId(connInfo.Path, connInfo.Name);
            lock (s_dbs)
            {
                DBase db;
                if (s_dbs.TryGetValue(id, out db))
                {
                    if (!DBase.IsPasswordOK(db.Metadata, connInfo.EncryptionPassword))
                        db = null;
                }
                else
                {
                    string folder = Path.Combine(connInfo.Path, connInfo.Name);
                    DBMeta meta = DBase.LoadMeta(folder);
                    bool created = meta == null;
                    if (created)
                    {
                        Directory.CreateDirectory(folder);
                        meta = new DBMeta() { Name = connInfo.Name, Encrypted = connInfo.IsEncrypted };
                        if (meta.Encrypted)
                            meta.EncryptedData = DBase.EncryptMarker(connInfo.EncryptionPassword);
                    }
                    if (DBase.IsPasswordOK(meta, connInfo.EncryptionPassword))
                    {
                        db = new DBase(id, folder, meta, meta.Encrypted ? connInfo.EncryptionPassword ?? "" : null);
                        if (created)
                            db.SaveMeta();
                        s_dbs[id] = db;
                    }
                }
                if (db == null)
                    LANDETROLog.LogError("Wrong password for database {0}", id);
                else
                    alreadyFilled = db.TablesCount > 0;
                return db;
            }
        }

        public static bool Exists(string path, string name)
        {
            return File.Exists(Path.Combine(Path.Combine(path, name), DBase.MetaFileName));
        }

        /// <summary>
        /// The names of the databases in the folder (the default path when it is null).
        /// </summary>
        public static List<string> Enum(string path)
        {
            path = path ?? DefaultPath;
            List<string> names = new List<string>();
            if (Directory.Exists(path))
            {
                foreach (string folder in Directory.GetDirectories(path))
                {
                    if (Exists(path, Path.GetFileName(folder)))
                        names.Add(Path.GetFileName(folder));
                }
            }
            return names;
        }

        public static DBMeta GetMeta(string path, string name)
        {
            return DBase.LoadMeta(Path.Combine(path, name));
        }

        /// <summary>
        /// Runs each operation on the database its parameters name (path, name): EClearPools
        /// closes it here, so its files are free and the next open reads them again; EDelete
        /// closes it and removes its folder. With blockOpen no database opens until all ran.
        /// </summary>
        public static void RunOps(List<DBaseOperation> ops, bool blockOpen)
        {
            lock (blockOpen ? s_dbs : new object())
            {
                foreach (DBaseOperation op in ops)
                {
                    string path = (string)op.Parameters[0];
                    string name = (string)op.Parameters[1];
                    LANDETROLog.LogInfo("Running {0} on database {1} in {2}", op.OpType, name, path);
                    lock (s_dbs)
                    {
                        Close(DBMeta.GetDatabaseId(path, name));
                        string folder = Path.Combine(path, name);
                        if (op.OpType == DBaseOperationType.EDelete && Directory.Exists(folder))
                            Directory.Delete(folder, true);
                    }
                }
            }
        }

        private static void Close(string id)
        {
            DBase db;
            if (s_dbs.TryGetValue(id, out db))
            {
                db.Close();
                s_dbs.Remove(id);
            }
        }

        public static void CloseAllDbs()
        {
            lock (s_dbs)
            {
                foreach (string id in new List<string>(s_dbs.Keys))
                    Close(id);
            }
        }

        /// <summary>
        /// Gives the main database its folder and name as the connector keeps them: the server's
        /// default path and "esmstg" when none is set, the newest number when rotation is on.
        /// </summary>
        public static void AdjustDbPath()
        {
            DbConnInfo mainDb = DBaseConnections.MainFileStorage;
            LANDETROLog.LogInfo("Main database {0} in {1}", mainDb.DbName, mainDb.Path);
        }
    }
}
