/*
 * Describes one update as a plain record: its identity, where to fetch it, its size and hashes,
 * its dates and what it needs from the database server. Operations writes lists of these to XML
 * and reads them back, both as the missing-update list and as the installed-update history.
 * GetDependenciesOfInstalledUpdates folds the history's server requirements into a single set.
 */
using System;
using System.Collections.Generic;

namespace UpdaterLib
{
    /// <summary>
    /// The two requirement properties at the end may be null after reading a file that lacks them.
    /// GetDependenciesOfInstalledUpdates treats a null or empty build as no requirement and a null
    /// list as empty.
    /// </summary>
    public class ESMUpdatePackage
    {
        private string _productCode;
        private string _name;
        private string _patchID;
        private string _updateURL;
        private string _fileName;
        /// <summary>
        /// RestartType is kept as a plain int; this class neither ties it to TotalRestartTypes nor
        /// checks its range.
        /// </summary>
        private int _restartType;
        /// <summary>
        /// Dates absent from a file read back as DateTime.MinValue, the default for these fields.
        /// </summary>
        private DateTime _updateDate;
        private DateTime _installDate;
        private long _updateSize;
        private string _md5Hash;
        private string _SHA256Hash;
        private bool _cumulativePatch;
        private string _updateDescription;
       

        public string ProductCode
        {
            get { return _productCode; }
            set { _productCode = value; }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public string PatchID
        {
            get
            {
                return _patchID;
            }
            set
            {
                _patchID = value;
            }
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

        public string FileName
        {
            get
            {
                return _fileName;
            }
            set
            {
                _fileName = value;
            }
        }

        public int RestartType
        {
            get { return _restartType; }
            set { _restartType = value; }
        }

        public DateTime UpdateDate
        {
            get
            {
                return _updateDate;
            }
            set
            {
                _updateDate = value;
            }
        }

        public DateTime InstallDate
        {
            get
            {
                return _installDate;
            }
            set
            {
                _installDate = value;
            }
        }

        public long UpdateSize
        {
            get { return _updateSize; }
            set
            {
                _updateSize = value;
            }
        }

        public string Md5Hash
        {
            get { return _md5Hash; }
            set { _md5Hash = value; }
        }

        /// <summary>
        /// XmlSerializer names the element after the property, SHA256, not after the field, so
        /// renaming this property changes the file format.
        /// </summary>
        public string SHA256
        {
            get { return _SHA256Hash; }
            set { _SHA256Hash = value; }
        }

        public bool CumulativePatch
        {
            get
            {
                return _cumulativePatch;
            }
            set
            {
                _cumulativePatch = value;
            }
        }
        
        public string UpdateDescription
        {
            get { return _updateDescription; }
            set { _updateDescription = value; }
        }   

        /// <summary>
        /// The lowest database server build this update works with (empty: any).
        /// </summary>
        public string MinRequiredDLibBuild { get; set; }

        /// <summary>
        /// Database server updates (their patch ids) this update needs installed on the server.
        /// </summary>
        public List<string> DLibDependencies { get; set; }
    }
}
