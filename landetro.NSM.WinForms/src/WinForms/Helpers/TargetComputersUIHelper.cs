/*
 * Shows TargetComputersUI for the target computers model. Its empty CreateUIElements override adds
 * no generated elements.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.WinForms.Models;
using landetro.NSM.WinForms.StandardUI;
using landetro.NSM;
using landetro.NSM.Properties;

namespace landetro.NSM.WinForms.Helpers {
	public class TargetComputersUIHelper : ModelUIHelper<TargetComputers> {
		public TargetComputersUIHelper( TargetComputers model ) : base( model ) {}

		protected override landetro.NSM.Interfaces.IUI CreateUI()
		{
			return new TargetComputersUI();
		}

		public override void CreateUIElements(List<IUIElement> list) {
		}
	}
}
