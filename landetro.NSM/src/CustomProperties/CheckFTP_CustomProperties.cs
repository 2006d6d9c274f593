/*
 * Holds the editable settings of the FTP check: port, authentication and proxy flags, host and
 * credentials. Most values live in the base class store through GetProperty and SetProperty. The
 * password is instead kept in two private fields, a plain copy and an encrypted copy, which the
 * Password and EncryptedPassword setters keep in step. Only EncryptedPassword is a data member, so
 * the encrypted form is what gets serialized, and setting it restores the plain copy.
 * ValidateProperty adds a rule that the user name and password must not be blank while
 * authentication is on.
 */
using System;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using EncryptionModule;
using landetro.NSM.DAL;
using landetro.NSM.Checks.CT;
using landetro.NSM.Interfaces;

using System.ComponentModel;

namespace landetro.NSM.CustomProperties
{
    [DataContract]
    [TPC("Custom properties")]
    [CT("FTP")]
    [CD("Check the availability of FTP sites through specified ports")]
    [CheckCategory(CheckCategories.NetworkInternet)]
    [Serializable]
    public class CheckFTP_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Plain-text password; null until Password or EncryptedPassword assigns it.
        /// </summary>
        string _password = null;

        /// <summary>
        /// Encrypted password, the serialized counterpart of _password.
        /// </summary>
        string _encryptedPassword = string.Empty;

        [DataMember]
        [DefaultValue(21)]
        [MinimIntValue(0)]
        public int Port { get { return GetProperty(() => Port); } set { SetProperty(() => Port, value); } }

        [DataMember]
        [DefaultValue(true)]
        public bool UseAuthentication { get { return GetProperty(() => UseAuthentication); } set { SetProperty(() => UseAuthentication, value); } }


        [DataMember]
        [DefaultValue(false)]
        public bool UseProxyServer { get { return GetProperty(()=>UseProxyServer); } set { SetProperty(() => UseProxyServer, value); } }


        [DataMember]
        [NotNullOrWhiteSpace]
        public string Host { get { return GetProperty(() => Host); } set { SetProperty(() => Host, value); } }


        [SkipDump]
        [DataMember]
        public string UserName { get { return GetProperty(() => UserName); } set { SetProperty(() => UserName, value); } }

        [SkipDump]
        [NoDataMember]
        public string Password
        {
            get { return _password; }
            // An unchanged value returns early and raises no notification. Otherwise the plain
            // text is stored, re-encrypted into _encryptedPassword, and a Password change is
            // raised.
            set
            {
                if (_password == value) return;
                _password = value;

                var encrypted = EncryptionModule.Encrypter.Encrypt(value);
                if (encrypted != _encryptedPassword)
                    _encryptedPassword = encrypted;

                ((IExNotifyPropertyChanged)this).RaisePropertyChanged(Ex.N(() => Password));
            }
        }

        [SkipDump]
        [DataMember]
        public string EncryptedPassword
        {
            get { return _encryptedPassword; }
            // The incoming value is stored as is and then decrypted. The plain copy is updated,
            // and a Password change raised, only when the decrypted text differs from
            // TestPassword.
            set
            {
                _encryptedPassword = value;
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
            var errorEmpty = Ex.Translate("This field cannot be empty");

            if (Ex.OR(propertyName, () => UserName))
            {
                if (UseAuthentication && string.IsNullOrWhiteSpace(UserName))
                {
                    @continue = false;
                    return errorEmpty;
                }
            }

            if (Ex.OR(propertyName, () => Password))
            {
                if (UseAuthentication && string.IsNullOrWhiteSpace(Password))
                {
                    @continue = false;
                    return errorEmpty;
                }
            }

            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }


        


    }
}
