/*
 * Checks that no volume on a remote host is encryption-protected, using the WMI
 * Win32_EncryptableVolume class in the MicrosoftVolumeEncryption namespace. ProcessCheck opens a
 * connection, looks up credentials, and queries WMI under the current identity when none are found
 * or with them otherwise. The scan stops at the first volume whose ProtectionStatus is anything
 * but "0". A CheckResults with checkResult 0 is returned when no such volume is found, and also
 * when the WMI query fails. Null is returned when the connection fails, when a protected volume is
 * found, or when an unexpected error occurs before a result is built.
 */
using EvtMgrs;
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;

public class VolumesNotEncryptedByMS : ICheckInterface
{
    public virtual CheckResults ProcessCheck(CheckInfo check, List<string> inputParameters)
    {
        CheckResults results = null;
        ConnectionsMgr cmgr = null;
        bool connectionOpen = false, encryptedVolsFound = false, ESMCreds = false;

        try
        {
            cmgr = EvtManagers.GetConnectionsMgr();
            connectionOpen = cmgr.OpenConnection(inputParameters[0], "", null) == ConnectorInterface.LE_RESULT.SUCCESS;
            if (!connectionOpen)
            {
                LANDETROLog.LogError("ERROR connecting to {0}. Aborting encrypted volumes check", new object[] { inputParameters[0] });
                return results;
            }
            LANDETROLog.LogInfo("Checking if there are encrypted volumes on machine {0}..", new object[] { inputParameters[0] });

            // get user credentials - if exist
            string user = "";
            string password = "";
            string usr = "";
            string pwd = "";

            // Credentials are used only when the lookup succeeds and returns a non-empty user
            // name.
            if (GlobalFunctions.GetESMCredentials(inputParameters[0], ref usr, ref pwd) && usr.Length > 0)
            {
                user = usr;
                password = pwd;
                ESMCreds = true;
            }
            ManagementScope scope = new ManagementScope(String.Format("\\\\{0}\\root\\cimv2\\Security\\MicrosoftVolumeEncryption", inputParameters[0]));
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_EncryptableVolume");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            ManagementObjectCollection collection = null;

            if (!ESMCreds)
            {
                try
                {
                    collection = searcher.Get();
                }
                catch (Exception E)
                {
                    LANDETROLog.LogWarning("Could not connect to WMI on computer to {0}, error {1}. Trying with ESM credentials..", new object[] { inputParameters[0], E.Message });
                }
            }

            // Reached after a failed default query, or when credentials exist; only the second
            // case retries with credentials.
            if (collection == null)
            {
                if (!ESMCreds)
                {
                    // A failed query without credentials still produces a result with checkResult
                    // 0, the same outcome as finding no encrypted volume. The connection is
                    // released before returning, because the cleanup at the end is skipped.
                    results = new CheckResults(check);
                    results.checkResult = 0;
                    LANDETROLog.LogWarning("Could not find WMI entries for encrypted volumes on {0}. Check Failed", new object[] { inputParameters[0] });

                    if (connectionOpen)
                    {
                        cmgr.ReleaseConnection(inputParameters[0], "", false, false);
                    }

                    return results;
                }

                // try to connect with ESM credentials
                ConnectionOptions options = new ConnectionOptions();
                options.Username = user;
                options.Password = password;

                try
                {
                    scope = new ManagementScope(String.Format("\\\\{0}\\root\\cimv2\\Security\\MicrosoftVolumeEncryption", inputParameters[0]), options);
                    searcher = new ManagementObjectSearcher(scope, query);
                    collection = searcher.Get();

                }
                catch (Exception E)
                {
                    LANDETROLog.LogWarning("Could not check for encrypted volumes on {0}, error {1}. Check Failed", new object[] { inputParameters[0], E.Message });
                    // The result is built before rethrowing, so after the outer handler logs the
                    // error, the method still returns this non-null result.
                    results = new CheckResults(check);
                    results.checkResult = 0;
                    throw E;
                }
            } // end if
            GC.KeepAlive(scope);
            GC.KeepAlive(searcher);

            // loop through volumes
            if (collection != null)
            {
                System.Collections.IEnumerator en = collection.GetEnumerator();
                ManagementObject volume = null;
                StringBuilder details = new StringBuilder();

                while (en.MoveNext())
                {
                    volume = (ManagementObject)en.Current;

                    // Volumes without ProtectionStatus or DriveLetter values are skipped and never
                    // count as encrypted.
                    if (volume != null &&
                        volume.Properties["ProtectionStatus"] != null && volume.Properties["ProtectionStatus"].Value != null &&
                        volume.Properties["DriveLetter"] != null && volume.Properties["DriveLetter"].Value != null)
                    {
                        try
                        {
                            string protection = volume.Properties["ProtectionStatus"].Value.ToString();
                            // ProtectionStatus is compared as text. Any value other than "0" marks
                            // an encrypted volume and ends the scan, so later volumes are not
                            // logged.
                            if (protection != "0")
                            {
                                encryptedVolsFound = true;
                                break;
                            }
                            LANDETROLog.LogInfo("Volume {0} has protection {1} on machine {2}", new object[] { volume.Properties["DriveLetter"].Value.ToString(), protection, inputParameters[0] });
                        }
                        catch (Exception E)
                        {
                            // An error on one volume is logged, and the scan continues with the
                            // next volume.
                            LANDETROLog.LogWarning("Problem found while checking encrypted volumes on {0}, err {1}", new object[] { inputParameters[0], E.Message });
                        }
                    }
                    else
                    {
                        continue;
                    }
                }// end while
            } // end if

            // This is also true for an empty collection or one where every volume was skipped, so
            // the check still reports a result when no volume was examined.
            if (encryptedVolsFound == false)
            {
                results = new CheckResults(check);

                results.checkResult = 0;
            }

        }
        catch (Exception E)
        {
            // Exceptions land here, and results keeps whatever was set before: null, unless the
            // credentialed query failed.
            LANDETROLog.LogError("ERROR: unexpected error in checking for encrypted volumes on machine: {2}; error: {0}, {1}", new object[] { E.Message, E.InnerException != null ? E.InnerException.Message : "", inputParameters[0] });
        }

        if (connectionOpen)
        {
            cmgr.ReleaseConnection(inputParameters[0], "", false, false);
        }

        return results;
    }
}
