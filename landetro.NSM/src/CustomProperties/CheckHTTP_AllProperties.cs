/*
 * Ties the HTTP custom properties to CheckHTTP_Check through CheckType and tags the class with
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
    [NoComputersProperties]
    [CheckType(typeof(CheckHTTP_Check))]
    public class CheckHTTP_AllProperties : CheckAllProperties<CheckHTTP_CustomProperties>
    {
        public CheckHTTP_AllProperties()
        {
        }
    }
}
