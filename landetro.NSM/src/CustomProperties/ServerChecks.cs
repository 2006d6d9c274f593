/*
 * Declares the settings of three custom checks: an Exchange server's services, a SQL Server
 * connection with an optional statement, and a script run over SSH. It also declares the check
 * classes that run the first two. Each settings class stores its values through GetProperty and
 * SetProperty, keyed by a property expression. The Exchange and SQL settings override
 * ValidateProperty so that a field's rule depends on the other settings. Each AllProperties class
 * names its check in a CheckType attribute, and that check is generic over it. Each check's
 * CustomRun passes the run arguments and the result object to an engine singleton.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using landetro.NSM.Attributes;
using landetro.NSM.Checks;
using landetro.NSM.Engine;
using landetro.NSM.Properties;

namespace landetro.NSM.CustomProperties
{
    /// <summary>
    /// The generation selects which services DefaultServiceList returns.
    /// </summary>
    public enum ExchangeServerTypes
    {
        Exchange2007,
        Exchange2010,
        Exchange2013
    }

    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.WindowsOS)]
    [CD("Check that the services of an Exchange server are running")]
    [CT("Exchange server")]
    [CH("The check lists the services of the server and fails when one of the services to check is not there.\n Separate the names of a custom list with a comma (,).")]
    [WMI]
    [Serializable, DataContract]
    public class ExchangeServer_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to Exchange2010; a value outside the three named members also gets the
        /// Exchange2010 list, through the switch's default branch.
        /// </summary>
        [DataMember, DefaultValue(ExchangeServerTypes.Exchange2010)]
        public ExchangeServerTypes ServerType { get { return GetProperty(() => ServerType); } set { SetProperty(() => ServerType, value); } }

        /// <summary>
        /// When true, CustomServiceList is used instead of the default list, and ValidateProperty
        /// then refuses a blank CustomServiceList.
        /// </summary>
        [DataMember, DefaultValue(false)]
        public bool UseCustomServiceList { get { return GetProperty(() => UseCustomServiceList); } set { SetProperty(() => UseCustomServiceList, value); } }

        /// <summary>
        /// Comma-separated service names with no DefaultValue; being blank is an error only while
        /// UseCustomServiceList is true.
        /// </summary>
        [DataMember]
        public string CustomServiceList { get { return GetProperty(() => CustomServiceList); } set { SetProperty(() => CustomServiceList, value); } }

        /// <summary>
        /// The services every Exchange server of the type runs.
        /// </summary>
        [NoDataMember]
        public string DefaultServiceList
        {
            get
            {
                // Six services shared by all generations; each case appends its own names after a
                // leading comma, so the result stays one comma-separated list, e.g. Exchange2007
                // gives 6 + 2 = 8 names.
                const string common = "MSExchangeADTopology,MSExchangeIS,MSExchangeMailboxAssistants,MSExchangeRepl,MSExchangeServiceHost,MSExchangeTransport";
                switch (ServerType)
                {
                    case ExchangeServerTypes.Exchange2007: return common + ",MSExchangeSA,MSExchangeMailSubmission";
                    // Exchange2013 leaves out MSExchangeSA and MSExchangeMailSubmission and adds
                    // three other services, 9 names in all.
                    case ExchangeServerTypes.Exchange2013: return common + ",MSExchangeFrontEndTransport,MSExchangeDelivery,MSExchangeSubmission";
                    // Exchange2010, and any unlisted value, gets the two 2007 extras plus
                    // MSExchangeRPC: 6 + 3 = 9 names.
                    default: return common + ",MSExchangeSA,MSExchangeMailSubmission,MSExchangeRPC";
                }
            }
        }

        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            // A blank CustomServiceList is rejected only while UseCustomServiceList is true; with
            // the flag off, a blank list goes on to the base rules.
            if (Ex.OR(propertyName, () => CustomServiceList) && UseCustomServiceList && string.IsNullOrWhiteSpace(CustomServiceList))
            {
                // Returning here, with @continue cleared, means base.ValidateProperty never runs
                // for this call, so only this message is reported.
                @continue = false;
                return Ex.Translate("This field cannot be empty");
            }
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }

    /// <summary>
    /// Binds the Exchange settings to ExchangeServer_Check through CheckType and adds no members of
    /// its own.
    /// </summary>
    [CheckType(typeof(ExchangeServer_Check))]
    [Serializable, DataContract]
    public class ExchangeServer_AllProperties : CheckAllProperties<ExchangeServer_CustomProperties> { }

    [Serializable]
    public class ExchangeServer_Check : Check<ExchangeServer_AllProperties>
    {
        /// <summary>
        /// Takes the id of the stored settings and the id of the target computer and hands both to
        /// the base class unchanged.
        /// </summary>
        public ExchangeServer_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // The whole check runs in WMI.Instance.ExchangeServer, which receives the same result
            // object this method was given.
            WMI.Instance.ExchangeServer(args, result);
        }
    }

    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.Generic)]
    [CD("Check a SQL Server: open a connection, optionally run a statement and look for a value in its result")]
    [CT("SQL Server")]
    [CH("Without user name and password the connection uses Windows authentication.")]
    [Serializable, DataContract]
    public class SQLServer_CustomProperties : CustomCheckPropeties
    {
        [DataMember]
        public string SqlInstance { get { return GetProperty(() => SqlInstance); } set { SetProperty(() => SqlInstance, value); } }

        /// <summary>
        /// Defaults to true, so only the connection is tried; while it is true, ValidateProperty
        /// skips the checks on SQLStatement and DatabaseName.
        /// </summary>
        [DataMember, DefaultValue(true)]
        public bool CheckOnlyOpenConnection { get { return GetProperty(() => CheckOnlyOpenConnection); } set { SetProperty(() => CheckOnlyOpenConnection, value); } }

        /// <summary>
        /// Marked NotNullOrWhiteSpace, but that rule is reached only once CheckOnlyOpenConnection
        /// is false (see ValidateProperty).
        /// </summary>
        [DataMember, NotNullOrWhiteSpace]
        public string SQLStatement { get { return GetProperty(() => SQLStatement); } set { SetProperty(() => SQLStatement, value); } }

        [DataMember, NotNullOrWhiteSpace]
        public string DatabaseName { get { return GetProperty(() => DatabaseName); } set { SetProperty(() => DatabaseName, value); } }

        /// <summary>
        /// Defaults to Contains; this is how SQLResult is held against the statement's output.
        /// </summary>
        [DataMember, DefaultValue(SQLCheckTypes.Contains)]
        public SQLCheckTypes SQLCheckType { get { return GetProperty(() => SQLCheckType); } set { SetProperty(() => SQLCheckType, value); } }

        [DataMember]
        public string SQLResult { get { return GetProperty(() => SQLResult); } set { SetProperty(() => SQLResult, value); } }

        /// <summary>
        /// Statement and database are needed only when the statement runs.
        /// </summary>
        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            // For SQLStatement and DatabaseName, while only the connection is checked, this
            // returns null and clears @continue before base.ValidateProperty is reached, so their
            // NotNullOrWhiteSpace rules are not run. Once the flag is false they go through the
            // base rules as usual.
            if (Ex.OR(propertyName, () => SQLStatement, () => DatabaseName) && CheckOnlyOpenConnection)
            {
                @continue = false;
                return null;
            }
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }

    /// <summary>
    /// Binds the SQL settings to SQLServer_Check through CheckType; it has no members of its own.
    /// </summary>
    [CheckType(typeof(SQLServer_Check))]
    [Serializable, DataContract]
    public class SQLServer_AllProperties : CheckAllProperties<SQLServer_CustomProperties> { }

    [Serializable]
    public class SQLServer_Check : Check<SQLServer_AllProperties>
    {
        public SQLServer_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId) { }

        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // Delegates the run to MISC.Instance.SQLServer with the same arguments and result.
            MISC.Instance.SQLServer(args, result);
        }
    }

    /// <summary>
    /// A script of the user's, run over SSH with its parameters; exit code 0 passes.
    /// </summary>
    [TPC("Custom properties")]
    [CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.Generic)]
    [CD("Run a script on Linux/Unix computer(s); the check passes when the script ends with exit code 0")]
    [CT("Generic SSH script")]
    [CH("The script is copied to the computer and run there with bash. A line '86EFB927-9657-44D5-A01B-2F6945918C36 <name> <value>' of its output gives a value to the results.")]
    [Linux]
    [Serializable, DataContract]
    public class GenericSSHScript_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Required; its name cannot be blank.
        /// </summary>
        [DataMember, NotNullOrWhiteSpace]
        public string ScriptFile { get { return GetProperty(() => ScriptFile); } set { SetProperty(() => ScriptFile, value); } }

        /// <summary>
        /// Optional, with no default and no validation rule of its own.
        /// </summary>
        [DataMember]
        public string Parameters { get { return GetProperty(() => Parameters); } set { SetProperty(() => Parameters, value); } }
    }
}
