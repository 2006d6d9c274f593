/*
 * Holds the serializable settings for an HTTP/HTTPS availability check, with a required host, a
 * check mode and optional proxy and authentication settings. Most values are stored through the
 * base class's GetProperty/SetProperty pair, keyed by a lambda naming the property. The password
 * is kept as two linked fields: plain text in memory and an encrypted copy that is serialized.
 * Writing either password property normally refreshes the other. ValidateProperty applies the
 * rules that depend on CheckType and UseAuthentication, then hands over to the base validation.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

using EncryptionModule;

using landetro.NSM.Attributes;
using landetro.NSM.DAL;
using landetro.NSM.Properties;
using landetro.NSM.Checks.CT;
using landetro.NSM.Interfaces;

using System.ComponentModel;

namespace landetro.NSM.CustomProperties
{
    [DataContract]
    [TPC("Custom properties")]
    [CT("HTTP/HTTPs")]
    [CD("LANDETRO Events Manager can check for the availability of HTTP and HTTPs sites, through specified ports")]
    [CH("Use a URL like 'domainmname.com:100' to connect to a port other that default port (port 80)")]
    [CheckCategory(CheckCategories.NetworkInternet)]
    [Serializable]
    public class CheckHTTP_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// The plain-text password is kept in memory only; Password is NoDataMember and
        /// EncryptedPassword is the serialized member.
        /// </summary>
        string _password = null;

        /// <summary>
        /// Starts as an empty string rather than null, so EncryptedPassword returns a non-null
        /// value until a password is set or deserialized.
        /// </summary>
        string _encryptedPassword = string.Empty;

        [DataMember]
        [DefaultValue(false)]
        public bool UseServerVerification { get { return GetProperty(() => UseServerVerification); } set { SetProperty(() => UseServerVerification, value); } }


        [DataMember]
        [DefaultValue(CheckHTTP_CheckTypes.CheckPage)]
        public CheckHTTP_CheckTypes CheckType { get { return GetProperty(() => CheckType); } set { SetProperty(() => CheckType, value); } }

        [DataMember]
        [DefaultValue(CheckHTTP_CheckStringOnPage_Operators.Contains)]
        public CheckHTTP_CheckStringOnPage_Operators CheckStringOperator { get { return GetProperty(() => CheckStringOperator); } set { SetProperty(() => CheckStringOperator, value); } }

        [DataMember]
        [DefaultValue("Web and mail security")]
        [SkipDefaultValue]
        public string StringToCheck { get { return GetProperty(() => StringToCheck); } set { SetProperty(() => StringToCheck, value); } }


        [DataMember]
        [DefaultValue(false)]
        public bool UseAuthentication { get { return GetProperty(() => UseAuthentication); } set { SetProperty(() => UseAuthentication, value); } }

        [DataMember]
        [DefaultValue(false)]
        public bool UseProxyServer { get { return GetProperty(() => UseProxyServer); } set { SetProperty(() => UseProxyServer, value); } }

        /// <summary>
        /// Required; it may include a port, as in 'domainmname.com:100'.
        /// </summary>
        [DataMember]
        [NotNullOrWhiteSpace]
        public string Host { get { return GetProperty(() => Host); } set { SetProperty(() => Host, value); } }


        /// <summary>
        /// The user name is serialized as entered, unlike the password, which is written only in
        /// encrypted form through EncryptedPassword.
        /// </summary>
        [SkipDump]
        [DataMember]
        public string UserName { get { return GetProperty(() => UserName); } set { SetProperty(() => UserName, value); } }



        [SkipDump]
        [NoDataMember]
        public string Password
        {
            get { return _password; }
            // Setting the same value returns before encrypting, so no change event fires.
            // Otherwise both fields are updated together. The event is raised by hand because this
            // property bypasses SetProperty.
            set
            {
                if (_password == value) return;
                _password = value;

                // Encryption runs only when the value actually changes, because of the early
                // return above.
                var encrypted = EncryptionModule.Encrypter.Encrypt(value);
                // Whichever branch is taken, _encryptedPassword ends up holding the encrypted form
                // of the new value.
                if (encrypted != _encryptedPassword)
                    _encryptedPassword = encrypted;

                ((IExNotifyPropertyChanged)this).RaisePropertyChanged(Ex.N(() => Password));
            }
        }

        [SkipDump]
        [DataMember]
        public string EncryptedPassword
        {
            // Since Password is not a data member, this setter is how a deserialized object gets
            // its plain-text password back.
            get { return _encryptedPassword; }
            // The given value is always stored. When the decrypted text equals TestPassword,
            // Password and its event are left untouched.
            set
            {
                _encryptedPassword = value;
                // The comparison is made on the decrypted text, not on the stored encrypted
                // string.
                var decrypted = EncryptionModule.Encrypter.Decrypt(value);
                if (decrypted != TestPassword)
                {
                    _password = decrypted;
                    ((IExNotifyPropertyChanged)this).RaisePropertyChanged(Ex.N(() => Password));
                }

            }
        }
        
        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            // The message is built once, before any rule runs, and all three rules below return
            // it.
            var errorEmpty = Ex.Translate("This field cannot be empty");
            if (Ex.OR(propertyName, () => StringToCheck))
            {
                // Only CheckPage needs StringToCheck. This uses IsNullOrEmpty, so a
                // whitespace-only string passes.
                if (CheckType == CheckHTTP_CheckTypes.CheckPage && string.IsNullOrEmpty(StringToCheck))
                {
                    @continue = false;
                    return errorEmpty;
                }
            }

            if (Ex.OR(propertyName, () => UserName))
            {
                // UserName and Password are required only while UseAuthentication is true.
                if (UseAuthentication && string.IsNullOrWhiteSpace(UserName))
                {
                    @continue = false;
                    return errorEmpty;
                }
            }

            if (Ex.OR(propertyName, () => Password))
            {
                // Only the in-memory plain text is checked here. After deserialization it is
                // filled only if the EncryptedPassword setter decrypted it into _password.
                if (UseAuthentication && string.IsNullOrWhiteSpace(Password))
                {
                    @continue = false;
                    return errorEmpty;
                }
            }

            // Reached when none of the rules above failed or applied, so the base class decides
            // the result and the final value of @continue.
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }


    }
}
