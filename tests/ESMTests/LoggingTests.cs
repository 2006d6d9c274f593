/*
 * Tests LANDETROLog. It writes CSV lines into a DebugLogs file. Info lines are held in a buffer
 * while debug logging is off and flushed when an exception is logged. A file over its size limit
 * is rolled into a gzip backup. The log back end can be replaced by a LogApi class named in
 * crmiini.xml. LANDETROLog's settings are static, so tests that change them restore them in
 * finally, and the "log" collection keeps these tests from running in parallel with each other.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using GarreNo;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// 016's LogApiImpl as the back end named in crmiini.xml; its LogEntry routes through
    /// LANDETROLog back into these overrides, which keep what they receive.
    /// </summary>
    public class RecordingLogApi : LogApiImpl
    {
        /// <summary>
        /// Static, so each AppDomain has its own copy. The probe reads the copy in the domain it
        /// runs in.
        /// </summary>
        public static string Received = "";
        /// <summary>
        /// Every entry is kept as its level letter, the formatted text and a semicolon, so the
        /// order of calls can be checked with one string comparison.
        /// </summary>
        public override void LogError(string message, params object[] p) { Received += "E:" + string.Format(message, p) + ";"; }
        public override void LogWarning(string message, params object[] p) { Received += "W:" + string.Format(message, p) + ";"; }
        public override void LogInfo(string message, params object[] p) { Received += "I:" + string.Format(message, p) + ";"; }
    }

    /// <summary>
    /// Derives from MarshalByRefObject so that an instance created in another AppDomain is called
    /// through a proxy. Run then executes in that domain, with that domain's crmiini.xml and that
    /// domain's Received.
    /// </summary>
    public class LogApiProbe : MarshalByRefObject
    {
        public string Run()
        {
            LANDETROLog.LogEntry(LANDETROLogType.Info, "info {0}", 1);
            LANDETROLog.LogEntry(LANDETROLogType.gfilogWarning, "warn");
            LANDETROLog.LogException(new InvalidOperationException("boom"));
            return RecordingLogApi.Received;
        }
    }

    [Collection("log")]
    public class LoggingTests
    {
        internal static string ReadLog()
        {
            // FileShare.ReadWrite lets the read open the file while it is still open for writing
            // elsewhere.
            using (var fs = new FileStream(LANDETROLog.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return new StreamReader(fs).ReadToEnd();
        }

        [Fact]
        public void WritesEntriesToCsvUnderDebugLogs()
        {
            string mark = Guid.NewGuid().ToString();
            LANDETROLog.LogInfo("entry {0}", mark);
            Assert.Contains("DebugLogs", LANDETROLog.LogFile);
            Assert.EndsWith(".csv", LANDETROLog.LogFile);
            // The line names the level and the calling class and method.
            Assert.Contains("information, ESMTests, LoggingTests, WritesEntriesToCsvUnderDebugLogs, entry " + mark, ReadLog());
        }

        [Fact]
        public void BufferedLinesAreWrittenWhenAnErrorComes()
        {
            string mark = Guid.NewGuid().ToString();
            int bufferSize = LANDETROLog.BufferSize;
            // With debug logging off, info lines go into the buffer instead of the file. They must
            // appear only after an exception is logged, and ahead of the exception's own line.
            LANDETROLog.IsDebugEnabled = false;
            try
            {
                LANDETROLog.LogInfo("buffered {0}", mark);
                Assert.DoesNotContain(mark, ReadLog());
                LANDETROLog.LogException(new Exception("failed " + mark));
                string log = ReadLog();
                Assert.True(log.IndexOf("buffered " + mark) >= 0 && log.IndexOf("buffered " + mark) < log.IndexOf("failed " + mark));

                // A full buffer keeps the latest lines: five lines into three places leave the
                // last three.
                LANDETROLog.BufferSize = 3;
                for (int i = 1; i <= 5; i++)
                    LANDETROLog.LogInfo("line {0} {1}", i, mark);
                LANDETROLog.LogException(new Exception("again " + mark));
                log = ReadLog();
                Assert.DoesNotContain("line 2 " + mark, log);
                int line3 = log.IndexOf("line 3 " + mark), line4 = log.IndexOf("line 4 " + mark), line5 = log.IndexOf("line 5 " + mark);
                Assert.True(0 <= line3 && line3 < line4 && line4 < line5 && line5 < log.IndexOf("again " + mark));
            }
            finally
            {
                // Put back even when an assertion fails, since the static settings would otherwise
                // change how later tests log.
                LANDETROLog.BufferSize = bufferSize;
                LANDETROLog.IsDebugEnabled = true;
            }
        }

        [Fact]
        public void RollsOverIntoCompressedBackups()
        {
            string backup = Path.Combine(Path.GetDirectoryName(typeof(LANDETROLog).Assembly.Location), "DebugLogs",
                Path.GetFileNameWithoutExtension(LANDETROLog.LogFile.Replace('\\', '/')) + "_1.bak.gz");
            // A backup left by an earlier run would satisfy the assertion, so it is removed first.
            File.Delete(backup);
            int old = LANDETROLog.MaxFileSize;
            string mark = Guid.NewGuid().ToString();
            try
            {
                LANDETROLog.LogInfo("before {0}", mark);
                // The "before" line has already made the file bigger than 10, so the next entry
                // rolls it over. The old content goes compressed into the backup and "after"
                // starts a new file.
                LANDETROLog.MaxFileSize = 10;
                LANDETROLog.LogInfo("after {0}", mark);
            }
            finally
            {
                LANDETROLog.MaxFileSize = old;
            }
            using (var gz = new GZipStream(File.OpenRead(backup), CompressionMode.Decompress))
                Assert.Contains("before " + mark, new StreamReader(gz).ReadToEnd());
            Assert.DoesNotContain("before " + mark, ReadLog());
            Assert.Contains("after " + mark, ReadLog());
        }

        [Fact]
        public void LoadsTheLogApiNamedInCrmiIni()
        {
            string dir = Path.Combine(Path.GetTempPath(), "crmi" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string here = Path.GetDirectoryName(typeof(LoggingTests).Assembly.Location);
            // The new domain loads its assemblies from dir, so every DLL in the test folder is
            // copied there, including this test assembly, which holds RecordingLogApi.
            foreach (string f in Directory.GetFiles(here, "*.dll"))
                File.Copy(f, Path.Combine(dir, Path.GetFileName(f)));
            File.WriteAllText(Path.Combine(dir, "crmiini.xml"),
                "<Initialization><LogApi>" + Path.GetFileName(typeof(LoggingTests).Assembly.Location) + "</LogApi></Initialization>");

            // The domain's ApplicationBase is dir, so its LANDETROLog finds the crmiini.xml
            // written there and loads this assembly's LogApiImpl as its back end.
            AppDomain domain = AppDomain.CreateDomain("crmi", null, new AppDomainSetup { ApplicationBase = dir });
            try
            {
                var probe = (LogApiProbe)domain.CreateInstanceAndUnwrap(typeof(LogApiProbe).Assembly.FullName, typeof(LogApiProbe).FullName);
                string received = probe.Run();
                Assert.StartsWith("I:info 1;W:warn;E:Exception: System.InvalidOperationException: boom", received);
            }
            finally
            {
                // Unloads the domain even when the assertion fails, releasing the assemblies it
                // loaded from the copied folder.
                AppDomain.Unload(domain);
            }
        }
    }
}
