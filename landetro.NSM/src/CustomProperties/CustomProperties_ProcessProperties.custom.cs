/*
 * Describes a check on a running process. The custom properties class holds the process name,
 * which measure to read, a comparison operator and a threshold. The all-properties class ties
 * those settings to the check type through CheckType, and the check hands each run to the WMI
 * engine. Settings are read and written through the base class's GetProperty/SetProperty, keyed by
 * each property's expression.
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

    [CD("Checks properties related to a running process on the target computer(s)")]
    [CT("Process properties (memory/CPU/handles etc.)")]
    [CH("NOTE: When specifying the process to monitor include the process extension, e.g. 'explorer.exe'")]
    [Serializable, DataContract]
    public class ProcessProperties_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to processor time; the operator and Value below are compared against whichever
        /// measure is chosen here.
        /// </summary>
        [DataMember]
        [DefaultValue(ProcessCheckTypes.ProcessorTime)]
        public ProcessCheckTypes ProcessCheckType { get { return GetProperty<ProcessCheckTypes>(() => ProcessCheckType); } set { SetProperty(() => ProcessCheckType, value); } }

        /// <summary>
        /// Per the CH help text, the name must include its extension, as in the default
        /// "explorer.exe".
        /// </summary>
        [DataMember]
        [DefaultValue("explorer.exe"), NotNullOrWhiteSpace, SkipDefaultValue]
        public string ProcessName { get { return GetProperty<string>(() => ProcessName); } set { SetProperty(() => ProcessName, value); } }


        [DataMember, DefaultValue(ProcessPropertiesOperators.Smaller)]
        public ProcessPropertiesOperators Operator { get { return GetProperty<ProcessPropertiesOperators>(() => Operator); } set { SetProperty(() => Operator, value); } }

        /// <summary>
        /// The threshold defaults to 20, and MinimIntValue sets its lowest accepted value at 1.
        /// </summary>
        [DataMember, DefaultValue(20), MinimIntValue(1)]
        [NotNullOrWhiteSpace]
        public int Value { get { return GetProperty<int>(() => Value); } set { SetProperty(() =>Value, value); } }
    }

    [CheckType(typeof(ProcessProperties_Check))]
    [Serializable, DataContract]
    public class ProcessProperties_AllProperties : Properties.CheckAllProperties<ProcessProperties_CustomProperties> { }

    [Serializable]
    public class ProcessProperties_Check : Checks.Check<ProcessProperties_AllProperties>
    {
        public ProcessProperties_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }


        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            // All of the measuring and comparing happens in the engine, which writes into result.
            Engine.WMI.Instance.ProcessProperties(args, result);
        }
    }
}
