using System;

/// <summary>
/// What the audit of one Oracle server needs: where it listens (oracleServer, port, and
/// sidOrServiceName as a SID when useSID, else as a service name), the account (userName and
/// password; none: the operating system's) and whether its records are only archived.
/// </summary>
public class OracleOrder
{
    public string oracleServer;
    public string userName;
    public string password;
    public bool useSQLAuthentication;
    public bool useSID;
    public int port;
    public string sidOrServiceName;
    public bool archiveOnly;
    public string esmInstanceID;
}
