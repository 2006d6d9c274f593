/*
 * Describes a check that reads a performance counter (category, counter and instance) and compares
 * the value with a threshold. It also holds the connection details for the machine to read. The
 * password lives in two linked forms. The plain text is not serialized, while the encrypted form
 * is a DataMember, and setting either one updates the other. The check hands each run to the MISC
 * engine.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using EncryptionModule;
using landetro.NSM.Attributes;

namespace landetro.NSM.CustomProperties
{
    [CD("OS object performance counter")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.Generic)]

    [CT("Performance counter")]
    [Serializable, DataContract]
    [TPC("Custom properties")]
    [CH("")]
    public class PerformanceCounter_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// SkipDump and a default of "." are set on this property; its meaning is not interpreted
        /// here.
        /// </summary>
        [SkipDump,  DefaultValue("."), DataMember]
        public string ConfigurationComputer { get { return GetProperty<string>(() => ConfigurationComputer); } set { SetProperty(() => ConfigurationComputer, value); } }
        
        [DataMember]
        public string ConfigurationUser { get { return GetProperty<string>(() => ConfigurationUser); } set { SetProperty(() => ConfigurationUser, value); } }
        
        /// <summary>
        /// Plain text is kept only in memory. NoDataMember leaves it out of serialization, so it
        /// persists only through ConfigurationEncryptedPassword.
        /// </summary>
        [NoDataMember, SkipDump]
        public string ConfigurationPassword
        {
            get { return _configurationPassword; }
            set
            {
                // Setting the same value again returns early, with no re-encryption and no change
                // notification.
                if (_configurationPassword == value)
                    return;
                _configurationPassword = value;
                // The encrypted copy is rebuilt from every new plain value, so the two fields stay
                // paired.
                var encrypted = Encrypter.Encrypt(value);
                if (encrypted != _configurationEncryptedPassword)
                {
                    _configurationEncryptedPassword = encrypted;
                }
                ((Interfaces.IExNotifyPropertyChanged)this).RaisePropertyChanged(Ex.N(() => ConfigurationPassword));
            }
        }
        

        /// <summary>
        /// This serialized form restores the plain password. Setting it decrypts the value and
        /// writes the plain field directly, not through the ConfigurationPassword setter, so the
        /// two setters never call each other.
        /// </summary>
        [DataMember]
        public string ConfigurationEncryptedPassword
        {
            get { return _configurationEncryptedPassword; }
            set
            {
                _configurationEncryptedPassword = value;
                var decrypted = Encrypter.Decrypt(value);
                // The change notice is for ConfigurationPassword and fires only when the decrypted
                // text differs. No notice is raised for this property itself.
                if (decrypted != ConfigurationPassword)
                {
                    _configurationPassword = decrypted;
                    ((Interfaces.IExNotifyPropertyChanged)this).RaisePropertyChanged(Ex.N(() => ConfigurationPassword));
                }
            }
        }

        /// <summary>
        /// The default is an empty string, and NotNullOrWhiteSpace still requires a real category
        /// before validation passes.
        /// </summary>
        [DataMember, DefaultValue(""), EnsureNotNull, NotNullOrWhiteSpace]
        public string PerformanceCategory { get { return GetProperty<string>(() => PerformanceCategory); } set { SetProperty(() => PerformanceCategory, value); } }
        
        [DataMember, NotNullOrWhiteSpace, DefaultValue(""), EnsureNotNull]
        public string PerformanceCounter { get { return GetProperty<string>(() => PerformanceCounter); } set { SetProperty(() => PerformanceCounter, value); } }

        [DataMember, DefaultValue(""), EnsureNotNull]
        public string PerformanceCounterInstance { get { return GetProperty<string>(() => PerformanceCounterInstance); } set { SetProperty(() => PerformanceCounterInstance, value); } }

        [DataMember]
        public string PerformanceCounterDescription { get { return GetProperty<string>(() => PerformanceCounterDescription); } set { SetProperty(() => PerformanceCounterDescription, value); } }
        
        [DataMember, DefaultValue(Equality_Operators.LessThan)]
        public Equality_Operators Operator { get { return GetProperty<Equality_Operators>(() => Operator); } set { SetProperty(() => Operator, value); } }
        
        
        /// <summary>
        /// Value is a float, and MinimDoubleValue sets its lower bound at 0.
        /// </summary>
        [DataMember, DefaultValue(0), MinimDoubleValue(0f)]
        public float Value { get { return GetProperty<float>(() => Value); } set { SetProperty(() => Value, value); } }

        /// <summary>
        /// At start the plain password is null and the encrypted form is an empty string, until one
        /// of the setters runs.
        /// </summary>
        string _configurationPassword = null;
        string _configurationEncryptedPassword = string.Empty;
    }

    [CheckType(typeof(PerformanceCounter_Check))]
    [Serializable]
    public class PerformanceCounter_AllProperties : Properties.CheckAllProperties<PerformanceCounter_CustomProperties> { }

    [Serializable]
    public class PerformanceCounter_Check : Checks.Check<PerformanceCounter_AllProperties>
    {
        public PerformanceCounter_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }



        protected override void CustomRun(Checks.ICheckRunArguments args, Checks.CheckResult result)
        {
            // The MISC engine reads the counter and fills result.
            Engine.MISC.Instance.PerformanceCounter(args, result);
        }
    }
}
