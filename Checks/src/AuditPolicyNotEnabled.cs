using System.Collections.Generic;

using LANDETROBaseStructMgr;
using EvtMgrs;
using PropBag = System.Collections.Generic.Dictionary<string, object>;
using cInputParameters = System.Collections.Generic.List<string>;

/// <summary>
/// Holds only an empty parameterless constructor and sets no state.
/// </summary>
public class AuditPolicyNotEnabled : ICheckInterface
{
    public AuditPolicyNotEnabled()
    {
    }

    /// <summary>
    /// The audit policy is not read: the check is never raised.
    /// </summary>
    public virtual CheckResults ProcessCheck(CheckInfo check, cInputParameters inputParameters)
    {
        return null;
    }
}
