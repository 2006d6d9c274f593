/*
 * Builds the settings form for an SNMP query check. After the base class adds its elements, rows
 * are appended for port and timeout, the community string, the object ID, the expected data type,
 * and an operator with the value to compare. Captions and inputs share rows, and wide elements
 * span three or four columns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.Interfaces;

namespace landetro.NSM.WinForms.Helpers
{
    public class SNMP_UIHelper : CustomCheckPropetiesUIHelper<SNMP_CustomProperties>
    {
        public SNMP_UIHelper(SNMP_CustomProperties model)
            : base(model)
        {
        }

        public override void CreateUIElements(List<IUIElement> list)
        {
            base.CreateUIElements(list);
            var m = base.Model;

            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(0, 5, 0, 0);
            int i = 0;

            // Headings span four columns so they are not confined to the first column.
            this.AddListUIElements(Ex.Translate("Connect using the following parameters:"), list, i++)
                .ColumnSpan = 4;


            // Row 1 packs the port, its hint, a spacer, the timeout and its unit into one sequence
            // spanning three columns.
            this.AddListUIElements(new object[]{
    Ex.Translate("Port:"),
    new TextBoxCW(this, () => m.Port, HorizontalAlignment.Right){ControlWidth=50},
    Ex.Translate("(usually port 161)"),
    "  ",
    Ex.Translate("Timeout:"),
    new TextBoxCW(this, () => m.TimeoutMs, HorizontalAlignment.Right){ControlWidth=50},
    Ex.Translate("milliseconds"),

}, list, i++).ColumnSpan = 3;


            // The caption goes to column 0 of row 2. The post-increment on the next call keeps the
            // community-string box on the same row, in column 1, before i moves on.
            this.AddListUIElements(Ex.Translate("Community string:"), list, i);
            this.AddListUIElements(new TextBoxCW(this, () => m.CommunityString,
                HorizontalAlignment.Left) { ControlWidth = 355 }, list, i++, 1).ColumnSpan = 4;

            this.AddListUIElements(Ex.Translate("When connected perform the following query:"), list, i++).ColumnSpan = 4;





            this.AddListUIElements(Ex.Translate("OID (Object ID)"), list, i);
            // Follows the same pattern as the community row, so the OID caption and box share row
            // 4.
            this.AddListUIElements(new TextBoxCW(this, () => m.ObjectID,
                HorizontalAlignment.Left) { ControlWidth = 355 }, list, i++, 1).ColumnSpan = 4;



            // Row 5 ends with "and", leading into the operator row that follows.
            this.AddListUIElements(new object[]{    
                Ex.Translate("OID Data is:"),
                new EnumToComboCW<SNMP_DataTypes>(this, () => m.DataType){ControlWidth=121},
                Ex.Translate(" data type, and"),
                
    }, list, i).ColumnSpan = 4;
            i++;

               this.AddListUIElements(new object[]
            {
                new EnumToComboCW<SNMP_Operators>(this, () => m.Operator),
                " ",
                new TextBoxCW(this, () => m.Value,HorizontalAlignment.Left){ControlWidth=224},
            }, list, i).ColumnSpan = 4;
               // Advances past the last row; nothing is added after it.
               i++;
        }
    
    }
}
