/*
 * Settings of the VBScript check: the script file path, the function to execute, optional
 * parameters, a success type and the result text. All of them are kept in the base property store
 * through GetProperty and SetProperty. The class is tagged with the WMI marker and with the
 * Windows OS and generic check categories.
 */
using System;

using landetro.NSM.Properties;
using landetro.NSM.Attributes;
using System.Runtime.Serialization;

using System.ComponentModel;
using landetro.NSM.Checks.CT;

namespace landetro.NSM.CustomProperties
{
    [DataContract]
    [TPC("Custom properties")]
    [CT("VBScript")]
    [CD("Use your own function in VBScript as monitoring check")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.Generic)]
    [WMI]
    [Serializable]
    public class VBScript_CustomProperties : CustomCheckPropeties
    {
        public VBScript_CustomProperties()
        {
            
        }
       
        

        [DataMember]
        [DefaultValue("C:\\script.vbs")]
        [SkipDefaultValue]
        [NotNullOrWhiteSpace]
        public string ScriptFile { get { return GetProperty(() => ScriptFile); } set { SetProperty(() => ScriptFile, value); } }


        [DataMember]
        [DefaultValue("HelloComputer")]
        [SkipDefaultValue]
        [NotNullOrWhiteSpace]
        public string VbFunctionToExecute { get { return GetProperty(() => VbFunctionToExecute); } set { SetProperty(() => VbFunctionToExecute, value); } }


        /// <summary>
        /// The only string setting here with neither a DefaultValue nor a NotNullOrWhiteSpace
        /// attribute.
        /// </summary>
        [DataMember]
        public string Parameters { get { return GetProperty(()=>Parameters); } set { SetProperty(() => Parameters, value); } }


        /// <summary>
        /// Defaults to the ContainsString member of VbScriptSuccessTypes.
        /// </summary>
        [DataMember]
        [DefaultValue(VbScriptSuccessTypes.ContainsString)]
        public VbScriptSuccessTypes SuccessType { get { return GetProperty(() => SuccessType); } set { SetProperty(() => SuccessType, value); } }


        /// <summary>
        /// Default "Hello From:", with NotNullOrWhiteSpace ruling out a blank value.
        /// </summary>
        [DataMember]
        [DefaultValue("Hello From:")]
        [SkipDefaultValue]
        [NotNullOrWhiteSpace]
        public string ResultText { get { return GetProperty(() => ResultText); } set { SetProperty(() => ResultText, value); } }

    }
}
