namespace landetro.NSM
{
    /// <summary>
    /// The groups the new check wizard sorts the checks into (CheckCategoryAttribute).
    /// </summary>
    public enum CheckCategories
    {
        [Attributes.FD("All checks")] AllChecks,
        [Attributes.FD("Generic")] Generic,
        [Attributes.FD("Linux/Unix OS")] LinuxUnixOS,
        [Attributes.FD("Network/Internet")] NetworkInternet,
        [Attributes.FD("Operating system")] OperatingSystem,
        [Attributes.FD("SNMP")] SNMP,
        [Attributes.FD("Terminal services")] TerminalServices,
        [Attributes.FD("Windows OS")] WindowsOS
    }

    /// <summary>
    /// PingResponse passes on answered echo requests, NoPingResponse on unanswered ones.
    /// </summary>
    public enum icmp_PingTypes
    {
        PingResponse,
        NoPingResponse
    }

    /// <summary>
    /// Size units; Ex.GetMultiplier gives their size in bytes.
    /// </summary>
    public enum UMTypes
    {
        Bytes,
        KB,
        MB,
        GB,
        TB
    }

    public enum DiskSpace_CheckTypes
    {
        HasAtLeast,
        DontUseMore
    }

    public enum FileExistence_Types
    {
        Exists,
        DoesNotExist,
        FileExists = Exists,
        IfFileExists = Exists
    }

    public enum ServiceStatus
    {
        Running,
        Stoped
    }

    /// <summary>
    /// How a service check matches the service name (WMI.Services compares the rule's name).
    /// </summary>
    public enum ServiceNameRules
    {
        EqualsName,
        ContainsName,
        DisplayName
    }

    public enum Severity
    {
        Critical,
        High,
        Medium,
        Low,
        Informational
    }

    /// <summary>
    /// Which results of a check generate an event.
    /// </summary>
    public enum GenerateTriggerTypes
    {
        FailsOrSucceeds,
        Fails,
        Succeeds
    }

    /// <summary>
    /// How often a check that keeps the same state generates its event: on every run, at most
    /// once every RunEveryMinutes minutes, or once every RunEveryMessages results.
    /// </summary>
    public enum ActionEventsRunEvery
    {
        Continuous,
        RunMultipleTimes,
        RunMultipleNumbers,
        Minutes = RunMultipleTimes,
        Signals = RunMultipleNumbers
    }

    public enum SNMP_Operators
    {
        EqualTo,
        NotEqualTo,
        LessThan,
        LessOrEqualTo,
        GreaterThan,
        GreaterOrEqualTo,
        Contains,
        NotContains
    }

    public enum SNMP_DataTypes
    {
        Numeric,
        String
    }

    public enum Equality_Operators
    {
        EqualTo,
        NotEqualTo,
        LessThan,
        LessThanOrEqual,
        GreaterThan,
        GratherThanOrEqual
    }

    public enum ProcessPropertiesOperators
    {
        Greater,
        Smaller
    }

    public enum ProcessCheckTypes
    {
        ProcessorTime,
        UserTime,
        PrivilegedTime,
        PhysicalMemory,
        VirtualMemory,
        NumberOfThreads,
        NumberOfHandles
    }

    /// <summary>
    /// How the values a DNS query returns are held against the expected ones.
    /// </summary>
    public enum InterpretationTypes
    {
        FindAllIgnoreOther,
        FindAtLeastOne,
        FindAllNoOther
    }

    public enum DNSRecordTypes
    {
        A,
        AAAA,
        CNAME,
        MX,
        NS,
        PTR,
        SOA,
        TXT
    }

    public enum DaemonStatusTypes
    {
        IsRunning,
        IsStopped
    }

    public enum CommandLineSuccessTypes
    {
        ContainsString,
        NotContainsString
    }

    public enum VbScriptSuccessTypes
    {
        ContainsString,
        NotContainsString,
        IsEqual,
        IsNotEqual
    }

    public enum CheckInstalledApplicationsOperationTypes
    {
        AtLeastOne,
        All
    }

    public enum CheckHTTP_CheckTypes
    {
        CheckResponse,
        CheckPage
    }

    public enum CheckHTTP_CheckStringOnPage_Operators
    {
        Contains,
        NotContains
    }

    public enum SQLCheckTypes
    {
        Contains,
        DoesNotContain
    }

    public enum ScheduleEvery
    {
        Seconds,
        Minutes,
        Hours,
        Days
    }
}

namespace landetro.NSM.SNMPLib
{
    /// <summary>
    /// The ASN.1 BER tags of SNMP v1 values and of the request PDU.
    /// </summary>
    public enum SnmpType : byte
    {
        Boolean = 0x01,
        Integer = 0x02,
        OctetString = 0x04,
        Null = 0x05,
        ObjectIdentifier = 0x06,
        Sequence = 0x30,
        IPAddress = 0x40,
        NetAddress = 0x45,
        Counter32 = 0x41,
        Gauge = 0x42,
        TimeTicks = 0x43,
        Opaque = 0x44,
        Counter64 = 0x46,
        UInt32 = 0x47,
        GetRequestPDU = 0xA0,
        GetNextRequestPDU = 0xA1,
        GetResponsePDU = 0xA2,
        SetRequestPDU = 0xA3
    }
}

// Namespaces the first commit's files import beside the ones above; they hold nothing of their own.
namespace landetro.NSM.DAL { }
namespace landetro.NSM.Dictionaries { }
namespace landetro.NSM.Checks.CT { }
namespace landetro.NSM.Checks.Results { }
namespace landetro.NSM.Enum { }
namespace landetro.NSM.HelpFunction { }
namespace landetro.NSM.Static { }
namespace LANDETRO.Utils { }
