/*
 * Looks for a firewall product on the remote machine named by the first input parameter. It
 * returns a CheckResults with checkResult 0 only when none is found, and null when a firewall is
 * found or an early failure stops the check. Once a connection is open through the connections
 * manager, the remote LocalMachine hive is read. First, each entry under the Uninstall key is
 * matched by name against a keyword list. If nothing matches, the presence of the SharedAccess
 * service key counts as the Windows firewall. Registry keys and the connection are released after
 * the try block, so the exception path also reaches that cleanup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Microsoft.Win32;
using System.Globalization;

using LANDETROBaseStructMgr;
using EvtMgrs;

using PropBag = System.Collections.Generic.Dictionary<string, object>;
using cInputParameters = System.Collections.Generic.List<string>;


public class LocalFirewallInstalled : ICheckInterface
{
    public virtual CheckResults ProcessCheck(CheckInfo check, cInputParameters inputParameters)
    {
        CheckResults results = null;
        bool connectionOpen= false;
        bool fwFound = false;
        RegistryKey remoteKeyLM = null;
        RegistryKey subkey = null;

        ConnectionsMgr connectionsMgr = null;

        try
        {
            connectionsMgr = EvtManagers.GetConnectionsMgr();

            // The connection must be open before the remote registry is read; on failure nothing
            // has been acquired yet, so returning at once needs no cleanup.
            connectionOpen = connectionsMgr.OpenConnection(inputParameters[0], "", null) == ConnectorInterface.LE_RESULT.SUCCESS;
            if (!connectionOpen)
            {
                LANDETROLog.LogError("ERROR connecting to {0}. Aborting local firewalls check", new object[] { inputParameters[0] });
                return results;
            }

            remoteKeyLM = RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, inputParameters[0]);
            subkey = remoteKeyLM.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall");
            RegistryKey subsubkey = null;

            // Keywords are upper case because each name is upper-cased with the invariant culture
            // before the substring test; the trailing space in "ISA " means those letters must be
            // followed by a space to match.
            List<string> fwAppNames = new List<string>();
            fwAppNames.Add("ISA ");
            fwAppNames.Add("THREAT MANAGEMENT GATEWAY");
            fwAppNames.Add("INTERNET SECURITY");
            fwAppNames.Add("ONLINE ARMOR");
            fwAppNames.Add("FIREWALL");

            if (subkey == null)
            {
                LANDETROLog.LogError("ERROR: error getting the sub application keys", new object[]{});
                connectionsMgr.ReleaseConnection(inputParameters[0], "", false, false);
                return results;
            }

            string[] subkeyNames = subkey.GetSubKeyNames();
            string appName;
            for (int i = 0; i < subkeyNames.Length; i++)
            {
                subsubkey = subkey.OpenSubKey(subkeyNames[i], false);
                if (subsubkey != null)
                {
                    appName = null;
                    try
                    {
                        if (subsubkey.GetValue("DisplayName") != null)
                        {
                            appName = (string)subsubkey.GetValue("DisplayName");
                        }
                    }
                    catch (Exception ex_regval)
                    {
                    }
                    // When an entry has no DisplayName, or reading it throws, the subkey name
                    // itself is matched instead.
                    if (appName == null)
                    {
                        appName = subkeyNames[i];
                    }
                    for (int j = 0; j < fwAppNames.Count; j++)
                    {
                        if (appName.ToUpper(CultureInfo.InvariantCulture).Contains(fwAppNames[j]))
                        {
                            LANDETROLog.LogInfo("Found fw application {0}", new object[] { appName });
                            fwFound = true;
                            break;
                        }
                    }
                    subsubkey.Close();
                    // The first match ends both loops, so later uninstall entries are not
                    // examined.
                    if (fwFound)
                    {
                        break;
                    }
                }

            }
            subkey.Close();
            subkey = null;

            // also check for MS FW as it does not publish as uninstalable
            if (!fwFound)
            {
                // Reached only when no uninstall entry matched. If opening SharedAccess throws,
                // subkey stays null and the result below is created as if no firewall existed.
                try
                {
                    subkey = remoteKeyLM.OpenSubKey("SYSTEM\\CurrentControlSet\\services\\SharedAccess");
                }
                catch (Exception ex_fwserv)
                {
                    LANDETROLog.LogWarning("WARNING: cannot look for MS FW on machine: {2}; error: {0}, {1}", new object[] { ex_fwserv.Message, (ex_fwserv.InnerException != null) ? ex_fwserv.InnerException.Message : "", inputParameters[0]});
                }
            }
            // subkey was set to null after the Uninstall key was closed, so here it is non-null
            // only when SharedAccess was opened.
            if (subkey != null)
            {
                fwFound = true;
                LANDETROLog.LogInfo("MS FW service found on machine {0}", new object[] { inputParameters[0] });
            }
            else if (!fwFound)
            {
                results = new CheckResults(check);
                results.checkResult = 0;
            }

        }
        catch (Exception ex)
        {
            LANDETROLog.LogError("ERROR: unexpected error in checking on firewall applications onf machine: {2}; error: {0}, {1}", new object[] { ex.Message, (ex.InnerException != null) ? ex.InnerException.Message : "", inputParameters[0]});
        }

        // Doing the cleanup after the try block, instead of inside it, also covers keys left open
        // when an exception was caught.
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
            connectionsMgr.ReleaseConnection(inputParameters[0], "", false, false);
        }


        return results;

    }
}
