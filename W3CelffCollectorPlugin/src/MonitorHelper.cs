/*
 * Builds monitor notifications for W3C text-log collection jobs and hands each one to
 * MonitorDataManager.AddNotificationObject. Every method fills a Message with the job id, the
 * machine name and the fixed log name "text", and formats its text from a MonitorMessages
 * template. The start, end and progress calls also send a JobInfo for the job, and the start and
 * end calls send a MachineStats record for the machine. MachineScanner.ScanComputer calls them in
 * order: start, then progress any number of times, then end. The error code constants choose the
 * template that SendMsg_Error uses.
 */
using System;
using DLibCommon;
using monitorop;
using monitorop.MonitorData;

namespace W3CelffCollectorPlugin
{
    internal static class MonitorHelper
    {
        /// <summary>
        /// Error codes passed to SendMsg_Error. Each code selects one MonitorMessages template. A
        /// value outside 1 to 5 matches no case and leaves the message text unset.
        /// </summary>
        public const int ERROR_UNEXPECTED = 1;
        public const int ERROR_CONNECTING = 2;
        public const int ERROR_FINDING = 3;
        public const int ERROR_OPEN = 4;
        public const int ERROR_DELETE = 5;
        
        /// <summary>
        /// Announces a scan start with three notifications: an info Message, a MachineStats marked
        /// as scanning with both timestamps set to now, and a JobInfo with Progress 0, Started true
        /// and a StartTime.
        /// </summary>
        public static void SendMsg_StartScan(String jobId, String machineName)
        {
            Message message = new Message();
            message.JobId = jobId;
            message.LogName = "text";
            message.Machine = machineName;

            message.MessageText = String.Format(MonitorMessages.ID_W3C_START_COLLECTING, machineName);
            message.Source = MessageSource.MonitorPlugin;
            message.Type = MessageType.Info;

            MonitorDataManager.AddNotificationObject(message);


            MachineStats statsData = new MachineStats();
            statsData.Machine = machineName;
            statsData.LogName = "text";

            statsData.IsScanning = true;
            statsData.TimeStamp = DateTime.Now;
            statsData.LastScanDate = DateTime.Now;


            MonitorDataManager.AddNotificationObject(statsData);


            JobInfo jobInfo = new JobInfo();
            jobInfo.Progress = 0;
            jobInfo.Started = true;
            jobInfo.StartTime = DateTime.Now;
            jobInfo.TargetComputer = machineName;
            jobInfo.TargetLog = "text";
            jobInfo.JobId = jobId;
            MonitorDataManager.AddNotificationObject(jobInfo);
        }

        /// <summary>
        /// Unlike the other senders, this one catches and logs any exception, so a failed
        /// notification cannot abort the caller. The warning text is also written to the local log.
        /// </summary>
        public static void SendMsg_CannotScanWorkstation(String jobId, String machineName)
        {
            try
            {
                Message message = new Message();
                message.JobId = jobId;
                message.LogName = "text";
                message.Machine = machineName;

                message.MessageText = String.Format(MonitorMessages.IDS_CANNOT_SCAN_WORKSTATION, machineName);
                message.Source = MessageSource.MonitorPlugin;
                message.Type = MessageType.Warning;

                MonitorDataManager.AddNotificationObject(message);

                LANDETROLog.LogWarning(message.MessageText);
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }

        /// <summary>
        /// Closes a scan. succeded decides whether the MachineStats carries NoSuccessfullScans or
        /// NoFailedScans set to 1, so each call reports one scan outcome. The JobInfo sets Progress
        /// to 101 and, unlike the start call, sets no StartTime.
        /// </summary>
        public static void SendMsg_EndScan(String jobId, String machineName, Boolean succeded)
        {
            Message message = new Message();
            message.JobId = jobId;
            message.LogName = "text";
            message.Machine = machineName;

            message.MessageText = String.Format(MonitorMessages.ID_W3C_STOP_COLLECTING, machineName);
            message.Source = MessageSource.MonitorPlugin;
            message.Type = MessageType.Info;

            MonitorDataManager.AddNotificationObject(message);

            MachineStats statsData = new MachineStats();
            statsData.Machine = machineName;
            statsData.LogName = "text";

            statsData.LastScanSucceded = succeded;

            if (statsData.LastScanSucceded)
            {
                statsData.NoSuccessfullScans = 1;
            }
            else
            {
                statsData.NoFailedScans = 1;
            }
            statsData.LastScanDate = DateTime.Now;
            statsData.TimeStamp = DateTime.Now;

            MonitorDataManager.AddNotificationObject(statsData);


            JobInfo jobInfo = new JobInfo();
            jobInfo.Progress = 101;
            jobInfo.Started = true;
            jobInfo.TargetComputer = machineName;
            jobInfo.TargetLog = "text";
            jobInfo.JobId = jobId;
            MonitorDataManager.AddNotificationObject(jobInfo);
        }


        /// <summary>
        /// count is the number of rows just sent and comes first in the template, followed by the
        /// machine and the file. progress is copied unchanged into the JobInfo.
        /// </summary>
        public static void SendMsg_ScanProgess(String jobId, String machineName, int count, int progress, string file)
        {
            Message message = new Message();
            message.JobId = jobId;
            message.LogName = "text";
            message.Machine = machineName;
            message.MessageText = String.Format(MonitorMessages.ID_W3C_COLLECT_PROGRESS, count, machineName, file);
            message.Source = MessageSource.MonitorPlugin;
            message.Type = MessageType.Info;

            MonitorDataManager.AddNotificationObject(message);

            JobInfo jobInfo = new JobInfo();
            jobInfo.Progress = progress;
            jobInfo.Started = true;
            jobInfo.TargetComputer = machineName;
            jobInfo.TargetLog = "text";
            jobInfo.JobId = jobId;
            MonitorDataManager.AddNotificationObject(jobInfo);
        }

        public static void SendMsg_Error(String jobId, String machineName, int errorCode, String lastFile, String remotePath, bool error)
        {
            Message message = new Message();
            message.JobId = jobId;
            message.LogName = "text";
            message.Machine = machineName;

            // ERROR_OPEN and ERROR_DELETE format lastFile before the machine name, while the
            // connecting and finding cases put remotePath after it. Callers pass an empty string
            // for whichever argument the chosen code does not use.
            switch (errorCode)
            {
                case ERROR_UNEXPECTED:
                    message.MessageText = String.Format(MonitorMessages.ID_W3C_ERROR_UNEXPECTED, machineName);
                    break;

                case ERROR_CONNECTING:
                    message.MessageText = String.Format(MonitorMessages.ID_W3C_ERROR_CONNECTING, machineName, remotePath);
                    break;

                case ERROR_FINDING:
                    message.MessageText = String.Format(MonitorMessages.ID_W3C_ERROR_FINDING, machineName, remotePath);
                    break;

                case ERROR_OPEN:
                    message.MessageText = String.Format(MonitorMessages.ID_W3C_ERROR_OPEN_FILE, lastFile, machineName);
                    break;

                case ERROR_DELETE:
                    message.MessageText = String.Format(MonitorMessages.ID_W3C_ERROR_DELETE_FILE, lastFile, machineName);
                    break;
            }
            message.Source = MessageSource.MonitorPlugin;
            // error only picks the severity; the text is chosen by errorCode either way.
            if (error)
            {
                message.Type = MessageType.Error;
            }
            else
            {
                message.Type = MessageType.Warning;
            }
            MonitorDataManager.AddNotificationObject(message);
        }
    }

}
