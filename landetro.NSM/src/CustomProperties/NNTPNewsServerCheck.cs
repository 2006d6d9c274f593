/*
 * Defines the settings for an NNTP news server check and the check that runs with them, which
 * hands args and result to MISC.Instance.NNTPNews. The settings cover port, encryption and
 * timeout, plus an optional command sent after connecting whose response text can be checked.
 * ValidateProperty makes the command and response fields depend on the two switches that enable
 * them.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
	[Serializable, DataContract, CheckCategory(CheckCategories.NetworkInternet), TPC("Custom properties"), CD("Check NNTP news server by establishing a connection to the remote TCP"), CT("NNTP news server"), CH("In the 'Port' field, enter a valid TCP port number.\n The default 'Timeout' value is suitable for most connections")]
	public class NNTPNewsServer_CustomProperties: CustomCheckPropeties
	{
		/// <summary>
		/// Defaults to 119, the standard NNTP port, with EncryptedConnection defaulting to false.
		/// </summary>
		[DataMember, DefaultValue(119), MinimIntValue(0)]
		public int Port
		{
			get { return this.GetProperty<int>(() => Port); }
			set { this.SetProperty<int>(() => Port, value); }
		}

		[DataMember, DefaultValue(false)]
		public bool EncryptedConnection
		{
			get { return this.GetProperty<bool>(() => EncryptedConnection); }
			set { this.SetProperty<bool>(() => EncryptedConnection, value); }
		}

		[DataMember, DefaultValue(false)]
		public bool SendCommandWhenConnected
		{
			get { return this.GetProperty<bool>(() => SendCommandWhenConnected); }
			set { this.SetProperty<bool>(() => SendCommandWhenConnected, value); }
		}

		/// <summary>
		/// Has no DefaultValue, and it is only validated when SendCommandWhenConnected is true.
		/// </summary>
		[DataMember, NotNullOrWhiteSpace]
		public string CommadText
		{
			get { return this.GetProperty<string>(() => CommadText); }
			set { this.SetProperty<string>(() => CommadText, value); }
		}

		[DataMember()]
		public bool CheckResponseText
		{
			get { return this.GetProperty<bool>(() => CheckResponseText); }
			set { this.SetProperty<bool>(() => CheckResponseText, value); }
		}

		[DataMember, NotNullOrWhiteSpace]
		public string ResponseText
		{
			get { return this.GetProperty<string>(() => ResponseText); }
			set { this.SetProperty<string>(() => ResponseText, value); }
		}

		[DataMember, DefaultValue(7000), MinimIntValue(10)]
		public int TimeoutMs
		{
			get { return this.GetProperty<int>(() => TimeoutMs); }
			set { this.SetProperty<int>(() => TimeoutMs, value); }
		}

		protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
		{
			if(Ex.OR(propertyName, () => CommadText, () => ResponseText))
			{
				if(!this.SendCommandWhenConnected)
				{
					@continue = false;
					return null;
				}
			}

			if(Ex.OR(propertyName, () => ResponseText))
			{
				if(!this.CheckResponseText)
				{
					@continue = false;
					return null;
				}
			}

			return base.ValidateProperty(propertyName, propertyValue, ref @continue);
		}
	}
	
	[Serializable, DataContract, CheckType(typeof(NNTPNewsServer_Check))]
	public class NNTPNewsServer_AllProperties: CheckAllProperties<NNTPNewsServer_CustomProperties>
	{
	}
	
	[Serializable]
	public class NNTPNewsServer_Check: Check<NNTPNewsServer_AllProperties>
	{
		public NNTPNewsServer_Check(Guid propertiesId, Guid computerId): base(propertiesId, computerId)
		{
		}
		
		protected override void CustomRun(ICheckRunArguments args, CheckResult result)
		{
			landetro.NSM.Engine.MISC.Instance.NNTPNews(args, result);
		}
	}
}
