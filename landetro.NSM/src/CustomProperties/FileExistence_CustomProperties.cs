/*
 * Defines the file existence check, whose CustomRun forwards to WMI.Instance.FileExistence. The
 * settings name a file, say whether it should exist, and say whether it must contain a given text.
 * ValidateProperty passes StringInFile on to base validation only when FileExistence_Types is not
 * DoesNotExist and MustContainsString is true.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(FileExistence_Check))]
    public class FileExistence_AllProperties : landetro.NSM.Properties.CheckAllProperties<FileExistence_CustomProperties>
    {

    }

    [Serializable]
    [CD("Check that the file exists, and optionally check if it contains a particular text")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    [WMI]
    [DataContract]
    [TPC("Custom properties")]
    [CH("")]
    [CT("File existence")]
    public class FileExistence_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to a path under C:\WINDOWS. It carries SkipDefaultValue alongside
        /// NotNullOrWhiteSpace, as does StringInFile.
        /// </summary>
        [DataMember]
        [DefaultValue("C:\\WINDOWS\\system\\setup.inf")]
        [NotNullOrWhiteSpace]
        [SkipDefaultValue]
        public string FileName { get { return GetProperty(() => FileName); } set { SetProperty(() => FileName, value); } }

        /// <summary>
        /// The property has the same name as its enum type. In ValidateProperty, the left side of
        /// FileExistence_Types == FileExistence_Types.DoesNotExist reads this property, and the
        /// right side names the enum member.
        /// </summary>
        [DataMember]
        [DefaultValue(FileExistence_Types.Exists)]
        public FileExistence_Types FileExistence_Types { get { return this.GetProperty(() => FileExistence_Types); } set { this.SetProperty(() => FileExistence_Types, value); } }

        [DataMember]
        [DefaultValue(true)]
        public bool MustContainsString { get { return this.GetProperty(() => MustContainsString); } set { this.SetProperty(() => MustContainsString, value); } }

        [DataMember]
        [DefaultValue("Windows Setup")]
        [NotNullOrWhiteSpace]
        [SkipDefaultValue]
        public string StringInFile { get { return GetProperty(() => StringInFile); } set { SetProperty(() => StringInFile, value); } }

        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            // When Ex.OR is true for StringInFile, either DoesNotExist or a false
            // MustContainsString sets @continue to false and returns null without calling
            // base.ValidateProperty. For example, with MustContainsString false, an empty
            // StringInFile returns null here. When Ex.OR is false, the call goes straight to base.
            if(Ex.OR(propertyName, () => StringInFile))
            {
                if(FileExistence_Types == FileExistence_Types.DoesNotExist)
                {
                    @continue = false;
                    return null;
                }

                if(!MustContainsString)
                {
                    @continue = false;
                    return null;
                }
            }

            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }

    [Serializable]
    public class FileExistence_Check : Check<FileExistence_AllProperties>
    {
        public FileExistence_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.FileExistence(args, result);
        }
    }
}
