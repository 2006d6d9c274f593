/*
 * Serializable metadata for one database: name, password, encryption flag and encrypted data, a
 * format version that defaults to "02.00", parameters, and the metadata of each table. The
 * database counts as changed if its own flag is set or any table reports a change, and clearing
 * resets the flag on the database and on every table.
 */
using System;
using System.Collections.Generic;
using DLibCommon.Config;

namespace DLibCommon.Meta
{
    [Serializable]
    public class DBMeta
    {
        /// <summary>
        /// XmlIgnore keeps the password out of XML serialization only; the field stays part of the
        /// [Serializable] object state.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }
        public string Name { 
            get { 
                return databaseName; 
            }
            set {
                databaseName = value;
            } 
        }

        public bool Encrypted
        {
            get { return encrypted; }
            set { encrypted = value; }
        }
        public List<DTableInfo> TablesInfo
        {
            get { return tablesInfo; }
            set { tablesInfo = value; }
        }
        public string Version
        {
            get { return vers; }
            set { vers = value; }
        }

        public Params Params
        {
            get { return prm; }
            set { prm = value; }
        }

        /// <summary>
        /// Builds a lowercase key from the full path, with trailing backslashes removed, followed
        /// by "_" and the name. For example, path "C:\Data\" and name "Sales" give "c:\data_sales".
        /// </summary>
        public static string GetDatabaseId(string path, string name)
        {
            return System.IO.Path.GetFullPath(path).TrimEnd(new char[] { '\\' }).ToLowerInvariant() + "_" + name.ToLowerInvariant();
        }

        /// <summary>
        /// The flag is sticky: once any table reports a change it stays true, and the tables are
        /// not polled again until ClearChangeFlag.
        /// </summary>
        public bool IsChanged()
        {
            if (!isChanged)
            {
                foreach (DTableInfo curr in tablesInfo)
                {
                    isChanged |= curr.IsChanged();
                }
            }

            return isChanged;
        }

        public void MarkAsChanged()
        {
            isChanged = true;
        }

        public void ClearChangeFlag()
        {
            isChanged = false;
            foreach (DTableInfo curr in tablesInfo)
            {
                curr.ClearChangeFlag();
            }
        }

        private string databaseName;
        private List<DTableInfo> tablesInfo = new List<DTableInfo>();
        private Params prm = new Params();
        private bool encrypted = false;
        private bool isChanged = false;
        private string vers = "02.00";
        private string password = string.Empty;
        public string EncryptedData { get; set; }
    }
}
