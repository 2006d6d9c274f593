/*
 * Edits one email recipient entry. From, To and Subject each appear as a caption row followed by a
 * 350-wide text box row, and a multiline message-body box spans four columns. Unlike the
 * check-property helpers, this one supplies its own UI through CreateUI and an icon through
 * ModelIcon.
 */
using System.Linq.Expressions;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.WinForms.StandardUI;
using Images = landetro.NSM2012.ImageResources.Images;

namespace landetro.NSM.WinForms.Helpers
{
	public class SMTPEMailRecipient_UIHelper : ModelUIHelper<SMTPEMailRecipient>
	{
		public SMTPEMailRecipient_UIHelper(SMTPEMailRecipient model) : base(model)
		{
		}

		/// <summary>
		/// Returns a new AutoDesignUI on every call.
		/// </summary>
		protected override IUI CreateUI()
		{
			return new AutoDesignUI();
		}

		public override System.Drawing.Image ModelIcon
		{
			get
			{
				return Images.RefreshEmail;
			}
		}

		public override void CreateUIElements(System.Collections.Generic.List<IUIElement> list)
		{
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 5, 0, 0);

			int i = 0;
			var m = Model;

			// Each caption and each box gets its own row, so i is advanced after both.
			WFEx.AddListUIElements(Ex.Translate("From:"), this, list, i++, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.From, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 350 }, this, list, i++, 0);

			WFEx.AddListUIElements(Ex.Translate("To:"), this, list, i++, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.To, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 350 }, this, list, i++, 0);

			WFEx.AddListUIElements(Ex.Translate("Subject:"), this, list, i++, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.Subject, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 350 }, this, list, i++, 0);

			WFEx.AddListUIElements(Ex.Translate("Message body:"), this, list, i++, 0);
			// The message body is the last row, so i is not advanced; its four-column span gives
			// the multiline box the full width.
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.MessageBody, System.Windows.Forms.HorizontalAlignment.Left) { ControlMultiline = true, ControlWidth = 350, ControlHeight = 40 }, this, list, i, 0).ColumnSpan = 4;
		}
	
		/// <summary>
		/// Empty because no field here enables or disables another.
		/// </summary>
		protected override void SetControlStatus(string name, Interfaces.IUniversalControl ctrl)
		{			
		}
	}
}
