/*
 * Maps the alerting part of the general settings onto static classes. Their properties read a
 * named value from a ConfigMgr object, or a default when none is stored, and write it back through
 * Set. Each alert channel (Email, Network, SMS, Snmp Alerts) gets one object per kind of event
 * source (Windows, W3C, Syslog, Sql Audit, Oracle Audit, Snmp Traps). The email objects carry a
 * subject, a message and an HTML flag that default to the email templates, and the others carry
 * only a message that defaults to the short template. Mail servers are children of one object and
 * are reached through C_Server instances built from a key.
 */
using selmcrmi;

// The "General Settings" tree, stored like the "ESM Settings" one (see NSESMSettings.cs).

namespace NSGeneralSettings.NSAlertingOptions
{
    /// <summary>
    /// Holds the two switches at the top of the alerting subtree; every path in the classes below
    /// starts with this object's path, "General Settings.Alerting Options".
    /// </summary>
    public static class O_AlertingOptions
    {
        /// <summary>
        /// The getter calls ConfigMgr.GetObject on each use and keeps no reference, so every
        /// property read or write here, and in the static classes below, goes through the path
        /// lookup again.
        /// </summary>
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options"); } }
        public static bool SendUnicodeEmail { get { return _DObj.Get("SendUnicodeEmail", false); } set { _DObj.Set("SendUnicodeEmail", value); } }
        /// <summary>Error messages of the database and maintenance modules are mailed to the administrators.</summary>
        public static bool SendAlertOnError { get { return _DObj.Get("SendAlertOnError", true); } set { _DObj.Set("SendAlertOnError", value); } }
    }

    /// <summary>
    /// Default alert texts. %column% marks are filled from the event (column names in lower case);
    /// marks the event has no column for are removed.
    /// </summary>
    internal static class AlertTemplates
    {
        /// <summary>
        /// Default subject for every email object below. A class takes it only while it has no
        /// stored Subject, so editing this constant changes the subject wherever none was saved.
        /// With rule "Disk" on machine "SRV1" the subject ends "Disk on SRV1".
        /// </summary>
        public const string EmailSubject = "LANDETRO EventsManager alert: %rule name% on %monitored machine%";
        /// <summary>
        /// Default email body, one field per line joined by \n. When an event lacks a column only
        /// the mark is removed, so its label text stays in place; for example, "Event ID: " with
        /// nothing after it.
        /// </summary>
        public const string EmailMessage = "Rule: %rule name%\nMachine: %monitored machine%\nLog: %log format% / %log name%\nDate: %date% %time%\nEvent ID: %event id%\nSource: %source%\nDescription: %description id%\nMessage: %message%";
        /// <summary>
        /// One-line default for the Network, SMS and Snmp Alerts objects, which have no subject. It
        /// leaves out source, event id and description, so rule "Disk" on "SRV1" in log "System"
        /// gives "Disk on SRV1: System" followed by the date and time.
        /// </summary>
        public const string ShortMessage = "%rule name% on %monitored machine%: %log name% %date% %time%";
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail
{
    public static class O_Email
    {
        /// <summary>
        /// Parent of the Servers object and of the per-source email objects, whose paths all extend
        /// this one.
        /// </summary>
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email"); } }
        /// <summary>Mail goes through the alerter's own SMTP sender instead of System.Net.Mail.</summary>
        public static bool UseInternalServer { get { return _DObj.Get("UseInternalServer", false); } set { _DObj.Set("UseInternalServer", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers
{
    /// <summary>
    /// The mail servers, tried in order; one child per server, keyed by its sanitized name.
    /// </summary>
    public static class O_Servers
    {
        /// <summary>
        /// Only the container is exposed here, and no property lists the servers. Code that walks
        /// them goes to this DObj directly, and C_Server reads one child by its key.
        /// </summary>
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email.Servers"); } }
    }

    /// <summary>
    /// One mail server; made with a key that is not stored yet, it adds the server.
    /// </summary>
    public class C_Server
    {
        /// <summary>
        /// Public, and assigned only in the constructor, so an instance stays bound to the child it
        /// was made for. Unlike the static O_* classes, it does not look the object up again on
        /// each read.
        /// </summary>
        public DObj _DObj;

        /// <summary>
        /// The key goes to GetObj unchanged, so turning a server name into a sanitized key has to
        /// happen before this call.
        /// </summary>
        public C_Server(string id)
        {
            _DObj = O_Servers._DObj.GetObj(id);
        }

        public string Name { get { return _DObj.Get("Name", ""); } set { _DObj.Set("Name", value); } }
        /// <summary>
        /// Defaults to 25, the standard SMTP port, when the entry stores none.
        /// </summary>
        public int Port { get { return _DObj.Get("Port", 25); } set { _DObj.Set("Port", value); } }
        public bool LogonRequired { get { return _DObj.Get("LogonRequired", false); } set { _DObj.Set("LogonRequired", value); } }
        /// <summary>
        /// Username and Password are read and stored whatever LogonRequired holds; nothing in this
        /// class ties them together.
        /// </summary>
        public string Username { get { return _DObj.Get("Username", ""); } set { _DObj.Set("Username", value); } }
        /// <summary>Stored as EncryptionModule.Encrypter.Encrypt gives it; readers decrypt it.</summary>
        public string Password { get { return _DObj.Get("Password", ""); } set { _DObj.Set("Password", value); } }
        public string SenderEmail { get { return _DObj.Get("SenderEmail", ""); } set { _DObj.Set("SenderEmail", value); } }
        /// <summary>
        /// Unlike the other string properties, which default to empty, the display name falls back
        /// to a fixed text.
        /// </summary>
        public string SenderDisplayName { get { return _DObj.Get("SenderDisplayName", "LANDETRO EventsManager"); } set { _DObj.Set("SenderDisplayName", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSWindows
{
    /// <summary>
    /// Each class in the email source namespaces has these same three properties and differs only
    /// in the path segment after "Email.". The class names repeat across namespaces, so code that
    /// uses several of them must qualify them.
    /// </summary>
    public static class O_Windows
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email.Windows"); } }
        public static string Subject { get { return _DObj.Get("Subject", AlertTemplates.EmailSubject); } set { _DObj.Set("Subject", value); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.EmailMessage); } set { _DObj.Set("Message", value); } }
        /// <summary>
        /// False by default, so the templates, which break lines with \n, are not treated as HTML
        /// unless a source's flag is set.
        /// </summary>
        public static bool HTMLFormat { get { return _DObj.Get("HTMLFormat", false); } set { _DObj.Set("HTMLFormat", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSW3C
{
    public static class O_W3C
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email.W3C"); } }
        public static string Subject { get { return _DObj.Get("Subject", AlertTemplates.EmailSubject); } set { _DObj.Set("Subject", value); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.EmailMessage); } set { _DObj.Set("Message", value); } }
        public static bool HTMLFormat { get { return _DObj.Get("HTMLFormat", false); } set { _DObj.Set("HTMLFormat", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSSyslog
{
    public static class O_Syslog
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email.Syslog"); } }
        public static string Subject { get { return _DObj.Get("Subject", AlertTemplates.EmailSubject); } set { _DObj.Set("Subject", value); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.EmailMessage); } set { _DObj.Set("Message", value); } }
        public static bool HTMLFormat { get { return _DObj.Get("HTMLFormat", false); } set { _DObj.Set("HTMLFormat", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSSqlAudit
{
    public static class O_SqlAudit
    {
        /// <summary>
        /// The path segment is "Sql Audit" with a space, while the namespace has none. The stored
        /// data follows the string, so renaming the class or namespace moves nothing, but changing
        /// the string stops the old values from being read.
        /// </summary>
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email.Sql Audit"); } }
        public static string Subject { get { return _DObj.Get("Subject", AlertTemplates.EmailSubject); } set { _DObj.Set("Subject", value); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.EmailMessage); } set { _DObj.Set("Message", value); } }
        public static bool HTMLFormat { get { return _DObj.Get("HTMLFormat", false); } set { _DObj.Set("HTMLFormat", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSOracleAudit
{
    public static class O_OracleAudit
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email.Oracle Audit"); } }
        public static string Subject { get { return _DObj.Get("Subject", AlertTemplates.EmailSubject); } set { _DObj.Set("Subject", value); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.EmailMessage); } set { _DObj.Set("Message", value); } }
        public static bool HTMLFormat { get { return _DObj.Get("HTMLFormat", false); } set { _DObj.Set("HTMLFormat", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSEmail.NSSnmpTraps
{
    public static class O_SnmpTraps
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Email.Snmp Traps"); } }
        public static string Subject { get { return _DObj.Get("Subject", AlertTemplates.EmailSubject); } set { _DObj.Set("Subject", value); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.EmailMessage); } set { _DObj.Set("Message", value); } }
        public static bool HTMLFormat { get { return _DObj.Get("HTMLFormat", false); } set { _DObj.Set("HTMLFormat", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSNetwork.NSWindows
{
    /// <summary>
    /// The Network objects have a Message only; with no subject, their default is the short
    /// template rather than the email body.
    /// </summary>
    public static class O_Windows
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Network.Windows"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSNetwork.NSW3C
{
    public static class O_W3C
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Network.W3C"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSyslog
{
    public static class O_Syslog
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Network.Syslog"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSqlAudit
{
    public static class O_SqlAudit
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Network.Sql Audit"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSNetwork.NSOracleAudit
{
    public static class O_OracleAudit
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Network.Oracle Audit"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSnmpTraps
{
    public static class O_SnmpTraps
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Network.Snmp Traps"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSMS.NSWindows
{
    /// <summary>
    /// The SMS objects mirror the Network ones: the same six source kinds, a single Message and the
    /// same short default, under "SMS." instead of "Network.".
    /// </summary>
    public static class O_Windows
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.SMS.Windows"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSMS.NSW3C
{
    public static class O_W3C
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.SMS.W3C"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSMS.NSSyslog
{
    public static class O_Syslog
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.SMS.Syslog"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSMS.NSSqlAudit
{
    public static class O_SqlAudit
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.SMS.Sql Audit"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSMS.NSOracleAudit
{
    public static class O_OracleAudit
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.SMS.Oracle Audit"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSMS.NSSnmpTraps
{
    public static class O_SnmpTraps
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.SMS.Snmp Traps"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSWindows
{
    /// <summary>
    /// Here the channel segment is "Snmp Alerts" and the last segment names the source kind, so the
    /// trap source at the end of this tree has the path "Snmp Alerts.Snmp Traps".
    /// </summary>
    public static class O_Windows
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Snmp Alerts.Windows"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSW3C
{
    public static class O_W3C
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Snmp Alerts.W3C"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSyslog
{
    public static class O_Syslog
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Snmp Alerts.Syslog"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSqlAudit
{
    public static class O_SqlAudit
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Snmp Alerts.Sql Audit"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSOracleAudit
{
    public static class O_OracleAudit
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Snmp Alerts.Oracle Audit"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}

namespace NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSnmpTraps
{
    /// <summary>
    /// Like every non-email object, it has no Subject or HTMLFormat, so nothing for those is stored
    /// or read under this path.
    /// </summary>
    public static class O_SnmpTraps
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("General Settings.Alerting Options.Snmp Alerts.Snmp Traps"); } }
        public static string Message { get { return _DObj.Get("Message", AlertTemplates.ShortMessage); } set { _DObj.Set("Message", value); } }
    }
}
