/*
 * Settings of the file size check: a file path, a size value and its UMType. Each is kept in the
 * base property store and tagged with default and validation attributes, and the class carries the
 * WMI marker.
 */
using System;

using landetro.NSM.Attributes;

using System.ComponentModel;
using landetro.NSM.Properties;
using System.Runtime.Serialization;

using landetro.NSM.Checks.CT;

namespace landetro.NSM.CustomProperties
{
    [DataContract]
    [TPC("Custom properties")]
    [CT("File size")]
    [CD("Check the size of a file on the target computer(s)")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    [WMI]
    [Serializable]
    public class FileSize_CustomProperties : CustomCheckPropeties
    {
        [DataMember]
        [DefaultValue(@"c:\Windows\notepad.exe")]
        [SkipDefaultValue]
        [NotNullOrWhiteSpace]
        public string FileName { get { return GetProperty(() => FileName); } set { SetProperty(() => FileName, value); } }

        /// <summary>
        /// Stored as a long; MinimIntValue(1) marks 1 as the lowest allowed size, so zero and
        /// negative values fall below it.
        /// </summary>
        [DataMember]
        [DefaultValue(1024)]
        [MinimIntValue(1)]
        public long SizeValue { get { return GetProperty(() => SizeValue); } set { SetProperty(() => SizeValue, value); } }

        /// <summary>
        /// The only setting here without a DefaultValue attribute.
        /// </summary>
        [DataMember]
        public UMTypes UMType { get { return GetProperty(() => UMType); } set { SetProperty(() => UMType, value); } }
    }
}
