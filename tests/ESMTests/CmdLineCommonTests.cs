/*
 * Covers two helpers from CmdLineCommon. Params parses slash-prefixed arguments into name:value
 * parameters and simple switches, and can turn a value into a space-free token and back.
 * ProgressUtils prints progress only after it is initialised with /DisplayProgress. Console output
 * is captured by swapping Console.Out, which the finally block always restores.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using CmdLineCommon;
using Xunit;

namespace ESMTests
{
    public class CmdLineCommonTests
    {
        [Fact]
        public void ParamsReadsNameValueAndSimpleSwitchesAndEncodesValues()
        {
            Params p = new Params(new[] { "/op:SetLicense", "/DisplayProgress", "/message:" });
            // Names match without regard to case, so "OP" finds /op:.
            Assert.True(p.HasParameter("OP"));
            Assert.Equal("SetLicense", p.FetchParamValue("op"));
            // A bare switch is no name:value parameter, but a simple one, matched as a prefix.
            Assert.False(p.HasParameter("DisplayProgress"));
            Assert.True(p.HasSimpleParam("display"));
            Assert.True(p.HasParameter("message"));
            // A parameter with nothing after its colon and one that is absent both read back as
            // the empty string.
            Assert.Equal("", p.FetchParamValue("message"));
            Assert.Equal("", p.FetchParamValue("missing"));

            // The value holds quotes, spaces and a non-ASCII letter, so the round trip shows that
            // encoding removes every space and loses nothing.
            string value = "/process:\"a b\" /x:é";
            string encoded = p.EncodeParam(value);
            Assert.DoesNotContain(" ", encoded);
            Assert.Equal(value, p.DecodeParam(encoded));
        }

        [Fact]
        public void ProgressUtilsPrintsOneMarkedXmlLineOnlyWhenAsked()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                ProgressUtils.ProgressInfo = new ProgressInfo() { TotalTasks = 4, FinishedTasks = 1, ProgressValue = 25, Operation = "Importing settings" };
                // Without /DisplayProgress, DisplayProgress writes nothing even though
                // ProgressInfo is set.
                ProgressUtils.Init(new string[0]);
                ProgressUtils.DisplayProgress();
                Assert.Equal("", output.ToString());

                ProgressUtils.Init(new[] { "/DisplayProgress" });
                ProgressUtils.DisplayProgress();
            }
            finally
            {
                Console.SetOut(console);
            }
            string[] lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            string line = Assert.Single(lines);
            Assert.StartsWith("!#:", line);
            // After the three-character marker is stripped, the rest must deserialize as one
            // ProgressInfo, so each progress line is a whole XML document.
            ProgressInfo read = (ProgressInfo)new XmlSerializer(typeof(ProgressInfo)).Deserialize(new StringReader(line.Substring(3)));
            Assert.Equal(25, read.ProgressValue);
            Assert.Equal("Importing settings", read.Operation);
        }
    }
}
