/*
 * Contract for checks: run one check against string parameters and return its results.
 */
using EvtMgrs;
using System.Collections.Generic;

public interface ICheckInterface
{
    CheckResults ProcessCheck(CheckInfo check, List<string> inputParameters);
}
