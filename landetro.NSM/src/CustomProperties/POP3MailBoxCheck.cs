/*
 * Defines the settings for a POP3 mail server check and the check that runs with them.
 * POP3MailBox_Properties names POP3MailBox_Check as its check type, and the check passes args and
 * result to MISC.Instance.POP3MailBox. Unlike the IMAP settings there is no folder name, so
 * PerformMailCount gates only MailCountValue.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
	[CheckCategory(CheckCategories.NetworkInternet), Serializable, DataContract, TPC("Custom properties"), CD("Check the availability of POP3 mail server"), CT("POP3 mail server"), CH("")]
	public class POP3MailBox_CustomProperties: CustomCheckPropeties
	{
		/// <summary>
		/// Defaults to 995, the standard port for POP3 over TLS, paired with EncryptedConnection
		/// defaulting to true.
		/// </summary>
		[DataMember, DefaultValue(995), MinimIntValue(0)]
		public int Port
		{
			get { return this.GetProperty<int>(() => Port); }
			set { this.SetProperty<int>(() => Port, value); }
		}
		
		/// <summary>
		/// The default timeout is 3000 ms, lower than the 7000 ms used by the other checks here,
		/// and it carries a minimum of 10.
		/// </summary>
		[DataMember, DefaultValue(3000), MinimIntValue(10)]
		public int TimeoutMs
		{
			get { return this.GetProperty<int>(() => TimeoutMs); }
			set { this.SetProperty<int>(() => TimeoutMs, value); }
		}
		
		[DefaultValue(true), DataMember]
		public bool EncryptedConnection
		{
			get { return this.GetProperty<bool>(() => EncryptedConnection); }
			set { this.SetProperty<bool>(() => EncryptedConnection, value); }
		}
		
		[DefaultValue(true), DataMember]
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
			if(Ex.OR(propertyName, () => MailCountValue))
			{
				if(!this.PerformMailCount) {
					@continue = false;

					return null;
				}
			}

			return base.ValidateProperty(propertyName, propertyValue, ref @continue);
		}
	}
	
	[Serializable, DataContract, CheckType(typeof(POP3MailBox_Check))]
	public class POP3MailBox_Properties: CheckAllProperties<POP3MailBox_CustomProperties>
	{
		
	}
	
	[Serializable]
	public class POP3MailBox_Check: Check<POP3MailBox_Properties>
	{
		public POP3MailBox_Check(Guid propertiesId, Guid computerId): base(propertiesId, computerId)
		{
		}
		
		protected override void CustomRun(ICheckRunArguments args, CheckResult result)
		{
			landetro.NSM.Engine.MISC.Instance.POP3MailBox(args, result);
		}
	}
}
