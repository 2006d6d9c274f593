/*
 * Lays out the NNTP check settings one row at a time in column 0, mostly from object arrays that
 * combine a caption with its control. Context padding is switched between rows: a left padding of
 * 5 for the checkboxes and 25 for the text boxes beneath them, so each box sits indented under the
 * checkbox that governs it. SetControlStatus then enables the command text, the response checkbox
 * and the response text according to those checkboxes.
 */
using System.Linq.Expressions;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.UIModels;
using landetro.NSM.WinForms.Initerfaces;
using System.Collections.Generic;
using System.Windows.Forms;
using Ex = landetro.NSM.Ex;

namespace landetro.NSM.WinForms.Helpers
{
	public class NNTPNewsServer_UIHelper : CustomCheckPropetiesUIHelper<NNTPNewsServer_CustomProperties>
	{
		public NNTPNewsServer_UIHelper(NNTPNewsServer_CustomProperties model) : base(model)
		{
		}

		public override void CreateUIElements(System.Collections.Generic.List<IUIElement> list)
		{
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 0, 0, 0);

			int i = 0;
			var m = Model;

			var elementList =
				new object[]
					{
						Ex.Translate("Open a connection on port:"),
						new TextBoxCW(this, () => m.Port, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 },
						Ex.Translate("(usually port 119)")
					};
			WFEx.AddListUIElements(
				elementList,
				this, list, i++, 0);

			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.EncryptedConnection),
						"Requires an encrypted connection (SSL)"
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0);
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 0, 0, 0);

			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.SendCommandWhenConnected),
						Ex.Translate("Send command when connected:")
					};
			WFEx.AddListUIElements(elementList, this, list, i++, 0);
			// The indent of 25 applies only to the command text box; the next assignment returns
			// to 5 before the following checkbox.
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(25, 0, 0, 0);

			WFEx.AddListUIElements(new TextBoxCW(this, () => m.CommadText, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 330 }, this, list, i++, 0);

			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 0, 0, 0);

			elementList =
				new object[]
					{
						new CheckBoxCW(this, () => m.CheckResponseText),
						Ex.Translate("Response must include the following string (not case sensitive):")
					};

			WFEx.AddListUIElements(elementList, this, list, i++, 0);
			// Indents the response text box the same way as the command box above.
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(25, 0, 0, 0);

			WFEx.AddListUIElements(new TextBoxCW(this, () => m.ResponseText, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 330 }, this, list, i++, 0);

			// Adds a top padding of 3 to the final timeout row only.
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 3, 0, 0);

			elementList =
				new object[]
					{
						Ex.Translate("Timeout:"),
						new TextBoxCW(this, () => m.TimeoutMs, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 50 },
						Ex.Translate("milliseconds")
					};

			WFEx.AddListUIElements(elementList, this, list, i, 0);
		}

		protected override void SetControlStatus(string name, IUniversalControl ctrl)
		{
			var m = Model;

			// Order matters: ResponseText matches both this test and the next one, and the later
			// assignment wins. For example, with SendCommandWhenConnected true and
			// CheckResponseText false, this block sets true and the next sets false, so the
			// response box stays disabled.
			if (Ex.OR(name, () => m.CommadText, () => m.ResponseText))
			{
				ctrl.Enabled = m.SendCommandWhenConnected;
			}

			if (Ex.OR(name, () => m.ResponseText))
			{
				ctrl.Enabled = m.CheckResponseText && m.SendCommandWhenConnected;
			}

			// The response checkbox itself is usable only while a command is to be sent.
			if (Ex.OR(name, () => m.CheckResponseText))
			{
				ctrl.Enabled = m.SendCommandWhenConnected;
			}
		}
	}
}
