using landetro.NSM.Attributes;

namespace landetro.NSM.WinForms.Models
{
    /// <summary>
    /// The new check wizard; its steps keep their own models (the folder, the kind of check, the
    /// check's properties).
    /// </summary>
    [CT("New monitoring check")]
    [CD("Select the type of the check, then set its properties and the computers it runs on.")]
    public class NewCheckWizardModel : BaseClass
    {
    }
}
