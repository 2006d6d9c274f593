/*
 * Checks that AdminChecker takes a machine's administrators from a snapshot saved on disk, that
 * events 4732 and 4733 made after it add and remove members, and that
 * FinishCheckingSessionOnMachine saves these changes for a new checker.
 */
using System;
using CheckAdmin;
using Xunit;

namespace ESMTests
{
    public class CheckAdminTests
    {
        private static string MemberTags(string member, string group)
        {
            return "%@01@" + member + "~01~%%@02@-~02~%%@03@" + group + "~03~%%@04@Builtin~04~%";
        }

        [Fact]
        public void AGroupMembershipEventOnASavedSnapshotChangesWhoIsAdministratorAfterIt()
        {
            // The machine's groups cannot be read (it is not reachable): its snapshot on disk
            // says who the administrators are.
            AccountSnapshot saved = new AccountSnapshot { MachineName = "ADMHOST14" };
            Assert.True(saved.ProcessEvent(4732, MemberTags("ADMHOST14\\Administrator", "Administrators"), DateTime.Now));
            Assert.True(saved.SaveToDisk(null));

            DateTime before = DateTime.Now;
            AdminChecker checker = new AdminChecker();
            // The lowercase query must match the saved "Administrator", so names are compared
            // without regard to case.
            Assert.True(checker.IsAdmin("ADMHOST14\\administrator", "ADMHOST14", before));
            Assert.False(checker.IsAdmin("ADMHOST14\\bob", "ADMHOST14", before));

            // The machine is given as "\\admhost14", so the checker has to map this UNC-style
            // lowercase name to the snapshot's machine.
            Assert.True(checker.ProcessEvent(4732, "\\\\admhost14", MemberTags("ADMHOST14\\bob", "Administrators"), before.AddMinutes(1)));
            Assert.True(checker.IsAdmin("ADMHOST14\\bob", "ADMHOST14", before.AddMinutes(2)));
            // Other events change nothing.
            Assert.False(checker.ProcessEvent(4624, "ADMHOST14", MemberTags("ADMHOST14\\eve", "Administrators"), before.AddMinutes(2)));

            // The session's changes are saved with its end: a new checker knows them.
            checker.FinishCheckingSessionOnMachine("ADMHOST14");
            AdminChecker later = new AdminChecker();
            Assert.True(later.IsAdmin("ADMHOST14\\bob", "ADMHOST14", before.AddMinutes(3)));
            Assert.True(later.ProcessEvent(4733, "ADMHOST14", MemberTags("ADMHOST14\\bob", "Administrators"), before.AddMinutes(4)));
            Assert.False(later.IsAdmin("ADMHOST14\\bob", "ADMHOST14", before.AddMinutes(5)));
            Assert.False(later.IsAdmin("ADMHOST14\\eve", "ADMHOST14", before.AddMinutes(5)));
        }
    }
}
