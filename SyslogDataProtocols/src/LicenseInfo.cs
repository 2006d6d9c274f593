/// <summary>
/// License Information
/// </summary>
public class LicenseInfo
{
    public const string SEND_LICENSE_INFO = "SetLicensingInfo";
    public const string GET_NOTIFCATION = "GetNotification";

    // License Information
    public string licenseKey;
    public int serverNo;
    public int workstationNo;
    public string machineList;
	/// <summary>
	/// Starts with an empty key and zero server and workstation counts; machineList is not assigned
	/// here, so it stays null until set.
	/// </summary>
	public LicenseInfo()
	{
        licenseKey = "";
        serverNo = 0;
        workstationNo = 0;
	}
}
