/*
 * Shows labelled port and timeout text boxes for an NTP check, with a milliseconds caption in
 * column 2 of the timeout row. It calls base.CreateUIElements first, then sets padding and adds
 * its rows starting from i = 0. There is no SetControlStatus override, so no control here depends
 * on another.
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
	public class NTPTimeServer_UIHelper : CustomCheckPropetiesUIHelper<NTPTimeServer_CustomProperties>
	{
		public NTPTimeServer_UIHelper(NTPTimeServer_CustomProperties model) : base(model)
		{
		}

		public override void CreateUIElements(System.Collections.Generic.List<IUIElement> list)
		{
			// The base call runs first, so anything it adds to list comes before these rows.
			base.CreateUIElements(list);

			var m = Model;
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 5, 0, 0);

			int i = 0;
			WFEx.AddListUIElements(Ex.Translate("Port:"), this, list, i, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.Port, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, this, list, i, 1);
			i++;

			WFEx.AddListUIElements(Ex.Translate("Timeout:"), this, list, i, 0);
			WFEx.AddListUIElements(new TextBoxCW(this, () => m.TimeoutMs, System.Windows.Forms.HorizontalAlignment.Right) { ControlWidth = 50 }, this, list, i, 1);
			WFEx.AddListUIElements(Ex.Translate("milliseconds"), this, list, i, 2);
		}
	}
}
