/*
 * Ties the FTP custom properties to CheckFTP_Check through CheckType and tags the class with
 * NoComputersProperties; it adds no members to its generic base.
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
    [CheckType(typeof(CheckFTP_Check))]
    [NoComputersProperties]
    public class CheckFTP_AllProperties : CheckAllProperties<CheckFTP_CustomProperties>
    {
        public CheckFTP_AllProperties()
        {
        }
    }
}
