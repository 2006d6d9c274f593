/*
 * Builds alert message templates for each log source from the alerting options, and fills `%name%`
 * placeholders in a template with values from an event row. The static constructor stores the
 * templates in a shared dictionary keyed "syslog", "text", "sql", "snmp", "oracle" and "windows".
 * The AlertsInfo getter reloads that dictionary when ConfigMgr.LastUIActivity is later than the
 * timestamp recorded at the last load. FormatString replaces each column's placeholder with a
 * display value, using FormatDescription for description ids and FormatTrapData for trap data. It
 * then deletes unresolved placeholders; errors are logged and the partly formatted text is
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelmInterface;
using DLibCommon.Row;
using DTable = DLibCommon.Interfaces.IDTable;
using selmcrmi;
using NSGeneralSettings;
using System.Text.RegularExpressions;
using selmcrmi.SyslogInfo;
using selmcrmi.DataStructure;
using EvtMgrs;
using selmcrmi.FilteringConfig;
using selmcrmi.SnmpInfo;

namespace Logic
{
    public static class StringHelper
    {
        /// <summary>
        /// One set of alert templates for a log source, one entry per delivery channel. Because
        /// this is a struct, reading it from the dictionary yields a copy, so changing a field on
        /// that copy does not alter the stored entry.
        /// </summary>
        public struct AlertingInfo
        {
            public bool SendHtmlEmail;
            public string EmailSubject;
            public string EmailMessage;
            public string SmsMessage;
            public string NetMessage;
            public string SnmpMessage;
        }

        /// <summary>
        /// Keyed by source name and shared by every caller of AlertsInfo. Each reload overwrites
        /// the existing keys instead of adding new entries.
        /// </summary>
        static Dictionary<string, AlertingInfo> m_alertsInfo = new Dictionary<string, AlertingInfo>();
        /// <summary>
        /// Holds the ConfigMgr.LastUIActivity value seen at the last load. It stays
        /// DateTime.MinValue until the static constructor runs LoadAlerts.
        /// </summary>
        static DateTime m_lastUIActivity = DateTime.MinValue;

        /// <summary>
        /// The runtime runs this once, before the first use of any StringHelper member, so the
        /// templates exist before AlertsInfo or FormatString is called.
        /// </summary>
        static StringHelper()
        {
            LoadAlerts();
        }

        #region Alerts
        static void LoadAlerts()
        {
            // Recorded before the options are read, so any UI activity later than this moment
            // makes RefreshAlerts load again.
            m_lastUIActivity = ConfigMgr.LastUIActivity;

            LANDETROLog.LogInfo("Initializing alert settings for syslog.");
            AlertingInfo alertInfo;
            
            //Syslog
            alertInfo = new AlertingInfo();
            alertInfo.SendHtmlEmail = NSAlertingOptions.NSEmail.NSSyslog.O_Syslog.HTMLFormat;
            alertInfo.EmailSubject = NSAlertingOptions.NSEmail.NSSyslog.O_Syslog.Subject;
            alertInfo.EmailMessage = NSAlertingOptions.NSEmail.NSSyslog.O_Syslog.Message;
            alertInfo.SmsMessage = NSAlertingOptions.NSSMS.NSSyslog.O_Syslog.Message;
            alertInfo.NetMessage = NSAlertingOptions.NSNetwork.NSSyslog.O_Syslog.Message;
            alertInfo.SnmpMessage = NSAlertingOptions.NSSnmpAlerts.NSSyslog.O_Syslog.Message;
            // Assigning through the indexer replaces the entry on a reload, where Dictionary.Add
            // would throw on the duplicate key.
            m_alertsInfo["syslog"] = alertInfo;

            LANDETROLog.LogInfo("Loading specific syslog data");
            // Force the syslog specific data to be loaded on a non-UI thread
            SyslogInfoManager syslogInfoManager = new SyslogInfoManager();
            syslogInfoManager.LoadFacilityData();
            syslogInfoManager.LoadSeverityData();

            //Text
            LANDETROLog.LogInfo("Initializing alert settings for text logs.");
            alertInfo = new AlertingInfo();
            alertInfo.SendHtmlEmail = NSAlertingOptions.NSEmail.NSW3C.O_W3C.HTMLFormat;
            alertInfo.EmailSubject = NSAlertingOptions.NSEmail.NSW3C.O_W3C.Subject;
            alertInfo.EmailMessage = NSAlertingOptions.NSEmail.NSW3C.O_W3C.Message;
            alertInfo.SmsMessage = NSAlertingOptions.NSSMS.NSW3C.O_W3C.Message;
            alertInfo.NetMessage = NSAlertingOptions.NSNetwork.NSW3C.O_W3C.Message;
            alertInfo.SnmpMessage = NSAlertingOptions.NSSnmpAlerts.NSW3C.O_W3C.Message;
            m_alertsInfo["text"] = alertInfo;

            //Sql
            LANDETROLog.LogInfo("Initializing alert settings for sql.");
            alertInfo = new AlertingInfo();
            alertInfo.SendHtmlEmail = NSAlertingOptions.NSEmail.NSSqlAudit.O_SqlAudit.HTMLFormat;
            alertInfo.EmailSubject = NSAlertingOptions.NSEmail.NSSqlAudit.O_SqlAudit.Subject;
            alertInfo.EmailMessage = NSAlertingOptions.NSEmail.NSSqlAudit.O_SqlAudit.Message;
            alertInfo.SmsMessage = NSAlertingOptions.NSSMS.NSSqlAudit.O_SqlAudit.Message;
            alertInfo.NetMessage = NSAlertingOptions.NSNetwork.NSSqlAudit.O_SqlAudit.Message;
            alertInfo.SnmpMessage = NSAlertingOptions.NSSnmpAlerts.NSSqlAudit.O_SqlAudit.Message;
            m_alertsInfo["sql"] = alertInfo;

            //Snmp
            LANDETROLog.LogInfo("Initializing alert settings for snmp.");
            alertInfo = new AlertingInfo();
            alertInfo.SendHtmlEmail = NSAlertingOptions.NSEmail.NSSnmpTraps.O_SnmpTraps.HTMLFormat;
            alertInfo.EmailSubject = NSAlertingOptions.NSEmail.NSSnmpTraps.O_SnmpTraps.Subject;
            alertInfo.EmailMessage = NSAlertingOptions.NSEmail.NSSnmpTraps.O_SnmpTraps.Message;
            alertInfo.SmsMessage = NSAlertingOptions.NSSMS.NSSnmpTraps.O_SnmpTraps.Message;
            alertInfo.NetMessage = NSAlertingOptions.NSNetwork.NSSnmpTraps.O_SnmpTraps.Message;
            alertInfo.SnmpMessage = NSAlertingOptions.NSSnmpAlerts.NSSnmpTraps.O_SnmpTraps.Message;
            m_alertsInfo["snmp"] = alertInfo;

            //Oracle
            LANDETROLog.LogInfo("Initializing alert settings for oracle.");
            alertInfo = new AlertingInfo();
            alertInfo.SendHtmlEmail = NSAlertingOptions.NSEmail.NSOracleAudit.O_OracleAudit.HTMLFormat;
            alertInfo.EmailSubject = NSAlertingOptions.NSEmail.NSOracleAudit.O_OracleAudit.Subject;
            alertInfo.EmailMessage = NSAlertingOptions.NSEmail.NSOracleAudit.O_OracleAudit.Message;
            alertInfo.SmsMessage = NSAlertingOptions.NSSMS.NSOracleAudit.O_OracleAudit.Message;
            alertInfo.NetMessage = NSAlertingOptions.NSNetwork.NSOracleAudit.O_OracleAudit.Message;
            alertInfo.SnmpMessage = NSAlertingOptions.NSSnmpAlerts.NSOracleAudit.O_OracleAudit.Message;
            m_alertsInfo["oracle"] = alertInfo;

            //Windows
            LANDETROLog.LogInfo("Initializing alert settings for windows.");
            alertInfo = new AlertingInfo();
            alertInfo.SendHtmlEmail = NSAlertingOptions.NSEmail.NSWindows.O_Windows.HTMLFormat;
            alertInfo.EmailSubject = NSAlertingOptions.NSEmail.NSWindows.O_Windows.Subject;
            alertInfo.EmailMessage = NSAlertingOptions.NSEmail.NSWindows.O_Windows.Message;
            alertInfo.SmsMessage = NSAlertingOptions.NSSMS.NSWindows.O_Windows.Message;
            alertInfo.NetMessage = NSAlertingOptions.NSNetwork.NSWindows.O_Windows.Message;
            alertInfo.SnmpMessage = NSAlertingOptions.NSSnmpAlerts.NSWindows.O_Windows.Message;
            m_alertsInfo["windows"] = alertInfo;

            LANDETROLog.LogInfo("Alerts initialized.");
        }

        /// <summary>
        /// Joins the items' ToString results with commas and no spaces, so a list of 1, 2, 3 gives
        /// "1,2,3" and an empty list gives "". A comma is added only once the builder already has
        /// text, so if the first item prints as "" the next item gets no leading comma. A null item
        /// throws.
        /// </summary>
        public static string ListToString<T>(List<T> list)
        {
            StringBuilder sb = new StringBuilder();
            foreach (T v in list)
            {
                if (sb.Length > 0)
                    sb.Append(",");

                sb.Append(v.ToString());
            }
            return sb.ToString();
        }

        static void RefreshAlerts()
        {
            // Reloads only when the UI activity time is strictly later than the recorded one; an
            // equal time counts as unchanged.
            if (ConfigMgr.LastUIActivity <= m_lastUIActivity)
                return;

            LoadAlerts();
        }

        /// <summary>
        /// Returns the live shared dictionary rather than a copy, after reloading it first if
        /// needed.
        /// </summary>
        public static Dictionary<string, AlertingInfo> AlertsInfo
        {
            get
            {
                RefreshAlerts();

                return m_alertsInfo;
            }
        }
        #endregion

        // For Logon/Logoff event the translation of the event id is not added to the description.
        // And some audit logs do not have descriptions, the use %2 as an alert field.
        // In this case we have to look for the data.
        static string FormatDescription(string description, string osVersion, DataRow evt)
        {
            // Produces the numbered markers "%1" to "%28". The loop runs downward so that longer
            // markers are replaced first; otherwise, replacing "%1" would also eat the start of
            // "%12" and leave a stray "2".
            string pattern = @"%{0}";

            for (int i = 27; i >= 0;i-- )
            {
                // Column index i is looked up as "field 00" to "field 27", and its value goes into
                // marker %(i+1). For example, "field 00" fills "%1" and "field 11" fills "%12".
                string colName = "field ";
                if( i < 10 )
                    colName += "0";
                colName += i.ToString();

                if (!evt.HasCol(colName))
                {
                    // If the row has no numbered field column, the extended tag name for this
                    // event id, OS version and index is used instead. The cast to int needs the
                    // row's "event id" value to be an integer.
                    colName = EvtMgrs.EvtManagers.GetExtTagsMgr().GetTagName((int)evt.GetValue("event id"), osVersion, i);
                    if( !string.IsNullOrEmpty(colName) )
                    {
                        colName = FieldMappings.SanitizeFieldName(colName);
                        // When a " str" column exists for the tag, it is used because it holds
                        // readable text instead of the raw value.
                        if (evt.HasCol(colName + " str"))  // prefer str value so it makes sense
                                colName += " str";
                    }
                    else
                        colName = "";
                }

                // Every marker occurrence is replaced: by the column's text if the column exists,
                // otherwise by an empty string. As a result, no numbered marker is left for the
                // regex cleanup in FormatString.
                if (evt.HasCol(colName))
                {
                    string str = evt.GetValue(colName).ToString();
                    description = description.Replace(
                        string.Format(pattern, (i+1).ToString()),
                            str);
                }
                else
                    description = description.Replace(
                        string.Format(pattern, (i+1).ToString()),
                            "");
            }
            return description;
        }
        /// <summary>
        /// For the field named exactly "trap data", the text is split on both '$' and ':'. Tokens
        /// are read in groups of three starting at index 1, and tokens i and i+1 of each group
        /// become one "name:value" line; tokens 3, 6 and so on are skipped. Any other field name is
        /// appended unchanged. Null or empty input yields "".
        /// </summary>
        static string FormatTrapData(string trapdata, string fieldName)
        {
            StringBuilder sb = new StringBuilder();

            try
            {
                if (!string.IsNullOrEmpty(trapdata))
                {
                    if (fieldName == "trap data")
                    {
                        // The leading line break makes the list start on its own line after any
                        // text before the placeholder.
                        sb.Append("\n");
                        string[] tokens = trapdata.Split(new char[] { '$', ':' });
                        for (int i = 1; i < tokens.Length; i += 3)
                        {
                            // If the last group of three is incomplete, reading tokens[i + 1]
                            // throws. The empty catch then keeps the lines already built and
                            // returns them.
                            sb.AppendFormat("{0}:{1}\n", tokens[i], tokens[i + 1]);
                        }
                    }
                    else
                    {
                        sb.Append(trapdata);
                    }
                }
            }
            catch
            {
            }

            return sb.ToString();
        }

        /// <summary>
        /// One match covers a single leftover placeholder: no '%' or line break inside, and no
        /// whitespace right after the opening or right before the closing '%'.
        /// </summary>
        static Regex cleanupRegex = new Regex(@"%[^%\s](?:[^%\r\n]*?[^%\s])?%");

        /// <summary>
        /// The placeholder is "%" + the lowercased column name + "%", and the search is ordinal and
        /// case-sensitive. A column "Event ID" is therefore matched only by "%event id%" in the
        /// template. A column is formatted only when its placeholder occurs in the text.
        /// </summary>
        public static string FormatString(string str, DataRow evt)
        {
            string txt = str;

            try
            {
                // Get all fields from the table and check for it on the format string
                foreach (string colName in evt.ColNameToValuesMap.Keys)
                {
                    // Keys that HasCol does not confirm are logged and skipped, not formatted.
                    if (!evt.HasCol(colName))
                    {
                        LANDETROLog.LogWarning("Column {0} not found on format string", colName);
                        continue;
                    }

                    DataValue v = evt.GetValue(colName);
                    string fieldName = "%" + colName.ToLowerInvariant() + "%";
                    string fieldValue = "";

                    if (txt.Contains(fieldName))
                    {
                        if (v.IsInteger)
                        {
                            // Integer values are shown through their configured display value for
                            // this column when one exists. Otherwise the plain number is used.
                            if (FilteringConfig.HasDisplayValue(colName, v.ToString()))
                                fieldValue = FilteringConfig.GetDisplayValue(colName, v.ToString());
                            else
                                fieldValue = v.ToString();
                        }
                        else if (v.IsDateTime)
                        {
                            // Dates use the long format by default; the "date" column gets the
                            // short date format and the "time" column the short time format.
                            fieldValue = ((DateTime)evt.GetValue(colName)).ToString(FormatUtils.DateFormatLong);
                            if ("date" == colName)
                                fieldValue = ((DateTime)evt.GetValue(colName)).ToString(FormatUtils.DateFormatShort);
                            if ("time" == colName)
                                fieldValue = ((DateTime)evt.GetValue(colName)).ToString(FormatUtils.TimeFormatShort);
                        }
                        else
                            fieldValue = v.ToString();

                        // Some special fields handling...
                        if ("description id" == colName)
                        {
                            if (evt.HasCol("description id"))
                            {
                                // The description template is looked up by id, and its numbered
                                // markers are then filled from this same row.
                                LogicProcessor.DescriptionInfo info = LogicProcessor.GetDescriptionInfo((int)evt.GetValue("description id"));
                                fieldValue = FormatDescription(info.Description, info.OSVersion, evt);
                            }
                            else
                            {
                                fieldValue = "";
                            }
                        }
                        else if ("type specific" == colName)
                        {
                            string oid = (string)evt.GetValue("trap oid");
                            int typeSpecific = (int)evt.GetValue("type specific");

                            // When the trap type is known, the value is shown as "Name(number) -
                            // Description"; otherwise it stays the plain number.
                            SnmpTrapType type = SnmpInfoMgr.CachedTypes.GetTrapType(oid, typeSpecific);
                            if (type != null)
                            {
                                fieldValue = string.Format("{0}({1}) - {2}", type.Name, fieldValue, type.Description);
                            }
                        }
                        else if ("trap oid" == colName)
                        {
                            string oid = (string)evt.GetValue("trap oid");
                            // When the OID is known, the value is shown as "Name(oid)"; otherwise
                            // it stays the raw OID.
                            SnmpOid oids = SnmpInfoMgr.CachedOids.LookupOid(oid);
                            if (oids != null)
                            {
                                fieldValue = string.Format("{0}({1})", oids.Name, oid);
                            }
                        }
                        else if (colName.StartsWith("trap data"))
                        {
                            // List of values obtained from a trap
                            fieldValue = FormatTrapData((string)evt.GetValue(colName), colName);
                        }

                        // Replace changes every occurrence of the placeholder. The result becomes
                        // part of txt, which the following columns then search.
                        txt = txt.Replace(fieldName, fieldValue);
                    }
                }

                // Runs only after all columns are processed, so it removes only placeholders with
                // no matching column in this row. For example, "%user% logged on" with no user
                // column becomes " logged on". Literal percentages such as "50% to 60%" survive,
                // because the pattern needs a non-space character right after the opening '%'.
                try
                {
                    // Remove the fields that were not resolved
                    txt = cleanupRegex.Replace(txt, "");
                }
                catch( Exception e )
                {
                    LANDETROLog.LogExceptionEx("Exception on cleanup string:", e);
                }
            }
            catch( Exception e )
            {
                // Any failure inside the column loop ends formatting here. The text is returned
                // with the substitutions made so far and without the cleanup pass.
                LANDETROLog.LogException(e);
            }

            return txt;
        }

    }
}
