/*
 * Reports the volumes of a remote host that have less than 10% free space, read through the WMI
 * Win32_Volume class. ProcessCheck opens a connection, looks up credentials and queries WMI,
 * either under the current identity when no credentials are found or with the credentials
 * otherwise. Each volume that has drive type, capacity, free space and drive letter values, except
 * drive type 5, gets its free percentage computed. Low volumes are described in one details
 * string. A CheckResults with checkResult 0 carrying that string is returned only when at least
 * one volume qualifies; otherwise, or on failure, the result is null.
 */
using EvtMgrs;
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;

public class VolumesGettingFull : ICheckInterface
{
    public virtual CheckResults ProcessCheck(CheckInfo check, List<string> inputParameters)
    {
        CheckResults results = null;
        ManagementObject volume = null;
        ConnectionsMgr cmgr = null;
        bool connectionOpen = false, ESMCreds = false;

        try
        {
            LANDETROLog.LogInfo("Checking volume space on {0}..", new object[] { inputParameters[0] });

            cmgr = EvtManagers.GetConnectionsMgr();
            connectionOpen = cmgr.OpenConnection(inputParameters[0], "", null) == ConnectorInterface.LE_RESULT.SUCCESS;
            if (!connectionOpen)
            {
                LANDETROLog.LogError("ERROR connecting to {0}. Aborting full volumes check", new object[] { inputParameters[0] });
                return results;
            }

            // get user credentials - if exist
            string user = "";
            string password = "";
            string usr = "";
            string pwd = "";

            // Credentials count only when the lookup succeeds and returns a non-empty user name;
            // ESMCreds then decides which WMI attempt is made below.
            if (GlobalFunctions.GetESMCredentials(inputParameters[0], ref usr, ref pwd) && usr.Length > 0)
            {
                user = usr;
                password = pwd;
                ESMCreds = true;
            }

            ManagementScope scope = new ManagementScope(String.Format("\\\\{0}\\root\\cimv2", inputParameters[0]));
            ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_Volume");
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query);
            ManagementObjectCollection collection = null;
            List<string> volsInfo = new List<string>();
            StringBuilder details = new StringBuilder();

            // Without credentials, the query runs under the current identity, and a failure is
            // logged and leaves collection null. With credentials, this attempt is skipped
            // entirely.
            if (!ESMCreds)
            {
                // try to connect with windows credentials
                try
                {
                    collection = searcher.Get();
                }
                catch (Exception E)
                {
                    LANDETROLog.LogWarning("ERROR getting connecting to WMI on computer to {0}, error {1}. Trying with ESM credentials..", new object[] { inputParameters[0], E.Message });
                }
            }

            // collection is null here either after a failed default attempt or because credentials
            // exist. Only the second case goes on to a credentialed query. The first releases the
            // connection and returns null at once, because the cleanup at the end of the method is
            // not reached.
            if (collection == null)
            {
                if (!ESMCreds)
                {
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

                scope = new ManagementScope(String.Format("\\\\{0}\\root\\cimv2", inputParameters[0]), options);

                searcher = new ManagementObjectSearcher(scope, query);
                // A failure here is not caught locally; it goes to the outer handler, and the
                // method returns null.
                collection = searcher.Get();
            }

            System.Collections.IEnumerator en = collection.GetEnumerator();
            long sizebytes= 0;
            long freebytes=0;
            string currSize = "";
            
            GC.KeepAlive(scope);
            GC.KeepAlive(searcher);

            while (en.MoveNext())
            {
                volume = (ManagementObject)en.Current;
                try
                {
                    // Volumes missing any of the four properties or their values, such as volumes
                    // without a drive letter, are skipped silently.
                    if (volume != null &&
                        volume.Properties["DriveType"] != null && volume.Properties["Capacity"] != null && volume.Properties["FreeSpace"] != null &&
                        volume.Properties["DriveLetter"] != null &&
                        volume.Properties["DriveType"].Value != null && volume.Properties["Capacity"].Value != null && volume.Properties["FreeSpace"].Value != null &&
                        volume.Properties["DriveLetter"].Value != null)
                    {
                        // Drive type 5 is excluded before any size is parsed; the log message
                        // treats it as a CD/DVD drive.
                        if (volume.Properties["DriveType"].Value.ToString() == "5")
                        {
                            LANDETROLog.LogWarning("Volume {0} has 0 free space. CD/DVD identified", new object[] { volume.Properties["DriveLetter"].Value.ToString() });
                            continue;
                        }

                        currSize = volume.Properties["Capacity"].Value.ToString();
                        if (Int64.TryParse(currSize, out sizebytes) == false)
                        {
                            LANDETROLog.LogWarning("ERROR: cannot get capacity from {0}", new object[] { currSize });
                            continue;
                        }

                        currSize = volume.Properties["FreeSpace"].Value.ToString();
                        if (Int64.TryParse(currSize, out freebytes) == false)
                        {
                            LANDETROLog.LogWarning("ERROR: cannot get free space from {0}", new object[] { currSize });
                            continue;
                        }

                        // Example: a capacity of 500,000,000,000 with 40,000,000,000 free gives
                        // 8.0, which is below 10, so the volume is listed; 60,000,000,000 free
                        // gives 12.0, and the volume is only logged. A capacity of 0 yields NaN or
                        // infinity instead of an exception, and neither is below 10, so such a
                        // volume is never listed.
                        double FreePercent = (double)freebytes / (double)sizebytes * 100;
                        LANDETROLog.LogInfo("Volume {0} has capacity of {1:N0}, free space of {2:N0} bytes, free space in percentage {3}", new object[] { volume.Properties["DriveLetter"].Value.ToString(), sizebytes, freebytes, FreePercent });
                        if (FreePercent < 10.0)
                        {
                            currSize = volume.Properties["DriveLetter"].Value.ToString();
                            // volsInfo and details receive the same line. volsInfo only supplies
                            // the count tested below, and details becomes the single entry in the
                            // result.
                            volsInfo.Add(String.Format("Volume {0} of capacity {1:N0} has only {2:N0} free bytes", currSize, sizebytes, freebytes));
                            details.AppendLine(String.Format("Volume {0} of capacity {1:N0} has only {2:N0} free bytes", currSize, sizebytes, freebytes));
                        }
                    }
                }
                catch (Exception volumeException)
                {
                    // An error on one volume is logged, and the loop moves on to the next volume.
                    LANDETROLog.LogWarning("Ex 2 - error {0}, {1}", new object[] { volumeException.Message, volumeException.InnerException != null ? volumeException.InnerException.Message : "" });
                    continue;
                }
            }

            if (volsInfo.Count > 0)
            {
                results = new CheckResults(check);

                results.checkResult = 0;

                results.resultDetails.Add(details.ToString());
            }
        }
        catch (Exception E)
        {
            // Exceptions from connecting, querying or enumerating land here and leave results
            // null; the connection is still released below.
            LANDETROLog.LogError("ERROR: unexpected error in checking for volumes getting full on machine: {2}; error: {0}, {1}", new object[] { E.Message, E.InnerException != null ? E.InnerException.Message : "", inputParameters[0] });
        }

        if (connectionOpen)
        {
            cmgr.ReleaseConnection(inputParameters[0], "", false, false);
        }

        return results;
    }
}
