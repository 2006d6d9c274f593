/*
 * Holds the general options: name, description, failure threshold and enabled flag. The only
 * custom logic supplies the default Name from the parent object. A folder parent gives a
 * translated "New folder". Any other parent gives a translated "New check", which is replaced by
 * the title taken from the parent's custom property set when that title is not blank. Errors
 * during the title lookup are logged, and the generic text is kept.
 */
using System;
using landetro.NSM.Properties;
using landetro.NSM.Checks;
using landetro.NSM.Attributes;
using System.Linq.Expressions;

namespace landetro.NSM.Properties
{
    [Serializable]
    [TPC("General")]
    [CT("General properties")]
    [CD("General properties")]
    [System.Runtime.Serialization.DataContract]
    public class GeneralPropeties : CheckPropeties
    {
        [System.Runtime.Serialization.DataMember]
        [NotNullOrWhiteSpace]
        public string Name
        {
            get { return GetProperty(() => Name); }
            set { SetProperty(() => Name, value); }
        }

        [System.Runtime.Serialization.DataMember]
        public string Description
        {
            get { return GetProperty(() => Description); }
            set { SetProperty(() => Description, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(1)]
        [MinimIntValue(1)]
        public int FailAfter
        {
            get { return GetProperty(() => FailAfter); }
            set { SetProperty(() => FailAfter, value); }
        }

        [System.Runtime.Serialization.DataMember]
        [System.ComponentModel.DefaultValue(true)]
        public bool Enable
        {
            get { return GetProperty(() => Enable); }
            set { SetProperty(() => Enable, value); }
        }             


        /// <summary>
        /// Name always reports a default here and so never reaches the base lookup; other
        /// properties do.
        /// </summary>
        protected override object GetDefaultValue(object instance, string propertyName, out bool hasDefaultValue)
        {
            if (OR(propertyName, () => Name))
            {
                // The folder test uses the parent of the instance argument, while the title lookup
                // below uses this object's own parent.
                var parent = (instance as Interfaces.IChild).Parent;
                string defValue;
                if (parent is FolderAllProperties)
                {
                    defValue = Translate("New folder");
                }
                else
                {
                    defValue = Translate("New check");
                    // A failure anywhere in the title lookup is logged and leaves the default at
                    // the translated "New check".
                    try
                    {
                        //use custom property nomenclette value
                        var apParent = ((Interfaces.IChild)this).Parent as AllProperties;
                        CheckPropeties cp = null;
                        if (apParent != null)
                            cp = apParent.CustomPropertiesObject;

                        // A missing custom property set, or a blank or absent title, leaves the
                        // translated generic name.
                        if (cp != null)
                        {
                            var title = cp.FindDescription<CTAttribute>();
                            if (!string.IsNullOrWhiteSpace(title))
                                defValue = title;
                        }

                    }
                    catch (Exception ex)
                    {
                        NSMLog.LogException(ex);
                    }
                }
                hasDefaultValue = true;
                return defValue;
            }
            return base.GetDefaultValue(instance, propertyName, out hasDefaultValue);
        }
    }
}
