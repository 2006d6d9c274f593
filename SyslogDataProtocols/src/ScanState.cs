using System;
using System.Collections;

[Serializable]
public class StateDetails
{
    public long LastEventID;
    public long LastEventTimeStamp;

	public StateDetails()
	{
        // -1 marks a log with no event collected yet, since real event IDs are not negative.
        LastEventID=-1;
	}
}


[Serializable]
public class ScanState
{
    public string MachineName;

    // store for each log name, the last event ID collected
    public Hashtable LastScannedEventOnLog;

	public ScanState()
	{
        // Created empty so a new state can take log entries at once, keyed by log name.
        LastScannedEventOnLog = new Hashtable();
	}
}
