/*
 * Builds the SQL Server check panel. It holds the instance name, an option to check only the
 * connection, and a statement whose result is compared within a chosen database. SetControlStatus
 * ties the checkbox to the query controls: while CheckOnlyOpenConnection is set, the statement,
 * database, check type and expected result are disabled.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using System.Linq.Expressions;
using landetro.NSM.CommonClasses;
using landetro.NSM.WinForms;
using landetro.NSM.CustomProperties;
using landetro.NSM.ControlWrapers;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.Interface;
using Ex = landetro.NSM.Ex;
using WFEx = landetro.NSM.WFEx;

namespace landetro.NSM.WinForms.Helpers
{
    public class SQLServer_UIHelper : CustomCheckPropetiesUIHelper<SQLServer_CustomProperties>
    {

        // Construction
        public SQLServer_UIHelper(SQLServer_CustomProperties model) : base(model) { }


    // Public methods

        public override void CreateUIElements(List<IUIElement> list)
        {

            SQLServer_CustomProperties m = this.Model;

            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 5, 0, 0);

            int indexRow = 0;

            WFEx.AddListUIElements(new object[] { Ex.Translate("SQL instance:"), 
                new TextBoxCW(this, () => m.SqlInstance, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 272 } }, 
                this, list, indexRow++, 0);

            // The checkbox and its caption share row 1.
            WFEx.AddListUIElements(new object[] { new CheckBoxCW(this, () => m.CheckOnlyOpenConnection), Ex.Translate("Check only open connection") }, this, list, indexRow++, 0);

            // The top padding drops from 5 to 3 for the statement block that follows.
            Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 3, 0, 0);
            WFEx.AddListUIElements(Ex.Translate("Check if the result of the following SQL statement"), this, list, indexRow++, 0);

            WFEx.AddListUIElements(new TextBoxCW(this, () => m.SQLStatement, System.Windows.Forms.HorizontalAlignment.Left) { ControlMultiline = true, ControlHeight = 60, ControlWidth = 340 }, this, list, indexRow++, 0);
            WFEx.AddListUIElements(Ex.Translate("in the database"), this, list, indexRow++, 0);
            WFEx.AddListUIElements(new TextBoxCW(this, () => m.DatabaseName, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 340 }, this, list, indexRow++, 0);
            // The check-type combo and the expected SQLResult make up the last row, finishing the
            // sentence begun by the captions above.
            WFEx.AddListUIElements(new object[] { new EnumToComboCW<SQLCheckTypes>(this, () => m.SQLCheckType), " ", new TextBoxCW(this, () => m.SQLResult, System.Windows.Forms.HorizontalAlignment.Left) { ControlWidth = 209 } }, 
                this, list, indexRow++, 0);
        }

        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {

            SQLServer_CustomProperties m = this.Model;

            // For example, with CheckOnlyOpenConnection true all four controls get Enabled false,
            // and with false they are enabled; the instance box and the checkbox match none of the
            // names, so they are left alone.
            if (Ex.OR(name, () => m.SQLStatement,
                            () => m.DatabaseName,
                            () => m.SQLCheckType,
                            () => m.SQLResult))
                ctrl.Enabled = !m.CheckOnlyOpenConnection;

        }

    }
}
