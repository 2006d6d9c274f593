/*
 * Converts an HTML file to a PDF file from the command line, taking the paths from /source: and
 * /target: arguments. Main reads the arguments through CmdLineCommon.Params, logs and echoes them,
 * and passes both paths to PDFConverterUtils.SimpleConvert. Between steps it reports progress
 * through DisplayProgressInfo, which fills one shared ProgressInfo and hands it to ProgressUtils.
 * Any exception is logged and ends the run with exit code 1.
 */
using System;
using System.IO;
using System.Reflection;

using CmdLineCommon;
using CommonUtils;
using CommonUtils.Reporter;

namespace ExportHTML2PDF
{
    class Program
    {
        /// <summary>
        /// One instance serves the whole run; each DisplayProgressInfo call overwrites all five of
        /// its fields before it is displayed.
        /// </summary>
        private static ProgressInfo progressInfo = new ProgressInfo();

        private static String m_programFolder;
        private static String m_sourceFile;
        private static String m_targetFile;

        private static String fullCommandSyntax = "Syntax: \n ExportHTML2PDF.exe /source:<path to HTML file> /target:<path to PDF file>";

        static void Main(string[] args)
        {
            try
            {
                // With no arguments only the syntax is printed, before Params or ProgressUtils are
                // set up, and the exit code stays 0.
                if (args.Length == 0)
                {
                    Console.WriteLine(fullCommandSyntax);
                    return;
                }

                // parameters
                CmdLineCommon.Params cmdParams = new CmdLineCommon.Params(args);

                // progress info
                ProgressUtils.Init(args);


                // Progress is counted as three tasks, with finished counts 0 to 3 paired with
                // percentages 15, 30, 50 and 100.
                DisplayProgressInfo(3, 0, 15, @"Initializing process...", @"Evaluating parameters");

                m_programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Each argument is logged until the first "?" or "/?", which prints the syntax and
                // ends the run without converting.
                foreach (String arg in args)
                {
                    LANDETROLog.LogInfo(@"Argument used: {0}", arg.ToString());
                    if (arg == @"?" || arg == @"/?")
                    {
                        Console.WriteLine(fullCommandSyntax);
                        return;
                    }

                }

                DisplayProgressInfo(3, 1, 30, @"Gether parameters values...", @"Evaluating parameter values");

                //// Source File
                m_sourceFile = cmdParams.FetchParamValue("source");
                LANDETROLog.LogInfo(String.Format(@"Source file is: {0}", m_sourceFile));
                Console.WriteLine(String.Format(@"Source file is: {0}", m_sourceFile));

                // - Target File
                m_targetFile = cmdParams.FetchParamValue("target");
                LANDETROLog.LogInfo(String.Format(@"Target file is: {0}", m_targetFile));
                Console.WriteLine(String.Format(@"Target file is: {0}", m_targetFile));

                DisplayProgressInfo(3, 2, 50, @"Generating PDF ...", @"");

                Console.WriteLine("Generating PDF file ... ");
                // An exception from the conversion skips the final progress step and goes to the
                // catch block.
                PDFConverterUtils.SimpleConvert(m_sourceFile, m_targetFile);

                DisplayProgressInfo(3, 3, 100, @"Export Generation Done.", @"Report has been generated");

                return;
            }
            catch (Exception ex)
            {
                // Any failure, including a conversion error, is logged by message, written to the
                // error console and reported through a non-zero exit code.
                LANDETROLog.LogError(@"Unexpected exception: {0}", ex.Message);
                Console.Error.WriteLine(String.Format(@"Error: {0}", ex.Message));
                Environment.ExitCode = 1;
            }
        }

        public static void DisplayProgressInfo(Int32 totalTasks, Int32 finishedTasks, Int32 progressValue, String operation, String secondaryOperation)
        {
            // progress info
            progressInfo.TotalTasks = totalTasks;
            progressInfo.FinishedTasks = finishedTasks;
            progressInfo.ProgressValue = progressValue;
            progressInfo.Operation = operation;
            progressInfo.SecondaryOperation = secondaryOperation;

            // Fields are set first because DisplayProgress reads them from the instance assigned
            // here.
            ProgressUtils.ProgressInfo = progressInfo;
            ProgressUtils.DisplayProgress();
        }
    }
}
