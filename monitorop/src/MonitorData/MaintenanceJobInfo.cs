/*
 * A serializable holder for a maintenance job's id, percent done, start time and JobState. Each
 * property is a plain get/set over a private field with no checks, so PercentCompleted takes any
 * int and StartTime stays DateTime.MinValue until set.
 */
using System;

namespace monitorop.MonitorData
{
    /// <summary>
    /// Progress of a database maintenance job.
    /// </summary>
    [Serializable]
    public class MaintenanceJobInfo
    {
        public MaintenanceJobInfo()
        {
        }

        string m_jobId;

        public string JobId
        {
            get { return m_jobId; }
            set { m_jobId = value; }
        }

        int m_percentCompleted;

        public int PercentCompleted
        {
            get { return m_percentCompleted; }
            set { m_percentCompleted = value; }
        }

        DateTime m_startTime;

        public DateTime StartTime
        {
            get { return m_startTime; }
            set { m_startTime = value; }
        }

        JobState m_state;

        public JobState State
        {
            get { return m_state; }
            set { m_state = value; }
        }
    }
}
