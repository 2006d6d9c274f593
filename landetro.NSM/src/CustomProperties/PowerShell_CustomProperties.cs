/*
 * Declares the settings for a check that runs a PowerShell script: the script, its parameters, a
 * success type and the result text used with it. The file contains only this settings class.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [TPC("Custom properties")]
    [CT("PowerShell")]
    [CD("Use your own PowerShell script as monitoring check")]
    [CH("You can specify several parameters separated by comas")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class PowerShell_CustomProperties : CustomCheckPropeties
    {
        [DataMember]
        [DefaultValue("")]
        [NotNullOrWhiteSpace]
        public string ScriptToRun { get { return GetProperty(() => ScriptToRun); } set { SetProperty(() => ScriptToRun, value); } }

        /// <summary>
        /// Defaults to an empty string. Unlike ScriptToRun and ResultText, it carries no
        /// NotNullOrWhiteSpace, so leaving it empty is a distinct, permitted case.
        /// </summary>
        [DataMember]
        [DefaultValue("")]
        public string Parameters { get { return this.GetProperty(() => Parameters); } set { this.SetProperty(() => Parameters, value); } }

        [DataMember]
        [DefaultValue(CommandLineSuccessTypes.NotContainsString)]
        public CommandLineSuccessTypes SuccessType { get { return this.GetProperty(() => SuccessType); } set { this.SetProperty(() => SuccessType, value); } }

        [DataMember]
        [DefaultValue("")]
        [NotNullOrWhiteSpace]
        public string ResultText { get { return this.GetProperty(() => ResultText); } set { this.SetProperty(() => ResultText, value); } }
    }
}
