using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Remoting;
using System.Text;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Storage.Streams;
using MiscUtils.Object;

namespace DLib.v2
{
    /// <summary>
    /// An open database: a folder holding dbmeta.xml (DBMeta: its tables' layouts, creation date,
    /// whether it is encrypted) and the files of each table (DTableStorage). The password of an
    /// encrypted database is not stored; dbmeta.xml keeps a marker encrypted with it
    /// (EncryptedData), which tells a right password from a wrong one.
    /// </summary>
    public class DBase : MarshalByRefObject, IDBase
    {
        public const string MetaFileName = "dbmeta.xml";
        private const string PasswordMarker = "DLib";

        private readonly string m_folder;
        private readonly string m_password;
        private readonly DBMeta m_meta;
        private readonly Dictionary<string, DTableStorage> m_tables = new Dictionary<string, DTableStorage>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Opens the database in the folder with its stored meta; password is null when the
        /// database is not encrypted.
        /// </summary>
        internal DBase(string id, string folder, DBMeta meta, string password)
        {
            Id = id;
            m_folder = folder;
            m_meta = meta;
            m_password = password;
            foreach (DTableInfo info in meta.TablesInfo)
            {
                info.AdjustAfterLoad();
                m_tables[info.Name] = new DTableStorage(this, info, folder, password);
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        public string Id { get; private set; }

        public DBMeta Metadata { get { return m_meta; } }

        internal int TablesCount { get { lock (m_tables) return m_tables.Count; } }

        public long RowsCount
        {
            get
            {
                long count = 0;
                lock (m_tables)
                {
                    foreach (DTableStorage table in m_tables.Values)
                        count += table.RowCount;
                }
                return count;
            }
        }

        public long Size
        {
            get
            {
                long size = 0;
                foreach (string file in Directory.GetFiles(m_folder))
                    size += new FileInfo(file).Length;
                return size;
            }
        }

        public IDTable GetTable(string name)
        {
            DTableStorage table;
            lock (m_tables)
                m_tables.TryGetValue(name, out table);
            return table == null ? null : new DTable(table, this);
        }

        /// <summary>
        /// Adds the tables the database lacks: per table its name, its fixed columns (numbered
        /// already) and further columns, numbered after them.
        /// </summary>
        public void AssignToDBaseMeta(List<Tuple<string, List<DColInfo>, List<DColInfo>>> tablesInfo)
        {
            lock (m_tables)
            {
                foreach (Tuple<string, List<DColInfo>, List<DColInfo>> tableInfo in tablesInfo)
                {
                    if (m_tables.ContainsKey(tableInfo.Item1))
                        continue;
                    DTableInfo info = new DTableInfo() { Name = tableInfo.Item1, NumFixedCols = tableInfo.Item2.Count };
                    foreach (DColInfo col in tableInfo.Item2)
                        info.Columns.Add(col);
                    foreach (DColInfo col in tableInfo.Item3 ?? new List<DColInfo>())
                    {
                        col.Number = info.Columns.Count;
                        info.Columns.Add(col);
                    }
                    m_tables[info.Name] = new DTableStorage(this, info, m_folder, m_password);
                }
                SaveMeta();
            }
        }

        /// <summary>
        /// Writes dbmeta.xml with the tables' current layouts (beside, then moved into place).
        /// </summary>
        internal void SaveMeta()
        {
            lock (m_tables)
            {
                List<DTableInfo> infos = new List<DTableInfo>();
                foreach (DTableStorage table in m_tables.Values)
                    infos.Add(table.Info);
                m_meta.TablesInfo = infos;
                string file = Path.Combine(m_folder, MetaFileName);
                File.WriteAllText(file + ".tmp", ObjectUtils.ObjectToXMLStr(m_meta));
                if (File.Exists(file))
                    File.Delete(file);
                File.Move(file + ".tmp", file);
            }
        }

        /// <summary>
        /// The stored meta of the database in the folder, or null when there is none.
        /// </summary>
        internal static DBMeta LoadMeta(string folder)
        {
            string file = Path.Combine(folder, MetaFileName);
            return File.Exists(file) ? ObjectUtils.ObjectFromXMLStr<DBMeta>(File.ReadAllText(file)) : null;
        }

        /// <summary>
        /// The password marker, encrypted as the tables' values are.
        /// </summary>
        internal static string EncryptMarker(string password)
        {
            MemoryStream memory = new MemoryStream();
            byte[] marker = Encoding.UTF8.GetBytes(PasswordMarker);
            new EncryptedStream(memory, password ?? "").Write(marker, 0, marker.Length);
            return Convert.ToBase64String(memory.ToArray());
        }

        internal static bool IsPasswordOK(DBMeta meta, string password)
        {
            return !meta.Encrypted || meta.EncryptedData == EncryptMarker(password);
        }

        internal void Close()
        {
            lock (m_tables)
            {
                foreach (DTableStorage table in m_tables.Values)
                    table.Close();
                m_tables.Clear();
            }
            RemotingServices.Disconnect(this);
        }
    }
}
