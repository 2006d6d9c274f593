// Namespaces the first commit's files import beside the ones this part and 034 fill; they hold
// nothing of their own.
namespace landetro.NSM.BLL.Monitoring { }
namespace landetro.NSM.Helpers { }
namespace landetro.NSM.CommonClasses { }
namespace landetro.NSM.UIModels { }
namespace landetro.NSM.DataElements { }
namespace landetro.NSM.Core { }
namespace landetro.NSM.Config { }
namespace landetro.NSM.Models { }
namespace landetro.NSM.UI { }
namespace landetro.NSM.Components { }
namespace landetro.NSM.Threading { }
namespace landetro.NSM.Permissions { }
namespace landetro.NSM.Enums { }
namespace landetro.NSM.UpgradeHandlingTool { }
namespace landetro.NSM.ImageResources { }
namespace landetro.NSM.AppFramework.DBContext { }
namespace landetro.NSM.Properties.RuleProperties { }
namespace landetro.NSM.WinForms.Tasking { }
namespace landetro.AppFramework.Forms.MessageBoxExtensions { }
namespace selmcrmi.Common { }
