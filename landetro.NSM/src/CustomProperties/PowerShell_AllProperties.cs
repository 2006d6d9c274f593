/*
 * Ties the PowerShell custom properties to PowerShell_Check through CheckType and tags the class
 * with PowerShell and NoComputersProperties markers; it adds no members to its base.
 */
using System;
using landetro.NSM.Properties;
using landetro.NSM.Attributes;
using System.Runtime.Serialization;

using landetro.NSM.DAL;
using landetro.NSM.Checks.CT;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(PowerShell_Check))]
    [PowerShell]
    [NoComputersProperties]
    public class PowerShell_AllProperties : CheckAllProperties<PowerShell_CustomProperties>
    {
        public PowerShell_AllProperties()
        {
        }
    }
}
