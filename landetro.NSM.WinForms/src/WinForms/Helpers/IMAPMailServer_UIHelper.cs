/*
 * Lays out the IMAP check settings: port and timeout text boxes with labels, an SSL checkbox, a
 * separator, then mailbox checks for authentication and a mail-count test. The mail-count test is
 * built from a checkbox, a folder name, a comparison operator and a count. SetControlStatus ties
 * the folder, operator and count controls to the mail-count checkbox, so they are usable only
 * while it is ticked.
 */
using System.Linq.Expressions;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.UIModels;
using landetro.NSM.WinForms.Initerfaces;
using Ex = landetro.NSM.Ex;

namespace landetro.NSM.WinForms.Helpers
{
	public class IMAPMailServer_UIHelper : CustomCheckPropetiesUIHelper<IMAPMailServer_CustomProperties>
	{
		public IMAPMailServer_UIHelper(IMAPMailServer_CustomProperties model) : base(model)
		{
		}

		public override void CreateUIElements(System.Collections.Generic.List<IUIElement> list)
		{
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 5, 0, 0);

			int i = 0;
			var m = Model;
			// The post-increment puts the heading on row 0 and moves i to 1 for the port row.
			WFEx.AddListUIElements(Ex.Translate("Specify any additional parameters to connect to the IMAP server:"), this, list, i++, 0).ColumnSpan = 4;

			WFEx.AddListUIElements(Ex.Translate("Port:"), this, list, i, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.Port, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, this, list, i, 1);
			i++;

			WFEx.AddListUIElements(Ex.Translate("Timeout:"), this, list, i, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.TimeoutMs, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, this, list, i, 1);
			WFEx.AddListUIElements(Ex.Translate("milliseconds"), this, list, i, 2);
			i++;

			// An object array places a checkbox and its caption side by side within a single row,
			// one array per row.
			var elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.EncryptedConnection),
						Ex.Translate("Requires an encrypted connection (SSL)")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0).ColumnSpan = 3;

			// i is passed by ref, so the separator call may move the row counter itself; the i++
			// after it then moves on before the next heading.
			WFEx.AddSeparatorCW(this, list, ref i);
			i++;
			WFEx.AddListUIElements(Ex.Translate("After successful connection to the server, check the mailbox accessibility"), this, list, i++, 0).ColumnSpan = 3;

			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.PerformServerAuthentication),
						Ex.Translate("Perform server authentification")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0).ColumnSpan = 3;

			// The mail-count row mixes controls with plain " " strings that space the folder box,
			// the operator combo and the count box apart.
			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.PerformMailCount),
						Ex.Translate("Mail count in folder"),
						new TextBoxCW(this, () => m.FolderName, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 50 },
						" ",
						new EnumToComboCW<Equality_Operators>(this, () => m.Operator),
						" ",
						new TextBoxCW(this, () => m.MailCountValue, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 30 }
					};
			// i is not advanced because this is the last row.
			WFEx.AddListUIElements(elementList, this, list, i, 0).ColumnSpan = 3;
		}

		protected override void SetControlStatus(string name, IUniversalControl ctrl)
		{
			var m = Model;

			// Ex.OR tests name against each listed property. For these three, Enabled follows
			// PerformMailCount: clearing it disables the folder, operator and count controls. Any
			// other name leaves ctrl unchanged.
			if (Ex.OR(name,
					() => m.FolderName, 
					() => m.MailCountValue, 
					() => m.Operator))
			{
				ctrl.Enabled = m.PerformMailCount;
			}
		}
	}
}
