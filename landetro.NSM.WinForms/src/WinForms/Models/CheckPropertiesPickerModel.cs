using System;
using landetro.NSM.Attributes;

namespace landetro.NSM.WinForms.Models
{
    /// <summary>
    /// The kind of check the new check wizard's picker has chosen: the properties class of the
    /// check (an ICheckAllProperties), null while a category or nothing is chosen.
    /// </summary>
    [CT("Monitoring check type")]
    public class CheckPropertiesPickerModel : BaseClass
    {
        [NoDataMember]
        public Type SelectedCheckType
        {
            get { return GetProperty(() => SelectedCheckType); }
            set { SetProperty(() => SelectedCheckType, value); }
        }

        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            if (Ex.OR(propertyName, () => SelectedCheckType) && SelectedCheckType == null)
            {
                @continue = false;
                return "Nothing selected".Translate();
            }
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }
}
