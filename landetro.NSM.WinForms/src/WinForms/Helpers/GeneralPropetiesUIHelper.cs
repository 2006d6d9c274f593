/*
 * Picks the general-properties form from the model's parent: a FolderAllProperties parent gets the
 * folder form, any other parent the check form. The empty overrides of CreateUIElements and
 * SetControlStatus add no generated elements and change no control state.
 */
using System.Collections.Generic;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.WinForms.StandardUI;
using landetro.NSM.Properties;
using landetro.NSM;
using landetro.NSM.ControlWrapers;

namespace landetro.NSM.WinForms.Helpers {
	public class GeneralPropetiesUIHelper : ModelUIHelper<GeneralPropeties>
	{
		public GeneralPropetiesUIHelper( GeneralPropeties model ) : base( model ) {}

		protected override landetro.NSM.Interfaces.IUI CreateUI()
		{
			var parent = Model as landetro.NSM.Interfaces.IChild;
			if ( parent.Parent is FolderAllProperties )
				return new FolderGeneralPropertiesUI();
			return new CheckGeneralPropertiesUI();
		}

		public override void CreateUIElements(List<IUIElement> list) {
		}

		protected override void SetControlStatus( string name, landetro.NSM.Interfaces.IUniversalControl ctrl )
		{
		}
	}
}
