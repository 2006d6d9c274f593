using System.Collections.Generic;
using System.Drawing;
using landetro.NSM.Attributes;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.StandardUI;

namespace landetro.NSM.WinForms.Helpers
{
    /// <summary>
    /// The properties of a check, a tab each (AllPropertiesUI): general, the check's custom
    /// properties, target computers, action events, schedule.
    /// </summary>
    public class CheckAllPropertiesUIHelper : UIHelper
    {
        public CheckAllPropertiesUIHelper(ICheckAllProperties model)
            : base(model)
        {
        }

        protected override IUI CreateUI()
        {
            return new AllPropertiesUI();
        }

        /// <summary>
        /// The title of the kind of check, e.g. "TCP/IP".
        /// </summary>
        public override string Title
        {
            get
            {
                CheckPropeties custom = ((AllProperties)ObjectModel).CustomPropertiesObject;
                return custom == null ? base.Title : custom.FindDescription<CTAttribute>();
            }
        }

        public override Image ModelIcon
        {
            get { return Images._32_Monitoring_checks; }
        }

        /// <summary>
        /// The helpers of the tabs of a folder or check, in their order; a check without an
        /// editor of its own gets the page that says so.
        /// </summary>
        public static List<UIHelper> CreatePageHelpers(AllProperties item)
        {
            List<UIHelper> helpers = new List<UIHelper>();
            helpers.Add(new GeneralPropetiesUIHelper(item.GeneralPropeties));
            if (item.CustomPropertiesObject != null)
                helpers.Add(WFEx.GetUIHelper(item.CustomPropertiesObject) ?? new NoCustomPropertiesUIHelper(item.CustomPropertiesObject));
            helpers.Add(new TargetComputersUIHelper(item.TargetComputers));
            helpers.Add(new ActionEventsUIHelper(item.ActionEvents));
            helpers.Add(new ScheduleScanningUIHelper(item.ScheduleScaning));
            return helpers;
        }
    }

    /// <summary>
    /// The properties of a folder: general, target computers, action events, schedule. Its title
    /// is the folder model's, "Folder properties".
    /// </summary>
    public class FolderAllPropertiesUIHelper : ModelUIHelper<FolderAllProperties>
    {
        public FolderAllPropertiesUIHelper(FolderAllProperties model)
            : base(model)
        {
        }

        protected override IUI CreateUI()
        {
            return new AllPropertiesUI();
        }
    }

    /// <summary>
    /// The custom properties page of a check that has no editor of its own.
    /// </summary>
    public class NoCustomPropertiesUIHelper : UIHelper
    {
        public NoCustomPropertiesUIHelper(CheckPropeties model)
            : base(model)
        {
        }

        protected override IUI CreateUI()
        {
            return new NoCustomPropertiesUI();
        }

        public override Image ModelIcon
        {
            get { return Images._32_Monitoring_checks; }
        }
    }
}
