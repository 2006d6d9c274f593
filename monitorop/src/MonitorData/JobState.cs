/*
 * Serializable job states, valued 0, 1 and 2 in declaration order.
 */
using System;

namespace monitorop.MonitorData
{
    [Serializable]
    public enum JobState
    {
        Running,
        Finished,
        Queued
    }
}
