/*
 * Runs a list of external commands read from import_commands.dat in the operational data folder:
 * each even-indexed line names a program and the next line holds its arguments. Commands run one
 * at a time, each waited on before the next starts, while a shared progress display counts
 * finished pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace CommandRunner
{
    class Program
    {
        static void Main(string[] args)
        {
            var lines = new List<string>();
            string importFileName = selmcrmi.Config.DataFolder_Operational + @"\import_commands.dat";
            lines.AddRange(File.ReadAllLines(importFileName));
            CmdLineCommon.Params p = new CmdLineCommon.Params(args);
            CmdLineCommon.ProgressUtils.Init(args);
            CmdLineCommon.ProgressUtils.ProgressInfo = new CmdLineCommon.ProgressInfo();
            // Each command takes two lines, so the task count is half the line count.
            CmdLineCommon.ProgressUtils.ProgressInfo.TotalTasks = lines.Count / 2;
            CmdLineCommon.ProgressUtils.ProgressInfo.FinishedTasks = 0;
            CmdLineCommon.ProgressUtils.ProgressInfo.ProgressValue = 0;
            CmdLineCommon.ProgressUtils.ProgressInfo.Operation = "Importing settings";
            CmdLineCommon.ProgressUtils.DisplayProgress();
            for(int i = 0; i < lines.Count; i += 2 )
            {
                CmdLineCommon.ProgressUtils.ProgressInfo.FinishedTasks += 1;
                // The step uses integer division: with 6 lines, 3 tasks add 33 each and reach 99.
                CmdLineCommon.ProgressUtils.ProgressInfo.ProgressValue += 100 / (lines.Count / 2);
                CmdLineCommon.ProgressUtils.DisplayProgress();
                ProcessStartInfo psi;
                psi = new ProcessStartInfo(lines[i], lines[i+1]);
                psi.WindowStyle = ProcessWindowStyle.Minimized;
                Console.WriteLine("Executing {0} {1}", lines[i], lines[i + 1]);
                Process process = Process.Start(psi);
                process.WaitForExit();
            }
            // Sets the final value to 100, because the integer steps can fall short of it.
            CmdLineCommon.ProgressUtils.ProgressInfo.ProgressValue = 100;
            CmdLineCommon.ProgressUtils.DisplayProgress();
        }
    }
}
