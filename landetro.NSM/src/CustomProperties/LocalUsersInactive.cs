/*
 * Defines the inactive-users check, with the same shape as the inactive-machines check. It has one
 * DaysElapsed setting (minimum 1, default 30), an all-properties class binding it to
 * InactiveUsers_Check, and a run that is handed to MISC.Instance.InactiveUsers.
 */
using System;
using System.Runtime.Serialization;
using landetro.NSM;
using landetro.NSM.Checks;
using landetro.NSM.Engine;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [CT("Inactive users")]
    [DataContract]
    [CD("Checks if there are inactive users")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class InactiveUsers_CustomProperties : CustomCheckPropeties
    {
        #region Properties

        /// <summary>
        /// The value is stored and read through GetProperty/SetProperty with a lambda that names
        /// the property, the same pattern every setting in these files uses.
        /// </summary>
        [DataMember]
        [MinimIntValue(1)]
        [System.ComponentModel.DefaultValue(30)]
        public int DaysElapsed
        {
            get { return GetProperty(() => DaysElapsed); }
            set { SetProperty(() => DaysElapsed, value); }
        }
        #endregion
    }

    [Serializable]
    [DataContract]
    [CheckType(typeof(InactiveUsers_Check))]
    public class InactiveUsers_AllProperties : landetro.NSM.Properties.CheckAllProperties<InactiveUsers_CustomProperties>
    {
    }

    [Serializable]
    public class InactiveUsers_Check : Check<InactiveUsers_AllProperties>
    {
        public InactiveUsers_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            MISC.Instance.InactiveUsers(args, result);
        }
    }
}
