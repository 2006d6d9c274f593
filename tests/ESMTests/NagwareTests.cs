/*
 * Runs the console's initializer with a RecordingFramework, which keeps every request and shared
 * object, and checks the licence reminder it shows. The first test checks the shared licence
 * flags, the reminder's status text, and the requests sent when the reminder is left through its
 * key link or through OK. The second test writes computers, a SQL Server group and a statistics
 * file, then checks the totals the licence data adds up from them. GeneralTests also uses
 * RecordingFramework.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using CalvaTro;
using CalvaTro.UI;
using monitorop;
using monitorop.MonitorData;
using Nagware;
using selmcrmi;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// A framework that keeps the requests and shared objects it is given.
    /// </summary>
    class RecordingFramework : IFramework
    {
        /// <summary>
        /// Each request is kept as recipient, method and comma-joined arguments, separated by
        /// blanks; a null argument list gives an empty tail.
        /// </summary>
        public List<string> Requests = new List<string>();
        public Dictionary<string, object> Shared = new Dictionary<string, object>();
        public ServicesManager ServicesManager { get { return null; } }
        public PageControl GetPagePart(string id) { return null; }
        /// <summary>
        /// This overload records the same way as the one it forwards to, with loadPlugin set to
        /// true.
        /// </summary>
        public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, params object[] list) { return SendRequest(senderId, recipientId, method, bringToFront, true, list); }
        public object SendRequest(string senderId, string recipientId, string method, bool bringToFront, bool loadPlugin, params object[] list)
        {
            Requests.Add(recipientId + " " + method + " " + string.Join(",", list ?? new object[0]));
            return null;
        }
        public void BroadcastRequest(string senderId, string method, params object[] list) { }
        public void SetStatusBar(string text, int progress, bool marquee) { }
        public void SetStatusBarEx(string text, byte section) { }
        public void ShowBottomNoteBar(string text, BottomNoteType type, EventHandler handler) { }
        public void HideBottomNoteBar() { }
        /// <summary>
        /// Always reports a hidden note with empty text.
        /// </summary>
        public void GetBottomNoteBarInfo(out bool Visible, out string Text, out BottomNoteType Type) { Visible = false; Text = ""; Type = BottomNoteType.Information; }
        public void SetSharedObject(string key, object value) { Shared[key] = value; }
        /// <summary>
        /// Reading a key that was never set throws, as the dictionary indexer does.
        /// </summary>
        public object GetSharedObject(string key) { return Shared[key]; }
        public void SetMenuItemState(string id, bool enabled, bool visible) { }
        public void SetStatusBarSaveImage(bool visible) { }
        public void RefreshMainFormTitle() { }
    }

    /// <summary>
    /// The licence reminder (046) as the console's initializer (014) runs it, with the stand-in
    /// licence validator that accepts no key.
    /// </summary>
    public class NagwareTests
    {
        [Fact]
        public void InitializerSharesTheLicenceFlagsShowsTheReminderAndSendsItsRequests()
        {
            RecordingFramework framework = new RecordingFramework();
            string status = null;
            Exception failure = null;
            // The reminder's link to enter a key asks for the licence page; then no quick start
            // wizard is asked for.
            UiThread.Run(() =>
            {
                UiThread.Every(() =>
                {
                    NWDialog reminder = UiThread.Form<NWDialog>();
                    if (reminder == null)
                        return false;
                    status = UiThread.Find<Label>(reminder, "labelStatus").Text;
                    UiThread.Click(UiThread.Find<LinkLabel>(reminder, "lnkUpdateKey"));
                    return true;
                }, ex => failure = ex);
                // The initializer runs on the UI thread while the Every callback reads the status
                // and clicks the reminder's key link once the reminder appears.
                new Initializer.AppInitializer().RunInitialization(framework);
            });
            Assert.Null(failure);
            Assert.Equal("The license key is not valid.", status);
            // With the key rejected, the licence counts as expired, W3C is allowed and the
            // connector is not.
            Assert.Equal(true, framework.Shared["licIsExpired"]);
            Assert.Equal(true, framework.Shared["licHasW3C"]);
            Assert.Equal(false, framework.Shared["licHasConnector"]);
            // The request for the licence page comes before the warning request.
            Assert.Equal(new[] { "idGeneral select showLicensePage", "idGeneral warnlicenseuser 7,0" }, framework.Requests);

            // Closed with OK, the reminder leaves the console to its quick start wizard.
            framework.Requests.Clear();
            UiThread.Run(() =>
            {
                UiThread.Every(() =>
                {
                    NWDialog reminder = UiThread.Form<NWDialog>();
                    if (reminder != null)
                        UiThread.Find<Button>(reminder, "btnOK").PerformClick();
                    // The callback is done only after it has found the reminder and pressed OK.
                    return reminder != null;
                }, ex => failure = ex);
                new Initializer.AppInitializer().RunInitialization(framework);
            });
            Assert.Null(failure);
            // Without the key link, the warning is followed by a request for the computers page's
            // initial wizard.
            Assert.Equal(new[] { "idGeneral warnlicenseuser 7,0", "idComputers select initWizard" }, framework.Requests);
        }

        [Fact]
        public void ReminderCountsTheConfiguredSourcesAndTheMonitoredEvents()
        {
            // Two computers and a SQL group with two servers are written as config objects, then
            // flushed and reloaded so GetLicenseData sees them.
            DObj computers = ConfigMgr.GetObject("ESM Settings.Computers");
            computers.GetObj(Guid.NewGuid().ToString()).Set("Name", "pc1");
            computers.GetObj(Guid.NewGuid().ToString()).Set("Name", "pc2");
            DObj sqlGroup = ConfigMgr.GetObject("ESM Settings.SQL Server Audit").GetObj(Guid.NewGuid().ToString());
            sqlGroup.Set("Name", "Databases");
            sqlGroup.GetObj(Guid.NewGuid().ToString()).Set("Name", "db1");
            sqlGroup.GetObj(Guid.NewGuid().ToString()).Set("Name", "db2");
            ConfigMgr.FlushSettings();
            ConfigMgr.RefreshSettings();
            // The statistics file's folder may not exist yet, so it is created before writing.
            Directory.CreateDirectory(Path.GetDirectoryName(XMLStatisticsWriter.LogStatsFile));
            using (StreamWriter writer = new StreamWriter(XMLStatisticsWriter.LogStatsFile))
                new XmlSerializer(typeof(List<MachineStats>)).Serialize(writer, new List<MachineStats> {
                    new MachineStats { Machine = "pc1", ScannedMessages = 100, CriticalSecMessages = 3, NoiseMessages = 40 },
                    new MachineStats { Machine = "pc2", ScannedMessages = 20, CriticalSecMessages = 1, NoiseMessages = 5 } });
            try
            {
                LicenseData data = StaticFunctions.GetLicenseData();
                // 4 counts pc1, pc2, db1 and db2; 120 is 100 + 20 scanned, 4 is 3 + 1 critical and
                // 45 is 40 + 5 noise.
                Assert.Equal(4, data.TotalComputersScanned);
                Assert.Equal(120, data.TotalEvents);
                Assert.Equal(4, data.TotalCriticalEvents);
                Assert.Equal(45, data.TotalNoiseEvents);
            }
            finally
            {
                // The statistics file and settings folder are removed and the settings reloaded,
                // so the next test starts without them.
                File.Delete(XMLStatisticsWriter.LogStatsFile);
                Directory.Delete(ConfigMgr.SettingsFolder, true);
                ConfigMgr.RefreshSettings();
            }
        }
    }
}
