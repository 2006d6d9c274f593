/*
 * Builds the settings pages for HTTP and FTP checks: each helper wraps a check's properties model,
 * adds rows of label strings and control wrappers to the caller's list, and decides which of those
 * controls are enabled. Each wrapper is handed a lambda that selects the model property it shows.
 * CreateUIElements numbers rows with a local counter and stores a body padding in the shared
 * Context before each group of rows, which indents the options that depend on the row above them.
 * SetControlStatus receives a property name and its control, and sets Enabled from the model's
 * current values. A control whose name matches no rule keeps its state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.Properties;
using landetro.NSM.WinForms.Initerfaces;

namespace landetro.NSM.WinForms.Helpers
{
    public class HTTP_UIHelper : CustomCheckPropetiesUIHelper<CheckHTTP_CustomProperties>
    {
        public HTTP_UIHelper(CheckHTTP_CustomProperties model) : base(model)
        {}

        public override void CreateUIElements(List<IUIElement> list)
        {
            // The padding stays in Context until it is set again. A left offset of 5 is used for
            // top-level rows and 15 for dependent rows.
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            // Post-increment passes the current index to each call and then advances it, so the
            // host row is 0, the check-type radio row is 1, the operator row is 2 and the string
            // row is 3.
            int indexRow = 0;
            CheckHTTP_CustomProperties m = Model;
            
            WFEx.AddListUIElements(new object[] { Ex.Translate("Host"), new WatermarkTextBoxCW(this, () => m.Host, HorizontalAlignment.Left) { WatermarkText="domainname.com:100", ControlWidth = 320 } }, this, list, indexRow++, 0);
            WFEx.AddListUIElements(new EnumToRadioCW<CheckHTTP_CheckTypes>(this, () => m.CheckType), this, list, indexRow++, 0);

            // The operator and string rows are indented because SetControlStatus ties both of them
            // to the CheckType chosen in the radio row above.
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 0);
            WFEx.AddListUIElements(new object[] { new EnumToRadioCW<CheckHTTP_CheckStringOnPage_Operators>(this, () => m.CheckStringOperator) }, this, list, indexRow++, 0);
            WFEx.AddListUIElements(new object[] { new TextBoxCW(this, () => m.StringToCheck, HorizontalAlignment.Left){ControlWidth = 340} }, this, list, indexRow++, 0);

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(0, 2, 0, 0);
            // AddSeparatorCW takes indexRow by ref and may change it. The increment that follows
            // moves one more row down before the option checkboxes.
            WFEx.AddSeparatorCW(this, list, ref indexRow);

            indexRow++;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            // Wrappers and label strings share one row, with the " " string between the two
            // checkbox-and-label pairs.
            WFEx.AddListUIElements(new object[] { new CheckBoxCW(this, () => m.UseServerVerification), Ex.Translate("Use server verification (https) for this site"), " ", new CheckBoxCW(this, () => m.UseProxyServer), Ex.Translate("Use proxy server") }, this, list, indexRow++, 0);
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            WFEx.AddListUIElements(new object[] { new CheckBoxCW(this, () => m.UseAuthentication), Ex.Translate("Use http web site authentication") }, this, list, indexRow++, 0);
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 0, 0, 0);
            // This is the last row, so indexRow is passed without an increment.
            WFEx.AddListUIElements(new object[] { new WatermarkTextBoxCW(this, () => m.UserName, HorizontalAlignment.Left) { WatermarkText = Ex.Translate("user name"), ControlWidth = 152 }, " ", new WatermarkTextBoxCW(this, () => m.Password, HorizontalAlignment.Left) { WatermarkText = Ex.Translate("password"), ControlPasswordChar = '*', ControlWidth = 152 } }, this, list, indexRow, 0);
        }

        /// <summary>
        /// The name tests are separate ifs, not else-if. Example: when CheckType is CheckResponse,
        /// both the operator and the string-to-check controls are disabled, and any other type
        /// enables them.
        /// </summary>
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
            CheckHTTP_CustomProperties m = Model;
            // The match is an exact, case-sensitive ordinal compare against the name that Ex.N
            // returns for the property.
            if (string.CompareOrdinal(name, Ex.N(() => m.CheckStringOperator)) == 0)
            {
                ctrl.Enabled = m.CheckType != CheckHTTP_CheckTypes.CheckResponse;
            }
            if (string.CompareOrdinal(name, Ex.N(() => m.StringToCheck)) == 0)
            {
                ctrl.Enabled = m.CheckType != CheckHTTP_CheckTypes.CheckResponse;
            }

            // When Ex.OR passes for the name with the UserName and Password selectors, those
            // credential fields follow UseAuthentication.
            if (Ex.OR(name, () => m.UserName, () => m.Password))
            {
                ctrl.Enabled = m.UseAuthentication;
            }
        }
    }

    /// <summary>
    /// Follows the HTTP pattern without check types or a separator: host, proxy and authentication
    /// rows at offset 5, then the credentials row indented to 15.
    /// </summary>
    public class FTP_UIHelper : CustomCheckPropetiesUIHelper<CheckFTP_CustomProperties>
    {
        public FTP_UIHelper(CheckFTP_CustomProperties model) : base(model)
        { }

        public override void CreateUIElements(List<IUIElement> list)
        {
            CheckFTP_CustomProperties m = Model;
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);
            int indexRow = 0;
            WFEx.AddListUIElements(new object[] { Ex.Translate("Host"), new WatermarkTextBoxCW(this, () => m.Host, HorizontalAlignment.Left) { WatermarkText = "ftp://domainname.com:100", ControlWidth = 320 } }, this, list, indexRow++, 0);
            WFEx.AddListUIElements(new object[] { new CheckBoxCW(this, () => m.UseProxyServer), Ex.Translate("Use proxy server.") }, this, list, indexRow++, 0);
            WFEx.AddListUIElements(new object[] { new CheckBoxCW(this, () => m.UseAuthentication), Ex.Translate("Use FTP site authentication.") }, this, list, indexRow++, 0);
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(15, 5, 0, 0);
            WFEx.AddListUIElements(new object[] { new WatermarkTextBoxCW(this, () => m.UserName, HorizontalAlignment.Left) { WatermarkText = Ex.Translate("user name"), ControlWidth = 152 }, " ", new WatermarkTextBoxCW(this, () => m.Password, HorizontalAlignment.Left) { WatermarkText = Ex.Translate("password"), ControlPasswordChar = '*', ControlWidth = 152 } }, this, list, indexRow, 0);
        }

        /// <summary>
        /// Only the credential fields have a rule: they are enabled exactly when UseAuthentication
        /// is true. All other controls are left untouched.
        /// </summary>
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
            CheckFTP_CustomProperties m = Model;
            if (Ex.OR(name, () => m.UserName, () => m.Password))
            {
                ctrl.Enabled = m.UseAuthentication;
            }
        }
    }
}
