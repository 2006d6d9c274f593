/*
 * Defines the settings for an IMAP mail server check and the check that runs with them.
 * IMAPMailServer_CustomProperties holds the editable values, and IMAPMailServer_AllProperties ties
 * that settings type to IMAPMailServer_Check through its CheckType attribute. Running the check
 * hands args and result to MISC.Instance.IMAPMailBox. Property values are read and written through
 * the base class's GetProperty and SetProperty, keyed by a lambda that names the property, so the
 * class declares no backing fields.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
	[CheckCategory(CheckCategories.NetworkInternet), DataContract, Serializable, TPC("Custom properties"), CD("Check the availability of IMAP mail server"), CT("IMAP mail server"), CH("")]
	public class IMAPMailServer_CustomProperties: CustomCheckPropeties
	{
		/// <summary>
		/// Defaults to 993, the standard port for IMAP over TLS, which matches EncryptedConnection
		/// defaulting to true.
		/// </summary>
		[DataMember, DefaultValue(993), MinimIntValue(0)]
		public int Port
		{
			get { return this.GetProperty<int>(() => Port); }
			set { this.SetProperty<int>(() => Port, value); }
		}
		
		[DataMember, DefaultValue(7000), MinimIntValue(10)]
		public int TimeoutMs
		{
			get { return this.GetProperty<int>(() => TimeoutMs); }
			set { this.SetProperty<int>(() => TimeoutMs, value); }
		}
		
		[DataMember, DefaultValue(true)]
		public bool EncryptedConnection
		{
			get { return this.GetProperty<bool>(() => EncryptedConnection); }
			set { this.SetProperty<bool>(() => EncryptedConnection, value); }
		}

		[DataMember, DefaultValue(true)]
		public bool PerformServerAuthentication
		{
			get { return this.GetProperty<bool>(()=> PerformServerAuthentication); }
			set { this.SetProperty<bool>(() => PerformServerAuthentication, value); }
		}

		[DataMember, DefaultValue(false)]
		public bool PerformMailCount
		{
			get { return this.GetProperty<bool>(() => PerformMailCount);  }
			set { this.SetProperty<bool>(() => PerformMailCount, value); }
		}
		
		/// <summary>
		/// Only relevant when PerformMailCount is true, because ValidateProperty skips it
		/// otherwise.
		/// </summary>
		[DataMember(), DefaultValue("Inbox"), NotNullOrWhiteSpace]
		public string FolderName
		{
			get { return this.GetProperty<string>(() => FolderName); }
			set { this.SetProperty<string>(() => FolderName, value); }
		}
		
		[DataMember, DefaultValue(Equality_Operators.LessThan)]
		public Equality_Operators Operator
		{
			get { return this.GetProperty<Equality_Operators>(() => Operator); }
			set { this.SetProperty<Equality_Operators>(() => Operator, value); }
		}
		
		[DataMember, MinimIntValue(1), DefaultValue(10)]
		public int MailCountValue
		{
			get { return this.GetProperty<int>(() => MailCountValue); }
			set { this.SetProperty<int>(() => MailCountValue, value); }
		}
		
		protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
		{
			if(Ex.OR(propertyName, () => FolderName))
			{
				if(!this.PerformMailCount) {
					@continue = false;
					return null;
				}
			}

			if(Ex.OR(propertyName, () => MailCountValue))
			{
				if(!this.PerformMailCount) {
					@continue = false;
					return null;
				}
			}

			return	base.ValidateProperty(propertyName, propertyValue, ref @continue);
		}
	}
	
	[DataContract, Serializable, CheckType(typeof(IMAPMailServer_Check))]
	public class IMAPMailServer_AllProperties: CheckAllProperties<IMAPMailServer_CustomProperties>
	{
	}

	[Serializable]
	public class IMAPMailServer_Check: Check<IMAPMailServer_AllProperties>
	{
		public IMAPMailServer_Check(Guid propertiesId, Guid computerId): base(propertiesId, computerId)
		{
		}
		
		protected override void CustomRun(ICheckRunArguments args, CheckResult result)
		{
			landetro.NSM.Engine.MISC.Instance.IMAPMailBox(args, result);
		}
	}
}
