/*
 * Builds the settings form for a DNS check. It starts with a heading spanning four columns.
 * Labelled rows follow: an enum combo for the record type, text boxes for the host or domain and
 * the expected record values, and a combo for how those values are interpreted. Each label goes in
 * column 0 and its control in column 1 of the same row, and the counter i moves on once a row is
 * complete.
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
	public class DNSServer_UIHelper : CustomCheckPropetiesUIHelper<DNSServer_CustomProperties>
	{
		public DNSServer_UIHelper(DNSServer_CustomProperties model) : base(model)
		{
		}

		public override void CreateUIElements(System.Collections.Generic.List<IUIElement> list)
		{
			// Padding is stored in the shared Context before any element is added, so it is
			// already in place for every row this method builds.
			Context[WFEx.AM_CTX_BODY_PADDING] = new System.Windows.Forms.Padding(5, 5, 0, 1);

			int i = 0;
			var m = Model;

			WFEx.AddListUIElements(Ex.Translate("Check that the DNS server returns all of the specified values."),
				this, list, i, 0).ColumnSpan = 4;
			i++;

			WFEx.AddListUIElements(Ex.Translate("Type of record:"), this, list, i, 0);

			WFEx.AddListUIElements(
				new EnumToComboCW<DNSRecordTypes>(this, () => m.DNSRecordType) { ControlWidth = 220 },
				this, list, i++, 1);


			WFEx.AddListUIElements(Ex.Translate("Host/Domain to query:"), this, list, i, 0);
			WFEx.AddListUIElements(
				new TextBoxCW(this, () => m.HostOrDomainToQuery, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 220 },
				this, list, i, 1);


			// Advanced separately here rather than inline, because both the label and the text box
			// above had to share the same row value.
			i++;

			WFEx.AddListUIElements(Ex.Translate("Record values:"), this, list, i, 0);
			WFEx.AddListUIElements(
				new TextBoxCW(this, () => m.RecordValues, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 220 },
				this, list, i, 1);
			i++;

			WFEx.AddListUIElements(Ex.Translate("Interpretation of values:"), this, list, i, 0);
			WFEx.AddListUIElements(
				new EnumToComboCW<InterpretationTypes>(this, () => m.InterpretationType) { ControlWidth = 220, ControlDropDownWidth = 310 },
				this, list, i, 1);
		}


		/// <summary>
		/// Left empty because none of the DNS fields depends on another, so no control is enabled
		/// or disabled here.
		/// </summary>
		protected override void SetControlStatus(string name, IUniversalControl ctrl)
		{
		}
	}
}
