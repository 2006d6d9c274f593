/// The purpose of this class is to Create list of UI elements
using System.Collections.Generic;
using System.Windows.Forms;
using landetro.NSM.ControlWrapers;
using landetro.NSM.CustomProperties;
using landetro.NSM.Interface;
using landetro.NSM.WinForms.Initerfaces;
using landetro.NSM.Interfaces;

namespace landetro.NSM.WinForms.Helpers
{
    /// <summary>
    /// Builds the settings form for a TCP port check: the port, an SSL checkbox, an optional
    /// command to send, an optional response string to look for, and a timeout. All inputs are
    /// bound to the model. SetControlStatus enables the dependent fields.
    /// </summary>
    public class TCPIP_UIHelper : CustomCheckPropetiesUIHelper<TCPIP_CustomProperties>
    {
      public TCPIP_UIHelper(TCPIP_CustomProperties model)
            : base(model)
        {
        }

      public override void CreateUIElements(List<IUIElement> list)
        {
            // Checkboxes and captions use a left padding of 5. The command and response boxes
            // under their checkboxes are indented to 25, and the padding is set back to 5 after
            // each indented row.
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            
            int i = 0;
            var m=base.Model;
            // The rows are 0 port, 1 SSL, 2 send-command checkbox, 3 command text, 4
            // check-response checkbox, 5 response text and 6 timeout.
            this.AddListUIElements(new object[]
            {
                Ex.Translate("Open a connection to the target computer(s) on port:"), 
                new TextBoxCW(this, ()=>m.Port, HorizontalAlignment.Right){ControlWidth=96}
            }, list, i++);
            this.AddListUIElements(new object[] 
            {
                new CheckBoxCW(this,()=>m.EncryptedConnection),
                "Requires an encrypted connection (SSL)"
            }, list, i++);
            this.AddListUIElements(new object[] 
            {
                new CheckBoxCW(this, ()=>m.SendCommandWhenConnected),
                Ex.Translate("Send command when connected:"),
                
            }, list, i++);

            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(25, 0, 0, 0);

            this.AddListUIElements(new TextBoxCW(this,  ()=>m.CommadText,HorizontalAlignment.Left){ControlWidth=330}, list, i++);

            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            this.AddListUIElements(new object[] 
            {
                new CheckBoxCW(this,()=>m.CheckResponseText),
                Ex.Translate("Response must include the following string (not case sensitive):"),
            }, list, i++);

            // Uses the same indent as the command box, plus a bottom padding of 1.
            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(25, 0, 0, 1); 

            this.AddListUIElements(new TextBoxCW(this, ()=>m.ResponseText,HorizontalAlignment.Left){ControlWidth=330}, list, i++);

            this.Context[WFEx.AM_CTX_BODY_PADDING] = new Padding(5, 0, 0, 0);
            this.AddListUIElements(new object[] 
            {
                Ex.Translate("Timeout:"),
                new TextBoxCW(this, ()=>m.TimeoutMs, HorizontalAlignment.Right){ControlWidth=50},
                Ex.Translate("milliseconds")

            }, list, i);
        }

      protected override void SetControlStatus(string name, IUniversalControl ctrl)
        {
            var m = base.Model;
            // The command box and the check-response checkbox are enabled only while the
            // send-command checkbox is ticked.
            if (Ex.OR(name, () => m.CommadText))
            {
                ctrl.Enabled = m.SendCommandWhenConnected;
            }
            // The response box needs both flags. For example, send ticked and check-response
            // unticked leaves the command box and the checkbox enabled but this box disabled.
            // Unticking send disables all three.
            if (Ex.OR(name, () => m.ResponseText))
            {
                ctrl.Enabled = m.SendCommandWhenConnected
                    && m.CheckResponseText
                    ;
            }
            if (Ex.OR(name, () => m.CheckResponseText))
            {
                ctrl.Enabled = m.SendCommandWhenConnected;
            }
        }
    }
}
