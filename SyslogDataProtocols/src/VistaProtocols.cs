/*
 * Holds two string constants naming scan requests; the class keeps no state.
 */
using System.Security.Principal;
using Microsoft.Win32;

public class VistaProtocols
{
    public const string READ_SETTINGS_AND_SCAN = "ReadSettingsAndScan";
    public const string STOP_SCAN = "StopScan";

    public VistaProtocols()
    {
    }
}
