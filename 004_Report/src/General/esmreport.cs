using System.Web;
using System.Security.Cryptography;


using General;
using DBProvider;
using Credentials;
using EventMgrs;
using CommonUtils;
using Common;
using Common.ConfigObject;


using DevExpress.XtraCharts;
using DevExpress.XtraCharts.Native;

using System.Net.Mail;

namespace General
{
    public class LicenseValidator
    {
        [System.Runtime.InteropServices.DllImport
            ("plmodlop.dll", EntryPoint = "ProcessDataEx")]
        private static extern int ProcessDataEx([System.Runtime.InteropServices.MarshalAs
            (System.Runtime.InteropServices.UnmanagedType.LPStr)] string p_strSerial, ref ExData exData);

        [System.Runtime.InteropServices.DllImport
            ("plmodlop.dll", EntryPoint = "ProcessDataExOld")]
        private static extern int ProcessDataExOld([System.Runtime.InteropServices.MarshalAs
            (System.Runtime.InteropServices.UnmanagedType.LPStr)] string p_strSerial, ref ExData exData);

        [System.Runtime.InteropServices.DllImport
           ("plmodlop.dll", EntryPoint = "Initialize")]
        public static extern int Initialize([System.Runtime.InteropServices.MarshalAs
            (System.Runtime.InteropServices.UnmanagedType.I4)] int dwevalperiod);

        [System.Runtime.InteropServices.DllImport
            ("plmodlop.dll", EntryPoint = "Uninitialize")]
        public static extern void Uninitialize(int p_handle);

        /// <summary>
        /// Layout of the block that the native ProcessDataEx fills by reference. Field order and
        /// types must stay as they are, because the marshaller maps them in sequence onto the
        /// native record.
        /// </summary>
        private struct ExData
        {
            public bool IsValid;
            public bool IsExpired;
            public bool IsEvaluation;
            public bool IsUnlimited;
            public bool IsForReseller;
            public int EvaluationDays;
            public int ComputersAllowed;
            public int ServersAllowed;
            public int WorkstationsAllowed;
            public int DaysPassed;
            public bool HasConnector;
            public bool HasNFR;
            public bool Is82Key;
        };

        private ExData exData;

        /// <summary>
        /// Calls the native Initialize with the evaluation period only when the key validated. For
        /// any other key it returns 0 without calling into the library.
        /// </summary>
        public int InitializeEx()
        {
            if (this.IsValid == true)
                return LicenseValidator.Initialize(this.EvaluationDays);
            else
                return 0;
        }
        /// <summary>
        /// Validation runs once, here. The properties only report the stored result and never call
        /// into the native library again.
        /// </summary>
        public LicenseValidator(string key)
        {
            ValidateLicense(key);
        }

        private void InitializeResult()
        {
            // Reset every field before each native call, so a failed or throwing call leaves a
            // result that reads as invalid, expired and evaluation, with -1 counts.
            this.exData = new ExData();

            this.exData.IsValid = false;
            this.exData.IsExpired = true;
            this.exData.IsEvaluation = true;
            this.exData.IsUnlimited = false;
            this.exData.IsForReseller = false;
            this.exData.EvaluationDays = -1;
            this.exData.ComputersAllowed = -1;
            this.exData.ServersAllowed = -1;
            this.exData.WorkstationsAllowed = -1;
            this.exData.DaysPassed = -1;
            this.exData.HasConnector = false;
            this.exData.HasNFR = false;
            this.exData.Is82Key = false;
        }
        private void ValidateLicense(string key)
        {
            InitializeResult();

            try
            {
                // The int return value of ProcessDataEx is discarded. Validity is read only from
                // the flags it writes into exData.
                ProcessDataEx(key, ref this.exData);
            }
            catch
            {
                return;
            }
        }

        public int EvaluationDays
        {
            get
            {
                return this.exData.EvaluationDays;
            }
        }
        public bool IsExpired
        {
            get
            {
                return this.exData.IsExpired;
            }
        }
        public bool IsValid
        {
            get
            {
                return this.exData.IsValid;
            }
        }
        public bool IsEvaluation
        {
            get
            {
                return this.exData.IsEvaluation;
            }
        }
        public bool IsUnlimited
        {
            get
            {
                return this.exData.IsUnlimited;
            }
        }
        public int ComputersAllowed
        {
            get
            {
                // This is the sum of the workstation and server limits, not
                // exData.ComputersAllowed, which is never read. While both are still at their -1
                // defaults this returns -2.
                return this.exData.WorkstationsAllowed + this.exData.ServersAllowed;
            }
        }
        public int WorkstationsAllowed
        {
            get
            {
                return this.exData.WorkstationsAllowed;
            }
        }
        public int ServersAllowed
        {
            get
            {
                return this.exData.ServersAllowed;
            }
        }
        public int DaysPassed
        {
            get
            {
                return this.exData.DaysPassed;
            }
        }
        public bool HasConnector
        {
            get
            {
                return this.exData.HasConnector;
            }
        }
        /// <summary>
        /// The W3C logs, Syslog, SQL audit, SNMP traps, report pack and PCI features always report
        /// true, whatever the key.
        /// </summary>
        public bool HasW3CLogs
        {
            get
            {
                return true;
            }
        }
        public bool HasSyslog
        {
            get
            {
                return true;
            }
        }
        public bool HasSQLAudit
        {
            get
            {
                return true;
            }
        }
        public bool HasSNMPTraps
        {
            get
            {
                return true;
            }
        }
        public bool HasReportPack
        {
            get
            {
                return true;
            }
        }
        public bool HasPCI
        {
            get
            {
                return true;
            }
        }
        public bool HasNFR
        {
            get
            {
                return this.exData.HasNFR;
            }
        }

        public bool IsForReseller
        {
            get
            {
                return this.exData.IsForReseller;
            }
        }
        public bool Is82Key
        {
            get
            {
                return this.exData.Is82Key;
            }
        }
    }
}

namespace Report
{
    /// <summary>
    /// Template fragments used to assemble one report group: header, body, chart wrappers, table
    /// header, rows and footer.
    /// </summary>
    internal class ReportElement
    {
        public string GroupHeader;
        public string GroupBodyTemplate = string.Empty;
        public string ChartTop;
        public string HeaderCells;
        public string TableRows;
        public string TableRowsForThumb;
        public string FooterRow;
        public string ChartBottom;
        /// <summary>
        /// With this overload TableRowsForThumb stays null, while GroupBodyTemplate still takes the
        /// value passed in.
        /// </summary>
        public ReportElement(string groupHeader, string bodyTemplate, string chartTop,
                string headerCells, string tableRows, string footerRow, string chartBottom)
        {
            GroupHeader = groupHeader;
            GroupBodyTemplate = bodyTemplate;
            ChartTop = chartTop;
            ChartBottom = chartBottom;
            HeaderCells = headerCells;
            FooterRow = footerRow;
            TableRows = tableRows;
        }
        public ReportElement(string groupHeader, string bodyTemplate, string chartTop, 
                string headerCells, string tableRows, string tableRowsForThumbs,
                string footerRow, string chartBottom)
        {
            GroupHeader = groupHeader;
            GroupBodyTemplate = bodyTemplate;
            ChartTop = chartTop;
            ChartBottom = chartBottom;
            HeaderCells = headerCells;
            FooterRow = footerRow;
            TableRows = tableRows;
            TableRowsForThumb = tableRowsForThumbs;
        }
    }

}
