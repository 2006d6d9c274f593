/*
 * Checks whether a remote host has an active IPsec policy by running netsh against it and scanning
 * the text it prints. ProcessCheck opens a connection, fetches credentials through
 * GetESMCredentials, starts netsh aimed at the host, sends the dynamic IPsec query and collects
 * the output lines asynchronously. A CheckResults with checkResult 0 comes back only when netsh
 * answered normally and printed no policy line. Every other outcome returns null, and the
 * connection is released whenever it was opened.
 */
using EvtMgrs;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

public class NoIPsecPolicyActive : ICheckInterface
{
    /// <summary>
    /// Prefixes of netsh output lines that show policy information; any line starting with one of
    /// these counts as a policy being present.
    /// </summary>
    protected static string __SOURCE_MACHINE = "Source Machine";
    protected static string __GPO_NAME = "GPO Name";
    protected static string __LOCAL_IPSEC_NAME = "Local IPsec Policy Name";
    protected static string __LOCAL_IPSEC_DN_NAME = "Local IPsec Policy DN";
    protected static string __AD_IPSEC_NAME = "AD IPsec Policy Name";
    protected static string __IPSEC_ASSIGNED = "IPsec Policy Assigned";
    /// <summary>
    /// Prefixes that mark the netsh run as failed, but only when they appear before any policy
    /// line.
    /// </summary>
    protected static string __ACCESS_DENIED = "Access is denied";
    protected static string __WARNING = "WARNING:";

    public virtual CheckResults ProcessCheck(CheckInfo check, List<string> inputParameters)
    {
        List<string> procOutput = new List<string>();
        CheckResults results = null;
        Process netshCmd = null;
        ProcessStartInfo psi;
        StringBuilder res = new StringBuilder();
        string user = "";
        string pwd = "";
        ConnectionsMgr cmgr = null;
        bool connectionOpen = false;
        bool isBad = false;

        try
        {
            cmgr = EvtManagers.GetConnectionsMgr();
            // inputParameters[0] is the target host, used for the connection, the credential
            // lookup, the netsh -r target and every log message.
            connectionOpen = cmgr.OpenConnection(inputParameters[0], "", null) == ConnectorInterface.LE_RESULT.SUCCESS;
            if (!connectionOpen)
            {
                LANDETROLog.LogError("ERROR connecting to {0}. Aborting ipsec check", new object[] { inputParameters[0] });
                return results;
            }
            GlobalFunctions.GetESMCredentials(inputParameters[0], ref user, ref pwd);

            netshCmd = new Process();
            psi = new ProcessStartInfo("netsh");
            LANDETROLog.LogInfo("user name found: {0}, len {1}", new object[] { user, user.Length });
            // With a non-empty user name, netsh also gets -u and -p; otherwise it runs remotely
            // under the current identity. Each value is escaped so that quotes and trailing
            // backslashes stay inside their quoted argument.
            if (user.Length > 0)
            {
                psi.Arguments = String.Format("-r \"{0}\" -u \"{1}\" -p \"{2}\"", EscapeArgument(inputParameters[0]), EscapeArgument(user), EscapeArgument(pwd));
            }
            else
            {
                psi.Arguments = String.Format("-r \"{0}\"", EscapeArgument(inputParameters[0]));
            }
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.WindowStyle = ProcessWindowStyle.Hidden;

            netshCmd.StartInfo = psi;
            // Output arrives on a thread-pool thread, so each line is added under a lock on the
            // list; the null Data that signals end of stream is skipped.
            netshCmd.OutputDataReceived += (s, e) => { if (e.Data != null) { lock (procOutput) { procOutput.Add(e.Data); } } };
            netshCmd.Start();
            netshCmd.BeginOutputReadLine();
            netshCmd.StandardInput.WriteLine("ipsec dynamic show all");
            Thread.Sleep(100);
            netshCmd.StandardInput.WriteLine("exit");
            netshCmd.StandardInput.WriteLine("exit");

            // netsh gets 10 seconds to finish and is killed otherwise. The untimed WaitForExit
            // that follows also waits for the asynchronous output reader to drain, so procOutput
            // is complete before it is read.
            if (netshCmd.WaitForExit(10000) == false)
            {
                netshCmd.Kill();
                LANDETROLog.LogInfo("Terminated ipsec check on {0}", new object[] { inputParameters[0] });
            }
            netshCmd.WaitForExit();
            netshCmd.Close();

            StringBuilder sbOut = new StringBuilder();
            // Fewer than two lines means netsh gave no usable answer; with exactly one line, that
            // line is logged as the reason.
            if (procOutput.Count < 2)
            {
                isBad = true;
                LANDETROLog.LogInfo("IPSEC check failed: {0}", new object[] { procOutput.Count == 1 ? procOutput[0] : "" });
            }
            else
            {
                for (int i = 0; i < procOutput.Count; i++)
                {
                    if ((procOutput[i].StartsWith(__SOURCE_MACHINE) ||
                         procOutput[i].StartsWith(__GPO_NAME) ||
                         procOutput[i].StartsWith(__LOCAL_IPSEC_NAME) ||
                         procOutput[i].StartsWith(__LOCAL_IPSEC_DN_NAME) ||
                         procOutput[i].StartsWith(__AD_IPSEC_NAME) ||
                         procOutput[i].StartsWith(__IPSEC_ASSIGNED)))
                    {
                        sbOut.AppendLine(procOutput[i]);

                        continue;
                    }
                    else
                    if ((sbOut.Length == 0) && (procOutput[i].StartsWith(__WARNING) || procOutput[i].StartsWith(__ACCESS_DENIED)))
                    {
                        // A warning or access-denied line counts as failure only while no policy
                        // line has been collected; after that, such lines are ignored and the scan
                        // goes on.
                        isBad = true;
                        break;
                    }


                }// end for

                if (isBad == false)
                {
                    if (sbOut.Length > 0)
                    {
                        LANDETROLog.LogInfo("Found ipsec policy info {0}", new object[] { sbOut.ToString() });
                    }
                    else
                    {
                        LANDETROLog.LogInfo("Found NO assigned ipsec policy on machine {0}", new object[] { inputParameters[0] });

                        results = new CheckResults(check);

                        results.checkResult = 0;
                    }
                }
            }


            if (isBad == true)
            {
                // At most the first three output lines are logged: with one line the loop runs
                // once, and with five it stops after three.
                for (int i = 0; i < (procOutput.Count < 3 ? procOutput.Count : 3); i++)
                {
                    res.AppendLine(procOutput[i]);
                }

                LANDETROLog.LogWarning("Failed to execute IPSec check on machine {0}, message {1}", new object[] { inputParameters[0], res.ToString() });
            }

        }
        catch (Exception E)
        {
            // Any exception leaves results null; the connection is still released below.
            LANDETROLog.LogError("ERROR: unexpected error in checking for ipsec policies on machine: {2}; error: {0}, {1}", new object[] { E.Message, E.InnerException != null ? E.InnerException.Message : "", inputParameters[0] });
        }

        if (connectionOpen)
        {
            cmgr.ReleaseConnection(inputParameters[0], "", false, false);
        }

        return results;
    }

    /// <summary>
    /// Escapes a value for use inside a double-quoted command-line argument. Backslashes before a
    /// quote are doubled and the quote itself is escaped, so a\"b becomes a\\\"b. Trailing
    /// backslashes are doubled, so dir\ becomes dir\\ and cannot escape the closing quote. Null
    /// yields an empty string.
    /// </summary>
    private static string EscapeArgument(string value)
    {
        if (value == null)
        {
            return "";
        }
        string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
        return Regex.Replace(escaped, "(\\\\+)$", "$1$1");
    }
}
