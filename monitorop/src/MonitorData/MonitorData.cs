/*
 * Defines two serializable records that cross the remoting channel. JobInfo is a job's progress
 * report. MachineStats holds a machine's scan results and its message counts by severity, and it
 * can merge another report into itself with Add, summing the counters and taking the newer status
 * fields.
 */
using System;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.Principal;


namespace monitorop.MonitorData
{
	/// <summary>
	/// The processing thread passes it unchanged to each observer's OnJobInfo. Every field starts
	/// at its type default.
	/// </summary>
	[Serializable]
	public class JobInfo
	{
		public JobInfo()
		{
		}
		string m_jobId;

		public string JobId
		{
			get { return m_jobId; }
			set { m_jobId = value; }
		}

		string m_targetComputer;

		public string TargetComputer
		{
			get { return m_targetComputer; }
			set { m_targetComputer = value; }
		}

		bool m_started;

		public bool Started
		{
			get { return m_started; }
			set { m_started = value; }
		}

		/// <summary>
		/// A plain int with no range enforced here.
		/// </summary>
		int m_progress;
		public int Progress
		{
			get { return m_progress; }
			set { m_progress = value; }
		}

		string m_targetLog;

		public string TargetLog
		{
			get { return m_targetLog; }
			set { m_targetLog = value; }
		}

		DateTime m_startTime;

		public DateTime StartTime
		{
			get { return m_startTime; }
			set { m_startTime = value; }
		}

	}

	/// <summary>
	/// The processing thread passes these stats both to the observers and to the statistics writer.
	/// </summary>
	[Serializable]
	public class MachineStats
	{
		int m_scannedMessages;
		int m_criticalSecMessages;
		int m_highSecMessages;
		int m_mediumSecMessages;
		int m_lowSecMessages;
		int m_unclassifiedMessages;
		int m_noiseMessages;

		string m_logName;
		string m_machine;

		int m_noSuccessfullScans;
		int m_noFailedScans;
		DateTime m_lastScanDate;
		bool m_lastScanSucceded;

		bool m_isScanning;

		DateTime m_timeStamp;

		/// <summary>
		/// NoiseMessages, LastScanDate and TimeStamp are not set here, so they keep their defaults:
		/// 0 and DateTime.MinValue.
		/// </summary>
		public MachineStats() {
			LogName = "";
			Machine = "";
			ScannedMessages = 0;
			CriticalSecMessages = 0;
			HighSecMessages = 0;
			MediumSecMessages = 0;
			LowSecMessages = 0;
			UnclassifiedMessages = 0;
			NoSuccessfullScans = 0;
			NoFailedScans = 0;
			LastScanSucceded = false;
			IsScanning = false;
		}

		public int ScannedMessages
		{
			get { return m_scannedMessages; }
			set { m_scannedMessages = value; }
		}

		public int CriticalSecMessages
		{
			get { return m_criticalSecMessages; }
			set { m_criticalSecMessages = value; }
		}

		public int HighSecMessages
		{
			get { return m_highSecMessages; }
			set { m_highSecMessages = value; }
		}

		public int MediumSecMessages
		{
			get { return m_mediumSecMessages; }
			set { m_mediumSecMessages = value; }
		}

		public int LowSecMessages
		{
			get { return m_lowSecMessages; }
			set { m_lowSecMessages = value; }
		}

		public int UnclassifiedMessages
		{
			get { return m_unclassifiedMessages; }
			set { m_unclassifiedMessages = value; }
		}

		public int NoiseMessages
		{
			get { return m_noiseMessages; }
			set { m_noiseMessages = value; }
		}

		public string LogName
		{
			get { return m_logName; }
			set { m_logName = value; }
		}

		public string Machine
		{
			get { return m_machine; }
			set { m_machine = value; }
		}

		public int NoSuccessfullScans
		{
			get { return m_noSuccessfullScans; }
			set { m_noSuccessfullScans = value; }
		}

		public int NoFailedScans
		{
			get { return m_noFailedScans; }
			set { m_noFailedScans = value; }
		}

		public DateTime LastScanDate
		{
			get { return m_lastScanDate; }
			set { m_lastScanDate = value; }
		}

		public bool LastScanSucceded
		{
			get { return m_lastScanSucceded; }
			set { m_lastScanSucceded = value; }
		}

		public bool IsScanning
		{
			get { return m_isScanning; }
			set { m_isScanning = value; }
		}

		public DateTime TimeStamp
		{
			get { return m_timeStamp; }
			set { m_timeStamp = value; }
		}

		/// <summary>
		/// Merges another report into this one. The counters are added together, while IsScanning
		/// and TimeStamp are replaced by the other report's values. LogName and Machine are never
		/// touched, so merged totals keep this object's names.
		/// </summary>
		public void Add(MachineStats other)
		{
			m_criticalSecMessages += other.CriticalSecMessages;
			m_highSecMessages += other.HighSecMessages;
			m_mediumSecMessages += other.MediumSecMessages;
			m_lowSecMessages += other.LowSecMessages;
			m_unclassifiedMessages += other.UnclassifiedMessages;
			m_noiseMessages += other.NoiseMessages;

			m_noSuccessfullScans += other.NoSuccessfullScans;
			m_noFailedScans += other.NoFailedScans;

			m_scannedMessages += other.ScannedMessages;
			m_isScanning = other.IsScanning;

			// The scan date and result are copied only when the other report holds at least one
			// scan. If it has 0 failed and 0 successful scans, they stay as they are. If it has 1
			// failed scan with LastScanSucceded false, this object's last scan becomes that
			// failure.
			if (other.NoFailedScans + other.NoSuccessfullScans > 0) {
				m_lastScanDate = other.LastScanDate;
				m_lastScanSucceded = other.LastScanSucceded;
			}
			m_timeStamp = other.TimeStamp;
		}

	}
}
