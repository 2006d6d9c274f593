/*
 * Ties the VBScript custom properties to VBScript_Check through CheckType; the class adds no
 * members to its generic base.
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
    [CheckType(typeof(VBScript_Check))]
    public class VBScript_AllProperties : CheckAllProperties<VBScript_CustomProperties>
    {
        public VBScript_AllProperties()
        {
        }
    }
}
