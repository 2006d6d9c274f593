/*
 * Defines the settings for a Terminal Services port check and the check that runs with them, which
 * hands args and result to MISC.Instance.TerminalServicesPortCheck. The settings name a port and a
 * timeout, plus an optional command to send after connecting and an optional expected response.
 * ValidateProperty makes the command and response fields depend on the switches that enable them,
 * in the same order as the NNTP settings.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
	[Serializable, DataContract, CheckCategory(CheckCategories.WindowsOS, CheckCategories.TerminalServices), TPC("Custom properties"), CD("Terminal Services Port Check"), CT("Terminal services: port"), CH("")]
	public class TerminalServicesPortCheck_CustomProperties: CustomCheckPropeties
	{
		/// <summary>
		/// Defaults to 3389, the standard Remote Desktop Protocol port.
		/// </summary>
		[DataMember, DefaultValue(3389), MinimIntValue(0)]
		public int Port
		{
			get { return this.GetProperty<int>(() => Port); }
			set { this.SetProperty<int>(() => Port, value); }
		}

		[DataMember, DefaultValue(false)]
		public bool SendCommandWhenConnected
		{
			get { return this.GetProperty<bool>(() => SendCommandWhenConnected); }
			set { this.SetProperty<bool>(() => SendCommandWhenConnected, value); }
		}

		[DataMember, NotNullOrWhiteSpace]
		public string CommadText
		{
			get { return this.GetProperty<string>(() => CommadText); }
			set { this.SetProperty<string>(() => CommadText, value); }
		}
		
		[DataMember, NotNullOrWhiteSpace]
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
				if(!this.SendCommandWhenConnected) {
					@continue = false;
					return null;
				}
			}
			
			if(Ex.OR(propertyName, () => ResponseText))
			{
				if(!this.CheckResponseText) {
					@continue = false;
					return null;
				}
			}

			return base.ValidateProperty(propertyName, propertyValue, ref @continue);
		}
	}
	
	[CheckType(typeof(TerminalServicesPortCheck_Check))]
	[Serializable, DataContract]
	public class TerminalServicesPortCheck_AllProperties: CheckAllProperties<TerminalServicesPortCheck_CustomProperties>
	{
	}
	
	[Serializable]
	public class TerminalServicesPortCheck_Check: Check<TerminalServicesPortCheck_AllProperties>
	{
		/// <summary>
		/// Passes both ids unchanged to the Check base constructor.
		/// </summary>
		public TerminalServicesPortCheck_Check(Guid propertiesId, Guid computerId): base(propertiesId, computerId)
		{
		}
		
		protected override void CustomRun(ICheckRunArguments args, CheckResult result)
		{
			landetro.NSM.Engine.MISC.Instance.TerminalServicesPortCheck(args, result);
		}
	}
}
