/*
 * Enables or disables the action-events editor's controls from the model's state. Each run-every
 * field is enabled only while its matching run mode is selected.
 */
using System.Linq;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.WinForms.StandardUI;
using landetro.NSM.Properties;
using landetro.NSM;
using landetro.NSM.ControlWrapers;

namespace landetro.NSM.WinForms.Helpers {
	public class ActionEventsUIHelper : ModelUIHelper<ActionEvents>
	{
		public ActionEventsUIHelper( ActionEvents model ) : base( model ) {}

		protected override Interfaces.IUI CreateUI()
		{
			return new ActionEventsUI();
		}

		protected override void SetControlStatus( string name, landetro.NSM.Interfaces.IUniversalControl ctrl ) {
			var model = Model;
			if ( Ex.OR( name, () => model.InheritFromParent ) )
			{
				// The inherit control is enabled only when the parent's Id matches no direct child
				// of PropertiesRoot.Instance. A parent that is itself a top-level child of the
				// root therefore cannot inherit.
				var parent = ( (landetro.NSM.Interfaces.IChild)model ).Parent as AllProperties;

				// Throws if the parent is not AllProperties, because parent would be null.
				var rootChild = PropertiesRoot.Instance.Children.FirstOrDefault( x => x.Id == parent.Id );
				ctrl.Enabled = ( rootChild== null );
			}
			if ( Ex.OR( name, () => model.RunEveryMinutes ) )
				ctrl.Enabled = ( model.RunEvery == ActionEventsRunEvery.Minutes );
			if ( Ex.OR( name, () => model.RunEveryMessages ) )
				ctrl.Enabled = ( model.RunEvery == ActionEventsRunEvery.Signals );
		}
	}
}
