/*
 * Describes a check that runs a command line program and tests its text output. The custom
 * properties class holds the settings, and the all-properties class ties them to the check type
 * through CheckType. The check passes every run to the WMI engine.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;


namespace landetro.NSM.CustomProperties
{
    [WMI]
    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.Generic)]

    [CD("Check the text output of a command line tool to determine proper function of the target computer(s)")]
    [CT("Command line executable output")]
    [CH("")]
    [Serializable, DataContract]
    public class CommandLineExecutableOutput_CustomProperties : CustomCheckPropeties
    {
        [NotNullOrWhiteSpace]
        [DataMember]
        [DefaultValue("Ping")]
        public string FileToRun { get { return GetProperty<string>(() => FileToRun); } set { SetProperty(() => FileToRun, value); } }

        [DefaultValue("www.google.com")]
        [DataMember]
        public string Parameters { get { return GetProperty<string>(() => Parameters); } set { SetProperty(() => Parameters, value); } }


        [DataMember]
        public CommandLineSuccessTypes SuccessType { get { return GetProperty<CommandLineSuccessTypes>(() => SuccessType); } set{ SetProperty(()=>SuccessType, value);}}

        [DataMember, NotNullOrWhiteSpace]
        [DefaultValue("Reply")]
        public string ResultText { get { return GetProperty<string>(() => ResultText); } set { SetProperty(() => ResultText, value); } }
    }

    /// <summary>
    /// CheckType is what joins these settings to the check class declared just below.
    /// </summary>
    [CheckType(typeof(CommandLineExecutableOutput_Check))]
    [Serializable, DataContract]
    public class CommandLineExecutableOutput_AllProperties : Properties.CheckAllProperties<CommandLineExecutableOutput_CustomProperties>{}

    [Serializable]
    public class CommandLineExecutableOutput_Check : Checks.Check<CommandLineExecutableOutput_AllProperties>
    {
        public CommandLineExecutableOutput_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }


        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            // The engine gets both the run arguments and the result object to fill in; this
            // override adds no work before or after the call.
            Engine.WMI.Instance.CommandLineExecutableOutput(args, result);
        }
    }
}
