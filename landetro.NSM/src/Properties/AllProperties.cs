using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Interfaces;
using landetro.NSM.Misc;

namespace landetro.NSM.Properties
{
    /// <summary>
    /// A folder or a check of the check tree: its general properties, action events, target
    /// computers, schedule, the custom properties of a check, and the folders and checks under it.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class AllProperties : BaseClass
    {
        [EnsureNotNull, DataMember]
        public GeneralPropeties GeneralPropeties
        {
            get { return GetProperty(() => GeneralPropeties); }
            set { SetProperty(() => GeneralPropeties, value); }
        }

        [EnsureNotNull, DataMember]
        public ActionEvents ActionEvents
        {
            get { return GetProperty(() => ActionEvents); }
            set { SetProperty(() => ActionEvents, value); }
        }

        [EnsureNotNull, DataMember]
        public TargetComputers TargetComputers
        {
            get { return GetProperty(() => TargetComputers); }
            set { SetProperty(() => TargetComputers, value); }
        }

        [EnsureNotNull, DataMember]
        public ScheduleScanning ScheduleScaning
        {
            get { return GetProperty(() => ScheduleScaning); }
            set { SetProperty(() => ScheduleScaning, value); }
        }

        /// <summary>
        /// The check's own properties; a folder has none.
        /// </summary>
        public virtual CheckPropeties CustomPropertiesObject
        {
            get { return null; }
        }

        [EnsureNotNull, DataMember]
        public NSMObservableCollection<AllProperties> Children
        {
            get { return GetProperty(() => Children); }
            set { SetProperty(() => Children, value); }
        }

        /// <summary>
        /// This node or the node under it with the id; null when there is none.
        /// </summary>
        public AllProperties Find(Guid id)
        {
            if (Id == id)
                return this;
            return Children.Select(child => child.Find(id)).FirstOrDefault(found => found != null);
        }

        public void AddChildren(AllProperties child)
        {
            Children.Add(child);
        }

        public void RemoveChildren(AllProperties child)
        {
            Children.Remove(child);
        }

        /// <summary>
        /// A copy of this node and everything under it, in no tree.
        /// </summary>
        public AllProperties GetDetachedClone()
        {
            return Clone<AllProperties>();
        }
    }

    /// <summary>
    /// The computers and computer groups a check or folder runs on, or its parent's.
    /// </summary>
    [Serializable]
    [TPC("Target computers")]
    [CT("Target computers")]
    [CD("Target computers")]
    [DataContract]
    public class TargetComputers : CheckPropeties
    {
        [DataMember]
        [DefaultValue(true)]
        public bool InheritFromParent
        {
            get { return GetProperty(() => InheritFromParent); }
            set { SetProperty(() => InheritFromParent, value); }
        }

        /// <summary>
        /// False for a check that asks no computers of its own (its class is marked
        /// NoComputersProperties: it runs from this machine).
        /// </summary>
        public bool HasComputers
        {
            get
            {
                AllProperties owner = PropertiesRoot.GetAllPropertiesParent(this);
                return owner == null || owner.GetType().FindFirstAttribute<NoComputersPropertiesAttribute>(true) == null;
            }
        }

        /// <summary>
        /// Ids of computers and of computer groups (all their computers).
        /// </summary>
        [EnsureNotNull, DataMember]
        public List<Guid> SelectedList
        {
            get { return GetProperty(() => SelectedList); }
            set { SetProperty(() => SelectedList, value); }
        }
    }

    /// <summary>
    /// How often a check runs, or its parent's schedule.
    /// </summary>
    [Serializable]
    [TPC("Schedule")]
    [CT("Schedule")]
    [CD("Schedule")]
    [DataContract]
    public class ScheduleScanning : CheckPropeties
    {
        [DataMember]
        [DefaultValue(true)]
        public bool InheritFromParent
        {
            get { return GetProperty(() => InheritFromParent); }
            set { SetProperty(() => InheritFromParent, value); }
        }

        [DataMember]
        [DefaultValue(5)]
        [MinimIntValue(1)]
        public int SheduleInterval
        {
            get { return GetProperty(() => SheduleInterval); }
            set { SetProperty(() => SheduleInterval, value); }
        }

        [DataMember]
        [DefaultValue(ScheduleEvery.Minutes)]
        public ScheduleEvery ScheduleEvery
        {
            get { return GetProperty(() => ScheduleEvery); }
            set { SetProperty(() => ScheduleEvery, value); }
        }
    }
}

namespace landetro.NSM
{
    using landetro.NSM.Properties;

    /// <summary>
    /// Base of the groups of properties of a folder or check (general, action events, target
    /// computers, schedule, the check's custom properties).
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class CheckPropeties : BaseClass
    {
    }

    /// <summary>
    /// The custom properties of a check, with the values of its test run: the computer (host,
    /// user, password) or, for a private key test, the SSH host, user, key file and passphrase.
    /// </summary>
    [Serializable]
    [DataContract]
    public abstract class CustomCheckPropeties : CheckPropeties
    {
        [NonSerialized]
        private bool isPrivaterKeyTest;

        [DataMember]
        public string TestHostName
        {
            get { return GetProperty(() => TestHostName); }
            set { SetProperty(() => TestHostName, value); }
        }

        [DataMember]
        public string TestUserName
        {
            get { return GetProperty(() => TestUserName); }
            set { SetProperty(() => TestUserName, value); }
        }

        [NoDataMember]
        public string TestPassword
        {
            get { return GetProperty(() => TestPassword); }
            set { SetProperty(() => TestPassword, value); }
        }

        /// <summary>
        /// The test password as the checks file keeps it.
        /// </summary>
        [DataMember]
        public string TestEncryptedPassword
        {
            get { return EncryptionModule.Encrypter.Encrypt(TestPassword); }
            set { TestPassword = EncryptionModule.Encrypter.Decrypt(value); }
        }

        [DataMember]
        public string PrivateKeyHost
        {
            get { return GetProperty(() => PrivateKeyHost); }
            set { SetProperty(() => PrivateKeyHost, value); }
        }

        [DataMember]
        public string PrivateKeyUserName
        {
            get { return GetProperty(() => PrivateKeyUserName); }
            set { SetProperty(() => PrivateKeyUserName, value); }
        }

        /// <summary>
        /// The private key file.
        /// </summary>
        [DataMember]
        public string PrivateKey
        {
            get { return GetProperty(() => PrivateKey); }
            set { SetProperty(() => PrivateKey, value); }
        }

        [NoDataMember]
        public string KeyPassPhrasse
        {
            get { return GetProperty(() => KeyPassPhrasse); }
            set { SetProperty(() => KeyPassPhrasse, value); }
        }

        [DataMember]
        public string EncryptedKeyPassPhrasse
        {
            get { return EncryptionModule.Encrypter.Encrypt(KeyPassPhrasse); }
            set { KeyPassPhrasse = EncryptionModule.Encrypter.Decrypt(value); }
        }

        /// <summary>
        /// True while the SSH key dialog tests the key instead of the test computer's password.
        /// </summary>
        [NoDataMember]
        public bool IsPrivaterKeyTest
        {
            get { return isPrivaterKeyTest; }
            set { isPrivaterKeyTest = value; }
        }

        /// <summary>
        /// Without a test computer, the first computer the check runs on (its name and login) is
        /// offered for the test.
        /// </summary>
        public void LoadTestValues()
        {
            if (!string.IsNullOrWhiteSpace(TestHostName))
                return;
            AllProperties owner = PropertiesRoot.GetAllPropertiesParent(this);
            if (owner == null)
                return;
            Guid first = ComputersManagerWrapper.GetVerifiedList(owner.TargetComputers.SelectedList.ToArray()).FirstOrDefault();
            ComputerInfoWrapper computer = ComputersManagerWrapper.GetComputerInfo(first);
            if (computer == null)
                return;
            TestHostName = computer.Name;
            TestUserName = computer.UserName;
            TestPassword = computer.Password;
        }

        /// <summary>
        /// The computer a run of the check is for; Guid.Empty is the test run's computer, made of
        /// the test values.
        /// </summary>
        public ComputerInfoWrapper GetComputerInfo(Guid computerId)
        {
            if (computerId != Guid.Empty)
                return ComputersManagerWrapper.GetComputerInfo(computerId);
            if (IsPrivaterKeyTest)
                return new ComputerInfoWrapper
                {
                    Name = PrivateKeyHost,
                    UserName = PrivateKeyUserName,
                    SSHUser = PrivateKeyUserName,
                    SSHPrivateKey = PrivateKey,
                    SSHKeyPassphrase = KeyPassPhrasse
                };
            return new ComputerInfoWrapper
            {
                Name = TestHostName,
                UserName = TestUserName,
                Password = TestPassword,
                SSHUser = TestUserName
            };
        }

        /// <summary>
        /// Runs the check once on the test computer; its messages and result go to the
        /// ApplicationServices messages, nothing is published or stored.
        /// </summary>
        public void TestWithTestProperties()
        {
            AllProperties owner = PropertiesRoot.GetAllPropertiesParent(this);
            ICheckAllProperties check = owner as ICheckAllProperties;
            if (check == null)
                return;
            check.CreateCheck(Guid.Empty).TestWithTestProperties(owner);
        }
    }
}
