/*
 * Checks the static helpers of DBaseConnections that split rotated database names at the hash and
 * pick out the biggest and smallest rotation numbers.
 */
using System.Collections.Generic;
using DLibConnector;
using Xunit;

namespace ESMTests
{
    public class DLibConnectorTests
    {
        [Fact]
        public void RotationNumbersComeFromTheNamesAfterTheHash()
        {
            List<string> dbs = new List<string> { "esmstg#3", "esmstg", "esmstg#12" };
            Assert.Equal("esmstg", DBaseConnections.GetDbName("esmstg#12"));
            Assert.Equal(12, DBaseConnections.GetBiggestDbNumber(dbs));
            // The unnumbered database is the oldest: it goes first when rotation deletes.
            Assert.Equal(-1, DBaseConnections.GetSmallestDbNumber(dbs));
            Assert.Equal(3, DBaseConnections.GetSmallestDbNumber(new List<string> { "esmstg#7", "esmstg#3" }));
            // An empty list gives -1 as the biggest number, the same value that the unnumbered
            // name takes.
            Assert.Equal(-1, DBaseConnections.GetBiggestDbNumber(new List<string>()));
        }
    }
}
