/*
 * Holds the action-event options for a check. These cover when a trigger is generated, how often
 * it repeats, the severities for failure and success, and whether settings are inherited from the
 * parent. Values use the same lambda-keyed GetProperty/SetProperty storage, with defaults and
 * minimums taken from attributes. Validation ignores each repeat-count field unless RunEvery
 * selects the mode that uses it, so an unused count produces no error. The InheritFromParent
 * default depends on the parent object: under a root folder it becomes false.
 */
using System;
using landetro.NSM.Properties;
using landetro.NSM.Checks;
using landetro.NSM.Attributes;
using System.Linq.Expressions;

namespace landetro.NSM.Properties
{
    [Serializable]    
    [CT("Action events")]
    [CD("Action events")]
    [TPC("Action events")]   
    [System.Runtime.Serialization.DataContract]
    public class ActionEvents : CheckPropeties
    {
        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(GenerateTriggerTypes.FailsOrSucceeds)]
        public GenerateTriggerTypes GenerateTriggerType
        {
            get { return GetProperty(() => GenerateTriggerType); }
            set { SetProperty(() => GenerateTriggerType, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(ActionEventsRunEvery.Continuous)]
        public ActionEventsRunEvery RunEvery
        {
            get { return GetProperty(() => RunEvery); }
            set { SetProperty(() => RunEvery, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(5)]
        [MinimIntValue(1)]
        public int RunEveryMinutes
        {
            get { return GetProperty(() => RunEveryMinutes); }
            set { SetProperty(() => RunEveryMinutes, value); }
        }


        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(5)]
        [MinimIntValue(1)]
        public int RunEveryMessages
        {
            get { return GetProperty(() => RunEveryMessages); }
            set { SetProperty(() => RunEveryMessages, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(false)]
        public bool GenerateAuditEventAfterRecoverState
        {
            get { return GetProperty(() => GenerateAuditEventAfterRecoverState); }
            set { SetProperty(() => GenerateAuditEventAfterRecoverState, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(Severity.Critical)]
        public Severity FailedSeverity
        {
            get { return GetProperty(() => FailedSeverity); }
            set { SetProperty(() => FailedSeverity, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(Severity.Informational)]
        public Severity SuccessSeverity
        {
            get { return GetProperty(() => SuccessSeverity); }
            set { SetProperty(() => SuccessSeverity, value); }
        }


        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(true)]
        public bool InheritFromParent
        {
            get { return GetProperty(() => InheritFromParent); }
            set { SetProperty(() => InheritFromParent, value); }
        }

        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            // RunEveryMinutes matters only in RunMultipleTimes mode.
            if (OR(propertyName, () => RunEveryMinutes))
            {
                if (RunEvery != ActionEventsRunEvery.RunMultipleTimes)
                {
                    @continue = false;
                    return null;
                }
            }
            // RunEveryMessages matters only in RunMultipleNumbers mode.
            if (OR(propertyName, () => RunEveryMessages))
            {
                if (RunEvery != ActionEventsRunEvery.RunMultipleNumbers)
                {
                    @continue = false;
                    return null;
                }
            }

            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }

        /// <summary>
        /// Only InheritFromParent gets special handling here; every other property uses the base
        /// lookup.
        /// </summary>
        protected override object GetDefaultValue(object instance, string propertyName, out bool hasDefaultValue)
        {
            if (OR(propertyName, () => InheritFromParent ))
            {
                // Starts as "no default" and changes only for a root folder; on the fall-through
                // path the base call overwrites this flag.
                hasDefaultValue = false;

                var parent = (this as Interfaces.IChild).Parent as FolderAllProperties;
                // When there is no parent, or the parent is not a folder's property set, the
                // method returns false and reports no default.
                if (parent == null)
                    return false;
                // Under a root folder the default is false, not the attribute's true; under any
                // other folder the base lookup decides.
                if (parent.IsRootFolder)
                {
                    hasDefaultValue = true;
                    return false;
                }
            }
            return base.GetDefaultValue(instance, propertyName, out hasDefaultValue);
        }


    }
}
