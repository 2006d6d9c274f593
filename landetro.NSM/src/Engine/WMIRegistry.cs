/*
 * Reads the registry of a remote Windows machine through the WMI StdRegProv class in root\default,
 * and runs two checks on what it finds. EnumKey and EnumValues each connect their own scope, call
 * the provider's enumeration method and hand each name to a caller's callback, which can stop the
 * walk through its ref flag. EnumValues also fetches each value with the getter that fits its
 * type. MSFirewallNotEnabled reads EnableFirewall under selected firewall profile keys, while
 * InstalledApplications gathers DisplayName values under the Uninstall subkeys and matches them
 * against configured signatures; both report through SetEndMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using landetro.NSM.Checks;
using landetro.NSM.CustomProperties;
using System.Windows.Forms;

namespace landetro.NSM.Engine {
    /// <summary>
    /// As the name suggests this class allows for easy access to the Windows registry of a remote machine over WMI, 
    /// you can read the registry and enumerate sub keys as well as values.
    /// </summary>
    public class WMIRegistry  {

        #region Fields (7) 

        /// <summary>
        /// Registry type codes as they appear in the Types array of StdRegProv.EnumValues;
        /// EnumValues uses them to pick the getter method and output property for each value.
        /// </summary>
        private const int REG_SZ = 1;
        private const int REG_EXPAND_SZ = 2;
        private const int REG_BINARY = 3;
        private const int REG_DWORD = 4;
        private const int REG_MULTI_SZ = 7;
        /// <summary>
        /// Cache for the translated text returned by ComputerNotFound.
        /// </summary>
        private string _ComputerNotFound = null;
        /// <summary>
        /// Single shared instance; the constructor is private, so callers reach the methods through
        /// this field.
        /// </summary>
        public static readonly WMIRegistry Instance = new WMIRegistry();
        #endregion Fields 

        #region Constructors (1) 

        private WMIRegistry() {
        }

        #endregion Constructors 

        #region Properties (1) 

        /// <summary>
        /// Computer not found
        /// </summary>
        public string ComputerNotFound
        {
            get {
                // Translates on first read and caches the text, but translates again whenever the
                // cached text is null or whitespace.
                if(string.IsNullOrWhiteSpace(_ComputerNotFound))
                {
                    _ComputerNotFound = Ex.Translate("Computer not found");
                }
                return _ComputerNotFound;
            }
        }
        #endregion Properties 

        #region Delegates and Events (2) 

        // Delegates (2) 

        public delegate void EnumKeyCallback(string subKey, ref bool @continue);
        /// <summary>
        /// For this callback the subKey argument carries the value's name, not a key name; in both
        /// callbacks, setting continue to false stops the enumeration after the current entry.
        /// </summary>
        public delegate void EnumValuesCallback(string subKey, int keyType, object keyValue, ref bool @continue);

        #endregion Delegates and Events 

        #region Methods (4) 

        // Public Methods (4) 

        public void EnumValues(string server, ConnectionOptions options, string subKeyName, EnumValuesCallback callBack, bool throwIfNotFound = true) {
            // A null callback makes the call a no-op, without even connecting.
            if(callBack == null) return;
            ManagementScope ms = new ManagementScope();
            ms.Path.Server = server;
            ms.Path.NamespacePath = "root\\default";
            ms.Options = options;
            ms.Options.EnablePrivileges = true; // sedebug and backup privileges
            // Each call builds and connects its own scope, so nested calls, as in
            // InstalledApplications, connect again once per subkey.
            ms.Connect();

            using(ManagementClass manClass = new ManagementClass("stdRegProv"))
            {
                manClass.Scope = ms;
                using(ManagementBaseObject inParams = manClass.GetMethodParameters("EnumValues")) {
                    // Add the input parameters.
                    inParams.SetPropertyValue("sSubKeyName", subKeyName);

                    // Execute the method and obtain the return values.
                    ManagementBaseObject outParams = manClass.InvokeMethod("EnumValues", inParams, null);

                    // A null names array is treated as a missing key: with throwIfNotFound false
                    // the call just returns, otherwise it throws.
                    string[] names = (string[])outParams["sNames"];
                    if(names == null) {
                        if(throwIfNotFound) {
                            throw new Exception(string.Format("Key: {0} not found.", subKeyName));
                        }
                        return;
                    }
                    // types runs parallel to names, so types[i] is the registry type of names[i].
                    int[] types = (int[])outParams["Types"];

                    for(int i = 0; i < names.Length; i++) {
                        string valueName = names[i];
                        string methodName = string.Empty, propertyName = string.Empty;
                        int keyType = types[i];
                        // Example: a value of type 4, REG_DWORD, is read with GetDWORDValue and
                        // its data taken from the uValue output property, while the string types
                        // read sValue.
                        switch(keyType) {
                            case REG_SZ:
                                methodName = "GetStringValue"; propertyName = "sValue";
                                break;
                            case REG_EXPAND_SZ:
                                methodName = "GetExpandedStringValue"; propertyName = "sValue";
                                break;
                            case REG_BINARY:
                                methodName = "GetBinaryValue"; propertyName = "uValue";
                                break;
                            case REG_DWORD:
                                methodName = "GetDWORDValue"; propertyName = "uValue";
                                break;
                            case REG_MULTI_SZ:
                                methodName = "GetMultiStringValue"; propertyName = "sValue";
                                break;
                            default:
                                // Any other value type, such as a QWORD, is skipped and the
                                // enumeration goes on.
                                continue;
                        }

                        // One more WMI call per value, made whether or not the callback uses the
                        // result.
                        ManagementBaseObject getValParams = manClass.GetMethodParameters(methodName);

                        // Execute the method and obtain the return values.
                        getValParams.SetPropertyValue("sSubKeyName", subKeyName);
                        getValParams.SetPropertyValue("sValueName", valueName);
                        ManagementBaseObject getValResult = manClass.InvokeMethod(methodName, getValParams, null);
                        // The runtime type follows the provider's output property, so callers cast
                        // it themselves; MSFirewallNotEnabled, for example, unboxes a DWORD as
                        // uint.
                        object keyValue = getValResult.Properties[propertyName].Value;
                        // The flag is reset to true before each callback, so a callback only sets
                        // it when it wants to stop.
                        bool continueEnumeration = true;
                        callBack(valueName, keyType, keyValue, ref continueEnumeration);
                        if(!continueEnumeration) {
                            break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Connects the same way as EnumValues but lists only the names of direct subkeys and reads
        /// no values.
        /// </summary>
        public void EnumKey(string server, ConnectionOptions options, string subKeyName, EnumKeyCallback callBack) {
            if(callBack == null) return;
            ManagementScope ms = new ManagementScope();
            ms.Path.Server = server;
            ms.Path.NamespacePath = "root\\default";
            ms.Options = options;
            ms.Options.EnablePrivileges = true; // sedebug and backup privileges
            ms.Connect();

            using(ManagementClass manClass = new ManagementClass("stdRegProv")) {
                manClass.Scope = ms;
                using(ManagementBaseObject inParams = manClass.GetMethodParameters("EnumKey")) {
                    // Add the input parameters.
                    inParams.SetPropertyValue("sSubKeyName", subKeyName);

                    // Execute the method and obtain the return values.
                    ManagementBaseObject outParams = manClass.InvokeMethod("EnumKey", inParams, null);

                    // Unlike EnumValues there is no option here: a null names array always throws.
                    string[] names = (string[])outParams["sNames"];
                    if(names == null) {
                        throw new Exception(string.Format("Key: {0} not found.", subKeyName));
                    }

                    foreach(string name in names) {
                        bool continueEnumeration = true;
                        callBack(name, ref continueEnumeration);
                        if(!continueEnumeration) {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads EnableFirewall under each profile key the custom properties select, and passes
        /// only if every value it reads is nonzero.
        /// </summary>
        public void MSFirewallNotEnabled(ICheckRunArguments args , CheckResult result)
        {
            MSFirewallNotEnabled_CustomProperties customProperties = args.AllProperties.CustomPropertiesObject as MSFirewallNotEnabled_CustomProperties;
            ComputerInfoWrapper computer = customProperties.GetComputerInfo(args.ComputerId);
            // An unknown computer ends the check as failed, with the translated text followed
            // directly by the id.
            if(computer == null) {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId);
                return;
            }
            var host = computer.Name;
            ConnectionOptions connectionOptions = Ex.GetConnectionOptions(computer);

            // Starts true and is only ever ANDed with each profile's result, so a profile whose
            // EnableFirewall value is never found does not fail the check.
            bool successfully = true;
            string message = Ex.Translate("key not found");

            // One slot per profile: 0 domain, 1 public, 2 standard; the slot of an unchecked
            // profile stays null and concatenates as empty.
            string[] messages = new string[3];
            
            string registryKey = "SYSTEM\\CurrentControlSet\\services\\SharedAccess\\Parameters\\FirewallPolicy\\";

            EnumValuesCallback myCallBack = null;

            if(customProperties.CheckDomainProfile)
            {
                // This text stays if the key exists but holds no EnableFirewall value; a missing
                // key instead makes EnumValues throw, since throwIfNotFound keeps its default of
                // true.
                messages[0] = Ex.Translate("'Domain profile' key not found");
                myCallBack = (string subKey, int keyType, object keyValue, ref bool @continue) => {

                    if(keyValue == null) return;
                    // Value names are compared ignoring case, and every other value under the
                    // profile key is passed over.
                    if(string.Compare(subKey, "EnableFirewall", true) != 0) { return; }
                    uint value = (uint)keyValue;
                    if(value == 0) {
                        messages[0] = Ex.Translate("'Domain profile' firewall is NOT enabled");
                    }
                    else {
                        messages[0] = Ex.Translate("'Domain profile' firewall is enabled");
                    }
                    // Example: a domain value of 1 keeps successfully true; a public value of 0
                    // then makes it false, and no later profile can set it back to true.
                    successfully = successfully && value != 0;
                    // Stops the enumeration once EnableFirewall has been handled, so later values
                    // are not fetched.
                    @continue = false;

                };
                EnumValues(host, connectionOptions, registryKey + "DomainProfile", myCallBack);
            }
            if(customProperties.CheckPublicProfile)
            {
                // The public and standard callbacks repeat the domain logic, each writing only its
                // own slot of messages.
                messages[1] = Ex.Translate("'Public profile' key not found");

                myCallBack = (string subKey, int keyType, object keyValue, ref bool @continue) => {

                    if(keyValue == null) return;
                    if(string.Compare(subKey, "EnableFirewall", true) != 0) { return; }
                    uint value = (uint)keyValue;
                    if(value == 0) {
                        messages[1] = Ex.Translate("'Public profile' firewall is NOT enabled");
                    }
                    else {
                        messages[1] = Ex.Translate("'Public profile' firewall is enabled");
                    }
                    successfully = successfully && value != 0;
                    @continue = false;
                };

                EnumValues(host, connectionOptions, registryKey + "PublicProfile", myCallBack);
            }
            if(customProperties.CheckStandardProfile)
            {
                messages[2] = Ex.Translate("'Standard profile' key not found");
                myCallBack = (string subKey, int keyType, object keyValue, ref bool @continue) => {

                    if(keyValue == null) return;
                    if(string.Compare(subKey, "EnableFirewall", true) != 0) { return; }
                    uint value = (uint)keyValue;
                    if(value == 0) {
                        messages[2] = Ex.Translate("'Standard profile' firewall is NOT enabled");
                    }
                    else {
                        messages[2] = Ex.Translate("'Standard profile' firewall is enabled");
                    }
                    successfully = successfully && value != 0;
                    @continue = false;
                };
                EnumValues(host, connectionOptions, registryKey + "StandardProfile", myCallBack);
            }

            string separator = ";";
            // Test runs put each profile message on its own line; normal runs join them with
            // semicolons.
            if(result.IsTest) {
                separator = Environment.NewLine;
            }

            // Example: if only the domain profile is checked and enabled, its message is followed
            // by two separators, since the null slots add nothing.
            message = messages[0] + separator + messages[1] + separator + messages[2];
            result.SetEndMessage(successfully, message);
        }
        /// <summary>
        /// Passes when the DisplayName values under the Uninstall subkeys match the configured
        /// signatures, either all of them or at least one, depending on OperationType.
        /// </summary>
        public void InstalledApplications(ICheckRunArguments args , CheckResult result)
        {
            InstalledApplications_CustomProperties customProperties = args.AllProperties.CustomPropertiesObject as InstalledApplications_CustomProperties;
            ComputerInfoWrapper computer = customProperties.GetComputerInfo(args.ComputerId);
            if(computer == null) {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId);
                return;
            }
            var host = computer.Name;
            ConnectionOptions connectionOptions = Ex.GetConnectionOptions(computer);

            // Serves as a case-insensitive set of signatures not yet matched; its values are never
            // read.
            Dictionary<string, object> applications = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

            // Example: the text "Foo App", Bar gives the keys Foo App and Bar, because empty
            // entries are dropped, each entry is trimmed and quotes are removed; duplicates
            // collapse into one key.
            string[] appSignatures = customProperties.ApplicationSignatures.Split(new char[] { ',' } , StringSplitOptions.RemoveEmptyEntries);
            foreach(string appSign in appSignatures) {
                string application = appSign.Trim();
                application = application.Replace("\"", string.Empty);
                applications[application] = null;
            }
            // An empty list, such as a blank or comma-only setting, aborts the check with an
            // exception instead of a result.
            if(applications.Count == 0) {
                throw new Exception(Ex.Translate("No application signatures"));
            }

            bool success = true;

            string registryKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

            string message = string.Empty;

            EnumKeyCallback enumKeyCallback = null;

            List<string> displayNames = new List<string>();
            bool isFound = false;

            // Never sets continue, so every subkey under Uninstall is visited.
            enumKeyCallback = (string key, ref bool @continue) => {
                if(key == null)
                    return;
                // now enum values
                EnumValuesCallback enumValuesCallback = (string subKey, int keyType, object keyValue, ref bool continue2) => {
                    // Collects each DisplayName it meets and goes on through the remaining values
                    // of the subkey.
                    if(keyValue == null)
                        return;
                    if(string.Compare(subKey, "DisplayName", true) != 0) { return; }
                    displayNames.Add(keyValue.ToString());
                };
                // throwIfNotFound is false here, so a subkey with nothing to enumerate is skipped
                // instead of aborting the whole scan.
                EnumValues(host, connectionOptions, registryKey + "\\" + key, enumValuesCallback, false);
            };
            EnumKey(host, connectionOptions, registryKey, enumKeyCallback);

            // A match needs the whole DisplayName to equal a signature, ignoring case; a partial
            // name does not match.
            foreach(string displayName in displayNames) {
                if(applications.ContainsKey(displayName)) {
                    // Removing a matched signature leaves only the missing ones in applications; a
                    // second program with the same name finds nothing to remove, but isFound is
                    // already true.
                    applications.Remove(displayName);
                    isFound = true;
                }
                if(result.IsTest)
                {
                    result.AddMessage(displayName);
                    // In test runs every collected name is added as a message, and DoEvents lets
                    // the Windows Forms message queue run between them.
                    Application.DoEvents();
                }
            }
            // Example: with signatures Foo and Bar and only Foo installed, All fails and names Bar
            // in the message, while the other operation type passes because isFound is true.
            if(customProperties.OperationType == CheckInstalledApplicationsOperationTypes.All) {
                success = applications.Count == 0;
                if(success == false) {
                    foreach(string appName in applications.Keys) {
                        if(!string.IsNullOrWhiteSpace(message)) {
                            message += ", ";
                        }   
                        // Builds a quoted, comma-separated list such as "Bar", "Baz" that becomes
                        // the argument of the translated text.
                        message += "\"" + appName + "\"";
                    }
                    message = Ex.Translate("The following application(s) {0} is/are not installeted", message);
                }
            }
            else
                {
                    success = isFound;
                    if(success == false) {
                        message = Ex.Translate("no application is installed");
                    }
                }
                    // A passing check ends with an empty message.
                    result.SetEndMessage(success, message);
        }
        #endregion Methods 
    }
}
