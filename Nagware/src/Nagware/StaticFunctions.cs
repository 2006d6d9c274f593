/*
 * Turns the stored license key into a set of license-state flags and uses them for upgrade and
 * call-home actions. GetLicenseData runs General.LicenseValidator on the key from
 * selmcrmi.Licensing and sets at most one state flag on a new LicenseData. GetOperationType
 * collapses those flags into a code from 0 to 7. The parameterless MakeRequest derives an
 * evaluation type and day count from the flags before calling the native AdvancedAutoCheck.
 * CreateURL builds a buy-now or extend-evaluation link from settings, branding and culture, while
 * LicenseData also totals event statistics and counts configured hosts on demand.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Collections.Generic;
using selmcrmi;
using ComputersSettings = selmcrmi.ComputersSettings;
using SQLServerAudit = selmcrmi.SQLServerAudit;
using NSESMSettings.NSAdvancedSettings;
using NSESMSettings.NSAdvancedSettings.NSAdvancedRequests;
using monitorop;
using MonitorData = monitorop.MonitorData;
using System.Globalization;

namespace Nagware
{
    /// <summary>
    /// Holds the license-state flags chosen by GetLicenseData and the host count, plus event totals
    /// computed when first read; the setters do no checking, so a caller may set several flags at
    /// once.
    /// </summary>
    public class LicenseData
{
        private int daysPassed = -1;
        private int evaluationDays = -1;        
        private bool isShortEval = false;      
        private bool isShortEvalExp = false;
        private bool isEval			= false;
		private bool isEvalExp		= false;
		private bool isResell		= false;
		private bool isResellExp	= false;
		private bool isFullEval     = false;
        private bool isFullEvalExp	= false;
		private bool isLicensed		= false;
		private bool isHacked		= false;
        
        private SqlConnection sqlConn				= null;
		/// <summary>
		/// Stays null until the first statistics property is read; InitStats uses it as the loaded
		/// marker.
		/// </summary>
		private List<MonitorData.MachineStats> m_machineStats = null;
        private int m_noiseEvents = 0;
        private int m_criticalEvents = 0;
        private int m_totalEvents = 0;

		private bool isInvalid		= false;
		private int noIPs			= 0;

        /// <summary>
        /// Return the number of computers and SQL servers configured.
        /// </summary>
		public int TotalComputersScanned
        {
            // Each read rebuilds the count from settings: configured computers plus every server
            // in every SQL audit group. For example, 5 computers and groups of 2 and 3 servers
            // give 10. Any exception is logged and turns the result into 0.
            get
            {
				try
				{
					ComputersSettings.ComputersManager cmpMgr = new selmcrmi.ComputersSettings.ComputersManager();
					int numComputers = cmpMgr.GetAllComputers().Count;

					int totalSQLHosts = 0;
					SQLServerAudit.SQLServerAuditSettings sqlSettings = SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();
					for( int i=0; i < sqlSettings.Groups.Count; i++ )
					{
						totalSQLHosts += sqlSettings.Groups[i].Servers.Count;					
					}

					return totalSQLHosts + numComputers;
				}
				catch ( Exception ex )
				{
					LANDETROLog.LogWarning("TotalComputerScanned : " + ex.Message);
					return 0;
				}
            }
        }

        /// <summary>
        /// Read the statistics file from the log directory
        /// </summary>
        private void InitStats()
        {
            // The null check makes loading and summing happen once; since the totals accumulate
            // with +=, rerunning the loop without it would add each machine's counts again.
            if( m_machineStats == null )
            {
                XMLStatisticsWriter xmlRdr = new XMLStatisticsWriter( false );
                m_machineStats = xmlRdr.DeseralizeLogStats();
                // Two machines with 100 and 50 scanned messages leave m_totalEvents at 150; noise
                // and critical totals add up the same way.
                for( int i = 0; i < m_machineStats.Count; i++ )
                {
                    m_totalEvents += m_machineStats[i].ScannedMessages;
                    m_noiseEvents += m_machineStats[i].NoiseMessages;
                    m_criticalEvents += m_machineStats[i].CriticalSecMessages;
                }
            }
           
            
        }

        /// <summary>
        /// Reading any of these three totals triggers the one-time load in InitStats, so the first
        /// read pays for loading the log statistics.
        /// </summary>
        public int TotalEvents
        {
            get
            {
                InitStats();
                return m_totalEvents;
            }
        }

        public int TotalCriticalEvents
        {
            get
            {
                InitStats();
                return m_criticalEvents;
            }
        }

        public int TotalNoiseEvents
        {
            get
            {
                InitStats();
                return m_noiseEvents;
            }
        }

		/// <summary>
		/// Receives the validator's ComputersAllowed, the workstation plus server sum.
		/// </summary>
		public int NoIPs
        {
			set
			{
				noIPs = value;
			}
			get
			{
				return noIPs;
			}
        }

		/// <summary>
		/// Stays -1 unless GetLicenseData takes one of the evaluation or reseller branches, which
		/// copy it and DaysPassed from the validator.
		/// </summary>
		public int EvaluationDays
        {
            set
            {
                evaluationDays = value;
            }
            get
            {
                return evaluationDays;
            }
        }

		public bool IsInvalid
        {
            set
            {
                isInvalid = value;
            }
            get
            {
                return isInvalid;
            }
        }

		public int DaysPassed
        {
            set
            {
                daysPassed = value;
            }
            get
            {
                return daysPassed;
            }
        }

        public bool IsShortEvalExp
        {
            set
            {
                isShortEvalExp = value;
            }
            get
            {
                return isShortEvalExp;
            }
        }

        public bool IsShortEval
        {
            set
            {
                isShortEval = value;
            }
            get
            {
                return isShortEval;
            }
        }



		public bool IsEval
        {
            set
            {
                isEval = value;
            }
            get
            {
                return isEval;
            }
        }

		public bool IsEvalExp
        {
            set
            {
                isEvalExp = value;
            }
            get
            {
                return isEvalExp;
            }
        }

		public bool IsResell
        {
            set
            {
                isResell = value;
            }
            get
            {
                return isResell;
            }
        }

		public bool IsResellExp
        {
            set
            {
                isResellExp = value;
            }
            get
            {
                return isResellExp;
            }
        }

        public bool IsFullEval
        {
            set
            {
                isFullEval = value;
            }
            get
            {
                return isFullEval;
            }
        }

        public bool IsFullEvalExp
        {
            set
            {
                isFullEvalExp = value;
            }
            get
            {
                return isFullEvalExp;
            }
        }

		public bool IsLicensed
        {
            set
            {
                isLicensed = value;
            }
            get
            {
                return isLicensed;
            }
        }

		public bool IsHacked
        {
            set
            {
                isHacked = value;
            }
            get
            {
                return isHacked;
            }
        }
        
    }

	public class StaticFunctions
	{

	#region AdvancedAutoCheck
		/// <summary>
		/// CharSet.Unicode marshals every string argument as a UTF-16 wide string, and the entry
		/// point uses stdcall; MakeRequest treats a negative return as failure.
		/// </summary>
		[DllImport("autocheck2.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
		public static extern int AdvancedAutoCheck( string URL, string prodcode, string key, int eval, string langid, int checktype, string value, string installid, int evaldays, int timeout);
	#endregion

		

        public static LicenseData GetLicenseData()
        {
            Nagware.LicenseData licData = new LicenseData();
            selmcrmi.Licensing licencing = new selmcrmi.Licensing();
            General.LicenseValidator licValidator = new General.LicenseValidator(licencing.LicenseKey);
            licData.NoIPs = licValidator.ComputersAllowed;

            // Branch order decides the single flag set. A hacked key is caught before it can count
            // as licensed, and the literal key "evaluation", compared case-insensitively, is
            // marked invalid before any evaluation branch can see it. For example, a valid,
            // unexpired evaluation key that is not for resellers and is not that literal sets
            // IsEval and copies the day counts.
            if (licValidator.IsValid && !licValidator.IsExpired && licencing.HackedKey)
                licData.IsHacked = true;
            else if (licValidator.IsValid && !licValidator.IsExpired && !licValidator.IsEvaluation)
                licData.IsLicensed = true;
            else if (licValidator.IsValid && string.Compare(licencing.LicenseKey, "evaluation", true) == 0)
            {
                licData.IsInvalid = true;
            }
            else if (licValidator.IsValid && licValidator.IsEvaluation && !licValidator.IsExpired && !licValidator.IsForReseller)
            {
                licData.IsEval = true;
                licData.DaysPassed = licValidator.DaysPassed;
                licData.EvaluationDays = licValidator.EvaluationDays;
            }
            else if (licValidator.IsValid && licValidator.IsEvaluation && licValidator.IsExpired && !licValidator.IsForReseller)
            {
                licData.IsEvalExp = true;
                licData.DaysPassed = licValidator.DaysPassed;
                licData.EvaluationDays = licValidator.EvaluationDays;
            }
            else if (licValidator.IsValid && licValidator.IsEvaluation && !licValidator.IsExpired && licValidator.IsForReseller)
            {
                licData.IsResell = true;
                licData.DaysPassed = licValidator.DaysPassed;
                licData.EvaluationDays = licValidator.EvaluationDays;
            }
            else if (licValidator.IsValid && licValidator.IsEvaluation && licValidator.IsExpired && licValidator.IsForReseller)
            {
                licData.IsResellExp = true;
                licData.DaysPassed = licValidator.DaysPassed;
                licData.EvaluationDays = licValidator.EvaluationDays;
            }
            else if (!licValidator.IsValid)
                licData.IsInvalid = true;

            return licData;
        }

        public static int GetOperationType(LicenseData licData)
        {
            int operationType = 0;
            // The first true flag in this order wins, so a short evaluation maps to 1 even if
            // other flags are set; IsLicensed and IsHacked have no code and yield 0.
            if (licData.IsShortEval)
                operationType = 1;
            else if (licData.IsEval || licData.IsFullEval)
                operationType = 2;
            else if (licData.IsShortEvalExp)
                operationType = 3;
            else if (licData.IsEvalExp || licData.IsFullEvalExp)
                operationType = 4;
            else if (licData.IsResell)
                operationType = 5;
            else if (licData.IsResellExp)
                operationType = 6;
            else if (licData.IsInvalid)
                operationType = 7;

            return operationType;
        }

        public static string CreateURL(bool IsExtend)
        {
            string tempURL = NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_BuyNow;
            string InstallationGuid = Config.InstallationGuid;
            string LANDETROPrdAcro = NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.ProductAcronym;		
			// Keeps the first two letters of the current culture's IETF tag in upper case, so
			// "en-US" becomes "EN".
			string lang = System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag.Substring(0,2).ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			string version = "";
			selmcrmi.Branding br = new selmcrmi.Branding();
			version = br.GetProperty("ProductMajorVer");
			// A null ProductMajorVer is sent as "NA" so the link still gets a version field.
			if(version == null)
				version = "NA";

            string emailLink = "";
            if (IsExtend == true)
            {
				// Arguments fill format placeholders by position; the buy-now link adds the
				// license key as a seventh argument, so both resource strings must match these
				// orders.
				emailLink = string.Format(Properties.Resources.ExtendEvalLink, tempURL, "exteval", InstallationGuid, LANDETROPrdAcro, lang, version);
            }
            else
            {
				selmcrmi.Licensing licencing = new selmcrmi.Licensing();
				emailLink = string.Format(Properties.Resources.BuyNowLink, tempURL, "shop", InstallationGuid, LANDETROPrdAcro, lang, version, licencing.LicenseKey);
            }
            return emailLink;
        }

        public static bool MakeRequest(int checktype)
        {
            Nagware.LicenseData licData = Nagware.StaticFunctions.GetLicenseData();
            int evalType = 0;
            int dayPassed = -1;
            // Active evaluations and reseller keys send type 1 and expired ones type 2; any other
            // state sends type 0 with day count -1.
            if (licData.IsEval || licData.IsShortEval || licData.IsResell)
            {
                evalType = 1;
                dayPassed = licData.DaysPassed;
            }
            else if (licData.IsEvalExp || licData.IsResellExp || licData.IsShortEvalExp)
            {
                evalType = 2;
                dayPassed = licData.DaysPassed;
            }
            // With an empty old license, a checktype of 4 sends an empty string in place of the
            // build number.
            return MakeRequest(checktype, evalType, dayPassed, "");
        }

        public static bool MakeRequest(int checkType, int evalType, int dayPassed, string oldLicense)
        {
            bool IsActiveRequest = NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Enabled;
            // When call-home requests are disabled, nothing is sent and false is returned, the
            // same result as a failed check.
            if (IsActiveRequest)
            {
				selmcrmi.Branding br = new selmcrmi.Branding();
				string strSignature = br.GetProperty("ProductSignature");

				selmcrmi.Licensing licencing = new selmcrmi.Licensing();
				string key = licencing.LicenseKey;

				selmcrmi.GlobalConfig cfgM = new GlobalConfig();
                string languageId = cfgM.LanguageId;
                string version = cfgM.BuildNumber;
                string installID = Config.InstallationGuid;
                int res = 0;
                // For check type 4, the value argument carries the old license instead of the
                // build number.
                if (checkType == 4)
                    version = oldLicense;
                
                string URL = NSESMSettings.NSAdvancedSettings.NSAdvancedRequests.O_AdvancedRequests.Link_CallHome;
                // The final argument 10 is passed as the timeout. A negative result is logged with
                // its code and reported as false, while zero or any positive value counts as
                // success.
                res = AdvancedAutoCheck(URL, strSignature, key, evalType, languageId, checkType, version, installID, dayPassed, 10);
                if (res < 0)
                {
                    LANDETROLog.LogWarning("AdvancedAutoCheck failed . Error code: " + res);                    
                    return false;
                }
                else
                    return true;
            }
            else
                return false;
        }
	}
}
