/*
 * Builds the editor for a generic SSH script check: a script path with browse and edit buttons, a
 * multi-line parameters box, and a note on the delimiter. Elements are laid out on a grid where
 * idx is the row and the last AddListUIElements argument is the column. Browsing writes the chosen
 * path into the model, and editing opens that file in Notepad. SetControlStatus enables the edit
 * button only while the path names an existing file.
 */
using System; 
using System.Collections.Generic; 
using System.IO; 
using System.Windows.Forms;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.ControlWrapers;
using landetro.NSM;
using landetro.NSM.CustomProperties;

namespace landetro.NSM.WinForms.Helpers {
	public class GenericSSHScript_UIHelper : CustomCheckPropetiesUIHelper<GenericSSHScript_CustomProperties>
	{
		public GenericSSHScript_UIHelper( GenericSSHScript_CustomProperties model ) : base( model ) {}

		public override void CreateUIElements(List<IUIElement> list)
		{
			base.CreateUIElements( list );

			Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
			var model = Model;
			int idx = 0;

			Ex.Translate( "Run the script file: " ).AddListUIElements( this, list, idx, 0 );
			new TextBoxCW( this, () => model.ScriptFile, HorizontalAlignment.Left ){ControlWidth = 195}.AddListUIElements( this, list, idx, 1 );


			var openFile = new GenericControlCW<Button>( this );
			openFile.TheControl.Text = Ex.Translate( "..." );
			openFile.TheControl.Height = 21;
			openFile.TheControl.Width = 24;
			openFile.TheControl.BindClick( OpenFileDialog_Action );

			editButton = new GenericControlCW<Button>( this );
			editButton.TheControl.Text = Ex.Translate( "." );
			editButton.TheControl.Height = 21;
			editButton.TheControl.Width = 24;
			editButton.TheControl.BindClick( Edit_Action );
			// Both buttons share column 2 of row 0.
			new object[] { openFile, editButton, }.AddListUIElements( this, list, idx, 2 );

			++idx;

			// With idx at 1, the label goes on row 1 and idx++ moves it to 2. The following ++idx
			// moves it to 3, so row 2 stays empty and the parameters box lands on row 3.
			Ex.Translate( "with the following parameters:" ).AddListUIElements( this, list, idx++, 0 ).
				ColumnSpan = 3;
			++idx;

			// Spans all three columns; idx then advances to row 4 for the delimiter note.
			new TextBoxCW( this, () => model.Parameters, HorizontalAlignment.Left ){ControlWidth = 350, ControlHeight = 60, ControlMultiline = true}.AddListUIElements( this, list, idx, 0 ).ColumnSpan = 3;
			++idx;
			Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
			Ex.Translate( "(the parameters delimitator is space)" ).AddListUIElements( this, list, idx++, 0 ).ColumnSpan = 3;
		}

		/// <summary>
		/// The dialog starts at the current script path when one is set. A cancelled dialog leaves
		/// the model unchanged.
		/// </summary>
		public void OpenFileDialog_Action()
		{
			var model = Model;
			using ( System.Windows.Forms.OpenFileDialog fileDlg = new System.Windows.Forms.OpenFileDialog() ) {
				fileDlg.Filter = "SSH files (*.sh)".Translate() + "|*.sh|" + "SSH files (*.ssh)".Translate() + "|*.ssh|" 
					+ Ex.Translate( "All files (*.*)" ) + "|*.*";
				fileDlg.RestoreDirectory = true ;

				if ( !String.IsNullOrWhiteSpace( model.ScriptFile ) ) 
					fileDlg.FileName = model.ScriptFile;

				DialogResult dlgResult = fileDlg.ShowDialog();
				if (dlgResult != DialogResult.OK) return;
	
				model.ScriptFile = fileDlg.FileName;
			}
		}

		/// <summary>
		/// Any failure to start Notepad is logged and swallowed, so it never reaches the UI.
		/// </summary>
		public void Edit_Action() {
			try {
				var model = Model;
				System.Diagnostics.Process.Start( "notepad.exe", model.ScriptFile );
			}
			catch ( Exception e ) {
				NSMLog.LogException( e );
			}
		}

		/// <summary>
		/// Held so SetControlStatus can toggle the edit button; it stays null until
		/// CreateUIElements runs.
		/// </summary>
		private landetro.NSM.Interface.IUIControl editButton;

		/// <summary>
		/// Reacts only to the ScriptFile control name, compared case-sensitively. It checks the
		/// file system on every call, so the button follows whether the file exists at that moment.
		/// </summary>
		protected override void SetControlStatus( string name, landetro.NSM.Interfaces.IUniversalControl ctrl ) {
			var model = Model;
			if(String.Compare(name, Ex.N(()=>model.ScriptFile), false) == 0 && editButton != null && editButton.TheControl != null)
				editButton.TheControl.Enabled = !String.IsNullOrWhiteSpace( model.ScriptFile ) && File.Exists( model.ScriptFile );
		}
	}
}
