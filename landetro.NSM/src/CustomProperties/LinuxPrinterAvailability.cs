/*
 * Describes a printer-availability check for Linux targets with one setting, the printer name.
 * CheckType binds these properties to LinuxPrinterAvailability_Check, whose runs go to
 * SSH.Instance.LinuxPrinterAvailability along with the result to fill.
 */
using System;
using landetro.NSM.Checks;
using landetro.NSM.Attributes;
using landetro.NSM.Properties;
using landetro.NSM.Engine;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace landetro.NSM.CustomProperties
{
    [Linux]
    [CheckCategory(CheckCategories.LinuxUnixOS, CheckCategories.OperatingSystem), CD("Check the status of a printer connected on the target computer(s)"), CT("Printer availability"), TPC("Custom properties"), CH("")]
    [Serializable, DataContract]
    public class LinuxPrinterAvailability_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Required non-blank text; the default is only a sample value.
        /// </summary>
        [NotNullOrWhiteSpace, DefaultValue("HP LaserJet 5L"), DataMember]
        public string PrinterName
        {
            get { return GetProperty(() => PrinterName); }
            set { SetProperty(() => PrinterName, value); }
        }
    }

    /// <summary>
    /// CreateCheck reads this attribute to find the check class that matches these properties.
    /// </summary>
    [CheckType(typeof(LinuxPrinterAvailability_Check))]
    [Serializable, DataContract]
    public class LinuxPrinterAvailability_AllProperties : landetro.NSM.Properties.CheckAllProperties<LinuxPrinterAvailability_CustomProperties>
    {
    }
}

namespace landetro.NSM.CustomProperties
{
    [Serializable]
	public class LinuxPrinterAvailability_Check : Check<LinuxPrinterAvailability_AllProperties>
    {
        public LinuxPrinterAvailability_Check(Guid propertiesId, Guid computerId)
            : base(propertiesId, computerId)
        {
        }
        protected override void CustomRun(ICheckRunArguments args, CheckResult result)
        {
            // Exceptions raised here are caught by the base Run and recorded on the result.
            SSH.Instance.LinuxPrinterAvailability(args, result);
        }
    }
}
