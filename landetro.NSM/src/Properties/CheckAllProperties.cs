/*
 * Generic base for a check's full property set: it adds a typed CustomProperties member and
 * exposes it through the untyped CustomPropertiesObject. CreateCheck reads the CheckType attribute
 * on the concrete subclass and builds that check with this set's Id as its PropertiesId. Check.Run
 * later looks that Id up again through PropertiesRoot.
 */
using landetro.NSM.Checks;
using landetro.NSM.Interfaces;
using System;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace landetro.NSM.Properties
{
	[DataContract, Serializable]
    public abstract class CheckAllProperties<T> : AllProperties, ICheckAllProperties where T : CustomCheckPropeties
	{
        /// <summary>
        /// Returns the typed CustomProperties through the base CheckPropeties type.
        /// </summary>
        public override CheckPropeties CustomPropertiesObject
        {
            get { return CustomProperties; }
        }

		#region Fields / Properties

        [EnsureNotNull, DataMember]
        public T CustomProperties
        {
            get { return GetProperty(() => CustomProperties); }
            set { SetProperty(() => CustomProperties, value); }
        }

		#endregion Fields / Properties

		#region Public methods

        public Check CreateCheck(Guid computerID)
        {
            // Only attributes declared directly on the concrete type are read (inherit is false);
            // if none is found, the method returns null.
            CheckTypeAttribute att = Ex.FindFirstAttribute<CheckTypeAttribute>(GetType(), false);
            if (att == null) return null;
            Type check = att.CheckType;
            // The check needs a (Guid, Guid) constructor; the "as" cast gives null if the created
            // object is not a Check.
            return Activator.CreateInstance(check, this.Id, computerID) as Check;
        }
		#endregion Public methods
	}
}
