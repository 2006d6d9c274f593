/*
 * Wraps a Label that shows fixed text given at construction, with no model property. It can
 * register itself in UIHelper.Controls under a key so it can be found there, and it gives itself a
 * tooltip that repeats its text. The tooltip helps when ControlAutoSize is turned off and
 * AutoEllipsis cuts the text short.
 */
using System.Drawing;
using System.Windows.Forms;
using landetro.NSM.Interfaces;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Misc;

namespace landetro.NSM.ControlWrapers
{
    public class LabelCW : UIControlWrapper<Label>
    {
        public LabelCW(UIHelper uiHelper, string text)
            : base(uiHelper, string.Empty)
        {
            TheControl.Text = text;
        }

        string _uiControlsKey = string.Empty;
        /// <summary>
        /// Changing the key moves the registration: any entry under the old key is removed, then a
        /// new UniversalControl wrapping this label is stored under the new key. A null or blank
        /// key only unregisters the label. Assigning through the indexer replaces whatever another
        /// control had stored under that key.
        /// </summary>
        public string UIControlsKey
        {
            get
            {
                return _uiControlsKey;
            }
            set
            {
                if (!string.IsNullOrWhiteSpace(_uiControlsKey) && UIHelper.Controls.ContainsKey(_uiControlsKey))
                    UIHelper.Controls.Remove(_uiControlsKey);

                _uiControlsKey = value;
                if (!string.IsNullOrWhiteSpace(_uiControlsKey))
                {
                    UIHelper.Controls[_uiControlsKey] = new UniversalControl(this);
                }
            }
        }

        public override void AssignTooltip(ToolTip toolTip)
        {
            string captionToolTip = string.Empty;
            // Only a label without a property name gets its text as a tooltip; the as-cast on this
            // cannot yield null here.
            if (string.IsNullOrWhiteSpace(this.PropertyName))
            {
                var control = this as LabelCW;
                if (control != null)
                {
                    captionToolTip = control.TheControl.Text;
                }
            }

            // Empty text sets no tooltip at all.
            if (string.IsNullOrWhiteSpace(captionToolTip))
                return;

            toolTip.SetToolTip(this.TheControl, captionToolTip);
        }

        public override void CustomInit()
        {
            // The padding is set on the wrapper, not on the Label, and adds 2 pixels above it.
            this.Padding = new Padding(0, 2, 0, 0);
            TheControl.AutoEllipsis = true;
            TheControl.AutoSize = true;
            TheControl.TextAlign = ContentAlignment.TopLeft;
        }

        public bool ControlAutoSize { get { return TheControl.AutoSize; } set { TheControl.AutoSize = value; } }
        public Color ControlBackColor { get { return TheControl.BackColor; } set { TheControl.BackColor = value; } }
        public Color ControlForeColor { get { return TheControl.ForeColor; } set { TheControl.ForeColor = value; } }
        public override string BindingPropertyName
        {
            get { return string.Empty; }
        }
    }
}
