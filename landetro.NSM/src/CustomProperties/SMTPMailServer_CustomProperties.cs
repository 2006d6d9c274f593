/*
 * Holds the settings for an SMTP mail server check: port, timeout, encryption, server
 * authentication and an optional recipient for a test email. Values go through the base
 * GetProperty and SetProperty, and SMTPEMailDisplayText derives a label from the recipient
 * settings.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
	[CheckCategory(CheckCategories.NetworkInternet), Serializable, DataContract, TPC("Custom properties"), CD("Check the availability of SMTP mail server"), CT("SMTP mail server"), CH("")]
	public class SMTPMailServer_CustomProperties: CustomCheckPropeties
	{
		/// <summary>
		/// Defaults to port 587, with EncryptedConnection and PerformServerAuthentication both
		/// defaulting to false.
		/// </summary>
		[DataMember, DefaultValue(587), MinimIntValue(0)]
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

		[DefaultValue(false), DataMember]
		public bool EncryptedConnection
		{
			get { return this.GetProperty<bool>(() => EncryptedConnection); }
			set { this.SetProperty<bool>(() => EncryptedConnection, value); }
		}

		[DataMember, DefaultValue(false)]
		public bool PerformServerAuthentication
		{
			get { return this.GetProperty<bool>(()=> PerformServerAuthentication); }
			set { this.SetProperty<bool>(() => PerformServerAuthentication, value); }
		}
		
		[DataMember]
		public bool SendAnEmailToOneOrMoreRecipients
		{
			get { return this.GetProperty<bool>(() => SendAnEmailToOneOrMoreRecipients); }
			set { this.SetProperty<bool>(() => SendAnEmailToOneOrMoreRecipients, value); }
		}
		
		[DataMember, EnsureNotNull]
		public SMTPEMailRecipient SMTPEMailRecipient
		{
			get { return this.GetProperty<SMTPEMailRecipient>(() => this.SMTPEMailRecipient); }
			set { this.SetProperty<SMTPEMailRecipient>(() => this.SMTPEMailRecipient, value); }
		}
		
		/// <summary>
		/// Read-only and not marked DataMember, so it is computed on each read rather than stored.
		/// It returns an empty string when SendAnEmailToOneOrMoreRecipients is false, and otherwise
		/// the To value of SMTPEMailRecipient.
		/// </summary>
		public string SMTPEMailDisplayText
		{
			get {
				if(!this.SendAnEmailToOneOrMoreRecipients) {
					return string.Empty;
				} else {
					string label = this.SMTPEMailRecipient.To;
					return label;
				}
			}
		}
	}
}
