/*
 * Builds the settings form for a ping check. After the base class adds its own elements, four rows
 * are appended: the ping type, the number of echo requests, the minimum number of replies and the
 * per-reply timeout in milliseconds. Each row is a sentence of translated text around one bound
 * control.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Initerfaces;

namespace landetro.NSM.WinForms.Helpers
{
    public class Ping_UIHelper : CustomCheckPropetiesUIHelper<Ping_CustomProperties>
    {
        public Ping_UIHelper(Ping_CustomProperties model)
            : base(model)
        {
        }

        public override void CreateUIElements(List<IUIElement> list)
        {
           
            // The base class adds its elements to the list first, so the rows below come after
            // them.
            base.CreateUIElements(list);
            var m = Model;
            // Row 0 is added with a top padding of 10. From row 1 on, the Context holds a top
            // padding of 5.
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(0, 10, 0, 0);
            int i = 0;
            this.AddListUIElements(new object[] 
                {
                    Ex.Translate("Make sure you"),
                    new EnumToComboCW<icmp_PingTypes>(this, ()=>m.PingType),
                    Ex.Translate("ping the target computer(s)")
                }, list, i++);
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(0, 5, 0, 0);

            // Counts and timeout use right-aligned boxes: 60 wide for the two counts and 50 for
            // the timeout.
            this.AddListUIElements(new object[] 
                {
                    Ex.Translate("Send"),
                    new TextBoxCW(this, ()=>m.SendCount, HorizontalAlignment.Right){ControlWidth=60},
                    Ex.Translate("echo request(s)")
                }, list, i++);
            this.AddListUIElements(new object[] 
                {
                    Ex.Translate("Ensure that at least"),
                    new TextBoxCW(this,()=>m.Receive_Count, HorizontalAlignment.Right){ControlWidth=60},
                    Ex.Translate( "replies are received")
                }, list, i++);
            // Row 3 is the last, so i is passed without incrementing.
            this.AddListUIElements(new object[] 
                {
                     Ex.Translate( "Timeout for each reply:"),
                    new TextBoxCW(this,()=>m.TimeOutInMs, HorizontalAlignment.Right){ControlWidth=50},
                     Ex.Translate("ms")
                }, list, i);
        }

        /// <summary>
        /// Empty override, so no control here is enabled or disabled according to another.
        /// </summary>
        protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
        }
    }
}
