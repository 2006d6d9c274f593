/*
 * Lays out the SMTP check settings: port and timeout rows, an SSL checkbox, a separator and an
 * authentication checkbox. A further row pairs a recipient checkbox with a Configure button, and a
 * label bound to SMTPEMailDisplayText follows. The button is stored in Controls under BUTTON_KEY
 * so SetControlStatus can reach it. Its click runs Configure_Action, which opens the recipient's
 * own form and rolls the recipient back unless that form returns OK.
 */
using System.Linq.Expressions;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.DataElements;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.UIModels;
using landetro.NSM.WinForms.Initerfaces;
using System.Collections.Generic;

namespace landetro.NSM.WinForms.Helpers
{
	public class SMTPMailServer_UIHelper : CustomCheckPropetiesUIHelper<SMTPMailServer_CustomProperties>
	{
		/// <summary>
		/// Key under which the Configure button is stored in Controls, where SetControlStatus looks
		/// it up.
		/// </summary>
		private const string BUTTON_KEY = "__BTN__";

		public SMTPMailServer_UIHelper(SMTPMailServer_CustomProperties model) : base(model)
		{
		}

		public override void CreateUIElements(System.Collections.Generic.List<IUIElement> list)
		{
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 5, 0, 0);

			int i = 0;
			var m = Model;

			WFEx.AddListUIElements(Ex.Translate("Specify the settings that will be used to establish a connection to the server:"),
				this, list, i++, 0).ColumnSpan = 4;

			WFEx.AddListUIElements(Ex.Translate("Port:"), this, list, i, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.Port, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, this, list, i, 1);
			i++;

			WFEx.AddListUIElements(Ex.Translate("Timeout:"), this, list, i, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.TimeoutMs, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, this, list, i, 1);
			WFEx.AddListUIElements(Ex.Translate("milliseconds"), this, list, i, 2);
			i++;

			var elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.EncryptedConnection),
						Ex.Translate("Requires an encrypted connection (SSL)")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0).ColumnSpan = 3;

			WFEx.AddSeparatorCW(this, list, ref i);
			i++;
			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.PerformServerAuthentication),
						Ex.Translate("Perform server authentification")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0).ColumnSpan = 3;

			// The button is wrapped in GenericControlCW so it can sit in an element array next to
			// the checkbox and its caption.
			var btn = new GenericControlCW<System.Windows.Forms.Button>(this);
			btn.TheControl.Text = Ex.Translate("Configure");
			WFEx.BindClick(btn.TheControl, Configure_Action);
			btn.TheControl.Height = 22;
			btn.TheControl.BackColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
			var btnUiCtrl = new landetro.NSM.WinForms.Misc.UniversalControl(btn.TheControl);
			// The button must be in Controls before SetControlStatus reads Controls[BUTTON_KEY].
			Controls[BUTTON_KEY] = btnUiCtrl;
			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.SendAnEmailToOneOrMoreRecipients),
						Ex.Translate("Send an email to one or more recipients"),
						" ",
						btn
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0).ColumnSpan = 3;
			// Indents the display-text label under the recipient checkbox.
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(25, 0, 0, 0);
			WFEx.AddListUIElements(new object[] { new BindableLabelCW(this, () => m.SMTPEMailDisplayText, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 265 } }, this, list, i, 0).ColumnSpan = 3;
		}

		public void Configure_Action()
		{
			var m = Model;

			// The recipient's state is captured before the dialog opens so that edits made in it
			// can be undone.
			object savedState = (m.SMTPEMailRecipient as IPersistentState).SaveState();
			UIHelper recipientHelper = m.SMTPEMailRecipient.GetUIHelper();

			// OK keeps the changes made in the dialog. Any other result falls through to the
			// restore below; for example, Cancel discards the edits.
			if ( System.Windows.Forms.DialogResult.OK ==    recipientHelper.ShowTabForm(Ex.Translate("General"), 416, 436))
				return;

			(m.SMTPEMailRecipient as IPersistentState).RestoreState(savedState);

		}

		protected override void SetControlStatus(string name, IUniversalControl ctrl)
		{
			var m = Model;

			// The display label is enabled only while the recipient checkbox is ticked.
			if (Ex.OR(name, () => m.SMTPEMailDisplayText))
			{
				ctrl.Enabled = m.SendAnEmailToOneOrMoreRecipients;
			}
			
			// When the recipient checkbox is processed, the button is enabled through its Controls
			// entry rather than ctrl, which is the control passed for that property.
			if (Ex.OR(name, () => m.SendAnEmailToOneOrMoreRecipients))
			{
				Controls[BUTTON_KEY].Enabled = m.SendAnEmailToOneOrMoreRecipients;
			}
		}
	}
}
