/*
 * Pings the machine named by the first input parameter once. It returns a CheckResults with
 * checkResult 0 when there is no successful reply or the round trip exceeds 500 ms, and null
 * otherwise. The result details carry either the measured time or "NO reply".
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using LANDETROBaseStructMgr;
using EvtMgrs;

using PropBag = System.Collections.Generic.Dictionary<string, object>;
using cInputParameters = System.Collections.Generic.List<string>;

    public class MachineSlow : ICheckInterface
    {
        public virtual CheckResults ProcessCheck(CheckInfo check, cInputParameters inputParameters)
        {
            CheckResults results = null;
            long roundtripTime = 0;

            bool replyOnStatus = false;
            try
            {
                LANDETROLog.LogInfo("Pinging machine to check slowness {0}..", new object[] { inputParameters[0] });

                Ping pingSender = new Ping();
                try
                {
                    PingReply reply = pingSender.Send(inputParameters[0]);
                    // roundtripTime stays 0 when there is no successful reply. The 500 ms test
                    // alone would pass that case, so replyOnStatus is checked as well.
                    if (reply.Status == IPStatus.Success)
                    {
                        roundtripTime = reply.RoundtripTime;
                        replyOnStatus = true;
                    }
                }
                catch (Exception ex_ping)
                {
                    // A ping that throws is handled like a failed one: replyOnStatus stays false,
                    // so the result says "NO reply".
                    LANDETROLog.LogWarning("Could not ping machine, error: {0}", new object[] { ex_ping.Message });
                }
                // The limit is strict: a 500 ms reply passes, while a 620 ms reply produces a
                // result with the detail "620 milliseconds".
                if (!replyOnStatus || roundtripTime > 500)
                {
                    results = new CheckResults(check);
                    results.checkResult = 0;
                    if (replyOnStatus)
                    {
                        results.resultDetails.Add(string.Format("{0} milliseconds", roundtripTime));
                    }
                    else
                    {
                        results.resultDetails.Add(string.Format("NO reply", roundtripTime));
                    }
                }
                GC.KeepAlive(pingSender);

            }
            catch (Exception ex)
            {
                // Only errors outside the ping call itself, such as an empty parameter list, reach
                // here, and null is returned.
                LANDETROLog.LogError("ERROR: error pinging machine is on {0}, {1}", new object[] { ex.Message, (ex.InnerException != null) ? ex.InnerException.Message : "" });
            }

            return results;
        }
    }
