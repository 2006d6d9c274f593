/*
 * Checks a fixed series of prerequisites on this machine, silently installs each missing one from
 * a Prerequisites folder under the working directory, and then deploys database binaries. The run
 * first fills the static path fields through InitPaths, and the install and deploy methods read
 * those fields, so InitPaths must run before any of them. Each prerequisite pairs a probe with an
 * installer method. The probe checks a registry uninstall key, a system DLL or a framework folder.
 * The installer method starts a program, waits for it, and turns its exit code into a bool. The
 * first failed install ends the run with -1; otherwise the process returns 0.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace CheckPrerequisites
{
    class Program
    {
        /// <summary>
        /// Root folder of the installer payloads, set by InitPaths to dir + "\Prerequisites"; the
        /// other path fields are built from it and stay null until InitPaths runs.
        /// </summary>
        static string m_prePath;
        static string m_prePathVCRedist;
        static string m_prePathSQLN;
        static string m_prePathSMO;
        static string m_prePathMSSQL;
        static string m_prePathDotNetFx;
        static string m_prePathWic;

        /// <summary>
        /// Win32 registry open call; it returns 0 (ERROR_SUCCESS) when the key opens and a nonzero
        /// error code otherwise, such as when the key is absent.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern int RegOpenKeyExW(UIntPtr hKey, string subKey, uint options, int sam, out UIntPtr phkResult);

        /// <summary>
        /// Predefined Win32 root-key handles; the registry API takes these fixed values in place of
        /// real handles.
        /// </summary>
        public static UIntPtr HKEY_CURRENT_USER  = new UIntPtr(0x80000001u);
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);

        /// <summary>
        /// Access-mask bits for RegOpenKeyExW; KEY_READ is 0x20000 (standard read rights) + 0x1
        /// (query value) + 0x8 (enumerate subkeys) + 0x10 (notify) = 0x20019.
        /// </summary>
        public static int KEY_QUERY_VALUE         = 0x0001;
        public static int KEY_READ                = 0x20019;
        public static int KEY_SET_VALUE           = 0x0002;
        public static int KEY_CREATE_SUB_KEY      = 0x0004;
        public static int KEY_ENUMERATE_SUB_KEYS  = 0x0008;
        public static int KEY_WOW64_64KEY         = 0x0100;
        public static int KEY_WOW64_32KEY         = 0x0200;

        /// <summary>
        /// Reads the 64-bit registry view whatever the bitness of this process, so a 32-bit build
        /// still sees keys that 64-bit installers write.
        /// </summary>
        public static bool LocalMachineKeyExists64(string keyName)
        {
            UIntPtr keyHandle;

            // KEY_READ | KEY_WOW64_64KEY = 0x20019 | 0x0100 = 0x20119; any nonzero status,
            // including key not found, gives false.
            if (RegOpenKeyExW(HKEY_LOCAL_MACHINE, keyName, 0, KEY_READ | KEY_WOW64_64KEY, out keyHandle) == 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Uses the managed registry in this process's default view, so a 32-bit process on 64-bit
        /// Windows is redirected to the WOW6432Node branch; any exception, such as a denied access,
        /// counts as the key being absent.
        /// </summary>
        static bool LocalMachineKeyExists(string keyName)
        {
            try
            {
                Microsoft.Win32.RegistryKey key;
                key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyName);
                if (key != null)
                {
                    // Only existence matters, so the handle is released at once.
                    key.Close();
                    return true;
                }
            }

            catch (Exception)
            {
            }

            return false;
        }

        static bool Is64()
        {
            // PROCESSOR_ARCHITECTURE reports the architecture of this process. A 32-bit process on
            // 64-bit Windows sees "x86" here, and the real value, such as "AMD64", appears in
            // PROCESSOR_ARCHITEW6432. That variable is null on 32-bit Windows, hence the null
            // check.
            // Outside Windows PROCESSOR_ARCHITECTURE is not set either: then no 64.
            if ((Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE") ?? "").Contains("64"))
            {
                return true;
            }
            else if ((Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432") != null) && (Environment.GetEnvironmentVariable("PROCESSOR_ARCHITEW6432").Contains("64")))
            {
                return true;
            }

            return false;
        }

        static bool SystemDllExists(string dllName)
        {
            // Resolves to the System32 folder; a 32-bit process on 64-bit Windows has file-system
            // redirection send this lookup to SysWOW64.
            string sysDir = Environment.GetFolderPath(Environment.SpecialFolder.System);
            string filepath = sysDir + "\\" + dllName;

            if (System.IO.File.Exists(filepath))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Builds every path by plain "\" concatenation; for example, dir C:\Setup gives
        /// C:\Setup\Prerequisites\vcredist_x86.exe.
        /// </summary>
        static void InitPaths(string dir)
        {
            m_prePath = dir + "\\Prerequisites";
            m_prePathVCRedist = m_prePath + "\\vcredist_x86.exe";
            m_prePathDotNetFx = m_prePath + "\\dotNetFx40_Full_x86_x64.exe";
            m_prePathWic = m_prePath + "\\wic_x86_enu.exe";

            // Only the two database MSIs depend on architecture; the other installers use the same
            // file on both.
            if (Is64())
            {
                m_prePathSQLN = m_prePath + "\\sqlncli_x64.msi";
                m_prePathSMO = m_prePath + "\\SQLServer2005_XMO_x64.msi";
            }
            else
            {
                m_prePathSQLN = m_prePath + "\\sqlncli.msi";
                m_prePathSMO = m_prePath + "\\SQLServer2005_XMO.msi";
             }
                       
            m_prePathMSSQL = m_prePath + "\\MSSQL";

            //Unpack package if neccesary
            if (!System.IO.Directory.Exists(m_prePathMSSQL))
            {
                Console.WriteLine("Unpacking mssql files ...");
                System.IO.Directory.CreateDirectory(m_prePathMSSQL);
                string expandProcessName = "expand";
                // expand with -F:* extracts every file in mssql.cab into the MSSQL folder; the
                // quotes keep paths with spaces as single arguments.
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(
                    expandProcessName, 
                    "\"" + m_prePath + "\\mssql.cab\"" + " -F:* " + "\"" + m_prePathMSSQL + "\"");
                // Waiting ensures the unpacked files exist before the later deploy step reads
                // them.
                process.WaitForExit();
            }

            Console.WriteLine("Prerequisites paths are:");
            Console.WriteLine(m_prePath);
            Console.WriteLine(m_prePathVCRedist);
            Console.WriteLine(m_prePathSQLN);
            Console.WriteLine(m_prePathSMO);
            Console.WriteLine(m_prePathMSSQL);
        }

        /// <summary>
        /// Copies recursively, files first and then each subfolder, creating the destination at
        /// each level. Any exception, including File.Copy's IOException when a destination file
        /// already exists, silently ends copying at that level. Each nested call has its own catch,
        /// so a failing subfolder does not stop its siblings.
        /// </summary>
        public static void CopyFolder(string sourceFolder, string destFolder)
        {
            try
            {
                if (!System.IO.Directory.Exists(destFolder))
                    System.IO.Directory.CreateDirectory(destFolder);
                string[] files = System.IO.Directory.GetFiles(sourceFolder);
                foreach (string file in files)
                {
                    string name = System.IO.Path.GetFileName(file);
                    string dest = System.IO.Path.Combine(destFolder, name);

                    System.IO.File.Copy(file, dest);
                }

                string[] folders = System.IO.Directory.GetDirectories(sourceFolder);
                foreach (string folder in folders)
                {
                    string name = System.IO.Path.GetFileName(folder);
                    string dest = System.IO.Path.Combine(destFolder, name);
                    CopyFolder(folder, dest);
                }
            }
            catch (Exception)
            {
                //Avoid possible permission problems for some folders
            }
        }

        static bool IsWICInstalled()
        {
            // WIC counts as present when Windowscodecs.dll is in the system folder.
            return SystemDllExists("Windowscodecs.dll");
        }

        static bool InstallWIC()
        {
            // /q runs the installer without UI; only exit code 0 counts as success here.
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(m_prePathWic, "/q");
            process.WaitForExit();

            if (process.ExitCode != 0)
                return false;

            return true;
        }

        static bool IsDotNet4Installed()
        {
            // Any folder named v4.0* under the fixed C: Framework path counts, such as v4.0.30319.
            // If that Framework folder is missing, GetDirectories throws and Main reports a failed
            // step.
            string[] dirs = System.IO.Directory.GetDirectories("C:\\Windows\\Microsoft.NET\\Framework\\", "v4.0*");

            return dirs.Length > 0;
        }

        static bool InstallDotNet4()
        {
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(m_prePathDotNetFx, "/q");
            process.WaitForExit();


            //  Note, According to msdn http://msdn.microsoft.com/en-us/library/ee390831(v=VS.100).aspx
            //ERROR_SUCCESS_REBOOT_INITIATED - 1641
            //ERROR_SUCCESS_REBOOT_REQUIRED - 3010

            if (process.ExitCode != 0 && process.ExitCode != 1641 && process.ExitCode != 3010)
                return false;

            return true;
        }

        static bool IsVCRedistInstalled()
        {
            // Probes only the default registry view through the managed API, not the 64-bit view.
            if (LocalMachineKeyExists("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{196BB40D-1578-3D01-B289-BEFC77A11A1E}"))     
                return true;

            return false;
        }

        static bool InstallVCRedist()
        {
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(m_prePathVCRedist,"/q");
            process.WaitForExit();

            //Note from msdn: http://msdn.microsoft.com/en-us/library/cc288749.aspx#bkmk_quietFlag
            //0 Successful completion.
            //Non-zero - failure. Possible exit codes can be found at Error Codes for the Windows Installer.

            if (process.ExitCode != 0)
                return false;

            return true;
        }

        static bool IsSQLNativeClientInstalled()
        {
            // Each architecture checks its own product key and view, matching the MSI that
            // InitPaths chose for it.
            if (Is64())
            {
                if (LocalMachineKeyExists64("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{751EE164-9F12-4E57-ADB0-02D8F34A10AD}"))
                    return true;

            }
            else
            {
                if (LocalMachineKeyExists("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{50A0893D-47D8-48E0-A7E8-44BCD7E4422E}"))
                    return true;
            }

            return false;
        }

        static bool InstallSQLNativeClient()
        {
            // msiexec /q /i installs the package quietly; the same three exit codes as the
            // framework count as success.
            System.Diagnostics.Process process = System.Diagnostics.Process.Start("msiexec", "/q /i \"" + m_prePathSQLN + "\"");
            process.WaitForExit();

            //http://msdn.microsoft.com/en-us/library/aa367988(VS.85).aspx
            if (process.ExitCode != 0 && process.ExitCode != 1641 && process.ExitCode != 3010)
                return false;

            return true;
        }

        static bool IsSQLManagementObjectsInstalled()
        {
            if (Is64())
            {
                if (LocalMachineKeyExists64("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{5677B005-B609-4B5B-9F3C-132BB085D3CF}"))
                    return true;
            }
            else
            {
                if (LocalMachineKeyExists("Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\{8B562F87-8385-4B95-A8C2-13C008872D6C}"))
                    return true;
            }
            return false;
        }

        static bool InstallSQLManagementObjects()
        {
            // Uses the same quiet msiexec call and exit-code rule as the native client install,
            // with the SMO package picked by architecture.
            System.Diagnostics.Process process = System.Diagnostics.Process.Start("msiexec", "/q /i \"" + m_prePathSMO + "\"");
            process.WaitForExit();

            //http://msdn.microsoft.com/en-us/library/aa367988(VS.85).aspx
            if (process.ExitCode != 0 && process.ExitCode != 1641 && process.ExitCode != 3010)
                return false;

            return true;
        }

        /// <summary>
        /// Copies the unpacked tree into Program Files, imports a .reg file silently, then runs
        /// gacinstall on an assembly. The exit codes of these programs are not read, and the method
        /// returns true.
        /// </summary>
        static bool DeployMSSqlBinaries()
        {
            CopyFolder(m_prePathMSSQL + "\\Microsoft SQL Server", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Microsoft SQL Server");
            
            System.Diagnostics.Process process;
            // Lowercasing lets Replace match regardless of case; for example, C:\Windows\System32
            // becomes c:\windows\system32 and then c:\windows\syswow64 on 64-bit.
            string systemFolder = Environment.GetFolderPath(Environment.SpecialFolder.System).ToLowerInvariant();

            if (Is64())
                systemFolder = systemFolder.Replace("system32", "syswow64");

            Console.WriteLine("System path is: " + systemFolder);

            // /s imports the .reg file without a confirmation prompt; the x64 or x86 file is
            // chosen by the same architecture test.
            if (Is64())
                process = System.Diagnostics.Process.Start(systemFolder + "\\regedit.exe", "/s \"" + m_prePathMSSQL + "\\Microsoft SQL Server - x64.reg\"");
            else
                process = System.Diagnostics.Process.Start(systemFolder + "\\regedt32.exe", "/s \"" + m_prePathMSSQL + "\\Microsoft SQL Server - x86.reg\"");
            process.WaitForExit();


            // The assembly path is passed quoted as the single argument to gacinstall from the
            // unpacked folder.
            process = System.Diagnostics.Process.Start(m_prePathMSSQL + "\\gacinstall.exe", "\"" + m_prePathMSSQL + "\\Microsoft.SqlServer.InstApi.dll\"");
            process.WaitForExit();

            return true;
        }

        /// <summary>
        /// A step whose program cannot be started (the installers, msiexec, regedit and gacinstall
        /// are Windows programs) or whose folder is missing fails the run as a failed install does.
        /// </summary>
        static int Main(string[] args)
        {
            try
            {
                return Run(args);
            }
            catch (Exception ex)
            {
                Console.WriteLine("This step cannot run: " + ex.Message);
                return -1;
            }
        }

        static int Run(string[] args)
        {
            // Starts true and keeps the last install's outcome, so a step that was already
            // installed leaves the following result checks passing.
            bool result = true;


            // Paths resolve against the working directory, so the tool must start in the folder
            // that holds Prerequisites.
            InitPaths(Environment.CurrentDirectory);

            // Steps run in a fixed order: C runtime, WIC, .NET 4, SQL native client, SMO, then
            // deployment; a failed install returns -1 at once, so later steps never run.
            if (!IsVCRedistInstalled())
            {
                Console.WriteLine("Installing C Runtime.");
                result = InstallVCRedist();

                if (!result)
                {
                    Console.WriteLine("Error installing C Runtime!");
                    return -1;
                }
            }
            else
                Console.WriteLine("C Runtime is arleady installed.");

            if (!IsWICInstalled())
            {
                Console.WriteLine("Installing Windows Imaging Components.");
                result = InstallWIC();

                if (!result)
                {
                    Console.WriteLine("Error installing Windows Imaging Components!");
                    return -1;
                }
            }
            else
                Console.WriteLine("Windows Imaging Components is arleady installed.");

            if (!IsDotNet4Installed())
            {
                Console.WriteLine("Installing .NET Framework 4.0.");
                result = InstallDotNet4();

                if (!result)
                {
                    Console.WriteLine("Error installing .NET Framework 4.0!");
                    return -1;
                }
            }
            else
                Console.WriteLine(".NET Framework 4.0 is arleady installed.");


            if (!IsSQLNativeClientInstalled())
            {
                Console.WriteLine("Installing SQL Native Client.");
                result = InstallSQLNativeClient();
            }
            else
                Console.WriteLine("SQL Native Client is arleady installed.");

            // This check sits outside the if, so when the client was already present it tests the
            // value from the start of Run or from the last successful install.
            if (!result)
            {
                Console.WriteLine("Error installing SQL Native Client!");
                return -1;
            }

            if (!IsSQLManagementObjectsInstalled())
            {
                Console.WriteLine("Installing SQL Management Objects.");
                result = InstallSQLManagementObjects();
            }
            else
                Console.WriteLine("SQL Management Objects is arleady installed.");

            if (!result)
            {
                Console.WriteLine("Error installing SQL Management Objects!");
                return -1;
            }

            // Each false result has already returned, so this is reached only with true; the value
            // returned by DeployMSSqlBinaries is ignored and the run returns 0.
            if (result)
            {
                Console.WriteLine("Deploying SQL binaries");
                DeployMSSqlBinaries();
            }

            return 0;
        }
    }
}
