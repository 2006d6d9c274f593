/*
 * Runs health checks against a target computer, mostly through WMI queries, and writes each
 * verdict into a CheckResult. Each public method follows the same path. It reads its own
 * custom-properties object from the arguments and looks up the computer by id, ending the result
 * with a failure when that lookup returns null. It then builds a WMI namespace path on that host
 * and passes Instance.EnumerateWMI a callback delegate that stores what it finds in captured local
 * variables. After the call returns, the method judges those locals against the configured values
 * and sets the end message and, for some checks, browse columns. FileExistence can also use local
 * file APIs, or copy a script to the remote C$ share and run it there.
 */
using System;
using System.Management;
using System.Collections.Generic;

using GarreNo;
using DLibCommon;

using landetro.NSM.Checks;
using landetro.NSM.CustomProperties;
using landetro.NSM.Properties;

using System.Security.Permissions;
using System.IO;
using System.Text;
using System.Globalization;


namespace landetro.NSM.Engine
{
    [PermissionSet(SecurityAction.LinkDemand, Name = "FullTrust")]
    [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
    public partial class WMI
    {
        private const string OK_MARKER = "3C7CA03BE55B4289A6ADAA512E02379D";

        /// <summary>
        /// Passes only when every service named in the configured comma-separated list exists on
        /// the target and is started; the failure message lists the names that are missing or
        /// stopped.
        /// </summary>
        public void ExchangeServer(ICheckRunArguments args, CheckResult result)
        {
            // Stays true when the list is empty, because no names are left unmatched; for example
            // "" or " , " yields zero keys and a pass.
            bool status = true;
            String msg = "";

            try
            {
                // The whole body is in a try, so any exception, including a failed WMI connection,
                // becomes a failed result below instead of propagating.
                ExchangeServer_CustomProperties cust = args.AllProperties.CustomPropertiesObject as ExchangeServer_CustomProperties;

                ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
                if (info == null)
                {
                    result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                    // This early return skips the SetEndMessage call at the end of the method, so
                    // the not-found message set here is the final one.
                    return;
                }
                String longInfoName = info.Name;
                ConnectionOptions conOptions = Ex.GetConnectionOptions(info);

                // Builds the remote path \\host\root\CIMV2 from the computer's name; the doubled
                // backslashes are C# escapes.
                String nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";
                // get the service names from checks
                string servicesToChk = cust.DefaultServiceList;
                // The custom list replaces the default list entirely rather than adding to it.
                if (cust.UseCustomServiceList)
                {
                    servicesToChk = cust.CustomServiceList;
                }
                // make sure string is not null
                if (servicesToChk == null)
                {
                    servicesToChk = string.Empty;
                }
                // Splitting on commas only; names containing a comma cannot be expressed.
                string[] toChkSplit = servicesToChk.Split(',');

                // process all the names for whitespace and make dictionary w/ name as key
                var unmatchedServices = new Dictionary<string, object>();
                // Names are trimmed and lowercased so that matching ignores case and spacing; for
                // example "W3SVC, msExchangeIS ,,w3svc" produces the two keys "w3svc" and
                // "msexchangeis".
                foreach (string s in toChkSplit)
                {
                    string st = s.Trim().ToLowerInvariant();
                    if (string.IsNullOrWhiteSpace(st))
                        continue;
                    // add to hash, won't add duplicates
                    unmatchedServices[st] = null;
                }

                // The callback returns true for every row, so it never stops the enumeration
                // early; it only removes names from the captured dictionary.
                EnumerateWMIHandler<Win32_Service_MOW> p = delegate(Win32_Service_MOW data)
                    {
                        // Every service is listed, and each configured name that appears and is
                        // running is removed. What is left are names missing or not running.
                        bool isFound = unmatchedServices.ContainsKey(data.Name.ToLowerInvariant());
                        // A service that is present but not started stays in the dictionary and is
                        // reported with the missing ones.
                        if (isFound && data.Started)
                        {
                            // remove found processes
                            unmatchedServices.Remove(data.Name.ToLowerInvariant());
                        }
                        return true;
                    };

                // The dictionary is read only after this call returns, when the callback has seen
                // every row.
                Instance.EnumerateWMI<Win32_Service_MOW>(
                              nameSpace,
                              conOptions,
                              Win32_Service_MOW.FIELDS_ALL,
                              WMI.ONE_MIN,
                              Win32_Service_MOW.NO_WHERE,
                              p);

                status = unmatchedServices.Count == 0;

                if (!status)
                {
                    msg = "The following services not found or not running: ";
                    // if there's missing services, process message
                    // dump any remaining services into error message
                    String notFoundMsg = String.Empty;
                    // Joins the leftover keys with ", ", so the names appear lowercased in the
                    // message; for example "w3svc, msexchangeis".
                    foreach(string key in unmatchedServices.Keys)
                    {
                        // add spacer if necessary
                        if(!string.IsNullOrWhiteSpace(notFoundMsg))
                            notFoundMsg += ", ";

                        notFoundMsg += key;
                    }
                    msg = "The following services not found or not running: ";
                    msg += notFoundMsg;
                }

            }
            catch (System.Exception ex)
            {
                // Any exception turns the check into a failure whose message is the exception
                // text.
                status = false;
                msg = ex.Message;
                // Adds a translated hint about the address or name when the connection error text
                // begins with the RPC-unavailable message.
                if (msg.StartsWith("The RPC server is unavailable."))
                {
                    msg += Ex.Translate(" (Invalid ip/computer name ?)");
                }
                // The raw exception text is recorded as an error separately from the end message,
                // which may carry the extra hint.
                result.SetErrorOcurred(ex.Message);
            }
            // Runs both after success and after a caught exception, so every path except the
            // unknown-computer return ends here.
            result.SetEndMessage(status, msg);
        }

        /// <summary>
        /// Reports on the configured drive's BitLocker protection and passes only when that drive
        /// is not protected. It fails when ProtectionStatus is non-zero, and also when the drive
        /// letter is not present in the encryption namespace.
        /// </summary>
        public void VolumesNotEncryptedByMS(ICheckRunArguments args, CheckResult result)
        {
            try
            {
                VolumesNotEncryptedByMS_CustomProperties cust = args.AllProperties.CustomPropertiesObject as VolumesNotEncryptedByMS_CustomProperties;

                ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
                if (info == null)
                {
                    result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                    return;
                }
                String longInfoName = info.Name;
                ConnectionOptions conOptions = Ex.GetConnectionOptions(info);
                // The MicrosoftVolumeEncryption namespace accepts only connections that use packet
                // privacy, so authentication is raised above what the shared options give.
                conOptions.Authentication = AuthenticationLevel.PacketPrivacy;

                bool successfully = true;
                string endMessge = string.Empty;

                String namespaceName = "\\\\" + longInfoName + "\\root\\CIMV2\\Security\\MicrosoftVolumeEncryption";

                // Normalizes the configured drive to the form "X:", matching the DriveLetter
                // values; for example " d" becomes "d:", and "E:" is left as it is.
                string disk = cust.Disk.Trim();
                if (!disk.EndsWith(":"))
                {
                    disk += ":";
                }

                bool found = false;

                EnumerateWMIHandler<Win32_EncryptableVolume_MOW> f = delegate(Win32_EncryptableVolume_MOW data)
                    {
                        // Compared case-insensitively, so "c:" matches "C:".
                        if (string.Compare(data. DriveLetter, disk, StringComparison.InvariantCultureIgnoreCase) != 0)
                        {
                            return true;
                        }

                        found = true;

                        string err;


                        // A non-zero ProtectionStatus means protection is on; that is a failure
                        // here, because the check asserts that the drive is not encrypted by this
                        // software.
                        if (data.ProtectionStatus != 0)
                        {
                            err = Ex.Translate("Drive is encrypted by Microsoft software");
                            successfully = false;
                        }
                        else
                        {
                            err = Ex.Translate("Drive does not use Microsoft Encryption");
                            successfully = true;
                        }

                        endMessge = err;
                       
                        // The callback returns false only after the drive has matched and the
                        // verdict has been stored in the captured locals.
                        return false;
                    };

                string where = Win32_EncryptableVolume_MOW.NO_WHERE;

                Instance.EnumerateWMI<Win32_EncryptableVolume_MOW>(
                              namespaceName,
                              conOptions,
                              Win32_EncryptableVolume_MOW.FIELDS_ALL,
                              WMI.ONE_MIN,
                              where,
                              f);

                // The found flag separates an unknown drive letter from an unprotected drive; both
                // would otherwise leave successfully true.
                if (!found)
                {
                    result.SetEndMessage(false, Ex.Translate("Invalid drive"));
                    return;
                }
                result.SetEndMessage(successfully, endMessge);
            }
            catch (ManagementException e)
            {
                // Only the "Invalid namespace" case gets an explanatory message, which says the
                // namespace exists only where BitLocker is installed; every ManagementException is
                // still rethrown, and other exception types are not caught.
                if (string.Compare(e.Message.Trim(), "Invalid namespace", true) == 0)
                {
                    result.RaiseMessage("Namespace ...\\MicrosoftVolumeEncryption is created during BitLocker installation, and is for BitLocker only.");
                }
                throw;
            }
        }

        /// <summary>
        /// Passes when the free space on the configured drive, as a percentage of its size, is at
        /// least cust.Value. For example, a size of 200 GB with 50 GB free gives 25.00%, which
        /// passes for a Value of 25 and fails for a Value of 30.
        /// </summary>
        public void DiskSpacePercent(ICheckRunArguments args, CheckResult result)
        {
            DiskSpacePercent_CustomProperties cust = args.AllProperties.CustomPropertiesObject as DiskSpacePercent_CustomProperties;

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            String longInfoName = info.Name;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);

            // Normalizes the drive to "X:" so it compares equal to Win32_LogicalDisk DeviceID
            // values such as "C:".
            string disk = cust.Disk.Trim();
            if (!disk.EndsWith(":"))
            {
                disk += ":";
            }

            String nameSpace  = "\\\\" + longInfoName + "\\root\\CIMV2";
            ulong size = 0;
            ulong freespace = 0;

            EnumerateWMIHandler<Win32_LogicalDisk_MOW> f = delegate(Win32_LogicalDisk_MOW data)
                {
                    if (string.Compare(data.DeviceID, disk, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        return true;
                    }
                    size = data.Size;
                    freespace = data.FreeSpace;
                    return false;
                };
            // This first pass uses the FIELDS_ONE_DAY field set; its values stay in size and
            // freespace unless the second pass also matches the drive.
            Instance.EnumerateWMI<Win32_LogicalDisk_MOW>(
                          nameSpace,
                          conOptions,
                          Win32_LogicalDisk_MOW.FIELDS_ONE_DAY,
                          WMI.ONE_MIN,
                          Win32_LogicalDisk_MOW.NO_WHERE,
                          f);

            // The second pass, with the FIELDS_ONE_MINUTE field set, writes to the same captured
            // variables, so when it matches the drive its figures replace those from the first
            // pass.
            f = delegate(Win32_LogicalDisk_MOW data)
            {
                if (string.Compare(data.DeviceID, disk, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    return true;
                }
                size = data.Size;
                freespace = data.FreeSpace;
                return false;
            };
            Instance.EnumerateWMI<Win32_LogicalDisk_MOW>(
                          nameSpace,
                          conOptions,
                          Win32_LogicalDisk_MOW.FIELDS_ONE_MINUTE,
                          WMI.ONE_MIN,
                          Win32_LogicalDisk_MOW.NO_WHERE,
                          f);

            bool successfully = true;
            // A size that is still zero means neither pass matched the drive letter; this also
            // prevents the division by zero below.
            if (size == 0)
            {
                result.SetEndMessage(false, Ex.Translate("Invalid drive"));
                return;
            }


            double diskSpacePercent = 0;
            // Both operands are cast to double before dividing so the fraction is not truncated;
            // for example, 25 free of 200 gives 12.5.
            diskSpacePercent = ((double)freespace / (double)size)*100;
            ulong multiplier = Ex.GetMultiplier(UMTypes.MB);

            // Cannot go below zero as long as the reported free space does not exceed the size.
            ulong usedSpace = size - freespace;

            // The "#,###" format prints an empty string for a value of 0, and "#.00" prints 0.5 as
            // ".50"; the sizes are whole units after integer division by the MB multiplier.
            String endMessge = Ex.Translate("total space: {0} MB, used space: {1} MB, free space: {2} MB ({3}%)",
                        (size / multiplier).ToString("#,###"),
                        (usedSpace / multiplier).ToString("#,###"),
                        (freespace / multiplier).ToString("#,###"),
                        diskSpacePercent.ToString("#.00"));
            // The comparison uses the unrounded percentage, while the message shows it rounded to
            // two decimals.
            successfully = diskSpacePercent >= cust.Value;
            result.SetEndMessage(successfully, endMessge);
            // The browse columns carry raw byte counts, not the MB figures shown in the message.
            result.AddBrowseColumn("check drive", disk);
            result.AddBrowseColumn("check size", size);
            result.AddBrowseColumn("check used space", usedSpace);
            result.AddBrowseColumn("check free space", freespace);
        }
        /// <summary>
        /// Checks the configured drive's used or free space against a limit in the configured unit.
        /// DontUseMore fails when the used space exceeds the limit, and HasAtLeast fails when the
        /// free space is below it.
        /// </summary>
        public void DiskSpace(ICheckRunArguments args, CheckResult result)
        {
            DiskSpace_CustomProperties cust = args.AllProperties.CustomPropertiesObject as DiskSpace_CustomProperties;

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            String longInfoName = info.Name;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);


            string disk = cust.Disk.Trim();
            if (!disk.EndsWith(":"))
            {
                disk += ":";
            }

            DiskSpace_CheckTypes checkType = cust.CheckType;
            // The limit is cast to ulong, so any fractional part of cust.Value is dropped.
            ulong checkValue = (ulong)cust.Value;
            UMTypes um = cust.UMType;

            String nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";
            double freespace = 0;
            ulong freespaceB = 0;
            double size = 0;
            ulong sizeB = 0;
            // Sizes are divided by this multiplier as doubles, so they keep their fractions until
            // the rounding below.
            ulong multiplier = Ex.GetMultiplier(um);

            // Stores both the scaled values for the message and the comparison, and the raw byte
            // values for the browse columns.
            EnumerateWMIHandler<Win32_LogicalDisk_MOW> f = delegate(Win32_LogicalDisk_MOW data)
                {
                    if (string.Compare(data.DeviceID, disk, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        return true;
                    }
                    size = data.Size / (double)multiplier;
                    sizeB = data.Size;
                    freespace = data.FreeSpace / (double)multiplier;
                    freespaceB = data.FreeSpace;
                    return false;
                };

            Instance.EnumerateWMI<Win32_LogicalDisk_MOW>(
                          nameSpace,
                          conOptions,
                          Win32_LogicalDisk_MOW.FIELDS_ONE_DAY,
                          WMI.ONE_MIN,
                          Win32_LogicalDisk_MOW.NO_WHERE,
                          f);

            // The second pass, with the FIELDS_ONE_MINUTE field set, overwrites the first pass's
            // figures when it matches the drive, as in DiskSpacePercent.
            f = delegate(Win32_LogicalDisk_MOW data)
            {
                if (string.Compare(data.DeviceID, disk, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    return true;
                }
                size = data.Size / (double)multiplier;
                sizeB = data.Size;
                freespace = data.FreeSpace / (double)multiplier;
                freespaceB = data.FreeSpace;
                return false;
            };

            Instance.EnumerateWMI<Win32_LogicalDisk_MOW>(
                          nameSpace,
                          conOptions,
                          Win32_LogicalDisk_MOW.FIELDS_ONE_MINUTE,
                          WMI.ONE_MIN,
                          Win32_LogicalDisk_MOW.NO_WHERE,
                          f);

            // Used space is computed from the unrounded scaled values and then rounded to two
            // decimals, and the comparisons below use these rounded figures. For example, size
            // 500.004 and free 119.996 in GB give used 380.01.
            double usedSpace = Math.Round((size - freespace), 2);
            size = Math.Round(size, 2);
            freespace = Math.Round(freespace, 2);

            bool successfully = true;
            // A zero rounded size means the drive was not found in either pass; a drive smaller
            // than half a hundredth of a unit would also land here.
            if (size == 0)
            {
                result.SetEndMessage(false, Ex.Translate("Invalid drive"));
                return;
            }

            // The byte counts are kept apart from the rounded scaled values so the browse columns
            // stay exact.
            ulong usedSpaceB = sizeB - freespaceB;

            // The free value in the message is size minus usedSpace, computed from the rounded
            // numbers, so it can differ from freespace in the last decimal.
            String endMessge = String.Format(Ex.Translate("total space: {0}, used space: {1} free space: {2} {3}({4}, {5}, {6} bytes)"),
                size, usedSpace, size - usedSpace, um.ToString(),
                sizeB, usedSpaceB, freespaceB);

            // Any check type other than these two leaves successfully true.
            switch (checkType)
            {
                case DiskSpace_CheckTypes.DontUseMore:
                    {
                        // Example: with the unit in GB, 380 used against a limit of 400 passes,
                        // and 420 used fails.
                        if (usedSpace > checkValue)
                        {
                            successfully = false;
                        }
                        break;
                    }
                case DiskSpace_CheckTypes.HasAtLeast:
                    {
                        // Example: with the unit in GB, 120 free against a limit of 100 passes,
                        // and 80 free fails.
                        if (freespace < checkValue)
                        {
                            successfully = false;
                        }
                        break;
                    }
            }
            result.SetEndMessage(successfully, endMessge);
            result.AddBrowseColumn("check drive", disk);
            result.AddBrowseColumn("check size", sizeB);
            result.AddBrowseColumn("check used space", usedSpaceB);
            result.AddBrowseColumn("check free space", freespaceB);
        }

        /// <summary>
        /// Passes when the configured file exists on the target and its size, in the configured
        /// unit and rounded to two decimals, is at most SizeValue. A file that is not found fails.
        /// </summary>
        public void FileSize(ICheckRunArguments args, CheckResult result)
        {
            FileSize_CustomProperties cust = args.AllProperties.CustomPropertiesObject as FileSize_CustomProperties;

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            String longInfoName = info.Name;
            String theUser = info.UserName;
            String thePassword = info.Password;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);




            bool successfully = true;
            string endMessge = "File: {0} size= {1} {2} ({3} bytes)";
           
           
            String nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";
            string fileNotFoundStr = Ex.Translate("File not found");
            string fileName = cust.FileName;
            UMTypes um = cust.UMType;
            ulong size = (ulong)cust.SizeValue;
            double actualSize = 0;
            ulong actualSizeInBytes = 0;
            bool fileFound = false;
            ulong multiplier = Ex.GetMultiplier(um);

            EnumerateWMIHandler<CIM_DataFile_MOW> callback = delegate(CIM_DataFile_MOW data)
                                                                 {
                                                                     // The full path returned by WMI is compared
                                                                     // case-insensitively against the configured name.
                                                                     if (string.Compare(data.Name, fileName, StringComparison.InvariantCultureIgnoreCase) !=
                                                                         0)
                                                                     {
                                                                         return true;
                                                                     }
                                                                     actualSize = data.FileSize / (double) multiplier;
                                                                     actualSizeInBytes = data.FileSize;
                                                                     fileFound = true;
                                                                     return false;
                                                                 };
            // The WQL filter is built from the configured path, parsed with the local machine's
            // path rules. For example, "C:\Logs\app.log" has the directory "C:\Logs", which splits
            // on ':' into "C" and "\Logs".
            FileInfo fileData= new FileInfo(fileName);
            string[] driveAndPath = fileData.DirectoryName.Split(Path.VolumeSeparatorChar);
            // Continuing the example, drive becomes "C:" and path becomes "\Logs\", with a
            // trailing separator because CIM_DataFile Path values end in one.
            string drive = driveAndPath[0]+Path.VolumeSeparatorChar;
            string path = driveAndPath[1] + Path.DirectorySeparatorChar;
            // Every backslash is doubled because WQL string literals treat the backslash as an
            // escape character, so "\Logs\" becomes "\\Logs\\".
            path = path.Replace(Path.DirectorySeparatorChar.ToString(), Path.DirectorySeparatorChar.ToString() + Path.DirectorySeparatorChar.ToString());
            string condition = "Drive='" + drive + "'";
            // For a file in the drive root, such as "C:\app.log", path ends up as four
            // backslashes, equal to the verbatim @"\\\\", so the query filters by drive only.
            if (!string.IsNullOrEmpty(path) && string.Compare(@"\\\\", path, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                condition += " AND Path='" + path + "'";
            }
            Instance.EnumerateWMI<CIM_DataFile_MOW>(
                          nameSpace,
                          conOptions,
                          CIM_DataFile_MOW.FIELDS_ONE_MIN,
                          WMI.ONE_MIN,
                          condition,
                          callback);
            // Rounded before the comparison, so 10.004 MB passes a 10 MB limit.
            actualSize = Math.Round(actualSize,2);

            if (fileFound)
            {
                successfully = actualSize <= size;
                // The message template is filled only when the file was found; otherwise it is
                // replaced by the not-found text.
                endMessge = String.Format(endMessge, fileName, actualSize, um, actualSizeInBytes);
            }
            else
            {
                successfully = false;
                endMessge = fileNotFoundStr;
            }
            result.SetEndMessage(successfully, endMessge);
            // The browse column is 0 when the file was not found.
            result.AddBrowseColumn("check size", actualSizeInBytes);
        }

        /// <summary>
        /// Checks whether a file exists on the target, or is absent, according to the configured
        /// type. With Exists and MustContainsString set, it also requires a case-insensitive match
        /// of StringInFile inside the file.
        /// </summary>
        public void FileExistence(ICheckRunArguments args, CheckResult result)
        {
            FileExistence_CustomProperties cust = args.AllProperties.CustomPropertiesObject as FileExistence_CustomProperties;

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);


            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            string longInfoName = info.Name;
            string userName = info.UserName;
            string pswd = info.Password;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);

            FileExistence_Types fileExistence = cust.FileExistence_Types;


            string fileName = cust.FileName;
            string strFileNotFound = Ex.Translate("File not found");
            string strFileExists = Ex.Translate("File exists");
            string desiredString = cust.StringInFile;

            bool successfully = true;
            bool bFileFound = false;

            String returnMessage = "";

            
            // Sets the captured bFileFound flag; it is used only when the target is not the
            // current host.
            EnumerateWMIHandler<CIM_DataFile_MOW> fileexistsCallback = delegate(CIM_DataFile_MOW data)
            {
                if (string.Compare(data.Name, fileName, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    return true;
                }
                bFileFound = true;
                return false;
            };

            // For the current host, the file is checked directly through the local file system and
            // WMI is not used.
            if (Ex.IsCurrentHost(longInfoName))
            {
                bFileFound = File.Exists(fileName);
            }
            else
            {
                String nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";
                EnumerateWMIHandler<CIM_DataFile_MOW> callbackFileExists = fileexistsCallback;

                // Backslashes are doubled after formatting, across the whole condition, as WQL
                // literals require; for example "C:\a.txt" becomes Name = 'C:\\a.txt'.
                string condition = String.Format("Name = '{0}'", fileName);
                condition = condition.Replace("\\", "\\\\");
                Instance.EnumerateWMI<CIM_DataFile_MOW>(
                              nameSpace,
                              conOptions,
                              CIM_DataFile_MOW.FIELDS_ONE_MIN,
                              WMI.ONE_MIN,
                              condition,
                              callbackFileExists);
            }

            // Any other FileExistence_Types value leaves the defaults: success true, an empty
            // message, and bFileFound reported.
            switch (fileExistence)
            {
                
                case FileExistence_Types.DoesNotExist:
                    {
                        if (bFileFound)
                        {
                            successfully = false;
                            returnMessage = strFileExists;
                        }
                        else
                        {
                            successfully = true;
                            returnMessage = strFileNotFound;
                        }
                        break;
                    }
                case FileExistence_Types.Exists:
                    {
                        // An existing file passes outright unless the content search is requested.
                        if (bFileFound)
                        {
                            string fileContents = string.Empty;

                            string sFileWithoutString = Ex.Translate("file not containing: {0}");
                            sFileWithoutString = String.Format(sFileWithoutString, desiredString);

                            string sFileWithString = Ex.Translate("file containing: {0}");
                            sFileWithString = String.Format(sFileWithString, desiredString);

                            if (cust.MustContainsString)
                            {
                                if (Ex.IsCurrentHost(longInfoName))
                                {
                                    // The local search lowercases both the file text and the
                                    // search string with invariant rules, so the comparison
                                    // ignores case.
                                    fileContents = File.ReadAllText(fileName);
                                    if (fileContents.ToLowerInvariant().Contains(desiredString.ToLowerInvariant()))
                                    {
                                        successfully = true;
                                        returnMessage = sFileWithString;
                                    }
                                    else
                                    {
                                        successfully = false;
                                        returnMessage = sFileWithoutString;
                                    }
                                }
                                else
                                {
                                    // Remote content search runs find with /c, which prints a line
                                    // count, and /i, which ignores case. Double quotes are doubled
                                    // and percent signs are doubled so the values survive quoting
                                    // and variable expansion in a cmd script.
                                    string execute = "find /c /i \"{0}\" \"{1}\"";
                                    execute = String.Format(execute,
                                        (desiredString ?? string.Empty).Replace("\"", "\"\"").Replace("%", "%%"),
                                        (fileName ?? string.Empty).Replace("\"", "\"\"").Replace("%", "%%"));


                                    // Random names with their dots removed give a per-run
                                    // temporary directory ("tmp_" plus the name) and a .cmd script
                                    // name; the results file keeps its random name.
                                    string tempDirName = Path.GetRandomFileName();
                                    tempDirName = "tmp_" + tempDirName.Replace(".", String.Empty);
                                    string tempScript = Path.GetRandomFileName();
                                    tempScript = tempScript.Replace(".", String.Empty) + ".cmd";
                                    string resultsFile = Path.GetRandomFileName();

                                    // The remote C drive is reached through its administrative
                                    // share, so a directory created under \\host\C$ is C:\
                                    // followed by that directory name on the target itself.
                                    string shareFolder = string.Format(@"\\{0}\C$", longInfoName);
                                    string sWhereToCreateSubDir = String.Empty;
                                    string sResultsPath = String.Empty;
                                    String output = String.Empty;

                                    using (ConnectToFolderManager2 folderManager = new ConnectToFolderManager2())
                                    {
                                        // Connects to the share with the computer's stored
                                        // credentials before any file work on it.
                                        folderManager.ConnectToFolder(shareFolder, userName, pswd);
                                        try
                                        {
                                            DirectoryInfo dirInfo = new DirectoryInfo(shareFolder);

                                            sWhereToCreateSubDir = dirInfo.CreateSubdirectory(tempDirName).FullName;
                                            sResultsPath = Path.Combine(sWhereToCreateSubDir,resultsFile );

                                            // find matches single lines only, so a search text spanning lines is never found
                                            if (execute.IndexOfAny(new char[] { '\r', '\n' }) < 0)
                                            {
                                                // the command is run from a script file on the remote machine
                                                File.WriteAllText(Path.Combine(sWhereToCreateSubDir, tempScript),
                                                    "@" + execute + "  >> \"" + sResultsPath + "\"\r\n",
                                                    Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage));

                                                // The script is started by its local path on the
                                                // target, C:\tmp_name\script.cmd, which is the same
                                                // file written through the share above.
                                                string localScriptPath = Path.Combine(Path.Combine(@"C:\", tempDirName), tempScript);
                                                // The result file is read in the finally block
                                                // below, after this call returns.
                                                RunProcessAndWait(longInfoName, conOptions, @"cmd.exe /c " + localScriptPath, null, 0);
                                            }
                                        }
                                        finally
                                        {
                                            try
                                            {
                                                // Recomputed here so the read also works after a
                                                // failure in the try block, as long as the directory
                                                // was created.
                                                sResultsPath = Path.Combine(sWhereToCreateSubDir, resultsFile);

                                                if (File.Exists(sResultsPath))
                                                {
                                                    using (StreamReader sr = File.OpenText(sResultsPath))
                                                    {
                                                        output = sr.ReadToEnd();
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                            }
                                            finally
                                            {
                                                try
                                                {
                                                    // The temporary directory is deleted recursively
                                                    // whether or not the run succeeded; deletion errors
                                                    // are ignored.
                                                    if (Directory.Exists(sWhereToCreateSubDir))
                                                    {
                                                        Directory.Delete(sWhereToCreateSubDir, true);
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                        }
                                        folderManager.DisconectFromFolder();
                                    }

                                    // Output with no colon, for example when the script was never
                                    // written because the command held a line break, counts as not
                                    // containing the string.
                                    if (output.Contains(":"))
                                    {
                                        // The count follows the last colon, because the file path
                                        // in find's output also contains a colon; for example,
                                        // output ending in "C:\DATA\A.TXT: 3" gives " 3" and then
                                        // 3.
                                        string[] outputParts = output.Split(':');
                                        string outputPart = outputParts[outputParts.Length - 1];
                                        int iOutput = 0;
                                        try
                                        {
                                            // Convert.ToInt32 accepts the leading space and the
                                            // trailing line break; text that does not parse leaves
                                            // the count at 0.
                                            iOutput = Convert.ToInt32(outputPart);
                                        }
                                        catch
                                        {
                                        }
                                        if (iOutput == 0)
                                        {
                                            successfully = false;
                                            returnMessage = sFileWithoutString;
                                        }
                                        else
                                        {
                                            successfully = true;
                                            returnMessage = sFileWithString;
                                        }
                                    }
                                    else
                                    {
                                        successfully = false;
                                        returnMessage = sFileWithoutString;
                                    }
                                }
                            }
                            else
                            {
                                successfully = true;
                                returnMessage = strFileExists;
                            }
                        }
                        else
                        {
                            successfully = false;
                            returnMessage = strFileNotFound;
                        }
                        break;
                    }
            }

            result.SetEndMessage(successfully, returnMessage);
            // Records 1 or 0 for whether the file was found, regardless of the content search
            // result.
            result.AddBrowseColumn("check exist", (bFileFound ? (byte)1 : (byte)0));
        } 

        /// <summary>
        /// Passes when a process whose name equals the configured name, ignoring case, is listed on
        /// the target; the name must match exactly, for example "notepad.exe".
        /// </summary>
        public void ProcessRunning(ICheckRunArguments args, CheckResult result)
        {
            ProcessRunning_CustomProperties cust = (args.AllProperties.CustomPropertiesObject as ProcessRunning_CustomProperties);

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            String longInfoName = info.Name;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);
            bool successfully = true;
            string endMessage = String.Empty;
            string nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";
            string processNotFound = Ex.Translate("Process {0} is not running");
            string processFound = Ex.Translate("Process {0} is running");

            string processName = cust.ProcessName;
            bool running = false;

            EnumerateWMIHandler<Win32_Process_MOW> f = delegate(Win32_Process_MOW data)
                {
                    if (string.Compare(data.Name, processName, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        return true;
                    }
                    running = true; 

                    return false;
                };

            // An empty filter returns every process, which the callback then filters by name.
            string where = string.Empty;
            Instance.EnumerateWMI<Win32_Process_MOW>(
                nameSpace,
                conOptions,
                Win32_Process_MOW.FIELDS_ONE_MIN,
                WMI.ONE_MIN,
                where,
                f);

            successfully = running;
            if (running)
            {
                endMessage = String.Format(processFound, processName);
            }
            else
            {
                endMessage = String.Format(processNotFound, processName);
            }
            result.SetEndMessage(successfully, endMessage);
        }

        /// <summary>
        /// Reports the condition of the target's physical disks. Each Win32_DiskDrive row, with the
        /// template and the shared success flag and message, goes to CollectPhisicalDiskCondition,
        /// which can change the flag and message by reference.
        /// </summary>
        public void PhisicalDiskCondition(ICheckRunArguments args, CheckResult result)
        {
            PhysicalDiskCondition_CustomProperties cust = args.AllProperties.CustomPropertiesObject as PhysicalDiskCondition_CustomProperties;

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            String longInfoName = info.Name;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);


            bool successfully = true;
            string endMessge = "";
            string nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";
            string template = Ex.Translate("Physical disk {0} status {1}");

            EnumerateWMIHandler<Win32_DiskDrive_MOW> f = delegate(Win32_DiskDrive_MOW data)
                {
                    // The helper's return value becomes the callback's return value, so it decides
                    // how enumeration continues.
                    return CollectPhisicalDiskCondition(data, template, ref successfully, ref endMessge);
                };

            Instance.EnumerateWMI<Win32_DiskDrive_MOW>(
              nameSpace,
              conOptions,
              Win32_DiskDrive_MOW.FIELDS_ONE_MIN,
              WMI.ONE_MIN,
              Win32_DiskDrive_MOW.NO_WHERE,
              f);

            result.SetEndMessage(successfully, endMessge);
        }

        

        /// <summary>
        /// Finds the first service whose name matches by the configured rule and compares its
        /// started state with the required status. A service that is not found fails whether
        /// Running or Stoped was required.
        /// </summary>
        public void Services(ICheckRunArguments args, CheckResult result)
        {
            Services_CustomProperties cust = (args.AllProperties.CustomPropertiesObject as Services_CustomProperties);

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            String longInfoName = info.Name;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);


            bool successfully = true;
            string endMessge = "";
            string nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";
            string serviceNotFound = Ex.Translate("Service not found");
            string serviceFound = Ex.Translate("service state: {0}");
                
            // The rule is compared as the text of its enum name, so a rule other than ContainsName
            // or EqualsName never matches any service.
            string nameRule = cust.NameRule.ToString();
            string serviceName = cust.ServiceName;
            bool found = false;
            bool running = false;

            EnumerateWMIHandler<Win32_Service_MOW> f = delegate(Win32_Service_MOW data)
                {
                    bool isMatch = false;
                    switch (nameRule)
                    {
                        case "ContainsName":
                            {
                                // ContainsName matches case-insensitive substrings, so "sql"
                                // matches both "MSSQLSERVER" and "SQLWriter"; only the first one
                                // listed is checked.
                                isMatch = data.Name.ToLowerInvariant().Contains(serviceName.ToLowerInvariant());
                                break;
                            }
                        case "EqualsName":
                            {
                                isMatch = string.Compare(data.Name, serviceName, StringComparison.InvariantCultureIgnoreCase) == 0;
                                break;
                            }
                    }
                    if (!isMatch)
                    {
                        return true;
                    }
                    found = true;
                    endMessge = String.Format(serviceFound, data.Name);
                    running = data.Started;
                    return false;
                };

            Instance.EnumerateWMI<Win32_Service_MOW>(
              nameSpace,
              conOptions,
              Win32_Service_MOW.FIELDS_ONE_MIN,
              WMI.ONE_MIN,
              Win32_DiskDrive_MOW.NO_WHERE,
              f);
            if (found)
            {
                // Any other required status leaves successfully true.
                switch (cust.ServiceStatus)
                {
                    case ServiceStatus.Running:
                        {
                            successfully = running;
                            break;
                        }
                    case ServiceStatus.Stoped:
                        {
                            successfully = (!running);
                            break;
                        }
                }
            }
            else
            {
                endMessge = serviceNotFound;

                // Any required status other than Running or Stoped keeps success true even though
                // the service is missing.
                switch (cust.ServiceStatus)
                {
                    case ServiceStatus.Running:
                        {
                            successfully = false;
                            break;
                        }
                    case ServiceStatus.Stoped:
                        {
                            successfully = false;
                            break;
                        }
                }
            }
            result.SetEndMessage(successfully, endMessge);
        }

        /// <summary>
        /// Compares the load percentage of the processor named "CPU" plus the configured number
        /// with the configured maximum, and fails when the usage is above it or no such processor
        /// is found.
        /// </summary>
        public void CPUUsage(ICheckRunArguments args, CheckResult result)
        {
            CPUUsage_CustomProperties cust = (args.AllProperties.CustomPropertiesObject as CPUUsage_CustomProperties);

            ComputerInfoWrapper info = cust.GetComputerInfo(args.ComputerId);
            if (info == null)
            {
                result.SetEndMessage(false, ComputerNotFound + args.ComputerId.ToString());
                return;
            }
            
            
            String longInfoName = info.Name;
            ConnectionOptions conOptions = Ex.GetConnectionOptions(info);


            bool successfully = true;
            string endMessge = Ex.Translate("CPU current usage: {0} %");
            
            string nameSpace = "\\\\" + longInfoName + "\\root\\CIMV2";

            // For example, ProcessorNumber 1 gives "CPU1", which is compared case-insensitively
            // with each processor's Name.
            string cpu = "CPU" + cust.ProcessorNumber.ToString(); 
            int maxCPUUsage = cust.MaxUsage;
            int currentCPUUsage = 0;
            string processorNotFound = Ex.Translate("CPU not found");
            bool found = false;


            EnumerateWMIHandler<Win32_Processor_MOW> f = delegate(Win32_Processor_MOW data)
                {
                    if (string.Compare(data.Name, cpu, StringComparison.InvariantCultureIgnoreCase) != 0)
                    {
                        return true;
                    }
                    found = true;
                    currentCPUUsage = data.LoadPercentage;
                    return false;
                };

            Instance.EnumerateWMI<Win32_Processor_MOW>(
              nameSpace,
              conOptions,
              Win32_Processor_MOW.FIELDS_ONE_MIN,
              WMI.ONE_MIN,
              Win32_DiskDrive_MOW.NO_WHERE,
              f);

            if (found)
            {
                endMessge = String.Format(endMessge, currentCPUUsage);
                // Usage equal to the maximum passes; for example, 80 against a maximum of 80.
                successfully = (currentCPUUsage <= maxCPUUsage); 
            }
            else
            {
                successfully = false;
                endMessge = processorNotFound;
            }
            result.SetEndMessage(successfully, endMessge);
            // The usage column is 0 when the processor was not found.
            result.AddBrowseColumn("check cpu usage", (uint)currentCPUUsage);

        }
    }
}
