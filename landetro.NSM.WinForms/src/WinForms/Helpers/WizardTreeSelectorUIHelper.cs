/*
 * Shows the wizard tree selector form for a WizardTreeSelectorModel; nothing else is customised.
 */
using landetro.NSM.WinForms.Models;
using landetro.NSM.WinForms.StandardUI;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.ControlWrapers;

namespace landetro.NSM.WinForms.Helpers
{
	public class WizardTreeSelectorUIHelper : ModelUIHelper<WizardTreeSelectorModel>
	{
		public WizardTreeSelectorUIHelper( WizardTreeSelectorModel model ) : base( model ) {}

		protected override landetro.NSM.Interfaces.IUI CreateUI()
		{
			return new WizardTreeSelectorUI();
		}
	}
}
