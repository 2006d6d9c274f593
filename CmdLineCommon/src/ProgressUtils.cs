/*
 * Holds one shared progress record. When the program was started with the /DisplayProgress switch,
 * it prints the record to standard output as a single line prefixed with "!#:". Init must run
 * first to read the switch; callers then set the ProgressInfo property and call DisplayProgress.
 */
using System;


namespace CmdLineCommon
{
    /// <summary>
    /// Counters and labels for the current work. Nothing checks that FinishedTasks stays within
    /// TotalTasks or what range ProgressValue uses.
    /// </summary>
    public class ProgressInfo
    {
        private int m_totalTasks;
        private int m_finishedTasks;
        private int m_progressValue;
        private string m_operation;
        private string m_secondaryOperation;
       
        public int TotalTasks
        {
            get { return m_totalTasks; }
            set { m_totalTasks = value; }
        }
        
        public int FinishedTasks
        {
            get { return m_finishedTasks; }
            set { m_finishedTasks = value; }
        }

        public int ProgressValue
        {
            get { return m_progressValue; }
            set { m_progressValue = value; }
        }
       
        public string Operation
        {
            get { return m_operation; }
            set { m_operation = value; }
        }
        
        public string SecondaryOperation
        {
            get { return m_secondaryOperation; }
            set { m_secondaryOperation = value; }
        }
    }

    public static class ProgressUtils
    {
        private static ProgressInfo m_progressInfo;

        public static ProgressInfo ProgressInfo
        {
            get { return ProgressUtils.m_progressInfo; }
            set { ProgressUtils.m_progressInfo = value; }
        }
        
        /// <summary>
        /// Stays false until Init finds the switch, so DisplayProgress prints nothing by default.
        /// </summary>
        private static bool m_displayProgress = false;

        public static void Init(string[] args)
        {
            var oParams = new Params(args);
            m_displayProgress = oParams.HasSimpleParam("DisplayProgress");
            LANDETROLog.LogInfo("Display Progress = {0}", m_displayProgress);
        }

        public static void DisplayProgress()
        {
            if (m_displayProgress)
            {
                // Newlines are stripped from the XML so the record fits on one output line, and
                // the flush writes it out at once instead of leaving it buffered.
                Console.WriteLine("!#:{0}", selmcrmi.Utils.ObjectToXMLStr(ProgressInfo).Replace(Environment.NewLine, ""));
                Console.Out.Flush();
            }
        }
    }
}
