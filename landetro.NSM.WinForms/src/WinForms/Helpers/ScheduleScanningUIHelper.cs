/*
 * Builds the scanning schedule editor: an optional inherit-from-parent checkbox row, then an
 * interval box with a unit combo. SetControlStatus disables the interval and the unit while
 * inheritance is on.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.WinForms.StandardUI;
using landetro.NSM.ControlWrapers;
using landetro.NSM;
using landetro.NSM.Properties;

namespace landetro.NSM.WinForms.Helpers {
	public class ScheduleScanningUIHelper : ModelUIHelper<ScheduleScanning> {
		public ScheduleScanningUIHelper( ScheduleScanning model ) : base( model ) {}

		protected override landetro.NSM.Interfaces.IUI CreateUI()
		{
			return new AutoDesignUI();
		}

		public override Image ModelIcon
		{
			get
			{
				return Images.calendar;
			}
		}
		
		public override void CreateUIElements( List<IUIElement> list ) {
			var model = Model;
			Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
			int idx = 0;
			// Starts true, so a model whose parent is not a FolderAllProperties still gets the
			// inherit row. Only a root folder parent turns it off.
			bool itemIsFolder = true;
			var itemAsFolder = ( (landetro.NSM.Interfaces.IChild)model ).Parent as FolderAllProperties;
			if ( itemAsFolder != null )
			{
				itemIsFolder = !itemAsFolder.IsRootFolder;
			}
			// For the root folder the flag is cleared and no checkbox row is added, so the
			// interval row becomes row 0.
			if ( !itemIsFolder && model.InheritFromParent )
				model.InheritFromParent = false;
			if ( itemIsFolder )
			{
				Ex.Translate( "Inherit from parent: " ).AddListUIElements( this, list, idx, 0 );
				new CheckBoxCW( this, () => model.InheritFromParent ).AddListUIElements( this, list, idx, 1 );
				++idx;
			}
			Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
			Ex.Translate( "Scanning interval:" ).AddListUIElements( this, list, idx, 0 );
			// The text box, a space string and the enum combo all share column 1 of one row.
			new object[]
				{
					new TextBoxCW( this, () => model.SheduleInterval, HorizontalAlignment.Right ),
					" ",
					new EnumToComboCW<ScheduleEvery>( this, () => model.ScheduleEvery )
				}.AddListUIElements( this, list, idx, 1 );
			++idx;
		}

		protected override void SetControlStatus( string name, landetro.NSM.Interfaces.IUniversalControl ctrl ) {
			var model = Model;
			if ( Ex.OR( name, () => model.SheduleInterval, () => model.ScheduleEvery ) )
				ctrl.Enabled = !model.InheritFromParent;
		}
	}
}
