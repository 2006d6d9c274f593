using System;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Models;
using landetro.NSM.WinForms.StandardUI;

namespace landetro.NSM.WinForms.Helpers
{
    /// <summary>
    /// The new check wizard: the folder the check goes to (chosen in the wizard when none is
    /// given), the kind of check (CheckPropertiesPickerUIHelper), then the new check's general
    /// and custom properties and its target computers. SelectedAllProperties is the check made
    /// for the chosen kind; the caller adds it to the folder.
    /// </summary>
    public class NewCheckWizardUIHelper : ModelUIHelper<NewCheckWizardModel>
    {
        public NewCheckWizardUIHelper(NewCheckWizardModel model, FolderAllProperties folder)
            : base(model)
        {
            Folder = folder;
            WizardTreeSelectorUIHelper = new WizardTreeSelectorUIHelper(new WizardTreeSelectorModel { SelectedTreeNode = folder == null ? Guid.Empty : folder.Id });
            CheckPropertiesPickerUIHelper = new CheckPropertiesPickerUIHelper(new CheckPropertiesPickerModel(), folder != null && PropertiesRoot.IsInExchangeFolder(folder));
        }

        public FolderAllProperties Folder { get; private set; }

        public WizardTreeSelectorUIHelper WizardTreeSelectorUIHelper { get; private set; }

        public CheckPropertiesPickerUIHelper CheckPropertiesPickerUIHelper { get; private set; }

        public AllProperties SelectedAllProperties { get; private set; }

        /// <summary>
        /// The check of the kind chosen in the picker, made anew when the kind changed.
        /// </summary>
        public AllProperties CreateSelectedAllProperties()
        {
            Type type = CheckPropertiesPickerUIHelper.Model.SelectedCheckType;
            if (type == null)
                SelectedAllProperties = null;
            else if (SelectedAllProperties == null || SelectedAllProperties.GetType() != type)
                SelectedAllProperties = (AllProperties)Activator.CreateInstance(type);
            return SelectedAllProperties;
        }

        protected override IUI CreateUI()
        {
            return new NewCheckWizardUI();
        }
    }
}
