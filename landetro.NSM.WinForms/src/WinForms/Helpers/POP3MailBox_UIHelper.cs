/*
 * Lays out the POP3 mailbox check settings. It shows a two-line heading, one row holding port,
 * timeout and a milliseconds caption, an SSL checkbox, a separator and a two-line caption. An
 * authentication checkbox and a mail-count row with an operator combo and count box follow.
 * SetControlStatus enables the operator and count controls only while the mail-count checkbox is
 * ticked.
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
	public class POP3MailBox_UIHelper : CustomCheckPropetiesUIHelper<POP3MailBox_CustomProperties>
	{
		public POP3MailBox_UIHelper(POP3MailBox_CustomProperties model) : base(model)
		{
		}

		public override void CreateUIElements(System.Collections.Generic.List<IUIElement> list)
		{
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 0, 0, 0);

			int i = 0;
			var m = Model;

			// The heading sentence is split over two translated strings on consecutive rows, so
			// each part is translated on its own.
			WFEx.AddListUIElements(Ex.Translate("Specify the settings which will be used to establish a connection to the"),
				this, list, i++, 0).ColumnSpan = 4;

			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 0, 0, 0);

			WFEx.AddListUIElements(Ex.Translate("POP3 mail server:"), this, list, i++, 0).ColumnSpan = 4;

			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 0, 0, 0);


			// Port and timeout share a single row built from one array, rather than separate
			// labelled rows.
			var elementList =
				new object[]
					{
						Ex.Translate("Port:"),
						new TextBoxCW(this, () => m.Port, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 },
						Ex.Translate("Timeout:"),
						new TextBoxCW(this, () => m.TimeoutMs, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 },
						Ex.Translate("milliseconds")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0);


			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.EncryptedConnection),
						Ex.Translate("Requires an encrypted connection (SSL)")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0).ColumnSpan = 3;

			// The separator may change i through ref; the i++ after it moves on before the
			// caption.
			WFEx.AddSeparatorCW(this, list, ref i);
			i++;

			// This caption is also split across two rows, each string translated separately.
			WFEx.AddListUIElements(Ex.Translate("After successful connection to the POP3 server, check the mailbox"), this, list, i++, 0).ColumnSpan = 3;
			WFEx.AddListUIElements(Ex.Translate("accessibility"), this, list, i++, 0).ColumnSpan = 3;



			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.PerformServerAuthentication),
						Ex.Translate("Perform server authentification")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0).ColumnSpan = 3;

			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.PerformMailCount),
						Ex.Translate("Mail count"),
						new EnumToComboCW<Equality_Operators>(this, () => m.Operator),
						" ",
						new TextBoxCW(this, () => m.MailCountValue, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }
					};
			// This is the last row, so i is not advanced.
			WFEx.AddListUIElements(elementList, this, list, i, 0).ColumnSpan = 3;
		}

		protected override void SetControlStatus(string name, IUniversalControl ctrl)
		{
			var m = Model;

			// For the operator and count controls, Enabled mirrors PerformMailCount; with it
			// cleared, both are disabled. Any other name leaves ctrl as it is.
			if (Ex.OR(name, () => m.MailCountValue, () => m.Operator))
			{
				ctrl.Enabled = m.PerformMailCount;
			}
		}
	}
}
