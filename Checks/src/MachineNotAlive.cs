/*
 * Pings the machine named by the first input parameter once. It returns a CheckResults with
 * checkResult 0 when the reply status is not Success or the ping throws, and null when the reply
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

using LANDETROBaseStructMgr;
using EvtMgrs;

using PropBag = System.Collections.Generic.Dictionary<string, object>;
using cInputParameters = System.Collections.Generic.List<string>;

public class MachineNotAlive : ICheckInterface
{
    public virtual CheckResults ProcessCheck(CheckInfo check, cInputParameters inputParameters)
    {
        CheckResults results = null;
        bool pingWentOk = false;
        try
        {
            LANDETROLog.LogInfo("Pinging machine to see if it is alive {0}..", new object[]{inputParameters[0]});

            Ping pingSender = new Ping();
            // Ping errors are caught here so that an unreachable or unresolvable host still yields
            // a result rather than null.
            try
            {
                if (pingSender.Send(inputParameters[0]).Status == IPStatus.Success)
                {
                    pingWentOk = true;
                }
            }
            catch (Exception ex_ping)
            {
                LANDETROLog.LogWarning("Could not ping machine, error: {0}", new object[]{ex_ping.Message});
            }
            if (!pingWentOk)
            {
                results = new CheckResults(check);
                results.checkResult = 0;
            }
            GC.KeepAlive(pingSender);

        }
        catch (Exception ex)
        {
            // Reached, for example, when the parameter list is empty; null is returned in that
            // case.
            LANDETROLog.LogError("ERROR: error pinging machine is on {0}, {1}", new object[]{ex.Message ,(ex.InnerException!=null)?ex.InnerException.Message:""});
        }

        return results;
    }
}
