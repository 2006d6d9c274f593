/*
 * Shows the dedicated SSH authentication test data form for a custom check properties model. It
 * supplies no model icon.
 */
using System.Drawing;
using System.Windows.Forms;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.ControlWrapers;
using landetro.NSM;

namespace landetro.NSM.WinForms.Helpers {
	public class SSHAuthenticationTestDataUIHelper : UIHelper {
		public SSHAuthenticationTestDataUIHelper( CustomCheckPropeties model ) : base( model ) {}

		protected override landetro.NSM.Interfaces.IUI CreateUI()
		{
			return new StandardUI.SSHAuthenticationTestDataUI();
		}

		public override Image ModelIcon
		{
			get { return null; }
		}
	}
}
