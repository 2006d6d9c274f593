/*
 * Reads the EnableFirewall values of the Domain and Standard firewall profiles from the remote
 * machine's registry. It returns a CheckResults with checkResult 0 unless both values are
 * non-zero. A profile whose key or value is missing counts as 0, and a missing domain key also
 * skips reading the standard one, so the result is raised. A connection through the connections
 * manager must be open before the remote hive is opened, and keys and connection are released
 * after the try block. Any exception, including a failed cast of a non-integer value, is logged,
 * and null is returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net.NetworkInformation;

using Microsoft.Win32;

using LANDETROBaseStructMgr;
using EvtMgrs;

using PropBag = System.Collections.Generic.Dictionary<string, object>;
using bd = System.Collections.Generic.KeyValuePair<string, object>;
using cInputParameters = System.Collections.Generic.List<string>;

public class MSFirewallNotEnabled : ICheckInterface
{
    public virtual CheckResults ProcessCheck(CheckInfo check, cInputParameters inputParameters)
    {
        RegistryKey subkey = null;
        object firewallOn;
        RegistryKey remoteKeyLM = null;
        CheckResults results = null;
        bool connectionOpen = false;

        // Both flags start at 0 (off), so any path that fails to read a profile leads to the
        // negative outcome.
        int fwStndOn = 0;
        int fwDomOn = 0;

        ConnectionsMgr connectionsMgr = null;

        try
        {
            connectionsMgr = EvtManagers.GetConnectionsMgr();

            connectionOpen = connectionsMgr.OpenConnection(inputParameters[0], "", null) == ConnectorInterface.LE_RESULT.SUCCESS;
            if (!connectionOpen)
            {
                LANDETROLog.LogError("ERROR connecting to {0}. Aborting MS firewall enabled check", new object[] { inputParameters[0] }); 
                return results;
            }

            remoteKeyLM = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, inputParameters[0]);

            if (remoteKeyLM != null)
            {
                subkey = remoteKeyLM.OpenSubKey("SYSTEM\\CurrentControlSet\\services\\SharedAccess\\Parameters\\FirewallPolicy\\DomainProfile");
                firewallOn = null; ;
                if (subkey != null)
                {
                    firewallOn = subkey.GetValue("EnableFirewall");
                    // A missing value is treated as off; a present value is cast straight to int.
                    fwDomOn = (firewallOn != null) ? (int)firewallOn : 0;

                    // The domain key is closed before subkey is reused for the standard profile;
                    // the standard key itself is closed in the cleanup after the try block.
                    subkey.Close();
                    subkey = remoteKeyLM.OpenSubKey("SYSTEM\\CurrentControlSet\\services\\SharedAccess\\Parameters\\FirewallPolicy\\StandardProfile");
                    if (subkey != null)
                    {
                        firewallOn = subkey.GetValue("EnableFirewall");
                        fwStndOn = (firewallOn != null) ? (int)firewallOn : 0;
                    }
                    else
                    {
                        LANDETROLog.LogWarning("Could not open FW Standard reg on machine {0}, error {1}", new object[] { inputParameters[0],new Win32Exception((int)Module1.GetLastError()).Message});
                    }
                }
                else
                {
                    LANDETROLog.LogWarning("Could not open FW Domain reg on machine {0}, error {1}", new object[] { inputParameters[0], new Win32Exception((int)Module1.GetLastError()).Message });
                }

            }
            else
            {
                LANDETROLog.LogWarning("Could not open remote reg on machine {0}, error {1}", new object[] { inputParameters[0], new Win32Exception((int)Module1.GetLastError()).Message });
            }

            // Both profiles must be on. For example, domain 1 and standard 0 gives the "NOT
            // enabled" log line and a result with checkResult 0.
            if (fwStndOn != 0 && fwDomOn != 0)
            {
                LANDETROLog.LogInfo("MS Firewall enabled on machine {0}", new object[] { inputParameters[0] });
            }
            else
            {
                LANDETROLog.LogInfo("MS Firewall NOT enabled on machine {0}; standard {1}, domain {2}", new object[] { inputParameters[0], fwStndOn, fwDomOn });
                results = new CheckResults(check);
                results.checkResult = 0;
            }
        }
        catch (Exception ex)
        {
            LANDETROLog.LogError("ERROR: error checking if MS Firewall is on {0}, {1}", new object[] {ex.Message, (ex.InnerException!=null)?ex.InnerException.Message:""});
        }

        if (subkey != null)
        {
            subkey.Close();
        }
        if (remoteKeyLM != null)
        {
            remoteKeyLM.Close();
        }

        if (connectionOpen)
        {
            connectionsMgr.ReleaseConnection(inputParameters[0],"", false, false);
        }
        return results;

    }
}
