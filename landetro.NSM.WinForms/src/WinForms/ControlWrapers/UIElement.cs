using System.Linq;
using System.Windows.Forms;
using landetro.NSM.Interface;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.WinForms.Initerfaces;

namespace landetro.NSM.WinForms.ControlWrapers
{
    /// <summary>
    /// One cell of an automatically laid out editor (AutoDesignUI): the controls given, side by
    /// side (one row of a table), indented by the row padding the helper's context holds when the cell is made
    /// (Constants.ROW_PADDING_CTX_ID).
    /// </summary>
    public class UIElement : IUIElement
    {
        private readonly UIHelper uiHelper;
        private readonly IUIControl[] controls;
        private readonly Control control;

        public UIElement(UIHelper uiHelper, IUIControl[] controls, int row, int column)
        {
            this.uiHelper = uiHelper;
            this.controls = controls;
            Row = row;
            Column = column;
            ColumnSpan = 1;
            RowSpan = 1;

            TableLayoutPanel panel = new TableLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                RowCount = 1,
                ColumnCount = controls.Length,
                Margin = new Padding(0),
                Padding = WFEx.GetValue<Padding>(uiHelper.Context, Constants.ROW_PADDING_CTX_ID, new Padding(0))
            };
            panel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            for (int i = 0; i < controls.Length; i++)
            {
                panel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                panel.Controls.Add(controls[i].BoxControl, i, 0);
            }
            control = panel;
        }

        public IUIControl[] ControlsWrapper
        {
            get { return controls; }
        }

        public int Row { get; private set; }
        public int Column { get; private set; }
        public int ColumnSpan { get; set; }
        public int RowSpan { get; set; }

        public Control Control
        {
            get { return control; }
        }

        /// <summary>
        /// Binds each bindable control to the binding source, the helper's model when it is null.
        /// </summary>
        public void Bind(object bindingSource)
        {
            foreach (IUIControlWrapper wrapper in controls.OfType<IUIControlWrapper>())
                wrapper.Bind(bindingSource ?? uiHelper.ModelBindingSource);
        }

        public void AssignTooltip(ToolTip toolTip)
        {
            foreach (IUIControl item in controls)
                item.AssignTooltip(toolTip);
        }
    }
}
