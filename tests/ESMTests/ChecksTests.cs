/*
 * Runs check classes' ProcessCheck directly against lists of host names and reads back what each
 * returns: null means the check raised nothing, and a CheckResults means it raised an alert. The
 * two reachability checks are tried on a reachable name and on an unreachable one. The checks that
 * need a Windows connection are shown to give up quietly instead of raising.
 */
using System.Collections.Generic;
using EvtMgrs;
using Xunit;

namespace ESMTests
{
    public class ChecksTests
    {
        [Fact]
        public void AMachineThatAnswersPassesTheReachabilityChecksAndAnUnreachableNameRaisesThem()
        {
            // Only the header's checkID is asserted later, where the raised result must carry 7
            // from it.
            CheckInfo info = new CheckInfo { header = new selmcrmi.Check { checkID = 7, setID = 1 }, checkName = "MachineNotAlive" };
            List<string> thisMachine = new List<string> { "localhost" };
            // Names under the reserved .invalid domain never resolve, so both reachability checks
            // see this machine as down.
            List<string> nowhere = new List<string> { "no-such-host.invalid" };

            Assert.Null(new MachineNotAlive().ProcessCheck(info, thisMachine));
            Assert.Null(new MachineSlow().ProcessCheck(info, thisMachine));

            CheckResults notAlive = new MachineNotAlive().ProcessCheck(info, nowhere);
            Assert.Equal(0, notAlive.checkResult);
            Assert.Equal(7UL, notAlive.checkID);
            // For an unreachable name the slow check raises too, and reports the missing answer as
            // a single detail line.
            CheckResults slow = new MachineSlow().ProcessCheck(info, nowhere);
            Assert.Equal(0, slow.checkResult);
            Assert.Equal(new[] { "NO reply" }, slow.resultDetails);
        }

        [Fact]
        public void ChecksThatNeedAWindowsConnectionGiveUpWithoutRaising()
        {
            // The connection to the machine's IPC$ share (mpr.dll) fails here, so these checks
            // end before reading the registry, WMI or netsh.
            CheckInfo info = new CheckInfo { header = new selmcrmi.Check(), checkName = "MSFirewallNotEnabled" };
            List<string> thisMachine = new List<string> { "localhost" };
            Assert.Null(new MSFirewallNotEnabled().ProcessCheck(info, thisMachine));
            Assert.Null(new NoIPsecPolicyActive().ProcessCheck(info, thisMachine));
            Assert.Null(new VolumesGettingFull().ProcessCheck(info, thisMachine));
            Assert.Null(new LocalFirewallInstalled().ProcessCheck(info, thisMachine));
        }
    }
}
