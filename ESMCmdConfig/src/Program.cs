/*
 * Entry point of the command-line configuration tool. Main wraps the arguments in
 * CmdLineCommon.Params and checks once whether the management console process is running.
 * ProcessParams then dispatches on the lower-cased /op value to an Execute helper, which reads its
 * own options and calls the matching ConfigMethods method. License, alerting, admin email and
 * service registration are refused while the console is open. Each helper yields 0 or -1, which
 * Main turns into a success or failure line before it always calls ConfigMgr.FlushSettings. Main
 * returns void, so the status is only printed.
 */
using System;


namespace ESMCmdConfig
{
    /// <summary>
    /// Selects which branding name and executable the ConfigMethods service methods use.
    /// </summary>
    public enum ServiceType { ESMCollector, ESMMonitor }

    class Program
    {
        /// <summary>
        /// Placeholder {0} is a heading (empty or "Invalid parameters"), {1} a line break and {2} a
        /// tab. For example, Format(fullCommandSyntax, "", "\n", "\t") prints one operation per
        /// line, indented by two tabs.
        /// </summary>
        static string fullCommandSyntax =
        " {0} {1} Syntax: {1} ESMCmdConfig.exe /op:registerService /user:<username> /pass:<password> {1}"
        + "{2}{2} /op:enable {1}{2}{2} /op:disable [/message:<message>] {1}{2}{2} /op:setLicense [/licenseKey:<key>] {1}"
        + "{2}{2} /op:configureAlerting /Server:<server> /SenderEmail:<email> [/Port:<port>] [/RequiresAuthentication<true|false>] [/User:<username>] [/Pass:<password>] {1}"
        + "{2}{2} /op:setAdminEmail /email:<email> {1}{2}{2} /op:CreateProgramGroupShortcuts {1}{2}{2} /op:RemoveProgramGroupShortcuts {1}{2}{2} /op:GetComputers [/filename:<filename>]{1}";

        static void Main(string[] args)
        {
            int retValue = 0;

            // The console check runs once before dispatch, so every operation sees the state from
            // program start.
            retValue = Program.ProcessParams(new CmdLineCommon.Params(args), ConfigMethods.CheckUIIsOpened());
            if (retValue == 0)
            {
                Console.WriteLine("\t-->The operation completed successfully !!!");
            }
            else
            {
                Console.WriteLine("\t-->The operation failed. Check the debuglogs !!!");
            }
            // Runs whatever the result, so settings changed in memory by the operation (for
            // example the mail server list) are flushed on failure too.
            selmcrmi.ConfigMgr.FlushSettings();
        }


        private static int ProcessParams(CmdLineCommon.Params parameters, bool uiOpened)
        {
            int retValue = 0;
            
            //Check the operation
            if (parameters.HasParameter("op"))
            {
                // Trimming and lower-casing make /op:RegisterService and "/op: registerservice"
                // select the same case, so every case label below has to be lower-case.
                string operation = parameters.FetchParamValue("op").Trim().ToLowerInvariant();
                switch (operation)
                {
                    //install the ESM service
                    case ("registerservice"):
                        {
                            // Operations that change license, alerting, admin email or services
                            // return -1 before doing anything while the console is open.
                            if (uiOpened)
                            {
                                Console.WriteLine("LANDETRO EventsManager Console Management is opened. Please close the application...");
                                return -1;
                            }
                            Console.WriteLine("Installing the LANDETRO EventsManager service...");
                            retValue = ExecuteRegisterService(parameters);
                            break;
                        }
                    //set the state of the ESM on
                    case ("enable"):
                        {
                            Console.WriteLine("Enabling LANDETRO EventsManager...");
                            retValue = ExecuteEnableESM();
                            break;
                        }
                    //set the state of the ESM off
                    case ("disable"):
                        {
                            // Disable is not guarded because SetStateESM kills the console process
                            // itself.
                            Console.WriteLine("Disabling LANDETRO EventsManager...");
                            retValue = ExecuteDisableESM(parameters);
                            break;
                        }
                    //set the license
                    case ("setlicense"):
                        {
                            if (uiOpened)
                            {
                                Console.WriteLine("LANDETRO EventsManager Console Management is opened. Please close the application...");
                                return -1;
                            }
                            Console.WriteLine("Setting license key for LANDETRO EventsManager....");
                            retValue = ExecuteSetLicense(parameters);
                            break;
                        }
                    //configure alerting
                    case ("configurealerting"):
                        {
                            if (uiOpened)
                            {
                                Console.WriteLine("LANDETRO EventsManager Console Management is opened. Please close the application...");
                                return -1;
                            }
                            Console.WriteLine("Configuring alerting for LANDETRO EventsManager...");
                            retValue = ExecuteConfigureAlerting(parameters);
                            break;
                        }
                    //set admin email
                    case ("setadminemail"):
                        {
                            if (uiOpened)
                            {
                                Console.WriteLine("LANDETRO EventsManager Console Management is opened. Please close the application...");
                                return -1;
                            }
                            Console.WriteLine("Setting administrator email  for LANDETRO EventsManager....");
                            retValue = ExecuteSetAdminEmail(parameters);
                            break;
                        }
                    //create shortcuts
                    case ("createprogramgroupshortcuts"):
                        {
                            Console.WriteLine("Creating program shortcuts for LANDETRO EventsManager....");
                            retValue = ExecuteCreateShorcut();
                            break;
                        }
                    //remove shortcuts
                    case ("removeprogramgroupshortcuts"):
                        {
                            Console.WriteLine("Removing program shortcuts for LANDETRO EventsManager....");
                            retValue = ExecuteRemoveShortcut();
                            break;
                        }
                    case ("getcomputers"):
                        {
                            Console.WriteLine("Getting number of computers for LANDETRO EventsManger...");
                            retValue = ExecuteGetComputers(parameters);
                            break;
                        }
                    // An unknown operation prints the full syntax with an empty heading and fails.
                    default:
                        {
                            ShowMessage(string.Format(fullCommandSyntax, "", "\n", "\t"));
                            retValue = -1;
                            break;
                        }

                }
            }
            else
            {
                // A missing /op option also prints the syntax and fails.
                ShowMessage(string.Format(fullCommandSyntax, "", "\n", "\t"));
                retValue = -1;
            }
            return retValue;
        }

        /// <summary>
        /// Method to return the number of computers
        /// </summary>
        /// <param name="parameters">Type: Params</param>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteGetComputers(CmdLineCommon.Params parameters)
        {
            // Without /filename the value stays "", and the counts are only printed to the
            // console.
            string filename = "";
            if (parameters.HasParameter("filename"))
            {
                filename = parameters.FetchParamValue("filename");
            }
            return ConfigMethods.GetNumberComputers(filename); 
        }

        /// <summary>
        /// Method to execute the disable esm operation
        /// </summary>
        /// <param name="parameters">Type: Params</param>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteDisableESM(CmdLineCommon.Params parameters)
        {
            // Without /message the value stays "", and SetStateESM leaves the stored disabled
            // message unchanged.
            string message = "";
            if (parameters.HasParameter("message"))
            {
                message = parameters.FetchParamValue("message");
            }
            return ConfigMethods.SetStateESM(false, message);
        }


        /// <summary>
        /// Method to execute the remove shortcut operation
        /// </summary>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteRemoveShortcut()
        {
            return ConfigMethods.RemoveShortCuts();
        }

        /// <summary>
        /// Method to execute the create shortcut operation
        /// </summary>
        /// <returns>0 sucess or -1 error</returns>
        private static int ExecuteCreateShorcut()
        {
            return ConfigMethods.CreateShorcut();
        }

        /// <summary>
        /// Method to execute the set admin email operation
        /// </summary>
        /// <param name="parameters">Type: Params</param>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteSetAdminEmail(CmdLineCommon.Params parameters)
        {   
            int retValue = 0;
            // /email is required. Without it, the syntax is shown and nothing is changed.
            if (parameters.HasParameter("email"))
            {
                string email = parameters.FetchParamValue("email");
                retValue = ConfigMethods.SetAdminEmail(email);
            }
            else
            {
                ShowMessage(string.Format(fullCommandSyntax, "Invalid parameters", "\n", "\t"));
                retValue = -1;
            }
            return retValue;
        }

        /// <summary>
        /// Method to execute the configure alerting operation
        /// </summary>
        /// <param name="parameters">Type: Params</param>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteConfigureAlerting(CmdLineCommon.Params parameters)
        {
            int retValue = 0;
            // Server and sender email are required. The port is optional and stays "", which makes
            // SetMailServer use 25.
            if (parameters.HasParameter("server") && parameters.HasParameter("senderemail"))
            {
                //default value for port
                string mailServerPort = "";
                string username = "";
                string passw = "";
                string mailServerName = "";
                string senderEmail = "";

                mailServerName = parameters.FetchParamValue("server");
                senderEmail = parameters.FetchParamValue("senderemail");

                if (parameters.HasParameter("port"))
                {
                    mailServerPort = parameters.FetchParamValue("port");
                }

                if (parameters.HasParameter("requiresauthentication"))
                {
                    string requiresAuthenticationValue = parameters.FetchParamValue("requiresauthentication");
                    // The comparison ignores case, so "TRUE" enables authentication. Any other
                    // value, such as "yes", configures the server without credentials.
                    if (String.Compare(requiresAuthenticationValue, "true", true) == 0)
                    {
                        // With authentication on, both /user and /pass are required. If either is
                        // missing, the server is not configured and the result is -1.
                        if (parameters.HasParameter("user") && parameters.HasParameter("pass"))
                        {
                            username = parameters.FetchParamValue("user");
                            passw = parameters.FetchParamValue("pass");
                            retValue = ConfigMethods.SetMailServer(mailServerName, senderEmail, mailServerPort, true, username, passw);
                        }
                        else
                        {
                            ShowMessage(string.Format(fullCommandSyntax, "Invalid parameters", "\n", "\t"));
                            retValue = -1;
                        }
                    }
                    else
                    {
                        retValue = ConfigMethods.SetMailServer(mailServerName, senderEmail, mailServerPort, false, "", "");
                    }
                }
                else
                {
                    retValue = ConfigMethods.SetMailServer(mailServerName, senderEmail, mailServerPort, false, "", "");
                }

            }
            else
            {
                ShowMessage(string.Format(fullCommandSyntax, "Invalid parameters", "\n", "\t"));
                retValue = -1;
            }
            return retValue;
        }

        /// <summary>
        /// Method to execute the set license operation
        /// </summary>
        /// <param name="parameters">Type: Params</param>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteSetLicense(CmdLineCommon.Params parameters)
        {
            // Without the option the key stays "" and SetLicense is still called with it.
            string licKey = "";
            if (parameters.HasParameter("licensekey"))
            {
                licKey = parameters.FetchParamValue("licenseKey");
            }
            return ConfigMethods.SetLicense(licKey);
        }

        /// <summary>
        /// Method to execute the enable ESM operation
        /// </summary>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteEnableESM()
        {
            return ConfigMethods.SetStateESM(true, "");
        }

        /// <summary>
        /// Method to excute the register service operation
        /// </summary>
        /// <param name="parameters">Type: Params</param>
        /// <returns>0 success or -1 error</returns>
        private static int ExecuteRegisterService(CmdLineCommon.Params parameters)
        {
            int retValue = 0;
            int monitorResult = 0;
            string usrName = "";
            string pass = "";
            
            //if there are params Username and Password execute the install with these credentials
            if (parameters.HasParameter("user") && parameters.HasParameter("pass"))
            {
                usrName = parameters.FetchParamValue("user");
                pass = parameters.FetchParamValue("pass");
            }

            // The monitor is installed before the collector. Both installs are attempted even if
            // the first one fails.
            monitorResult = ConfigMethods.InstallService(usrName, pass, ServiceType.ESMMonitor);
            retValue = ConfigMethods.InstallService(usrName, pass, ServiceType.ESMCollector);
                        

            //first monitor service
            if (monitorResult == 0)
            {
                // The monitor is started again after installation. StartService is a no-op for a
                // running service apart from its two-second pause.
                monitorResult = ConfigMethods.StartService(ServiceType.ESMMonitor);
                if(monitorResult!=0)
                {
                    ShowMessage("Error on starting the LANDETRO ESM Monitor Service");
                }
            }
            else
            {
                ShowMessage("Error on installing the LANDETRO ESM Monitor Service");
            }

            //then esm
            if (retValue == 0)
            {
                retValue = ConfigMethods.StartService(ServiceType.ESMCollector);
                if (retValue != 0)
                {
                    ShowMessage("Error on starting the LANDETRO ESM Service");
                }
            }
            else
            {
                ShowMessage("Error on installing the LANDETRO ESM Service");
            }



            // Only the collector's outcome is returned. A monitor failure is reported on the
            // console but does not change the result.
            return retValue;
        }

        /// <summary>
        /// Method to show a message
        /// </summary>
        /// <param name="message">Type: String</param>
        private static void ShowMessage(string message)
        {
            Console.WriteLine(message);
        }
    }
}
