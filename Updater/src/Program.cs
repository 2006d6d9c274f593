/*
 * Entry point that checks the command line, sets up progress reporting when arguments are given,
 * and then runs one update pass whose install mode depends on the InstallNow switch.
 */
using System;
using UpdaterLib;
using CmdLineCommon;
using GarreNo;

namespace Updater
{
    class Program
    {
        private static UpdaterProcess updateProcess;

        static void Main(string[] args)
        {
            Params cmdOptions = new Params(args);
            // With no arguments, validation and progress setup are skipped and Update runs with
            // false.
            if (args.Length > 0)
            {
                // /InstallNow process updates manually
                // /DisplayProgress log progress to console
                if (!cmdOptions.HasSimpleParam("InstallNow")
                    && !cmdOptions.HasSimpleParam("DisplayProgress"))
                {
                    LANDETROLog.LogError("Wrong parameter {0}", args[0].ToString());

                    Console.WriteLine("Wrong parameter {0}", args[0].ToString());
                    Console.WriteLine("To install updates use the /InstallNow command");
                    return;
                }

                ProgressUtils.Init(args);
            }

            updateProcess = new UpdaterProcess();
            // Passes true only when InstallNow is present; DisplayProgress alone still gives
            // false.
            updateProcess.Update(cmdOptions.HasSimpleParam("InstallNow"));
        }
    }
}
