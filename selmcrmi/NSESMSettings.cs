using selmcrmi;

// The "ESM Settings" tree: one static O_* class per settings object, stored by ConfigMgr under the
// path its namespaces spell ("ESM Settings.Advanced Settings.Main App" for NSAdvancedSettings.
// NSMainApp.O_MainApp). Each property reads its value or the default shown, and writing marks the
// object for the next ConfigMgr.FlushSettings.

namespace NSESMSettings.NSAdvancedSettings.NSAdvancedRequests
{
    /// <summary>
    /// Requests to the vendor's site. Off by default: then nothing is sent.
    /// </summary>
    public static class O_AdvancedRequests
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Advanced Requests"); } }
        public static bool Enabled { get { return _DObj.Get("Enabled", false); } set { _DObj.Set("Enabled", value); } }
        public static string Link_BuyNow { get { return _DObj.Get("Link_BuyNow", "http://www.vendor.example/eventsmanager/buy.htm"); } set { _DObj.Set("Link_BuyNow", value); } }
        public static string Link_CallHome { get { return _DObj.Get("Link_CallHome", "http://www.vendor.example/eventsmanager/autocheck.htm"); } set { _DObj.Set("Link_CallHome", value); } }
        public static string Link_Register { get { return _DObj.Get("Link_Register", "http://www.vendor.example/eventsmanager/register.htm"); } set { _DObj.Set("Link_Register", value); } }
        public static string Link_Resellers { get { return _DObj.Get("Link_Resellers", "http://www.vendor.example/eventsmanager/resellers.htm"); } set { _DObj.Set("Link_Resellers", value); } }
        public static string ProductAcronym { get { return _DObj.Get("ProductAcronym", "ESM"); } set { _DObj.Set("ProductAcronym", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSComputers
{
    public static class O_Computers
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Computers"); } }
        /// <summary>"1": groups sorted by name.</summary>
        public static string SortGroup { get { return _DObj.Get("SortGroup", "0"); } set { _DObj.Set("SortGroup", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSEventBrowsers
{
    public static class O_EventBrowsers
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Event Browsers"); } }
        /// <summary>Where the event description shows: 0 off, 1 right, 2 bottom.</summary>
        public static int DescriptionLocation { get { return _DObj.Get("DescriptionLocation", 2); } set { _DObj.Set("DescriptionLocation", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSImportExport
{
    public static class O_ImportExport
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Import Export"); } }
        public static string EsmInstanceId { get { return _DObj.Get("EsmInstanceId", ""); } set { _DObj.Set("EsmInstanceId", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSInitializer
{
    public static class O_Initializer
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Initializer"); } }
        /// <summary>"1": the quick start wizard opens with the console.</summary>
        public static string ShowAtStartup { get { return _DObj.Get("ShowAtStartup", "1"); } set { _DObj.Set("ShowAtStartup", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSMainApp
{
    public static class O_MainApp
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Main App"); } }
        public static bool Enabled { get { return _DObj.Get("Enabled", true); } set { _DObj.Set("Enabled", value); } }
        public static string DisabledMessage { get { return _DObj.Get("DisabledMessage", ""); } set { _DObj.Set("DisabledMessage", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSMonitor
{
    public static class O_Monitor
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Monitor"); } }
        /// <summary>Port of the monitor's remoting server.</summary>
        public static string ServerPort { get { return _DObj.Get("ServerPort", "7787"); } set { _DObj.Set("ServerPort", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSPerformance
{
    public static class O_Performance
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Performance"); } }
        public static int WinW3CScannThreads { get { return _DObj.Get("WinW3CScannThreads", 4); } set { _DObj.Set("WinW3CScannThreads", value); } }
        /// <summary>Working set, in bytes, the processor service keeps under.</summary>
        public static long MaxWorkingSet { get { return _DObj.Get("MaxWorkingSet", 1073741824L); } set { _DObj.Set("MaxWorkingSet", value); } }
    }
}

namespace NSESMSettings.NSAdvancedSettings.NSUsersAndGroups
{
    public static class O_UsersAndGroups
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Advanced Settings.Users And Groups"); } }
        /// <summary>Name of the user that gets the service's own alerts.</summary>
        public static string EventsManagerAdministrator { get { return _DObj.Get("EventsManagerAdministrator", "EventsManagerAdministrator"); } set { _DObj.Set("EventsManagerAdministrator", value); } }
    }
}

namespace NSESMSettings.NSDatabaseOperations
{
    /// <summary>
    /// The scheduled database operations, one child each.
    /// </summary>
    public static class O_DatabaseOperations
    {
        public static DObj _DObj { get { return ConfigMgr.GetObject("ESM Settings.Database Operations"); } }
    }
}
