/*
 * Holds the settings for one event-log collection request on a machine as plain public fields,
 * with defaults set by the constructor. Nothing is computed here; callers fill in the machine
 * name, logs and job identifiers before handing the order on.
 */
using System.Collections;

/// <summary>
/// manage Command
/// </summary>
public class ScanOrder 
{
    public const ulong DEFAULT_EVENTS_NUMBER_TO_COLLECT = 1000;

    public string MachineName;
    public ArrayList ScanLogs;
    public ArrayList JobIDs;
    public ulong NumberOfEventsToCollect;
    public bool ResumeFromTheLastCollectedEvent;
    public bool DeleteEventAfterCollection;
    public bool ArchiveAll;
    public bool SaveExtendedTagsIntoGenericFields;
    public bool RealtimeScanRequired;

    public string OnStartScanningNotification;
    public int OnStartScanningNotificationLevel;

    public bool ArchiveToFiles;
    public string MachineIP;

	/// <summary>
	/// ScanLogs, JobIDs, MachineName and MachineIP are null after construction, so callers must
	/// assign them before use; ArchiveAll is not set here and stays false.
	/// </summary>
	public ScanOrder()
	{
        // default values
        NumberOfEventsToCollect = DEFAULT_EVENTS_NUMBER_TO_COLLECT;
        ResumeFromTheLastCollectedEvent = true;
        ScanLogs = null;
        DeleteEventAfterCollection = false;
        OnStartScanningNotification = "";
        OnStartScanningNotificationLevel = 0;
        ArchiveToFiles = false;
        RealtimeScanRequired = false;
        SaveExtendedTagsIntoGenericFields = false;
	}
}
