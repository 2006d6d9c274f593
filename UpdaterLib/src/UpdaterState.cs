/*
 * Records the updater's progress between runs as plain values that Operations writes to and reads
 * from XML. XmlSerializer works from the public properties; the Serializable attribute plays no
 * part in that.
 */
using System;

namespace UpdaterLib
{
    [Serializable]
    public class UpdaterState
    {
        private DateTime _lastUpdate;
        /// <summary>
        /// StartType holds TotalRestartTypes flags as an int, so combined values such as 20 are
        /// possible, and unknown numbers are not rejected.
        /// </summary>
        private int _startType;
        private bool _updater;
        private string _updatePath;
        private string _updateURL;
        private bool _updateInstalled;
        /// <summary>
        /// Retries is only a stored count; nothing in this class decrements or checks it.
        /// </summary>
        private int _retries;

        public DateTime LastUpdate
        {
            get { return _lastUpdate; }
            set { _lastUpdate = value; }
        }

        public int StartType
        {
            get
            {
                return _startType;
            }
            set
            {
                _startType = value;
            }
        }

        public bool Updater
        {
            get
            {
                return _updater;
            }
            set
            {
                _updater = value;
            }
        }

        public string UpdatePath
        {
            get { return _updatePath; }
            set { _updatePath = value; }
        }

        public string UpdateURL
        {
            get
            {
                return _updateURL;
            }
            set
            {
                _updateURL = value;
            }
        }

        public bool UpdateInstalled
        {
            get
            {
                return _updateInstalled;
            }
            set
            {
                _updateInstalled = value;
            }
        }

        public int Retries
        {
            get { return _retries; }
            set { _retries = value; }
        }
    }
  }
