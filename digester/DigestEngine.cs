using System;
using System.Text;
using monitorop;
using monitorop.MonitorData;
using selmcrmi;
using SelmInterface;

namespace digester
{
    /// <summary>
    /// The daily digest of the processor service: the first check of a day mails the events
    /// manager administrator what the monitor counted the day before (per computer and log: events
    /// scanned, critical and noise events), as a TextSendAlert through the service provider. A day
    /// without statistics sends nothing. The day of the last digest is kept in the settings object
    /// "Service State.Digest".
    /// </summary>
    public class DigestEngine
    {
        private IPluginInterface m_sp;

        public DigestEngine(IPluginInterface sp)
        {
            m_sp = sp;
        }

        public void CheckDigest()
        {
            try
            {
                DObj state = ConfigMgr.GetObject("Service State.Digest");
                DateTime today = DateTime.Now.Date;
                if (state.Get("LastDigestDate", DateTime.MinValue) >= today)
                    return;
                state.Set("LastDigestDate", today);
                ConfigMgr.FlushSettings();

                DateTime day = today.AddDays(-1);
                StringBuilder lines = new StringBuilder();
                foreach (MachineStats stats in new XMLStatisticsWriter(false).GetMachineStatsByDate(day))
                    lines.AppendFormat("{0}, {1}: {2} events, {3} critical, {4} noise<br>", stats.Machine, stats.LogName,
                        stats.ScannedMessages, stats.CriticalSecMessages, stats.NoiseMessages);
                if (lines.Length == 0)
                    return;

                ResStrings resStr = new ResStrings();
                resStr.SetModule("alerter");
                selmcrmi.UsersSettings.User admin = new selmcrmi.UsersSettings.UsersManager().GetUserByName(
                    NSESMSettings.NSAdvancedSettings.NSUsersAndGroups.O_UsersAndGroups.EventsManagerAdministrator);
                StringBuilder alertText = new StringBuilder();
                alertText.Append("<alert type=\"email\">\n");
                alertText.Append("<users>" + admin.Id.ToString() + "</users>\n");
                alertText.Append("<groups></groups>\n");
                alertText.Append("<message_subject><![CDATA[" + String.Format(resStr.GetString("IDS_DIGEST_EMAIL_SUBJECT"), day.ToLongDateString()) + "]]></message_subject>\n");
                alertText.Append("<body><![CDATA[" + String.Format(resStr.GetString("IDS_DIGEST_EMAIL_BODY"), day.ToLongDateString(), lines) + "]]></body>\n");
                alertText.Append("<send_html_email>true</send_html_email>\n");
                alertText.Append("</alert>");
                LANDETROLog.LogInfo("Sending the digest of {0}", day.ToShortDateString());
                m_sp.ProcessData("TextSendAlert", alertText.ToString(), false, "Digest", false);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot send the digest: {0}", ex.Message);
            }
        }
    }
}
