/*
 * Builds a property page when it is bound, using elements created by the helper. Each element's
 * control goes into a grid that is sized from the elements, is bound to the model's binding source
 * and gets the shared tooltip. The grid sits in the designer's fill-docked panel. The base Bind
 * runs first, so the header, note and test strip are set up before the grid is filled.
 */
using System.Collections.Generic;
using System.Windows.Forms;

using landetro.NSM.WinForms.Controls;
using landetro.NSM.WinForms.Helpers;
using landetro.NSM.UIElements;
using landetro.NSM.WinForms.Initerfaces;

namespace landetro.NSM.WinForms.StandardUI
{
    public partial class AutoDesignUI : CustomPropertiesBaseUI
    {
        public AutoDesignUI()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Base binding runs before anything else here. The panel's layout is suspended while the
        /// grid is filled, so it is laid out once when the finally block resumes it.
        /// </summary>
        protected override void Bind(UIHelper uiHelper)
        {
            base.Bind(uiHelper);
            mainPanel.SuspendLayout();

            DoubleBufferedTableLayoutPanel tableLayoutPanel
                = new DoubleBufferedTableLayoutPanel();

            // A model without an icon keeps the header image the base constructor set.
            if (uiHelper.ModelIcon != null)
                SetHeaderImage(uiHelper.ModelIcon);

            try
            {
                tableLayoutPanel.Padding = new Padding(0);
                tableLayoutPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                tableLayoutPanel.AutoSize = true;
                tableLayoutPanel.Dock = DockStyle.Fill;
                tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
                // The table is in the page before its controls are bound, so that their bindings
                // find the page's binding context (Mono binds a control only when it is added).
                mainPanel.Controls.Add(tableLayoutPanel);
                List<IUIElement> uiElements
                    = new List<IUIElement>();

                uiHelper.CreateUIElements(uiElements);

                // Row and column counts come from the elements themselves. One default style is
                // added per row and per column, so every row and column index an element names has
                // a style.
                int rows = WFEx.GetRowCount(uiElements),
                    cols = WFEx.GetColumnCount(uiElements);

                tableLayoutPanel.RowCount = rows;
                tableLayoutPanel.ColumnCount = cols;
                for (int i = 0; i < rows; i++)
                    tableLayoutPanel.RowStyles.Add(new RowStyle());
                for (int i = 0; i < cols; i++)
                    tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());

                foreach (var uiElement in uiElements)
                {
                    tableLayoutPanel.Controls.Add(uiElement.Control, uiElement.Column, uiElement.Row);
                    tableLayoutPanel.SetRowSpan(uiElement.Control, uiElement.RowSpan);
                    tableLayoutPanel.SetColumnSpan(uiElement.Control, uiElement.ColumnSpan);

                    // Binding comes after the control is placed in the table, which is already in
                    // the page.
                    uiElement.Bind(uiHelper.ModelBindingSource);
                    uiElement.AssignTooltip(uiHelper.ToolTip);
                }
                // This runs after the loop, so every element is already bound when the model
                // raises change notifications for all its properties.
                Ex.As<landetro.NSM.Interfaces.IExNotifyPropertyChanged>(ObjectModel).RaiseAllPropertiesChanged();
            }
            finally
            {
                // Layout resumes even if building the elements throws.
                mainPanel.ResumeLayout();
            }
        }
    }
}
