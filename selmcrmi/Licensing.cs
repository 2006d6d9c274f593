using System;
using System.Collections.Generic;
using System.IO;

namespace selmcrmi
{
    /// <summary>
    /// The licence key and the flags the licence checks keep about it, stored in
    /// Data\toolcfg_licensing.xml. It validates nothing: General.LicenseValidator judges the key.
    /// </summary>
    public class Licensing
    {
        private DObj m_data;

        /// <summary>
        /// Reads what is stored now.
        /// </summary>
        public Licensing()
        {
            ConfigMgr.LoadObjects(FileName).TryGetValue("Licensing", out m_data);
            m_data = m_data ?? new DObj("Licensing");
        }

        public static string FileName
        {
            get { return Path.Combine(Config.DataFolder, "toolcfg_licensing.xml"); }
        }

        public string LicenseKey
        {
            get { return m_data.Get("LicenseKey", ""); }
            set { m_data.Set("LicenseKey", value); }
        }

        public bool SuspectKey
        {
            get { return m_data.Get("SuspectKey", false); }
            set { m_data.Set("SuspectKey", value); }
        }

        public bool HackedKey
        {
            get { return m_data.Get("HackedKey", false); }
            set { m_data.Set("HackedKey", value); }
        }

        /// <summary>
        /// When the key was last found valid; the grace period of a suspect key counts from it
        /// (never stored: no grace left).
        /// </summary>
        public DateTime LastValidDate
        {
            get { return m_data.Get("LastValidDate", DateTime.MinValue); }
            set { m_data.Set("LastValidDate", value); }
        }

        public void SaveUpdates()
        {
            ConfigMgr.SaveObjects(FileName, new DObj[] { m_data });
        }
    }
}
