/*
 * Runs checks on remote Linux hosts over SSH and SFTP and turns each outcome into a pass or fail
 * on a CheckResult. Script-based checks pass an embedded shell script through Ex.LoadSshScript and
 * then to executeScript or GetScriptTextResult. Those resolve the computer and build a
 * ConnectionInfo, and RunScript uploads the script to a throwaway remote directory, runs it with
 * bash, and deletes it again. Script output lines carrying the shared marker token are pulled out
 * by GetBrowserFields as key/value browse fields, and the exit code decides success. Other checks
 * read remote files directly through ReadRemoteFiles and parse them in C#.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using landetro.NSM.Checks;
using landetro.NSM.CustomProperties;
using landetro.NSM.Engine;
using Renci.SshNet;
using Renci.SshNet.Sftp;
using System.IO;
using Renci.SshNet.Common;
using landetro.NSM.Properties;

namespace landetro.NSM.Engine
{
    /// <summary>
    /// SSH class executing script over the network
    /// </summary>
    public class SSH : BaseEngine
    {
        /// <summary>
        /// Single shared instance; with the constructor private, every check runs through this
        /// object, which holds no per-run state.
        /// </summary>
        public static readonly SSH Instance = new SSH();
        /// <summary>
        /// Applied as the SFTP OperationTimeout in both ReadRemoteFiles and RunScript.
        /// </summary>
        private static readonly TimeSpan timeOut = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Constructor, let it private
        /// </summary>
        private SSH()
        {
        }

        /// <summary>
        /// Runs a script on the check's computer and sets the end message: success is exit code 0,
        /// and the text holds the exit code plus the output with marker lines removed. Returns the
        /// key/value fields parsed from marker lines, or an empty dictionary when the computer is
        /// not found.
        /// </summary>
        private Dictionary<string, string> executeScript(string script, string parameters, ICheckRunArguments args, CheckResult result)
        {
            Dictionary<string, string> browserFields = new Dictionary<string, string>();
            CustomCheckPropeties props = args.AllProperties.CustomPropertiesObject as CustomCheckPropeties;
            ComputerInfoWrapper computer = props.GetComputerInfo(args.ComputerId);
            if (computer == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return browserFields;
            }

            // Builds the connection and makes a test connection, so authentication failures throw
            // here and propagate to the caller uncaught.
            ConnectionInfo conInfo = GetLinuxConnectionInfo(computer);
            bool success = true;
            string resultStr = string.Empty;
            string scriptResult;
            int exitCode;
            RunScript(conInfo, script, parameters, out scriptResult, out exitCode);
            // Must run before the message is built, because it rewrites scriptResult in place to
            // drop the marker lines that only carry browse fields.
            GetBrowserFields(browserFields, ref scriptResult);
            resultStr = Ex.Translate("script exit code: ", new string[] { }) + exitCode + Environment.NewLine +
                        Ex.Translate("script result: ", new string[] { }) + Environment.NewLine + scriptResult;
            success = exitCode == 0;
            result.SetEndMessage(success, resultStr);
            return browserFields;
        }

        /// <summary>
        /// Like executeScript, but returns the raw output (marker lines kept) and leaves the end
        /// message to the caller, except when the computer is missing: then it sets a failure
        /// message, reports exit code 1 and returns an empty string.
        /// </summary>
        private string GetScriptTextResult(string script, string parameters, ICheckRunArguments args, CheckResult result, out int exitCode)
        {
            exitCode = 0;
            CustomCheckPropeties props = args.AllProperties.CustomPropertiesObject as CustomCheckPropeties;
            ComputerInfoWrapper computer = props.GetComputerInfo(args.ComputerId);
            if (computer == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                exitCode = 1;
                return string.Empty;
            }

            ConnectionInfo conInfo = GetLinuxConnectionInfo(computer);
            string resultStr = string.Empty;
            string scriptResult;
            RunScript(conInfo, script, parameters, out scriptResult, out exitCode);
            return scriptResult;
        }

        /// <summary>
        /// Opens one SFTP session and reads each named remote file as text, returning the contents
        /// in the same order as fileNames. A missing or unreadable file throws and aborts the whole
        /// read, with no partial results returned.
        /// </summary>
        public static string[] ReadRemoteFiles(ComputerInfoWrapper computerInfo, params string[] fileNames)
        {
            List<string> contents = new List<string>();
            ConnectionInfo conInfo = GetLinuxConnectionInfo(computerInfo);
            string scriptPath = string.Empty;

            using (var sftp = new SftpClient(conInfo))
            {
                sftp.OperationTimeout = timeOut;
                sftp.Connect();

                try
                {
                    foreach (string remoteFileName in fileNames)
                    {
                        // The try/finally still disconnects the session when a file cannot be
                        // opened; the exception then reaches the caller.
                        using (StreamReader sr = sftp.OpenText(remoteFileName))
                        {
                            contents.Add(sr.ReadToEnd());
                            sr.Close();
                        }
                    }
                }
                finally
                {
                    sftp.Disconnect();
                }
            }//using

            return contents.ToArray();
        }

        /// <summary>
        /// Uploads the script over SFTP, runs it over a separate SSH session with args, and returns
        /// its output and exit status. The temporary file and directory are removed in the finally
        /// block even if the command throws.
        /// </summary>
        public void RunScript(ConnectionInfo connectionInfo, string dosScript, string args, out string result, out int retunCode)
        {
            string separator = new string('\n', 1);
            // Local CRLF line endings would break the shell script on Linux, so they are turned
            // into bare LF before upload.
            string script = dosScript.Replace(Environment.NewLine, separator);
            result = string.Empty;
            // Stays int.MaxValue if the command never reports an exit status, so callers see a
            // failure rather than 0.
            retunCode = int.MaxValue;
            // A random name with its dot removed and a fixed prefix gives a per-run relative
            // directory, resolved against the SFTP session's starting directory, so concurrent
            // runs do not collide.
            string scriptPath = Path.GetRandomFileName();
            scriptPath = "gfinsm_" + scriptPath.Replace(".", string.Empty);

            using (var sftp = new SftpClient(connectionInfo))
            {
                sftp.OperationTimeout = timeOut;
                sftp.Connect();
                if (!sftp.Exists(scriptPath))
                {
                    sftp.CreateDirectory(scriptPath);
                }

                string scriptName = scriptPath + "/script.sh";
                if (sftp.Exists(scriptName))
                {
                    sftp.Delete(scriptName);
                }

                // Written as ASCII, so any non-ASCII characters in the script do not reach the
                // remote side unchanged.
                using (var outStream = sftp.CreateText(scriptName, Encoding.ASCII))
                {
                    outStream.Write(script);
                    outStream.Flush();
                    outStream.Close();
                }

                try
                {
                    using (var client = new SshClient(connectionInfo))
                    {
                        client.Connect();
                        var command = Ex.ThrowException<SshCommand>(client.RunCommand("chmod u+x " + scriptName));
                        // With -s, bash reads commands from stdin (the redirected script file) and
                        // the following words become $1, $2 and so on. The script therefore runs
                        // under bash whatever its #! line says, which is why bash-only syntax such
                        // as [[ ]] and ${!i} works in the embedded scripts.
                        string commandText = "bash -s {1} < {0}"; // use -x for debug
                        commandText = string.Format(commandText, scriptName, args);
                        command = Ex.ThrowException<SshCommand>(client.RunCommand(commandText));
                        result = command.Result;
                        // Reverses the earlier LF conversion so the output uses local line endings
                        // for the message and for GetBrowserFields.
                        result = result.Replace(separator, Environment.NewLine);
                        retunCode = command.ExitStatus;
                        client.Disconnect();
                    }//using
                }
                finally
                {
                    // Cleanup order matters: the file must be deleted before the directory, since
                    // the directory removal expects it to be empty.
                    if (sftp.Exists(scriptName))
                    {
                        sftp.Delete(scriptName);
                    }

                    if (sftp.Exists(scriptPath))
                    {
                        sftp.DeleteDirectory(scriptPath);
                    }
                }

                sftp.Disconnect();
            }//using
        }

        /// <summary>
        /// Splits the output into lines and sorts them. Lines containing the marker token become
        /// dictionary entries, other non-blank lines are rejoined with Environment.NewLine into
        /// scriptResult, and blank lines are dropped. Splitting on each newline character
        /// separately leaves empty pieces between CR and LF, and the blank-line skip discards them.
        /// </summary>
        private static void GetBrowserFields(Dictionary<string, string> browserFields, ref string scriptResult)
        {
            string finalScriptResult = string.Empty;
            string[] splittedScriptResult = scriptResult.Split(Environment.NewLine.ToCharArray());
            for (int i = 0; i < splittedScriptResult.Length; i++)
            {
                var lineStr = splittedScriptResult[i];
                if (string.IsNullOrWhiteSpace(lineStr))
                {
                    continue;
                }
                else if(!lineStr.Contains("86EFB927-9657-44D5-A01B-2F6945918C36"))
                {
                    if (!string.IsNullOrWhiteSpace(finalScriptResult))
                    {
                        finalScriptResult += Environment.NewLine;
                    }
                    finalScriptResult += lineStr;
                }
                else
                {
                    // The marker line is trimmed and split on single spaces; word 1 is the key and
                    // word 2 the value. For example, "<marker> size 2048" stores
                    // browserFields["size"] = "2048". If a key repeats, the last line wins.
                    var splittedLineStr = lineStr.Trim().Split(new char[] { ' ' });
                    browserFields[splittedLineStr[1]] = splittedLineStr[2];
                }
            }
            // Replaces the caller's string, so the end message never shows marker lines.
            scriptResult = finalScriptResult;
        }

        /// <summary>
        /// Chooses key authentication when an SSH private key file name is set, and otherwise user
        /// name and password. In both branches it connects and disconnects once as a probe, so bad
        /// credentials or an unreachable host throw here, after logging, rather than later during
        /// SFTP or command use.
        /// </summary>
        private static ConnectionInfo GetLinuxConnectionInfo(ComputerInfoWrapper computerInfo)
        {
            string host = computerInfo.Name;
            string legacyUser = computerInfo.UserName;
            string legacyPassword = computerInfo.Password;
            string sshUser = computerInfo.SSHUser;
            string sshPrivateKeyFileName = computerInfo.SSHPrivateKey;
            string passPhrase = computerInfo.SSHKeyPassphrase;
            ConnectionInfo conInfo;

            if (!string.IsNullOrWhiteSpace(sshPrivateKeyFileName))
            {
                NSMLog.LogInfo("Trying PrivateKeyAuthentificationMethod");
                // The key is read from the local file system of the machine running the check, not
                // from the remote host.
                var privateKey = File.ReadAllBytes(sshPrivateKeyFileName);

                var memStream = new System.IO.MemoryStream(privateKey);
                var keyAuthentication = SSHEx.GetPrivateKeyAuthentificationMethod(sshUser, memStream, passPhrase);
                conInfo = new ConnectionInfo(host, sshUser, keyAuthentication);

                try
                {
                    using (SshClient sshClient = new SshClient(conInfo))
                    {
                        sshClient.Connect();
                        sshClient.Disconnect();
                    }
                }
                catch
                {
                    NSMLog.LogInfo("PrivateKeyAuthentificationMethod failed");
                    throw;
                }
            }
            else
            {
                NSMLog.LogInfo("Trying PasswordAuthenticationMethod");
                PasswordAuthenticationMethod passwordAuthenticationMethod = new PasswordAuthenticationMethod(legacyUser, legacyPassword);

                try
                {
                    conInfo = new ConnectionInfo(host, legacyUser, passwordAuthenticationMethod);

                    using (SshClient sshClient = new SshClient(conInfo))
                    {
                        sshClient.Connect();
                        sshClient.Disconnect();
                    }
                }
                catch
                {
                    NSMLog.LogError("PasswordAuthenticationMethod failed");
                    throw;
                }
            }//else
            return conInfo;
        }

        /// <summary>
        /// Wraps a value in single quotes for the shell and turns each embedded quote into '\''
        /// (close, escaped quote, reopen). Example: it's becomes 'it'\''s'. Null yields an empty
        /// string, which adds no word at all.
        /// </summary>
        private static string QuoteShellArgument(string value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            return "'" + value.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// Runs a user-supplied local script file on the remote host with the configured
        /// parameters; a missing local file fails the check without connecting.
        /// </summary>
        public void GenericSSHScript(ICheckRunArguments args, CheckResult result)
        {
            GenericSSHScript_CustomProperties props = args.AllProperties.CustomPropertiesObject as GenericSSHScript_CustomProperties;
            string scriptFile = props.ScriptFile;
            string parameters = props.Parameters;
            if (!File.Exists(scriptFile))
            {
                result.SetEndMessage(false, string.Format(Ex.Translate("File not found: {0}", new string[] { }), scriptFile));
            }
            else
            {
                if (parameters != null)
                {
                    // Multi-line parameter input is flattened to one line, because it is placed
                    // directly on the bash command line after -s.
                    parameters = parameters.Replace(Environment.NewLine, " ");
                }
                string scriptText = File.ReadAllText(scriptFile);
                executeScript(scriptText, parameters, args, result);
            }
        }

        /// <summary>
        /// Checks on the remote host that a file exists, does not exist, or exists and contains a
        /// text (case-insensitive in the script's awk). The result comes from the script's exit
        /// code, and a marker line reports "exist" as 1 or 0 for the browse column.
        /// </summary>
        public void LinuxFileExistence(ICheckRunArguments args, CheckResult result)
        {
            LinuxFileExistence_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxFileExistence_CustomProperties;
            // An empty name fails early, because the script needs at least two arguments and would
            // only print its usage text.
            if (string.IsNullOrWhiteSpace(props.FileName))
            {
                result.SetEndMessage(false, Ex.Translate("File name is empty.", new string[] { }));
                return;
            }
            string script = @"#!/bin/sh

echo ""This Parameter Count is: 	[$#]""
echo ""All Parameters:		[$@]""

if [ $# -lt 2 ] ; then
    echo ""Too few arguments""
    echo ""Usage: <filename> <exists|notexists|contains> [<text_to_search>]""
    exit 1
fi

if [ -f ""$1"" ] ; then
    echo ""86EFB927-9657-44D5-A01B-2F6945918C36 exist 1""
else
    echo ""86EFB927-9657-44D5-A01B-2F6945918C36 exist 0""
fi

if [ $2 == ""exists"" ] ; then
    if [ -f ""$1"" ] ; then
	echo ""$1 file exists""
    exit 0
    else
        echo ""$1 file does not exist""        
        exit 1
    fi
fi

if [ $2 == ""notexists"" ] ; then
    if [ -f ""$1"" ] ; then
	    echo ""$1 file exists""
        exit 1
    else
	    echo ""$1 file does not exist""
        exit 0
    fi
fi

if [ $2 == ""contains"" ] ; then
    if [ -f ""$1"" ] ; then
	FOUND=`cat $1 | awk 'index(tolower($0),tolower(""'""$3""'""))!=0 { print ""Y"" ; }'`
	if [[ -n $FOUND ]] ; then
        echo ""File $1 contains [$3]""
        exit 0
	else
	    echo ""File $1 does not contain [$3]""	    
        exit 1
	fi
    else
        echo ""$1 file does not exist""
	    exit 1
    fi
fi
";
            // The embedded text goes to Ex.LoadSshScript under a name, and whatever it returns is
            // what gets uploaded.
            script = Ex.LoadSshScript(script, "FileExistence");

            string parameters = string.Empty;
            // Argument order must match the script: $1 is the file name, $2 the mode (exists,
            // notexists or contains) and, for contains only, $3 the search text.
            parameters = SSHEx.AddStrParameters(parameters, props.FileName);
            if (props.FileExistence_Types == FileExistence_Types.Exists)
            {
                if (props.MustContainsString)
                {
                    parameters = SSHEx.AddStrParameters(parameters, "contains");
                    parameters = SSHEx.AddStrParameters(parameters, props.StringInFile);
                }
                else
                {
                    parameters = SSHEx.AddStrParameters(parameters, "exists");
                }
            }
            else
            {
                parameters = SSHEx.AddStrParameters(parameters, "notexists");
            }

            var browserFields = executeScript(script, parameters, args, result);
            // Adds a browse column from the "exist" field the script printed; the type byte
            // matches its 0 or 1 value.
            result.AddBrowseColumn<byte>("check exist", "exist", 0, browserFields);
        }

        /// <summary>
        /// Checks CPU usage against a maximum percentage. The script samples vmstat twice, takes
        /// the us, sy, id and wa columns by their header names, computes busy = (us + sy + wa) /
        /// (us + sy + id + wa) * 100 truncated to an integer, and exits 0 when that value is at
        /// most the limit.
        /// </summary>
        public void LinuxCPUUsage(ICheckRunArguments args, CheckResult result)
        {
            LinuxCPUUsage_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxCPUUsage_CustomProperties;
            // Only 1 to 100 is accepted as a limit; 0, negative values or values above 100 fail
            // before any connection.
            if (props.MaxUsage <= 0 || props.MaxUsage > 100)
            {
                result.SetEndMessage(false, string.Format(Ex.Translate("invalid value: CPU usage percent: {0}%", new string[] { }), props.MaxUsage));
                return;
            }

            string parameters = string.Empty;
            string script = @"#!/bin/sh

echo ""This Parameter Count is: 	[$#]""
echo ""All Parameters:		[$@]""
            
if [ $# -lt 1 ] ; then
    echo ""Too few arguments""
    echo ""Usage: <max_load>""
    exit 1
fi
            
MAX=$1;
#LOAD1= us sy id wa
LOAD1=`vmstat 2 2 | awk '  { 
    if (NR==2) {
	c1=$13 
	c2=$14
	c3=$15
	c4=$16
    }

    if (NR==4) {
	val[c1]=$13 	
	val[c2]=$14 	
	val[c3]=$15 	
	val[c4]=$16 	

	print val[""us""] "" "" val[""sy""] "" "" val[""id""] "" "" val[""wa""]
    }
}'`

set -- $LOAD1
L1USER=$1
if [ -z ""$L1USER"" ] ; then
    L1WAIT=0
fi

L1SYS=$2
if [ -z ""$L1SY"" ] ; then
    L1SY=0
fi

L1IDLE=$3
if [ -z ""$L1IDLE"" ] ; then
    L1IDLE=0
fi

L1WAIT=$4
if [ -z ""$L1WAIT"" ] ; then
    L1WAIT=0
fi

    NUMR=`expr $L1USER + $L1SYS + $L1WAIT`
    NUMT=`expr $NUMR + $L1IDLE`
            
    LOAD=$(echo ""scale=2; (($NUMR / $NUMT) * 100)"" | bc)
    LOAD=`echo $LOAD | awk '{split($0,NUM,""."") ;  print(NUM[1]) ; }'`
    echo ""CPU usage currently is [$LOAD%]""

echo ""86EFB927-9657-44D5-A01B-2F6945918C36 usage $LOAD""

    if [ $LOAD -le $MAX ] ; then
        exit 0
    else
        exit 1
    fi
";
            script = Ex.LoadSshScript(script, "CpuUsage");
            // The limit is the script's only argument. Example: us 20, sy 5, id 70, wa 5 gives
            // 30/100 = .30, times 100 = 30.00, reported as 30, which passes a limit of 30 and
            // fails one of 29.
            parameters = SSHEx.AddStrParameters(parameters, props.MaxUsage.ToString());

            var browserFields = executeScript(script, parameters, args, result);
            result.AddBrowseColumn<uint>("check cpu usage", "usage", 0, browserFields);
        }

        /// <summary>
        /// Compares a remote directory's du -s size, in KB, with a limit. The script fails when the
        /// size is greater than or equal to the limit, and also when the path is not a directory.
        /// </summary>
        public void LinuxDirectorySize(ICheckRunArguments args, CheckResult result)
        {
            LinuxDirectorySize_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxDirectorySize_CustomProperties;

            string parameters = string.Empty;
            string script = @"#!/bin/sh

echo ""This Parameter Count is: 	[$#]""
echo ""All Parameters:		[$@]""

if [ $# -lt 2 ] ; then
    echo ""Too few arguments""
    echo ""Usage: <directory> <max_size>""
    exit 1
fi

if [ -d ""$1"" ]; then

    SIZE=`du -s ""$1"" | awk '{ print $1; }'`

echo ""86EFB927-9657-44D5-A01B-2F6945918C36 size $SIZE""
    if [ $SIZE -ge $2 ] ; then
        echo ""Directory size is exceeding the limit""
        echo ""Directory size=[$SIZE KB], limit=[$2 KB]""
        exit 1
    else
        echo ""Directory size is below maximum""
        echo ""Directory size=[$SIZE KB], limit=[$2 KB]""
        exit 0
    fi
else
    echo ""$1 is not a directory""
    exit 1
fi 
";
            script = Ex.LoadSshScript(script, "DirectorySize");
            parameters = SSHEx.AddStrParameters(parameters, props.FolderName);

            ulong multiplier = Ex.GetMultiplier(props.UMType);
            // The configured size is converted to KB by scaling with the unit's multiplier and
            // dividing by KB's. Example: for a unit whose multiplier is 1024 times KB's, SizeValue
            // 2 yields 2048. Integer division truncates any fraction of a KB.
            ulong sizeKb = (ulong)((long)multiplier * props.SizeValue) / Ex.GetMultiplier(UMTypes.KB);
            parameters = SSHEx.AddStrParameters(parameters, sizeKb.ToString());

            // $1 is the folder and $2 the KB limit; the script prints a "size" marker line only
            // when the path is a directory.
            var browserFields = executeScript(script, parameters, args, result);
            try
            {
                if (browserFields.ContainsKey("size"))
                {
                    ulong size = Convert.ToUInt64(browserFields["size"]);
                    // The script reports KB, and the browse column holds bytes, so the value is
                    // scaled by 1024 (2048 becomes 2097152).
                    size *= 1024;
                    browserFields["size"] = size.ToString();
                }
            }
            catch (Exception e)
            {
                // A non-numeric size is only logged; the column is still added with the
                // unconverted field value.
                NSMLog.LogException(e);
            }
            result.AddBrowseColumn<ulong>("check size", "size", 0, browserFields);
        }

        /// <summary>
        /// Compares a remote file's size with a limit. The script takes the byte count from ls -l
        /// and divides it by 1024 with truncation, and passes only when that KB value is strictly
        /// below the limit.
        /// </summary>
        public void LinuxFileSize(ICheckRunArguments args, CheckResult result)
        {
            LinuxFileSize_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxFileSize_CustomProperties;

            string parameters = string.Empty;
            string script = @"#!/bin/sh

echo ""This Parameter Count is: 	[$#]""
echo ""All Parameters:		[$@]""

if [ $# -lt 2 ] ; then
    echo ""Too few arguments""
    echo ""Usage: <filename> <max_size>""
    exit 1
fi

if [ -f ""$1"" ] ; then
    SIZE=`ls -l ""$1"" | awk '{ print int($5 / 1024) }'`
    MAXSIZE=$2
    echo  ""File size=[$SIZE KB], limit=[$2 KB]""

echo ""86EFB927-9657-44D5-A01B-2F6945918C36 size $SIZE""

    if [[ $SIZE -lt $MAXSIZE ]]; then
	    echo ""File size is below maximum""
        exit 0
    else
	    echo ""File size is exceeding the limit""
        exit 1
    fi
else
    echo ""File does not exist""
    exit 1
fi
";
            script = Ex.LoadSshScript(script, "FileSize");

            ulong multiplier = Ex.GetMultiplier(props.UMType);
            // Same unit-to-KB conversion as the directory check; both values are whole KB, so 1500
            // bytes counts as 1 KB against the limit.
            ulong sizeKb = (ulong)((long)multiplier * props.SizeValue) / Ex.GetMultiplier(UMTypes.KB);
            parameters = SSHEx.AddStrParameters(parameters, props.FileName);
            parameters = SSHEx.AddStrParameters(parameters, sizeKb.ToString());

            // $1 is the file name and $2 the KB limit, matching the order in which parameters was
            // built.
            var browserFields = executeScript(script, parameters, args, result);
            try
            {
                if (browserFields.ContainsKey("size"))
                {
                    ulong size = Convert.ToUInt64(browserFields["size"]);
                    // Converted back to bytes for the column, so a 1500-byte file shows as 1024,
                    // because the script already truncated it.
                    size *= 1024;
                    browserFields["size"] = size.ToString();
                }
            }
            catch (Exception e)
            {
                NSMLog.LogException(e);
            }
            result.AddBrowseColumn<ulong>("check size", "size", 0, browserFields);
        }

        /// <summary>
        /// Checks a printer name without running a script: it reads the remote CUPS printers.conf
        /// over SFTP and looks for a matching Printer or DefaultPrinter section header.
        /// </summary>
        public void LinuxPrinterAvailability(ICheckRunArguments args, CheckResult result)
        {
            LinuxPrinterAvailability_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxPrinterAvailability_CustomProperties;
            string parameters = string.Empty;
            if (string.IsNullOrWhiteSpace(props.PrinterName))
            {
                result.SetEndMessage(false, Ex.Translate("Printer name is empty.", new string[] { }));
                return;
            }

            // Looked up here because ReadRemoteFiles needs the computer directly, rather than
            // going through executeScript.
            ComputerInfoWrapper computer = props.GetComputerInfo(args.ComputerId);
            if (computer == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }

            bool success = true;
            string endMessage = "";
            try
            {
                // A missing file, failed authentication or connection error throws and is reported
                // by the catch below as an error.
                string[] fileContents = ReadRemoteFiles(computer, "/etc/cups/printers.conf");
                var printersContent = fileContents[0];

                endMessage = string.Format(Ex.Translate("Printer {0} not found.", new string[] { }), props.PrinterName);
                // Starts as not found, and is flipped to found only when a header matches, so a
                // file with no printer headers fails.
                success = false;

                string printerList = string.Empty;
                string[] printers = printersContent.Split(Environment.NewLine.ToCharArray());
                foreach (var printer in printers)
                {
                    // Only headers that start at the first column count; indented lines and all
                    // other directives are ignored.
                    if (printer.StartsWith("<Printer") || printer.StartsWith("<DefaultPrinter"))
                    {
                        if (!string.IsNullOrWhiteSpace(printerList))
                        {
                            printerList += Environment.NewLine;
                        }
                        printerList += printer;
                        // Strips the tag and the closing bracket to get the bare name, for example
                        // "<DefaultPrinter office>" becomes "office".
                        string strippedPrinter = printer;
                        strippedPrinter = strippedPrinter.Replace("<Printer ", string.Empty);
                        strippedPrinter = strippedPrinter.Replace("<DefaultPrinter ", string.Empty);
                        strippedPrinter = strippedPrinter.Replace(">", string.Empty);
                        // Exact, case-sensitive comparison with the trimmed configured name;
                        // several matches leave the same found result.
                        if (strippedPrinter == props.PrinterName.Trim())
                        {
                            success = true;
                            endMessage = string.Format(Ex.Translate("Printer {0} found.", new string[] { }), props.PrinterName);
                        }
                    }
                }//for

                // Every header line found is appended to the message, whether the printer matched
                // or not.
                endMessage = endMessage + Environment.NewLine + "Printers:" + Environment.NewLine;
                endMessage += printerList;
            }
            catch (Exception e)
            {
                success = false;
                endMessage = e.Message;
                result.SetErrorOcurred(e.Message);
            }

            result.SetEndMessage(success, endMessage);
        }

        /// <summary>
        /// Script-based printer check. It collects names from printers.conf section headers, or
        /// from /etc/printcap when that yields none, and exits 0 if one equals the argument. Only
        /// the exit code and script output feed the result; no browse fields are added.
        /// </summary>
        public void XLinuxPrinterAvailability(ICheckRunArguments args, CheckResult result)
        {
            LinuxPrinterAvailability_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxPrinterAvailability_CustomProperties;
            string parameters = string.Empty;
            if (string.IsNullOrWhiteSpace(props.PrinterName))
            {
                result.SetEndMessage(false, Ex.Translate("Printer name is empty.", new string[] { }));
                return;
            }

            string script = @"#!/bin/sh

echo ""Currently running $0 script""
echo ""This Parameter Count is: 	[$#]""
echo ""All Parameters:		[$@]""

if [ $# -lt 1 ] ; then
    echo ""Too few arguments""
    echo ""Usage: <printer>""
    exit 1
fi

PRNAME=$1

if [ -r ""/etc/cups/printers.conf"" ] ; then
    PRINTERS=`cat /etc/cups/printers.conf | awk ' {if (($1 == ""'""<Printer""'"") || ($1 == ""'""<DefaultPrinter""'"")) {print substr($2,0,length($2)-1); print ""\n""} ; }'`
fi

if [[ -z $PRINTERS ]] ; then
    if [ -r ""/etc/printcap"" ] ; then
	PRINTERS=`cat /etc/printcap | awk ' {sub(/^[ \t]+/,"""", $0); if (substr($0,0,1) != ""'""#""'"") {split($0,PRNAME,""'""|""'""); print PRNAME[1]}; }'`
    fi
fi

if [[ -n $PRINTERS ]] ; then
    set -- $PRINTERS
    i=1
    while [[ -n ${!i} ]]
    do
	if [ ${!i} == $PRNAME ] ; then	
	    RESULT=""TRUE"" 
	fi
	i=`expr $i + 1`
    done
fi

if [[ -n $RESULT ]] ; then
    exit 0
else
    exit 1
fi
";
            script = Ex.LoadSshScript(script, "PrinterAvailability");
            parameters = SSHEx.AddStrParameters(parameters, props.PrinterName);
            executeScript(script, parameters, args, result);
        }

        /// <summary>
        /// Checks that a named process runs on the remote host. ps -C prints a header line, so the
        /// script's awk reports a match when a second line exists, and the exit code decides the
        /// result.
        /// </summary>
        public void LinuxProcessRunning(ICheckRunArguments args, CheckResult result)
        {
            LinuxProcessRunning_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxProcessRunning_CustomProperties;
            string parameters = string.Empty;
            if (string.IsNullOrWhiteSpace(props.ProcessName))
            {
                result.SetEndMessage(false, Ex.Translate("Process name is empty.", new string[] { }));
                return;
            }

            string script = @"#!/bin/sh

echo ""This Parameter Count is: 	[$#]""
echo ""All Parameters:		[$@]""

if [ $# -lt 1 ] ; then
    echo ""Too few arguments""
    echo ""Usage: <process name>""
    exit 1
fi

PR=`ps -C ""$1"" | awk '  { 
    if (NR==2) {
	print ""1""
    }
}'`

if [ ""$PR"" == ""1"" ]; then
    echo ""Process '$1' is running""
    exit 0
else
    echo ""Process '$1' is not running""
    exit 1
fi
";
            script = Ex.LoadSshScript(script, "ProcessRunning");
            // The process name is the only argument ($1), used by ps -C as a command name.
            parameters = SSHEx.AddStrParameters(parameters, props.ProcessName);
            executeScript(script, parameters, args, result);
        }

        /// <summary>
        /// Checks that every listed user has the named group as the primary group. It reads
        /// /etc/group and /etc/passwd over SFTP, finds the group's GID, then removes each allowed
        /// user whose GID field in /etc/passwd equals it. Any user left over is reported.
        /// </summary>
        public void LinuxUserAndGroupMembership(ICheckRunArguments args, CheckResult result)
        {
            LinuxUserAndGroupMembership_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxUserAndGroupMembership_CustomProperties;
            ComputerInfoWrapper computer = props.GetComputerInfo(args.ComputerId);
            if (computer == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }

            string groupName = props.Group;
            Dictionary<string, object> allowedMembersDictionary = new Dictionary<string, object>();
            // AllowedMembers is comma separated; blank entries are skipped, names are trimmed, and
            // the dictionary serves as a set, so duplicates collapse to one entry.
            foreach (string strUser in props.AllowedMembers.Split(','))
            {
                string user = strUser;
                if (string.IsNullOrWhiteSpace(user))
                {
                    continue;
                }
                allowedMembersDictionary[user.Trim()] = null;
            }

            // The results come back in request order: index 0 is /etc/group, index 1 is
            // /etc/passwd.
            string[] fileContents = ReadRemoteFiles(computer, "/etc/group", "/etc/passwd");
            // Remote files use LF line endings, so they are split on LF, not on the local newline.
            char[] remote_NewLine = "\n".ToCharArray();
            string[] groups = fileContents[0].Split(remote_NewLine);
            string[] passwdResults = fileContents[1].Split(remote_NewLine);
            bool success = true;

            string groupID = string.Empty;
            //1. get the group code
            foreach (string groupStr in groups)
            {
                // Group lines have the form name:password:GID:members, so field 2 is the GID; the
                // first case-sensitive name match wins.
                string[] group = groupStr.Split(':');
                string currGroup = group[0];
                if (string.Compare(currGroup, groupName, StringComparison.InvariantCulture) != 0)
                {
                    continue;
                }
                groupID = group[2].Trim();
                break;
            }

            // An unknown group fails the check before /etc/passwd is examined.
            if (string.IsNullOrWhiteSpace(groupID))
            {
                result.SetEndMessage(false, string.Format(Ex.Translate("Group not foud: {0}", new string[] { }), groupName));
                return;
            }

            //2. get the user names with the same group code
            string whatWasnotFound = string.Empty;
            foreach (string passwdStr in passwdResults)
            {
                var split = passwdStr.Split(':');
                string username = split[0].Trim();
                string userMemberOf = "not found";
                // Passwd lines have the form name:password:UID:GID:..., so field 3 is the primary
                // GID. Short or blank lines keep the placeholder, which never equals a numeric
                // GID.
                if (split.Length > 3)
                {
                    userMemberOf = split[3].Trim();
                }
                if (!allowedMembersDictionary.ContainsKey(username))
                {
                    continue;
                }
                // Only this primary GID is compared; the member list in field 3 of /etc/group is
                // not consulted.
                if (userMemberOf == groupID)
                {
                    allowedMembersDictionary.Remove(username);
                }
            }
            // Users still in the set either have no passwd entry or have a different primary
            // group; one message lists them together.
            if (allowedMembersDictionary.Count != 0)
            {
                success = false;
                foreach (string username in allowedMembersDictionary.Keys)
                {
                    if (!string.IsNullOrWhiteSpace(whatWasnotFound))
                    {
                        whatWasnotFound += ", ";
                    }
                    whatWasnotFound += username;
                }
                whatWasnotFound = string.Format(Ex.Translate("User(s) not found or not in group: ", new string[] { }), new string[] { }) + whatWasnotFound;
            }
            // With no allowed members configured, the set is empty and the check passes with an
            // empty message.
            result.SetEndMessage(success, whatWasnotFound);
        }

        /// <summary>
        /// Checks that a partition name appears in the remote /proc/partitions. The test is a plain
        /// substring test on each line, so "sda" also matches a line listing "sda1", and an empty
        /// name matches the first line.
        /// </summary>
        public void LinuxDiskPartition(ICheckRunArguments args, CheckResult result)
        {
            LinuxDiskPartition_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxDiskPartition_CustomProperties;
            string parameters = string.Empty;

            ComputerInfoWrapper computer = props.GetComputerInfo(args.ComputerId);
            if (computer == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }

            string diskName = props.PartitionName;
            bool success = false;
            string message = Ex.Translate("Partiton not found: ", new string[] { }) + diskName;
            try
            {
                string[] fileContents = ReadRemoteFiles(computer, "/proc/partitions");
                char newLine = '\n';
                string[] partList = fileContents[0].Split(new char[] { newLine });

                foreach (string part in partList)
                {
                    if (part.Contains(diskName))
                    {
                        success = true;
                        message = Ex.Translate("Partiton found: ", new string[] { }) + diskName;
                        break;
                    }
                }//foreach
            }
            catch (Exception e)
            {
                // Read or connection failures fail the check, set the error text, and are logged.
                success = false;
                message = e.Message;
                result.SetErrorOcurred(e.Message);
                NSMLog.LogException(e);
            }
            result.SetEndMessage(success, message);
        }

        /// <summary>
        /// Checks free or used space on a disk. The script prints df -T output without its header,
        /// and the C# code finds the "/dev/&lt;Disk&gt;" token and reads the size, used and
        /// available values in KB from the columns that follow it.
        /// </summary>
        public void LinuxDiskSpace(ICheckRunArguments args, CheckResult result)
        {
            LinuxDiskSpace_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxDiskSpace_CustomProperties;
            string parameters = string.Empty;

            // echo $DISKS is unquoted, so all rows and column gaps collapse into single spaces;
            // the C# parser relies on that flat token list.
            string script = @"#!/bin/sh
DISKS=`df -T | awk ' NR!=1 { print $0; }'`

if [[ -z $DISKS ]]; then
    echo ""Unable to get disk information""
    exit 1
fi

echo $DISKS
exit 0
";
            script = Ex.LoadSshScript(script, "DiskSpace");

            ulong multiplier = Ex.GetMultiplier(props.UMType);
            // Limit in KB, derived with the same unit conversion as the size checks.
            ulong sizeKB = (ulong)((long)multiplier * props.Value) / Ex.GetMultiplier(UMTypes.KB);
            int exitCode;
            // No parameters are passed; the script takes no arguments.
            string scriptResult = GetScriptTextResult(script, parameters, args, result, out exitCode);

            if (exitCode != 0)
            {
                result.SetEndMessage(false, scriptResult);
                return;
            }

            bool isAvailable = true;
            string strResult = string.Empty;
            // The token must equal /dev/ plus the configured disk exactly, so mount points and
            // other device paths are not matched.
            string name = "/dev/" + props.Disk;
            string[] splittedArray = scriptResult.Split(new char[] { ' ' });
            for (int i = 0; i < splittedArray.Length; i++)
            {
                if (string.Compare(splittedArray[i], name, StringComparison.InvariantCulture) != 0)
                {
                    continue;
                }

                // df -T columns are device, type, total, used and available, so the values sit at
                // offsets 2, 3 and 4 after the device. Example: "/dev/sda1 ext4 1000 400 600 ..."
                // gives size 1000, used 400 and free 600.
                ulong size = Convert.ToUInt64(splittedArray[i + 2]);
                ulong usedSpace = Convert.ToUInt64(splittedArray[i + 3]);
                ulong freeSpace = Convert.ToUInt64(splittedArray[i + 4]);

                strResult = string.Format(Ex.Translate("Disk {0} :Size: {1} KB, Used: {2} KB, Free: {3} KB ", new string[] { }),
                    props.Disk, size, usedSpace, freeSpace);

                // In DontUseMore mode the check passes when used space is at most the limit (400
                // against 500 passes); otherwise it passes when free space is at least the limit
                // (600 against 500 passes).
                if (props.CheckType == DiskSpace_CheckTypes.DontUseMore)
                {
                    if (usedSpace <= sizeKB)
                    {
                        isAvailable = true;
                    }
                    else
                    {
                        isAvailable = false;
                    }
                }
                else
                {
                    if (freeSpace >= sizeKB)
                    {
                        isAvailable = true;
                    }
                    else
                    {
                        isAvailable = false;
                    }
                }

                //add browser fields
                result.AddBrowseColumn("check drive", props.Disk);
                // Browse values are scaled from KB to bytes, while the end message keeps KB.
                result.AddBrowseColumn("check size", size * 1024);
                result.AddBrowseColumn("check used space", usedSpace * 1024);
                result.AddBrowseColumn("check free space", freeSpace * 1024);

                result.SetEndMessage(isAvailable, strResult);

                // Only the first matching device line is evaluated.
                return;
            }
            // Reached only when no token matched the device path.
            result.SetEndMessage(false, string.Format(Ex.Translate("Partition {0} does not exist", new string[] { }), name));
        }

        /// <summary>
        /// Checks whether a daemon is running, or stopped when that status is configured. It first
        /// runs /etc/init.d/&lt;name&gt; status; if that output suggests using "service
        /// &lt;name&gt; status", it runs the service form instead. Output containing "running" but
        /// not "not running" counts as running.
        /// </summary>
        public void LinuxDaemonCheck(ICheckRunArguments args, CheckResult result)
        {
            LinuxDaemonCheck_CustomProperties props = args.AllProperties.CustomPropertiesObject as LinuxDaemonCheck_CustomProperties;
            string parameters = string.Empty;
            DaemonStatusTypes statusType = props.Status;
            string script = @"#!/bin/sh
echo `/etc/init.d/{0} status`
exit 0
";
            script = Ex.LoadSshScript(script, "DaemonCheck");
            // string.Format fills the {0} slot with the shell-quoted daemon name, so spaces or
            // quotes in the name stay a single word.
            script = string.Format(script, QuoteShellArgument(props.DaemonName));
            int exitCode;

            bool success = true;
            string endMessage = string.Empty;
            bool isRunning = false;
            try
            {
                // The backtick echo joins the status output into one line, and the script ends
                // with exit 0, so the output text, not the command's own status, carries the
                // answer.
                string scriptResult = GetScriptTextResult(script, parameters, args, result, out exitCode);
                string strCommand = string.Format("service {0} status", props.DaemonName);
                // The search text uses the unquoted name, as it would appear in the init script's
                // own message.
                if (scriptResult.Contains(strCommand))
                {
                    script = @"#!/bin/sh
echo `service {0} status`
exit 0
";
                    script = Ex.LoadSshScript(script, "DaemonCheck2");
                    script = string.Format(script, QuoteShellArgument(props.DaemonName));
                    scriptResult = GetScriptTextResult(script, parameters, args, result, out exitCode);
                    // The "not running" exclusion is needed because that phrase also contains
                    // "running".
                    isRunning = scriptResult.Contains("running") && !scriptResult.Contains("not running");
                    endMessage = scriptResult;
                }
                else
                {
                    isRunning = scriptResult.Contains("running") && !scriptResult.Contains("not running");
                    endMessage = scriptResult;
                }
                // A nonzero code here comes from the run itself, such as the missing-computer path
                // of GetScriptTextResult; the raw output then becomes the failure message.
                if (exitCode != 0)
                {
                    result.SetEndMessage(false, scriptResult);
                    return;
                }
            }
            catch (Exception exc)
            {
                // Only an exception whose message contains "No such file or directory" is treated
                // as the daemon not being found; any other exception is rethrown to the caller.
                if (!exc.Message.Contains("No such file or directory"))
                {
                    throw;
                }
                isRunning = false;
                endMessage = string.Format(Ex.Translate("daemon {0} not found", new string[] { }), props.DaemonName);
                result.SetErrorOcurred(exc.Message);
            }
            // The final outcome is running compared with the desired status: a running daemon
            // passes unless IsStopped is requested, and a stopped or missing one passes only for
            // IsStopped.
            if (isRunning)
            {
                if (statusType == DaemonStatusTypes.IsStopped)
                {
                    success = false;
                }
                else
                {
                    success = true;
                }
            }
            else
            {
                if (statusType == DaemonStatusTypes.IsStopped)
                {
                    success = true;
                }
                else
                {
                    success = false;
                }
            }
            result.SetEndMessage(success, endMessage);
        }
    }//SSH
}//landetro.NSM.Engine
