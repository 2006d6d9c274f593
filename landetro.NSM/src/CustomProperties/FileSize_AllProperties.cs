/*
 * Ties the file size custom properties to FileSize_Check through CheckType; the class adds no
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
    [CheckType(typeof(FileSize_Check))]
    public class FileSize_AllProperties : CheckAllProperties<FileSize_CustomProperties>
    {
        public FileSize_AllProperties()
        {
        }
    }
}
