/*
 * Runs the command-line configuration tasks for the event-management product: license, alert mail
 * server, administrator email, service install, start and stop, enable and disable, Start Menu
 * shortcuts and computer counts. Most public methods return an int status where 0 means success
 * and -1 failure, and they log exceptions instead of letting them escape. Settings are changed
 * through selmcrmi objects and generated settings singletons. Some changes are persisted at once
 * (SaveUpdates, UpdateUser, ConfigMgr.FlushSettings), while others are only marked modified.
 * Service names come from Branding, and service work goes through sc.exe and ServiceController:
 * InstallService chains into StartService, and disabling chains KillUI and StopService.
 * Executables, icons and result files are located relative to the current directory.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers;
using selmcrmi;

namespace ESMCmdConfig
{
    class ConfigMethods
    {
        public static string output = "";

        /// <summary>
        /// Method to set the license of ESM
        /// </summary>
        /// <param name="licenseKey">Type: String</param>
        /// <returns>0 success or -1 error</returns>
        public static int SetLicense(string licenseKey)
        {
            // Any exception from creating the licensing object, assigning the key or saving it
            // becomes -1 after its message is logged. Nothing is rethrown.
            try
            {
                selmcrmi.Licensing objLic = new selmcrmi.Licensing();
                objLic.LicenseKey = licenseKey;
                // SaveUpdates is the only persisting step here. The caller passes "" when no key
                // option was given, and that value still reaches this call.
                objLic.SaveUpdates();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't set license key : {0} ", ex.Message);
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Method to set mail server
        /// </summary>
        /// <param name="mailServerName">Type: String</param>
        /// <param name="senderMail">Type: String</param>
        /// <param name="port">Type: String</param>
        /// <param name="usingAuth">Type: bool</param>
        /// <param name="username">Type: String</param>
        /// <param name="password">Type: String</param>
        /// <returns>0</returns>
        public static int SetMailServer(string mailServerName, string senderMail, string port, 
            bool usingAuth, string username, string password)
        {
            // The port falls back to 25, the standard SMTP port, when the text is empty or cannot
            // be parsed. For example, "587" gives 587, while "abc" (format error) or "99999999999"
            // (overflow) is swallowed by the empty catch and leaves 25.
            int portNumber = 25;
            if (!String.IsNullOrEmpty(port))
            {
                try
                {
                    portNumber = Int32.Parse(port);
                }
                catch
                {
                }
            }

            // Nothing below assigns result, so the method returns 0 on every path and failures
            // show up only in the log.
            int result = 0;
            try
            {
                // Flags the server list as modified and clears every existing entry before the new
                // server object is built. Nothing in this method flushes settings; Main calls
                // ConfigMgr.FlushSettings after the operation finishes.
                NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.O_Servers._DObj.IsModified = true;
                NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.O_Servers._DObj.Objs.Clear();

                // The constructor receives the sanitized name, while the Name property keeps the
                // text exactly as typed.
                C_Server server = new C_Server(Utils.SanitizeString(mailServerName));
                server.Name = mailServerName;
                server.Port = portNumber;
                server.LogonRequired = usingAuth;
                server.Username = username;
                // Stored encrypted: the alerter (020) and AlertUtils (021) decrypt it.
                server.Password = EncryptionModule.Encrypter.Encrypt(password);
                server.SenderEmail = senderMail;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't set mail server : {0}", ex.Message);
            }
            
            return result;
        }

        /// <summary>
        /// Method to set admin email
        /// </summary>
        /// <param name="email">Type: String</param>
        /// <returns>0 success or -1 error</returns>
        public static int SetAdminEmail(string email)
        {
            LANDETROLog.LogInfo("Set Admin Email >>"); 
            int result = 0;
            try
            {
                selmcrmi.UsersSettings.UsersManager um = new selmcrmi.UsersSettings.UsersManager();
                // The account is looked up by its fixed built-in name. If the lookup returns null,
                // nothing is written and the result is -1.
                selmcrmi.UsersSettings.User user = um.GetUserByName("EventsManagerAdministrator");
                if (user != null)
                {
                    user.EmailAddress = email;                    
                    // The changed user is written back through the same manager instance that
                    // returned it.
                    um.UpdateUser(user);
                }
                else
                {
                    result = -1;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't set admin email: {0}", ex.Message);
                result = -1;
            }
            LANDETROLog.LogInfo("<< Set Admin Email");
            return result;
        }

        /// <summary>
        /// Method to install service
        /// </summary>
        /// <param name="username">Type: String</param>
        /// <param name="password">Type: String</param>
        /// <param name="serviceType">Type: ServiceType</param>
        /// <returns>0 success or -1 error</returns>
        public static int InstallService(string username, string password, ServiceType serviceType)
        {

            int result = 0;
            try
            {
                LANDETROLog.LogInfo("Install Service >>");
                if (serviceType == ServiceType.ESMCollector)
                {
                    LANDETROLog.LogInfo("Service name: Esm Collector");
                }
                else
                {
                    LANDETROLog.LogInfo("Service name: Esm Monitor");
                }
                string command = "sc.exe";
                // Two sc.exe argument templates. sc requires a space after each "option=" token.
                // The first runs the service under the given account and password. The second
                // omits obj= and password=, so sc uses its default LocalSystem account. Both make
                // the service start automatically and depend on RpcSs and Netman, with sc
                // separating dependencies by '/'.
                string strParamsLocalAccount = "create \"{0}\" binPath= \"{1}\" start= auto depend= \"RpcSs/Netman\" DisplayName= \"{2}\" obj= \"{3}\" password= \"{4}\"";
                string strParamsSystemAccount = "create \"{0}\" binPath= \"{1}\" start= auto depend= \"RpcSs/Netman\" DisplayName= \"{2}\"";
                string fullCommandParams = "";
                string exePath = "";
                string displayName = "";
                string serviceName = "";

                System.Diagnostics.Process process = new System.Diagnostics.Process();
                selmcrmi.Branding branding = new Branding();
                // ESMCollector maps to the "ServiceName" branding entry and esmproc.exe. Every
                // other value maps to "ServiceESMMonitor" and ESMMgr.exe. StartService and
                // StopService use the same mapping.
                if (serviceType == ServiceType.ESMCollector)
                {
                    serviceName = branding.GetProperty("ServiceName");
                    displayName = branding.GetProperty("ProductNameShort");
                    exePath = Directory.GetCurrentDirectory() + "\\esmproc.exe";
                }
                else
                {
                    serviceName = branding.GetProperty("ServiceESMMonitor");
                    displayName = branding.GetProperty("ProductNameShort") + " Monitor";
                    exePath = Directory.GetCurrentDirectory() + "\\ESMMgr.exe";
                }
                
                // Only the case where both are empty selects the system account. A user with an
                // empty password, or the reverse, goes through the account template with an empty
                // quoted value.
                if (username == "" && password == "")
                {
                    fullCommandParams = string.Format(strParamsSystemAccount, serviceName, exePath, displayName);
                    LANDETROLog.LogInfo("Executing command" + command + " " + fullCommandParams);
                }
                else
                {
                    // User and password are escaped because they sit inside double quotes in the
                    // template. Service name, path and display name are inserted unchanged.
                    fullCommandParams = string.Format(strParamsLocalAccount, serviceName, exePath, displayName, EscapeArgument(username), EscapeArgument(password));
                    // The logged copy is formatted again with asterisks in place of the password,
                    // so the real password is not written to the log.
                    LANDETROLog.LogInfo("Executing command" + command + " " + string.Format(strParamsLocalAccount, serviceName, exePath, displayName, EscapeArgument(username), "********"));
                    
                }

                // sc.exe installs the service
                process.StartInfo.FileName = command;
                process.StartInfo.Arguments = fullCommandParams;
                process.StartInfo.CreateNoWindow = false;
                process.Start();
                // This blocks until sc.exe exits. A nonzero exit code skips the start and the
                // result becomes -1.
                process.WaitForExit();

                //verify that the service was installed
                if(process.ExitCode == 0)
                {
                    // On exit code 0 the new service is started at once. ExecuteRegisterService
                    // later calls StartService again, which only calls Start when the status is
                    // Stopped or StopPending.
                    result = StartService(serviceType);
                }
                else
                {
                    LANDETROLog.LogError("Couldn't create service: sc.exe exit code {0}", process.ExitCode);
                    result = -1;
                }
                LANDETROLog.LogInfo("<< Install Service");
            }
            catch (Exception ex)
            {
                // Failures to launch sc.exe or wait for it also land here, for example when sc.exe
                // cannot be found on the path.
                LANDETROLog.LogError("Couldn't create service: {0}", ex.Message);
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Method to escape a value placed between quotes on a command line
        /// </summary>
        /// <param name="value">Type: String</param>
        /// <returns>Type: String</returns>
        private static string EscapeArgument(string value)
        {
            // Null and empty values are returned unchanged, so an empty password becomes password=
            // "".
            if (string.IsNullOrEmpty(value))
                return value;

            // Follows the standard Windows argument-parsing rules. A run of backslashes is literal
            // unless a double quote follows it, and the template's closing quote counts as one.
            // The run is counted first and written only once the next character is known.
            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // A quote preceded by n backslashes needs 2n+1 of them, so both the backslashes
                // and the quote survive parsing. For example, a\"b becomes a\\\"b.
                if (ch == '"')
                    sb.Append('\\', backslashes * 2 + 1);
                else
                    sb.Append('\\', backslashes);
                sb.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled because the template's closing quote follows them.
            // For example, x\ becomes x\\, so the quote still ends the value.
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        /// <summary>
        /// Method to start a service
        /// </summary>
        /// <param name="serviceType">Type: ServiceType</param>
        /// <returns>0 success or -1 error</returns>
        public static int StartService(ServiceType serviceType)
        {
            LANDETROLog.LogInfo("Start Service >>");
            int result = 0;
            try
            {
                selmcrmi.Branding branding = new Branding();
                // The controller is not validated when it is built. A service that does not exist
                // surfaces as an exception when Status is read, which gives -1.
                System.ServiceProcess.ServiceController sc = null;
                if (serviceType == ServiceType.ESMCollector)
                {
                    sc = new System.ServiceProcess.ServiceController(branding.GetProperty("ServiceName"));
                }
                else
                {
                    sc = new System.ServiceProcess.ServiceController(branding.GetProperty("ServiceESMMonitor"));
                }

                if (sc != null)
                {
                    // Only Stopped or StopPending leads to Start. Running, StartPending, Paused
                    // and similar states are left alone and still count as success.
                    if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Stopped ||
                        sc.Status == System.ServiceProcess.ServiceControllerStatus.StopPending)
                    {
                        LANDETROLog.LogInfo("Service is stopped. Starting service."); 
                        sc.Start();
                    }
                }
                // ServiceController.Start returns without waiting for Running. This 2000 ms pause
                // runs on every path that did not throw, whether or not Start was called.
                System.Threading.Thread.Sleep(2000);
                LANDETROLog.LogInfo("<< Start Service");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't start service: {0}", ex.Message); 
                result = -1;
            }
            return result;
        }


        /// <summary>
        /// Method to set the state of ESM
        /// </summary>
        /// <param name="enable">Type: bool</param>
        /// <param name="message">Type: String</param>
        /// <returns>0 success or -1 error</returns>
        public static int SetStateESM(bool enable, string message)
        {
            int result = 0;

            bool stopServiceResult = true;
            bool killUIResult = true;
            
            try
            {
                // Enabling writes Enabled=true and flushes it before starting the monitor and then
                // the collector. StartService catches its own errors and its results are not
                // checked, so enabling returns 0 unless the settings write throws.
                if (enable)
                {
                    NSESMSettings.NSAdvancedSettings.NSMainApp.O_MainApp._DObj.IsModified = true;
                    NSESMSettings.NSAdvancedSettings.NSMainApp.O_MainApp.Enabled = enable;
                    selmcrmi.ConfigMgr.FlushSettings();
                    StartService(ServiceType.ESMMonitor);
                    StartService(ServiceType.ESMCollector);
                }
                else
                {
                    // The console UI is killed first, then the collector and the monitor are
                    // stopped. A failed stop only prints a console warning and never changes the
                    // result.
                    killUIResult = KillUI();
                    stopServiceResult = StopService(ServiceType.ESMCollector);
                    stopServiceResult = StopService(ServiceType.ESMMonitor);

                    if (!stopServiceResult)
                    {
                        Console.WriteLine("Couldn't stop LANDETRO EventsManager services or the services are already stopped.");
                    }

                    // The disabled state is stored only when KillUI returned true, which includes
                    // the case where no UI was running. A failed kill leaves the setting as it was
                    // and returns -1.
                    if (killUIResult)
                    {
                        NSESMSettings.NSAdvancedSettings.NSMainApp.O_MainApp._DObj.IsModified = true;
                        NSESMSettings.NSAdvancedSettings.NSMainApp.O_MainApp.Enabled = enable;
                        selmcrmi.ConfigMgr.FlushSettings();

                        // An empty message leaves the stored disabled message as it was.
                        if (message != "")
                        {
                            NSESMSettings.NSAdvancedSettings.NSMainApp.O_MainApp.DisabledMessage = message;
                        }
                    }
                    else
                    {
                        Console.WriteLine("Couldn't stop LANDETRO EventsManager Console Management.");
                        result = -1;
                    }

                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't set esm state : {0}", ex.Message);
                result = -1;
            }

            return result;
        }

        /// <summary>
        /// Method to stop service
        /// </summary>
        /// <param name="serviceType">Type: ServiceType</param>
        /// <returns>true success or false error</returns>
        private static bool StopService(ServiceType serviceType)
        {
            LANDETROLog.LogInfo("Stop Service >>");
            bool result = true;
            try
            {
                selmcrmi.Branding branding = new Branding();
                System.ServiceProcess.ServiceController sc = null;
                if (serviceType == ServiceType.ESMCollector)
                {
                    sc = new System.ServiceProcess.ServiceController(branding.GetProperty("ServiceName"));
                }
                else
                {
                    sc = new System.ServiceProcess.ServiceController(branding.GetProperty("ServiceESMMonitor"));
                }
                
                if (sc != null)
                {
                    // Refresh reads the current state, so the check below does not rely on a
                    // cached status.
                    sc.Refresh();                    
                    // Stop is only requested when the service is neither Stopped nor StopPending.
                    // An already stopped service needs no call and still returns true.
                    if (!(sc.Status == System.ServiceProcess.ServiceControllerStatus.Stopped ||
                          sc.Status == System.ServiceProcess.ServiceControllerStatus.StopPending))
                    {
                        LANDETROLog.LogInfo("Service is running. Stop service.");
                        sc.Stop();
                    }

                    // Waits while the status reads StopPending, re-reading it every 500 ms. The
                    // loop ends only when the status leaves that state.
                    while (sc.Status == System.ServiceProcess.ServiceControllerStatus.StopPending)
                    {
                        System.Threading.Thread.Sleep(500);
                        sc.Refresh();
                    }
                }
                LANDETROLog.LogInfo("<< Stop Service");
            }
            catch (Exception ex)
            {
                result = false;
                LANDETROLog.LogError("Couldn't stop service: {0}", ex.Message);
            }
            return result;
        }


        /// <summary>
        /// Method to check if ESM UI is opened
        /// </summary>
        /// <returns>true opened or false closed</returns>
        public static bool CheckUIIsOpened()
        {
            // Matches any process whose name contains "esmui" (an ordinal, case-sensitive
            // substring test on the name without ".exe"). The scan stops at the first match.
            bool result = false;
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
            foreach (System.Diagnostics.Process process in processes)
            {
                if (ProcessNameOf(process).Contains("esmui"))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The name of a listed process, or "" when it has ended since it was listed: Mono reads
        /// the name only when asked, and throws for a process that is gone.
        /// </summary>
        private static string ProcessNameOf(System.Diagnostics.Process process)
        {
            try
            {
                return process.ProcessName;
            }
            catch (InvalidOperationException)
            {
                return "";
            }
        }

        /// <summary>
        /// Method to kill ESM UI
        /// </summary>
        /// <returns>true succes or false error</returns>
        private static bool KillUI()
        {
            // Kills only the first matching process and returns true when none is found. An
            // exception from Kill, such as access denied or a process that has already exited,
            // makes the result false.
            bool result = true;
            try
            {
                System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcesses();
                foreach (System.Diagnostics.Process process in processes)
                {
                    if (ProcessNameOf(process).Contains("esmui"))
                    {
                        Console.WriteLine("Landetro EventsManager Console Management is running. Proccess will be killed.");
                        process.Kill();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Couldn't kill ESM UI: {0}", ex.Message); 
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Method to create ESM shortcuts in the StartMenu
        /// </summary>
        /// <returns>0 success or -1 error</returns>
        public static int CreateShorcut()
        {
            int result = 0;
            try
            {
                LANDETROLog.LogInfo("Create Shorcut >>");
                selmcrmi.Branding branding = new Branding();
                // The group folder is the product's short name under the user's Start Menu
                // Programs folder.
                string destDir = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Programs\\";
                string dirName = branding.GetProperty("ProductNameShort");
                
                string pathExeManConsole = Directory.GetCurrentDirectory() + "\\esmui.exe";
                string pathIcoManConsole = Directory.GetCurrentDirectory() + "\\Data\\Graphics\\esm.ico";
                string nameManConsole = Properties.Resources.ManagementConsole;

                string pathExeTrouble = Directory.GetCurrentDirectory() + "\\trouble.exe";
                string pathIcoTrouble = Directory.GetCurrentDirectory() + "\\Data\\Graphics\\trouble.ico";
                string nameTrouble = Properties.Resources.Troubleshooter;
              
                string pathShortCutHelpFile = ReturnHelpFilePath();
                string nameHelpFile = Properties.Resources.UserManual;
                
                string urlReports = "http://www.vendor.example/eventsmanager/esmreportpack.htm";
                string nameReports = Properties.Resources.Reporting;

                // Any existing group folder is deleted with all its contents, so every run
                // rebuilds the shortcut set from scratch.
                if (Directory.Exists(destDir + dirName))
                {
                    LANDETROLog.LogInfo("Directory exists. Deleting the folder");
                    Directory.Delete(destDir + dirName, true);
                }
                LANDETROLog.LogInfo("Create directory in StartMenu");
                Directory.CreateDirectory(destDir + dirName);

                // When esmui.exe is absent, the folder is still recreated but left empty, and the
                // result stays 0.
                if (File.Exists(pathExeManConsole)) //esmui
                {
                    IWshRuntimeLibrary.WshShellClass wshShell = new IWshRuntimeLibrary.WshShellClass();
                    
                    LANDETROLog.LogInfo("Create shortcut for ESM ManagementConsole");
                    // Create a shortcut for ManagementConsole
                    IWshRuntimeLibrary.IWshShortcut shortCutManConsole = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(destDir + dirName + "\\" + nameManConsole + ".lnk");
                    shortCutManConsole.Description = nameManConsole;
                    shortCutManConsole.IconLocation = pathIcoManConsole;
                    shortCutManConsole.TargetPath = pathExeManConsole;
                    shortCutManConsole.Save();

                    LANDETROLog.LogInfo("Create shortcut for Troubleshooter");
                    // Create a shortcut for Troubleshooter
                    IWshRuntimeLibrary.IWshShortcut shortCutTrouble = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(destDir + dirName + "\\" + nameTrouble + ".lnk");
                    shortCutTrouble.Description = nameTrouble;
                    shortCutTrouble.IconLocation = pathIcoTrouble;
                    shortCutTrouble.TargetPath = pathExeTrouble;
                    shortCutTrouble.Save();
                    
                    LANDETROLog.LogInfo("Create shortcut for Helpfile");
                    // Create a shortcut for HelpFile
                    IWshRuntimeLibrary.IWshShortcut shortcutHelp = (IWshRuntimeLibrary.IWshShortcut)wshShell.CreateShortcut(destDir + dirName + "\\" + nameHelpFile + ".lnk");
                    shortcutHelp.Description = nameHelpFile;
                    shortcutHelp.TargetPath = pathShortCutHelpFile;
                    shortcutHelp.Save();

                    LANDETROLog.LogInfo("Create shortcut for Reporting");
                    // Create a shortcut for Reporting                    
                    IWshRuntimeLibrary.IWshURLShortcut shortcutReport = (IWshRuntimeLibrary.IWshURLShortcut)wshShell.CreateShortcut(destDir + dirName + "\\" + nameReports + ".url");
                    shortcutReport.TargetPath = urlReports;
                    shortcutReport.Save();

                    LANDETROLog.LogInfo("<< Create Shorcut");
                }
            }
            catch (Exception ex)
            {
                result = -1;
                LANDETROLog.LogError("Couldn't create shorcuts: {0}", ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Method to return the helpfile path
        /// </summary>
        /// <returns>Type: String</returns>
        private static string ReturnHelpFilePath()
        {
            string strReturn = "";
            selmcrmi.GlobalConfig gc = new GlobalConfig();
            // The topics file is read from the data folder. The help path is HomeFolder joined to
            // the HelpFile value with no separator added.
            string filename = gc.DataFolder + "\\toolcfg_helpTopics.xml";

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // A null resolver keeps the XML loader from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            try
            {
                xmlDoc.Load(filename);
                strReturn = gc.HomeFolder + GetHelpTopicValue(xmlDoc, "HelpFile");
            }
            catch (Exception ex)
            {
                // A missing or malformed file is logged and produces "" instead of an exception.
                LANDETROLog.LogError(ex.Message);
            }
            return strReturn;
        }

        /// <summary>
        /// Method to get help topic value
        /// </summary>
        /// <param name="xmlDoc">Type: XmlDocument</param>
        /// <param name="name">Type: String</param>
        /// <returns>Type: String</returns>
        private static string GetHelpTopicValue(System.Xml.XmlDocument xmlDoc, string name)
        {
            // The XPath selects the first element with this name directly under a HelpTopics root.
            // If there is none, the result is "".
            System.Xml.XmlNode node = xmlDoc.SelectSingleNode("/HelpTopics/" + name);
            if (node != null)
                return node.InnerText;

            return "";
        }

        /// <summary>
        /// Method to remove ESM shortcuts from StartMenu
        /// </summary>
        /// <returns>0 success or -1 error</returns>
        public static int RemoveShortCuts()
        {
            int result = 0;
            try
            {
                LANDETROLog.LogInfo("Remove Shorcuts >>"); 
                selmcrmi.Branding branding = new Branding();
                string destDir = Environment.GetFolderPath(Environment.SpecialFolder.StartMenu) + "\\Programs\\";
                string dirName = branding.GetProperty("ProductNameShort");

                // A group folder that does not exist is not an error, and the result stays 0.
                if (Directory.Exists(destDir + dirName))
                {
                    LANDETROLog.LogInfo("Directory exists. Deleting the folder");
                    Directory.Delete(destDir + dirName, true);
                }
                LANDETROLog.LogInfo("Remove Shorcuts <<");
            }
            catch (Exception ex)
            {
                result = -1;
                LANDETROLog.LogError("Couldn't remove shorcuts: {0}", ex.Message);
            }
            return result;
        }



        /// <summary>
        /// Method to get the number of computers
        /// </summary>
        /// <param name="filename">Type: String</param>
        /// <returns>0 success or -1 error</returns>
        public static int GetNumberComputers(string filename)
        {
            try
            {
                // The counts are always printed. The file is written only when a filename was
                // given.
                Console.WriteLine("Servers: " + ComputerTypes.ServersCount);
                Console.WriteLine("Workstations: " + ComputerTypes.WorkstationsCount);
                
                if (filename != "")
                {
                    CountComputers counts = new CountComputers();
                    counts.Workstations = ComputerTypes.WorkstationsCount;
                    counts.Servers = ComputerTypes.ServersCount;

                    // The file is relative to the current directory, and an existing file with
                    // that name is deleted before it is rewritten.
                    if (File.Exists(Directory.GetCurrentDirectory() + "\\" + filename))
                    {
                        File.Delete(Directory.GetCurrentDirectory() + "\\" + filename);
                    }

                    // XmlSerializer writes a CountComputers root element with Workstations and
                    // Servers child elements taken from the public properties.
                    System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(CountComputers));
                    TextWriter writer = new StreamWriter(Directory.GetCurrentDirectory() + "\\" + filename);
                    serializer.Serialize(writer, counts);
                    writer.Close();

                    Console.WriteLine("Result file: " + Directory.GetCurrentDirectory() + "\\" + filename);
                }

            }
            catch (Exception ex)
            {
                
                LANDETROLog.LogError("Error on Get Number of Computers: {0}", ex.Message);
                return -1;
            }
            return 0;
        }
    }

    /// <summary>
    /// Class to store the number of workstations and servers
    /// </summary>
    public class CountComputers
    {
        public int Workstations { get; set; }
        public int Servers { get; set; }

        /// <summary>
        /// XmlSerializer requires this public parameterless constructor.
        /// </summary>
        public CountComputers() 
        {
        }
    }
}
