/*
 * Defines the inactive-domain-machines check, whose only setting is DaysElapsed. The
 * all-properties class links that setting to InactiveComputers_Check, which forwards each run to
 * MISC.Instance.InactiveComputers.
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
    [CT("Inactive domain machines")]
    [DataContract]
    [CD("Checks the domain controllers if there are inactive machines in the domain.")]
    [TPC("Custom properties")]
    [CH("")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class InactiveComputers_CustomProperties : CustomCheckPropeties
    {
        #region Properties

        /// <summary>
        /// This is the day threshold, declared with a minimum of 1 and a default of 30. There is no
        /// ValidateProperty override here, so only the base rules and these attributes apply.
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
    [CheckType(typeof(InactiveComputers_Check))]
    public class InactiveComputers_AllProperties : landetro.NSM.Properties.CheckAllProperties<InactiveComputers_CustomProperties>
    {
    }

    [Serializable]
    public class InactiveComputers_Check : Check<InactiveComputers_AllProperties>
    {
        public InactiveComputers_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // Nothing in this class reads DaysElapsed; the run goes to MISC with args and result
            // unchanged.
            MISC.Instance.InactiveComputers(args, result);
        }
    }
}
