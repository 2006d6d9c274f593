/*
 * Defines the printer availability check, whose CustomRun forwards to
 * WMI.Instance.PrinterAvialability. PrinterAvialability_AllProperties wraps
 * PrinterAvailability_CustomProperties, and the two names are spelled differently, so each must be
 * referenced exactly as written. The one setting is the printer name.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

using landetro.NSM.Attributes;
using landetro.NSM.Engine;
using landetro.NSM.Checks;

namespace landetro.NSM.CustomProperties
{
    [Serializable]
    [DataContract]
    [CheckType(typeof(PrinterAvialability_Check))]
    public class PrinterAvialability_AllProperties : landetro.NSM.Properties.CheckAllProperties<PrinterAvailability_CustomProperties>
    {

    }

    [Serializable]
    [WMI]
    [DataContract]
    [TPC("Custom properties")]
    [CT("Printer availability")]
    [CD("Check the status of a printer connected on the target computer(s)")]
    [CH("To run this check, you must configure the printers to be monitored printers on the target computer(s)")]
    [CheckCategory(CheckCategories.WindowsOS, CheckCategories.OperatingSystem)]
    public class PrinterAvailability_CustomProperties : CustomCheckPropeties
    {
        /// <summary>
        /// Defaults to Microsoft XPS Document Writer and is marked NotNullOrWhiteSpace.
        /// </summary>
        [DataMember]
        [DefaultValue("Microsoft XPS Document Writer")]
        [NotNullOrWhiteSpace]
        public string PrinterName { get { return this.GetProperty(() => PrinterName); } set { this.SetProperty(() => PrinterName, value); } }

        protected override string ValidateProperty(string propertyName, object propertyValue, ref bool @continue)
        {
            return base.ValidateProperty(propertyName, propertyValue, ref @continue);
        }
    }

    [Serializable]
    public class PrinterAvialability_Check : Check<PrinterAvialability_AllProperties>
    {
        public PrinterAvialability_Check(Guid propertiesId, Guid computerId) : base(propertiesId, computerId)
        {

        }

        /// <summary>
        /// The check holds no state beyond what its base constructor receives; args and result go
        /// straight to PrinterAvialability.
        /// </summary>
        protected override void CustomRun(Checks.ICheckRunArguments args, CheckResult result)
        {
            landetro.NSM.Engine.WMI.Instance.PrinterAvialability(args, result);
        }
    }
}
