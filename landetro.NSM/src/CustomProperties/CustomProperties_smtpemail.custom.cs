/*
 * Holds the sender, recipients, subject and body of a test email that the SMTP mail server check
 * sends. Its ValidateProperty turns off all of its own validation when the parent SMTP settings
 * say no email is to be sent. Otherwise it checks the To and From addresses before the base
 * attribute rules run.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [CD("Recipient and email format")]
    [CT("Recipient and email format")]
    [CH("Email messages are send in plain text format. Multiple recipients can be specified by separating each email address using a semicolon(;)")]
    [Serializable, DataContract]
    public class SMTPEMailRecipient : BaseClass
    {
        /// <summary>
        /// Sender and recipient have no defaults, so NotNullOrWhiteSpace requires them to be filled
        /// in.
        /// </summary>
        [DataMember, NotNullOrWhiteSpace]
        public string From { get { return GetProperty<string>(() => From); } set { SetProperty(() => From, value); } }
        [DataMember, NotNullOrWhiteSpace]
        public string To { get { return GetProperty<string>(() => To); } set { SetProperty(() => To, value); } }

        [DataMember,NotNullOrWhiteSpace]
        [DefaultValue("SMTP Server Test Email")]
        public string Subject { get { return GetProperty<string>(() => Subject); } set { SetProperty(() => Subject, value); } }
        
        [NotNullOrWhiteSpace]
        [DefaultValue("This email has been sent by LANDETRO Network Server Monitor to test the functionality of an SMTP Server to send email")]
        [DataMember]
        public string MessageBody { get { return GetProperty<string>(() => MessageBody); } set { SetProperty(() => MessageBody, value); } }


        protected override string ValidateProperty(string propertyName, object propertyValue,ref bool @continue)
        {
            // The translated message is built before any branch is taken and is used for both To
            // and From failures.
            string error = Ex.Translate("Invalid email");
            var parent = this as Interfaces.IChild;
            SMTPMailServer_CustomProperties custProp;
            // The gate applies only when this object is a child with a parent set. If the parent's
            // SendAnEmailToOneOrMoreRecipients is false, null is returned with @continue cleared,
            // and no field is validated.
            if (parent != null && parent.Parent != null)
            {
                custProp = parent.Parent as SMTPMailServer_CustomProperties;
                if (!custProp.SendAnEmailToOneOrMoreRecipients)
                {
                     @continue = false;
                     return null;
                }

            }
            if (Ex.OR(propertyName, () => To))
            {
                // An empty To skips the address test and goes on to the base validation. A
                // non-empty To that fails ValidateAllEmail returns the error, and the base rules
                // are not reached.
                if (!string.IsNullOrWhiteSpace(To) && !To.ValidateAllEmail())
                {
                    Trace.WriteLine(error);
                    return error; 
                }
            }

            if (Ex.OR(propertyName, () => From))
            {
                if (!string.IsNullOrWhiteSpace(From) && !From.ValidateAllEmail())
                {
                    // The same pattern applies to From: the failure is traced and returned, which
                    // skips the base validation.
                    Trace.WriteLine(error);
                    return error;
                }
            }

            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }
}
