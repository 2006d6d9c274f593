/*
 * Base for custom check property editors. It exposes the model as T (null when ObjectModel is not
 * a T), uses the automatic layout UI and shows the large monitoring-checks icon.
 */
using System.Drawing;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.ControlWrapers;
using landetro.NSM;

namespace landetro.NSM.WinForms.Helpers
{
	public abstract class CustomCheckPropetiesUIHelper<T> : UIHelper where T : CustomCheckPropeties
	{
		public T Model {
			get { return ObjectModel as T; }
		}

		public CustomCheckPropetiesUIHelper( T model ) : base( model ) { }

		protected override landetro.NSM.Interfaces.IUI CreateUI() {
			return new StandardUI.AutoDesignUI();
		}

		public override Image ModelIcon
		{
			get { return Images._32_Monitoring_checks; }
		}
	}
}
