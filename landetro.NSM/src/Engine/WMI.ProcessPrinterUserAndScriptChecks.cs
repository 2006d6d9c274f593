/*
 * Runs Windows monitoring checks against a host and records each verdict with
 * result.SetEndMessage: process metrics, printer status, local group membership, command-line
 * output and VBScript output. Each public check gets its connection data with cp.GetComputerInfo.
 * The WMI checks build a \\host\root\CIMV2 path and connection options, then pass a row callback
 * on a helper object to Instance.EnumerateWMI. That helper's fields collect the rows and are read
 * back after the call returns. The command-line check runs the program in-process when the host is
 * the current machine. Otherwise it starts cmd.exe on the host through RunProcessAndWait, polls
 * until the process is gone, and reads the redirected output through the C$ share.
 */
namespace landetro.NSM.Engine
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Management;
	using System.Security;
	using System.Text;
	using System.Threading;
	using landetro.NSM;
	using landetro.NSM.Checks;
	using landetro.NSM.CustomProperties;
	using landetro.NSM.HelpFunction;
	using landetro.NSM.Static;
	using Renci.SshNet.Common;

	public partial class WMI
	{
		/// <summary>
		/// Reports whether cp.ProcessName is running and, if it is, compares one metric chosen by
		/// cp.ProcessCheckType with cp.Value. Thread and handle counts come from Win32_Process
		/// alone. Processor percentages and memory need two raw performance samples.
		/// </summary>
		public void ProcessProperties(ICheckRunArguments args, CheckResult result)
		{
			try
			{
				#region 1. data preparation
				ProcessProperties_CustomProperties cp = args.AllProperties.CustomPropertiesObject as ProcessProperties_CustomProperties;

				ComputerInfoWrapper computerInfo = cp.GetComputerInfo(args.ComputerId);

				if (computerInfo == null) // not found: check for deleted computer or not a computer
				{	
					result.SetEndMessage(false, this.ComputerNotFound + args.ComputerId.ToString());
					return;
				}

				string host = computerInfo.Name;
				ConnectionOptions options = Ex.GetConnectionOptions(computerInfo);

				// Both locals are read by the finally block, so every return inside the inner try
				// (and any exception) reports whatever they hold at that moment.
				bool successfully = true;
				string endMessage = "";

				string path = @"\\" + host + "\\root\\CIMV2";

				string formatNotExisting = Ex.Translate("Process {0} is not running");
				string formatExisting = Ex.Translate("Process {0} is running");

				// Starts as not running with zero counts. Only the Win32_Process row callback can
				// change these fields, so an unmatched process keeps running == false.
				ProcessPropertiesWMIClass process = new ProcessPropertiesWMIClass();
				process.processName = cp.ProcessName;
				process.running = false;
				process.currentThreadCount = 0;
				process.processID = 0;
				process.currentHandleCount = 0;
				#endregion
				string numberOfThreadFormat = Ex.Translate("No. of threads {0}");
				string numberOfHandlesFormat = Ex.Translate("No. of handles {0}");
				string processorTimeFormat = Ex.Translate("processor time: {0} %");
				string privilegedTimeFormat = Ex.Translate("privileged time: {0} %");
				string userTimeFormat = Ex.Translate("user time: {0} %");
				string virtualMemoryFormat = Ex.Translate("virtual bytes {0} KB");
				string physicalMemoryFormat = Ex.Translate("working set {0} KB");

				#region 2. WMI query for process info
				EnumerateWMIHandler<Win32_Process_MOW> handlerProcess = new EnumerateWMIHandler<Win32_Process_MOW>(process.Win32_Process_OnRow);
				Instance.EnumerateWMI(path, options, Win32_Process_MOW.FIELDS_ONE_MIN, ONE_MIN, Win32_Process_MOW.NO_WHERE, handlerProcess);
				#endregion


				try
				{
					// This branch calls SetEndMessage itself and also sets the locals, so the
					// finally block repeats the same false verdict and message.
					if (!process.running)
					{
						successfully = false;
						endMessage = string.Format(formatNotExisting, process.processName);
						result.SetEndMessage(false, string.Format(formatNotExisting, process.processName));
						return;
					}
					else // process is running
					{
						#region 3. Result by CheckType without WMI call for performance values
						// For every metric, Greater succeeds only when the value is strictly above
						// cp.Value, and any other operator succeeds when it is at or below it.
						// Example: 40 threads with Value 40 fails Greater and passes the other
						// operator.
						if (cp.ProcessCheckType == ProcessCheckTypes.NumberOfThreads)
						{
							if (cp.Operator == ProcessPropertiesOperators.Greater)
							{
								successfully = process.currentThreadCount > cp.Value;
							}
							else
							{
								successfully = process.currentThreadCount <= cp.Value;
							}
							endMessage = string.Format(numberOfThreadFormat, process.currentThreadCount);
							// The return still passes through the finally block, which writes
							// successfully and endMessage to the result.
							return;
						}
						else if (cp.ProcessCheckType == ProcessCheckTypes.NumberOfHandles)
						{
							if (cp.Operator == ProcessPropertiesOperators.Greater)
							{
								successfully = process.currentHandleCount > cp.Value;
							}
							else
							{
								successfully = process.currentHandleCount <= cp.Value;
							}
							endMessage = string.Format(numberOfHandlesFormat, process.currentHandleCount);
							return;
						}
						#endregion

						#region 4. prepare performance values
						// All sample slots are zeroed so that a process missing from the
						// performance rows leaves zeros, not stale values, for the arithmetic
						// below.
						CalculatePerformanceProcess calculate = new CalculatePerformanceProcess();
						calculate.process = process;
						calculate.percentProcessorTime1 = 0;
						calculate.percentUserTime1 = 0;
						calculate.percentPrivilegedTime1 = 0;
						calculate.nano1 = 0;
						calculate.virtualBytes1 = 0;
						calculate.workingSet1 = 0;

						calculate.percentProcessorTime2 = 0;
						calculate.percentUserTime2 = 0;
						calculate.percentPrivilegedTime2 = 0;
						calculate.nano2 = 0;
						calculate.virtualBytes2 = 0;
						calculate.workingSet2 = 0;

						// nr tells the shared callback which slot set, 1 or 2, to fill on the next
						// enumeration; it is switched to 2 before the second query.
						calculate.nr = 1;
						#endregion

						#region 5. WMI query (twice) for performance values
						EnumerateWMIHandler<Win32_PerfRawData_PerfProc_Process_MOW> handlerPerformanceProcess = new EnumerateWMIHandler<Win32_PerfRawData_PerfProc_Process_MOW>(calculate.Win32_PerfRawData_PerfProc_Process_OnRow);
						Instance.EnumerateWMI(path, options, Win32_PerfRawData_PerfProc_Process_MOW.FIELDS_ONE_MIN, ONE_MIN, Win32_PerfRawData_PerfProc_Process_MOW.NO_WHERE, handlerPerformanceProcess);
						// Raw performance counters are cumulative, so a rate can only be derived
						// from two samples taken some time apart; the 500 ms pause lets the
						// counters and the timestamp advance.
						Thread.Sleep(500);
						calculate.nr = 2;
						Instance.EnumerateWMI(path, options, Win32_PerfRawData_PerfProc_Process_MOW.FIELDS_ONE_MIN, ONE_MIN, Win32_PerfRawData_PerfProc_Process_MOW.NO_WHERE, handlerPerformanceProcess);

						double timestampDifference = calculate.nano1 - calculate.nano2;
						// Equal timestamps, including both still zero when no row matched, would
						// divide by zero, so the percentages are forced to 0.
						if (timestampDifference == 0)
						{
							calculate.percentProcessorTime1 = 0;
							calculate.percentUserTime1 = 0;
							calculate.percentPrivilegedTime1 = 0;
						}
						else
						{
							// Each percentage is the counter delta divided by the timestamp delta,
							// times 100. The result overwrites the slot-1 field, which the checks
							// below then read.
							calculate.percentProcessorTime1 = ((calculate.percentProcessorTime1 - calculate.percentProcessorTime2) / (calculate.nano1 - calculate.nano2)) * 100;
							calculate.percentUserTime1 = ((calculate.percentUserTime1 - calculate.percentUserTime2) / (calculate.nano1 - calculate.nano2)) * 100;
							calculate.percentPrivilegedTime1 = ((calculate.percentPrivilegedTime1 - calculate.percentPrivilegedTime2) / (calculate.nano1 - calculate.nano2)) * 100;
						}

						// Memory is the mean of the two samples in KB. For example, 2048000 and
						// 2052096 bytes give 4100096 / 2 = 2050048, and 2050048 / 1024 = 2002.
						calculate.virtualBytes1 = ((calculate.virtualBytes1 + calculate.virtualBytes2) / 2) / 1024;
						calculate.workingSet1 = ((calculate.workingSet1 + calculate.workingSet2) / 2) / 1024;
						#endregion

						#region 6. Result by CheckType
						// When ProcessCheckType matches none of these cases, the method falls
						// through to the finally block with successfully still true and an empty
						// message.
						if (cp.ProcessCheckType == ProcessCheckTypes.ProcessorTime)
						{
							if (cp.Operator == ProcessPropertiesOperators.Greater)
							{
								successfully = calculate.percentProcessorTime1 > cp.Value;
							}
							else
							{
								successfully = calculate.percentProcessorTime1 <= cp.Value;
							}
							endMessage = string.Format(processorTimeFormat, calculate.percentProcessorTime1);
							return;
						}
						else if (cp.ProcessCheckType == ProcessCheckTypes.UserTime)
						{
							if (cp.Operator == ProcessPropertiesOperators.Greater)
							{
								successfully = calculate.percentUserTime1 > cp.Value;
							}
							else
							{
								successfully = calculate.percentUserTime1 <= cp.Value;
							}
							endMessage = string.Format(userTimeFormat, calculate.percentUserTime1);
							return;
						}
						else if (cp.ProcessCheckType == ProcessCheckTypes.PrivilegedTime)
						{
							if (cp.Operator == ProcessPropertiesOperators.Greater)
							{
								successfully = calculate.percentPrivilegedTime1 > cp.Value;
							}
							else
							{
								successfully = calculate.percentPrivilegedTime1 <= cp.Value;
							}
							endMessage = string.Format(privilegedTimeFormat, calculate.percentPrivilegedTime1);
							return;
						}
						else if (cp.ProcessCheckType == ProcessCheckTypes.VirtualMemory)
						{
							if (cp.Operator == ProcessPropertiesOperators.Greater)
							{
								// The VirtualMemory check type compares and reports the virtual
								// bytes value.
								successfully = calculate.virtualBytes1 > cp.Value;
							}
							else
							{
								successfully = calculate.virtualBytes1 <= cp.Value;
							}
							endMessage = string.Format(virtualMemoryFormat, calculate.virtualBytes1);
							return;
						}
						else if (cp.ProcessCheckType == ProcessCheckTypes.PhysicalMemory)
						{
							if (cp.Operator == ProcessPropertiesOperators.Greater)
							{
								// The PhysicalMemory check type compares and reports the working
								// set value.
								successfully = calculate.workingSet1 > cp.Value;
							}
							else
							{
								successfully = calculate.workingSet1 <= cp.Value;
							}
							endMessage = string.Format(physicalMemoryFormat, calculate.workingSet1);
							return;
						}
						#endregion
					}
				}
				finally
				{
					// Runs on every exit from the inner try, including the early returns above and
					// exceptions, so the result always receives an end message from this path.
					result.SetEndMessage(successfully, endMessage);
				}
			}
			catch
			{
				throw;
			}
		}

        /// <summary>
        /// Looks up cp.PrinterName among the host's Win32_Printer rows and passes only for the
        /// idle, printing and warming-up states.
        /// </summary>
        public void PrinterAvialability(ICheckRunArguments args, CheckResult result)
		{
			try
			{
				#region 1. data preparation
                PrinterAvailability_CustomProperties cp = args.AllProperties.CustomPropertiesObject as PrinterAvailability_CustomProperties;

				ComputerInfoWrapper computerInfo = cp.GetComputerInfo(args.ComputerId);

				if (computerInfo == null) // not found: check for deleted computer or not a computer
				{
					result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
					return;
				}
	
				string host = computerInfo.Name;
				ConnectionOptions options = Ex.GetConnectionOptions(computerInfo);

				bool successfully = true;
				string endMessage = "";

				string path = @"\\" + host + "\\root\\CIMV2";

				string formatPrinterStatus = Ex.Translate("printer status: {0}");
				string formatPrinterNotFound = Ex.Translate("printer not found {0}");

				// Default values stand for "not found"; the row callback sets found, the status
				// fields and the detectedPrinters text.
				PrinterAvailabilityWMIClass printer = new PrinterAvailabilityWMIClass();
				
				printer.printerName = cp.PrinterName;
				printer.currentPrinterStatus = 0;
				printer.detectedErrorState = 0;
				printer.printerState = 0;
				printer.printerStatus = 0;
				printer.found = false;
				printer.detectedPrinters = string.Empty;

                string deletimeter = System.Environment.NewLine;

				#endregion

				#region 2. WMI query for printer info
				EnumerateWMIHandler<Win32_Printer_MOW> handlerPrinter = new EnumerateWMIHandler<Win32_Printer_MOW>(printer.Printer_Win32_OnRow);
				Instance.EnumerateWMI(path, options, Win32_Printer_MOW.FIELDS_ONE_MIN, ONE_SEC, Win32_Printer_MOW.NO_WHERE, handlerPrinter);
				#endregion

                // The list of detected printers is added before the found test, so it also appears
                // in the result when the named printer is missing.
                result.AddMessage("Detected printers: " + printer.detectedPrinters);
                if (!printer.found)
                {
                    result.SetEndMessage(false, string.Format(formatPrinterNotFound, printer.printerName));
                    return;
                }

                // Succeeds only for status 3, 4 or 5, which the switch below labels Idle, Printing
                // and Warming up. Status 6 or 7, for example, fails.
                successfully = !(printer.currentPrinterStatus != 3 && printer.currentPrinterStatus != 4 && printer.currentPrinterStatus != 5);
                string currentStatus = "Other";
                // A value outside 1–7 keeps the untranslated "Other" label set above, while status
                // 1 gets the translated one.
                switch (printer.currentPrinterStatus)
                {
                    case 1:
                        currentStatus = Ex.Translate("Other");
                        break;
                    case 2:
                        currentStatus = Ex.Translate("Unknown");
                        break;
                    case 3:
                        currentStatus = Ex.Translate("Idle");
                        break;
                    case 4:
                        currentStatus = Ex.Translate("Printing");
                        break;
                    case 5:
                        currentStatus = Ex.Translate("Warming up");
                        break;
                    case 6:
                        currentStatus = Ex.Translate("Stopped printing");
                        break;
                    case 7:
                        currentStatus = Ex.Translate("Offline");
                        break;
                    default:
                        break;
                }
                endMessage = string.Format(formatPrinterStatus, currentStatus);

                
                result.SetEndMessage(successfully, endMessage);
                return;

            }
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Fails when the configured domain or group is not seen in the Win32_GroupUser rows, or
		/// when the group holds any member missing from cp.AllowedMembers.
		/// </summary>
		public void UserAndGroupMembership(ICheckRunArguments args, CheckResult result)
		{
			try
			{
				#region 1. data preparation
				UserAndGroupMembershipWMIClass wmi_class = new UserAndGroupMembershipWMIClass();
				// Gives the row callback a reference to this WMI instance.
				wmi_class.parent = this;

				UserAndGroupMembership_CustomProperties cp = args.AllProperties.CustomPropertiesObject as UserAndGroupMembership_CustomProperties;

				ComputerInfoWrapper computerInfo = cp.GetComputerInfo(args.ComputerId);
				if (computerInfo == null) // not found: check for deleted computer or not a computer
				{
					result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
					return;
				}
	
				string host = computerInfo.Name;
				ConnectionOptions options = Ex.GetConnectionOptions(computerInfo);

				bool successfully = true;
				string endMessage = "";

				string path = @"\\" + host + "\\root\\CIMV2";

				wmi_class.domainName = cp.Domain;
				wmi_class.groupName = cp.Group;

				string allowedMembersString = cp.AllowedMembers;
                Dictionary<string, object> allowedMembers = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
				// Each comma-separated entry is trimmed and used as a key, so duplicates collapse.
				// Because of the case-insensitive comparer, "Bob" and "bob" count as one entry. An
				// empty entry such as the one between ",," becomes an empty-string key.
				foreach(string name in allowedMembersString.Split(','))
				{
					string member = name.Trim();
					allowedMembers[member] = null;
				}

                // The callback fills currentList with the member names it finds; it uses the same
                // case-insensitive comparer so that allowed names match regardless of case.
                wmi_class.currentList = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
				wmi_class.domainFound = false;
				wmi_class.groupFound = false;
				#endregion

				#region 2. WMI query for group members
				EnumerateWMIHandler<Win32_GroupUser_MOW> handlerUserAndGroupMembership = new EnumerateWMIHandler<Win32_GroupUser_MOW>(wmi_class.Win32_GroupUser_OnRow);
				string where = "";
				// An empty where string asks for every Win32_GroupUser row, so the callback itself
				// must pick out the configured domain and group.
				Instance.EnumerateWMI(path, options, Win32_GroupUser_MOW.FIELDS_ONE_MIN, ONE_MIN, where, handlerUserAndGroupMembership);
				#endregion

				// Both problems are reported together when both apply, e.g. "domain not found: D,
				// group not found: G". Only the domain part of the message is translated.
				if (!wmi_class.domainFound || !wmi_class.groupFound)
				{
					successfully = false;
					if (!wmi_class.domainFound)
					{
						endMessage = Ex.Translate("domain not found: ") + wmi_class.domainName;
					}
					if (!wmi_class.groupFound)
					{
						if (!wmi_class.domainFound)
						{
							endMessage += ", ";
						}
						endMessage += "group not found: " + wmi_class.groupName;
					}
					result.SetEndMessage(successfully, endMessage);
					return;
				}

				// remove allow members from name list
				foreach(string name in allowedMembers.Keys)
				{
					if (wmi_class.currentList.ContainsKey(name))
					{
						wmi_class.currentList.Remove(name);
					}
				}

				successfully = true;
				endMessage = string.Empty;
				
				if (wmi_class.currentList.Count != 0)
				{
					successfully = false;
				    foreach(string name in wmi_class.currentList.Keys)
					{
						// The separator is added only after the first name, so "Bob" then "Eve"
						// yields "not allowed members: Bob, Eve".
						if (!string.IsNullOrWhiteSpace(endMessage))
						{
							endMessage += ", ";
						}
						endMessage += name;
					}
					endMessage = "not allowed members: " + endMessage;
				}

				result.SetEndMessage(successfully, endMessage);
				return;
			}
			catch
			{
				throw;
			}
		}

		/// <summary>
		/// Splits two WMI object paths into their key values and strips the quotes. For
		/// groupComponent \\PC\root\cimv2:Win32_Group.Domain="PC",Name="Admins", this gives domain
		/// PC and group Admins.
		/// </summary>
		private void GetGroupAndUser(string groupComponent, string partComponent, out string domain, out string group, out string user, out string domainFromUser)
		{
			string[] pieces = groupComponent.Split(',');
			int pos = pieces[0].IndexOf(".Domain=");
			domain = pieces[0].Substring(pos + ".Domain=".Length);
			domain = domain.Replace("\"", string.Empty);

			// The group name is read only from the second comma piece, i.e. from "Name=" up to the
			// next comma.
			pos = pieces[1].IndexOf("Name=");
			group = pieces[1].Substring(pos + "Name=".Length);
			group = group.Replace("\"", string.Empty);

			string[] userPieces = partComponent.Split(',');
			pos = userPieces[0].IndexOf(".Domain=");
			domainFromUser = userPieces[0].Substring(pos + ".Domain=".Length);
			domainFromUser = domainFromUser.Replace("\"", string.Empty);

			// The user name is taken from the first "Name=" in the whole partComponent up to its
			// end, so a comma inside the user name is kept.
			pos = partComponent.IndexOf("Name=");

			user = partComponent.Substring(pos + "Name=".Length);
			user = user.Replace("\"", string.Empty);
		}

		/// <summary>
		/// Runs cp.FileToRun with cp.Parameters, captures its standard output and passes or fails
		/// depending on whether the output contains cp.ResultText, compared case-insensitively. The
		/// whole output becomes the end message.
		/// </summary>
		public void CommandLineExecutableOutput(ICheckRunArguments args, CheckResult result)
		{
			CommandLineExecutableOutput_CustomProperties cp = args.AllProperties.CustomPropertiesObject as CommandLineExecutableOutput_CustomProperties;


			ComputerInfoWrapper computerInfo = cp.GetComputerInfo(args.ComputerId);
			if (computerInfo == null) // not found: check for deleted computer or not a computer
			{
				result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
				return;
			}

			string host = computerInfo.Name;
			string hostUser = computerInfo.UserName;
			string hostPassword = computerInfo.Password;

			ConnectionOptions options = Ex.GetConnectionOptions(computerInfo);

			string fileToRun = cp.FileToRun;
			string parameters = cp.Parameters;
			string resultText = cp.ResultText;
			CommandLineSuccessTypes successType = cp.SuccessType;

			bool successfully = true;
			string endMessage = "";


			StringBuilder resultContent = new StringBuilder();

			//----------------------------------
			// running on local machine ?
			//----------------------------------
			bool isRunningLocal = Ex.IsCurrentHost(host);
			string executionResult = string.Empty;


			// On the current machine the program runs directly as a child process; only standard
			// output is captured.
			if (isRunningLocal)
			{

				ProcessStartInfo procStartInfo = new ProcessStartInfo();
				procStartInfo.FileName = fileToRun;
				procStartInfo.Arguments = parameters;
				procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
				procStartInfo.UseShellExecute = false;
				procStartInfo.RedirectStandardOutput = true;
				procStartInfo.CreateNoWindow = true;

				Process proc = new Process();
				proc.StartInfo = procStartInfo;
				proc.Start();
				// Reading stdout to the end before WaitForExit matters: if the child filled the
				// pipe buffer while nobody read it, it would block and WaitForExit would never
				// return.
				executionResult = proc.StandardOutput.ReadToEnd(); // copy buffer ! (else locke the process)

				proc.WaitForExit();
			}
			else // in other computer:
			{
				//======================================================
				//  Running in other computer:
				//   - copy the file to temp folder
				//   - execute the file
				//   - collect the result
				//   - remove temp folder


				string subFolderName = Path.GetRandomFileName();
				// Dots from GetRandomFileName are removed, so the folder becomes GFINSM_ followed
				// by 11 random characters.
				subFolderName = "GFINSM_" + subFolderName.Replace(".", string.Empty);

				string resultFileName = Path.GetRandomFileName();
				resultFileName = resultFileName.Replace(".", string.Empty) + ".cmd";

				string outputFileName = Path.GetRandomFileName();

				// The output file is created and read through the host's administrative C$ share,
				// so hostUser needs access to it.
				string dirPath = string.Format(@"\\{0}\C$", host); // admin root directory 
				string tempSubDirUNCPath = string.Empty;

				// The executable path is quoted so that spaces in it survive; for example,
				// C:\tools\chk.exe with -v becomes "C:\tools\chk.exe" -v.
				string fullCommand = "\"{0}\" {1}";
				string resultFilePath = string.Empty;

				// connect using "other" user
				using (ConnectToFolderManager2 folderManager = new ConnectToFolderManager2())
				{		
					folderManager.ConnectToFolder(dirPath,hostUser, hostPassword);
					try
					{

						DirectoryInfo directory = new DirectoryInfo(dirPath);
						tempSubDirUNCPath = directory.CreateSubdirectory (subFolderName).FullName;

						// running the script 
						fullCommand = string.Format(fullCommand,fileToRun,parameters);
						resultFilePath = Path.Combine(tempSubDirUNCPath, outputFileName);
						// ">>" appends only the program's standard output to the file on the
						// share; stderr is not captured. RunProcessAndWait is called with no
						// timeout, so this waits until the remote process is gone.
						RunProcessAndWait (host, options, "cmd.exe /c " + fullCommand + "  >> " + resultFilePath ,null, 0);

					}
					finally
					{
						// looking for result file
						try
						{
							// The path is rebuilt here because the try block may have failed
							// before it was assigned. If the file is missing or unreadable,
							// executionResult stays empty.
							resultFilePath = Path.Combine(tempSubDirUNCPath, outputFileName);
							if (File.Exists(resultFilePath))
							{
								using(StreamReader resultFile = File.OpenText(resultFilePath))
								{
									executionResult = resultFile.ReadToEnd();
								}
							}
						}
						catch (Exception e)
						{
							NSMLog.LogException(e);
						}


						// delete temp directory and all its content(clean up)
						try
						{
							// The temp folder is removed recursively even when the run failed;
							// errors during removal are ignored so they cannot replace the
							// original exception.
							if (Directory.Exists(tempSubDirUNCPath))
							{
								Directory.Delete(tempSubDirUNCPath, true);
							}
						}
						catch
						{
						}
					}		
					// This line is skipped when an exception leaves the try block; in that case
					// the using statement still disposes the folder manager.
					folderManager.DisconectFromFolder ();
				}
			}

			// make sure some default strings are set in case of missing values
			if (string.IsNullOrWhiteSpace(executionResult))
			{
				executionResult = string.Empty;
			}

			// With an empty resultText, Contains always returns true, so ContainsString always
			// passes and NotContainsString always fails.
			if (string.IsNullOrWhiteSpace(resultText))
			{
				resultText = string.Empty;
			}

			// check to see if result text is part of the execution text
			bool checkValue = executionResult.ToLowerInvariant().Contains(resultText.ToLowerInvariant()); 

			// set successfully flag based on successType
			switch (successType)
			{
				// Any other success type leaves successfully at its initial true.
				case CommandLineSuccessTypes.ContainsString:
					successfully = checkValue;
					break;

				case CommandLineSuccessTypes.NotContainsString:
					successfully = !checkValue;
					break;
			}

			// end message
			endMessage = executionResult;
			result.SetEndMessage(successfully, endMessage);
			return;

		}

		/// <summary>
		/// Starts commandLine on the host through WMI Win32_Process.Create. Then it polls by
		/// process id until that process no longer exists, or throws TimeoutException once the
		/// deadline passes.
		/// </summary>
		private static void RunProcessAndWait(string host, ConnectionOptions connectionOptions, string commandLine, string exePath = null, int timeoutMs = 0)
		{
            try
            {
                Ex.TraceWnd("RunProcessAndWait - enter");
                string errorMessage1 = Ex.Translate("Access denied");
                string errorMessage3 = Ex.Translate("Insufficient privilege");
                string errorMessage9 = Ex.Translate("Path not found '{0}'");
                string errorMessage21 = Ex.Translate("Invalid parameter");
                string errorMessageOthers = Ex.Translate("Unknown failure");

                string path = @"\\" + host + "\\root\\CIMV2";
                ManagementScope scope = new ManagementScope(path, connectionOptions)
                ;
                Ex.TraceWnd("RunProcessAndWait - scope.Connect");
                // Connecting up front makes credential or reachability failures surface here,
                // before the Create call.
                scope.Connect();

                Ex.TraceWnd("RunProcessAndWait - after scope.Connect");

                ManagementClass processClass = new ManagementClass("Win32_Process");
                processClass.Scope = scope;
                ManagementClass mcStartup = new ManagementClass("WIN32_ProcessStartup");
                // A ShowWindow value of 0 starts the process hidden.
                mcStartup["ShowWindow"] = 0; // hidden
                mcStartup.Scope = scope;
                Ex.TraceWnd("RunProcessAndWait - W...");

                ManagementBaseObject inParams = processClass.GetMethodParameters("Create");
                inParams["CommandLine"] = commandLine;
                if (!string.IsNullOrWhiteSpace(exePath))
                {
                    inParams["CurrentDirectory"] = exePath;
                }
                inParams["ProcessStartupInformation"] = mcStartup;

                Ex.TraceWnd("RunProcessAndWait - .IM");

                ManagementBaseObject outParams = processClass.InvokeMethod("Create", inParams, null);

                // save the process id we are waiting for ...
                object processId = outParams["ProcessId"];

                // throw error if method not suported by OS
                object returnValue = outParams["ReturnValue"];
                // A non-zero ReturnValue from Create means no process was started, so each known
                // code is turned into an exception instead of polling a process id that does not
                // exist.
                int result = int.Parse(returnValue.ToString());

                if (result != 0)
                {
                    switch (result)
                    {
                        case 0:
                            break;

                        case 2:
                            throw new SecurityException(errorMessage1);
                        case 3:
                            throw new SecurityException(errorMessage3);
                        case 9:
                            // exePath is null when called from CommandLineExecutableOutput, so the
                            // message then shows an empty path.
                            throw new Exception(string.Format(errorMessage9, exePath));
                        case 21:
                            throw new Exception(errorMessage21);

                        default:
                            throw new Exception(errorMessageOthers);
                    }
                }

                // When timeoutMs is zero or negative, the deadline is one month ahead, which in
                // practice means waiting until the process ends.
                DateTime timeoutTime = DateTime.UtcNow;
                if (timeoutMs > 0)
                {
                    timeoutTime = timeoutTime.AddMilliseconds(timeoutMs);
                }
                else
                {
                    timeoutTime = timeoutTime.AddMonths(1);
                }
                Ex.TraceWnd("RunProcessAndWait - waitfor exit");
                while (true)
                {
                    bool processIsRunning= false;
                    // Each pass queries for the saved process id; an empty result means the
                    // process has exited. Passes are about 300 ms apart, so timeoutMs of 3000
                    // allows roughly ten polls.
                    string wql = @"Select ProcessId FROM Win32_Process WHERE ProcessId = " + processId.ToString();
                    ObjectQuery query = new ObjectQuery(wql);
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
                    {
                        ManagementObjectCollection processList = searcher.Get();
                        processIsRunning = processList.Count > 0;
                    }
                    if (processIsRunning)
                    {
                        // The deadline is checked only while the process still exists, so a
                        // process that ends just after the deadline still counts as a normal exit.
                        if (timeoutTime < DateTime.UtcNow)
                        {
                            throw new TimeoutException();
                        }

                        Thread.Sleep(300);

                    }
                    else
                    {
                        break;
                    }
                }

            }
            catch (Exception ex)
            {
                // Every failure is logged with its exception and then rethrown unchanged to the
                // caller.
                NSMLog.LogInfo("----------------------------------------------");
                NSMLog.LogInfo("this is you are looking for is in RunProcessAndWait (try-finaly). and it will be throw ...");
                NSMLog.LogException(ex);
                NSMLog.LogInfo("----------------------------------------------");
                throw;
            }
        }

		/// <summary>
		/// Runs a function from a script file through ExecuteVBScript and treats the output as
		/// valid only if it contains OK_MARKER. The trimmed remainder is then compared with
		/// cp.ResultText by the chosen success type.
		/// </summary>
		public void VBScript(ICheckRunArguments args, CheckResult result)
		{
			Ex.TraceWnd("*VBScript");
			VBScript_CustomProperties cp = args.AllProperties.CustomPropertiesObject as VBScript_CustomProperties;


			ComputerInfoWrapper computerInfo = cp.GetComputerInfo(args.ComputerId);
			if (computerInfo == null) // not found: check for deleted computer or not a computer
			{
				result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
				return;
			}

			string host = computerInfo.Name;
			string hostUser = computerInfo.UserName;
			string hostPassword = computerInfo.Password;
			Ex.TraceWnd("VBScript host: " + host);
			Ex.TraceWnd("VBScript User:" + hostUser);
			ConnectionOptions options = Ex.GetConnectionOptions(computerInfo);

			string scriptFile = cp.ScriptFile;
			string formatFileNotFound = Ex.Translate("File not found: {0}");

			// File.Exists tests the path from the machine running this code, not from the
			// monitored host.
			if (!File.Exists(scriptFile))
			{
				result.SetEndMessage(false, string.Format(formatFileNotFound, scriptFile));
				return;
			}

			string vbFunctionToExecute = cp.VbFunctionToExecute;
			string parameters = cp.Parameters;
			string resultText = cp.ResultText;
			VbScriptSuccessTypes successType = cp.SuccessType;
			bool successfully = true;
			string endMessage = "";
			string errorMessage = Ex.Translate("No result! (syntax error?)");

            string executionResult = ExecuteVBScript(host, hostUser, hostPassword, options, scriptFile, vbFunctionToExecute, parameters);

			Ex.TraceWnd("VBScript executionResult.Contains(okMarker)");
			// Output without the marker is a failure; its text becomes the message, or a fixed "no
			// result" text when it is blank.
			if (!executionResult.Contains(OK_MARKER))
			{
				if (string.IsNullOrWhiteSpace(executionResult))
				{
					result.SetEndMessage(false, errorMessage);
				}
				else
				{
					result.SetEndMessage(false, executionResult);
				}
				return;
			}

			Ex.TraceWnd("VBScript executionResult.Replace");
			// Every occurrence of the marker is removed, so only the script's own text takes part
			// in the comparison.
			executionResult = executionResult.Replace(OK_MARKER, string.Empty);

			if (string.IsNullOrWhiteSpace(resultText))
			{
				resultText = string.Empty;
			}

			// Both sides are trimmed so that surrounding whitespace or line breaks do not affect
			// IsEqual. For example, " Running\r\n" matches resultText "running".
			executionResult = executionResult.Trim();
			resultText = resultText.Trim();

			bool checkValue = executionResult.ToLowerInvariant().Contains(resultText.ToLowerInvariant()); 
			Ex.TraceWnd(" switch (successType)");
			switch (successType)
			{
				// IsEqual and IsNotEqual compare the whole trimmed text ignoring case;
				// ContainsString and NotContainsString use the substring test above, which an
				// empty resultText always satisfies.
				case VbScriptSuccessTypes.IsEqual:
					successfully = String.Compare(executionResult, resultText, StringComparison.InvariantCultureIgnoreCase) == 0;
					break;

				case VbScriptSuccessTypes.IsNotEqual:
					successfully = String.Compare(executionResult, resultText, StringComparison.InvariantCultureIgnoreCase) != 0;
					break;

				case VbScriptSuccessTypes.ContainsString:
					successfully = checkValue;
					break;

				case VbScriptSuccessTypes.NotContainsString:
					successfully = !checkValue;
					break;
			}

			// The end message is the cleaned output without the marker, whatever the verdict.
			endMessage = executionResult;
			Ex.TraceWnd("VBScript: successfully " + successfully.ToString());
			Ex.TraceWnd("VBScript: endmessage " + endMessage);
			result.SetEndMessage(successfully, endMessage);
			return;
		}
	}
}
