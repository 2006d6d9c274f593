using System.Windows.Forms;
using System.Drawing;
using System;
using System.Windows.Forms.Design;

namespace CalvaTro.UI.ToolStrips
{
    /// <summary>
    /// Type that represents a tabstripbutton.
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
    public class TabStripButton : ToolStripButton
    {
        #region Members

        /// <summary>
        /// True if the button is "selected", meaning the corresponding tab is viewable.
        /// </summary>
        private bool tabSelected;

        #endregion

        #region Properties

        /// <summary>
        /// Represents whether or not the button is representing the selected tab.
        /// </summary>
        public bool TabSelected
        {
            get
            {
                return this.tabSelected;
            }
            set
            {
                // Assigning the current value does nothing, so no repaint is triggered.
                if (this.tabSelected != value)
                {
                    ToolStrip parent = this.Parent;

                    // Without a parent, only this button's flag changes.
                    if (parent != null)
                    {
                        // Siblings are cleared through the field, not the property, so the setter
                        // does not recurse. At most one tab per strip is selected; after assigning
                        // false, none is.
                        for (int i = 0; i < parent.Items.Count; i++)
                        {
                            TabStripButton button = parent.Items[i] as TabStripButton;

                            if (button != null)
                            {
                                button.tabSelected = false;
                            }
                        }

                        // The parent draws the selected tab's border, so it must repaint when the
                        // selection moves.
                        parent.Invalidate();
                    }

                    this.tabSelected = value;
                }
            }
        }

        /// <summary>
        /// Gets the margin value set in the designer.
        /// </summary>
        protected override Padding DefaultMargin
        {
            get
            {
                // Adds 7 px to the left and right margins, e.g. a base left margin of 0 becomes 7.
                // Top and bottom stay as in the base.
                return new Padding(base.DefaultMargin.Left + 7, base.DefaultMargin.Top,
                    base.DefaultMargin.Right + 7, base.DefaultMargin.Bottom);
            }
        }

        /// <summary>
        /// Return a rectangle representing the dimensions of the item.
        /// </summary>
        public override Rectangle Bounds
        {
            get
            {
                // Reports 10 px more width than the layout gives, e.g. 60 becomes 70. The tab
                // renderer draws the selected tab and its shadow from these bounds.
                return new Rectangle(base.Bounds.X, base.Bounds.Y, base.Bounds.Width + 10, base.Bounds.Height);
            }
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// <see cref="System.Windows.Forms.ToolStripButton"/>
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            // Selection is updated before Click handlers run, so they already see this tab as
            // selected.
            this.TabSelected = true;
            base.OnClick(e);
        }

        /// <summary>
        /// <see cref="System.Windows.Forms.ToolStripButton"/>
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            // Make the button invalidate its parent (ToolStrip) as well as itself.
            // This solves the problem that the tabs don't repaint the correct borders.
            ToolStrip parent = this.Parent;

            if (parent != null)
            {
                parent.Invalidate();
            }

            base.OnMouseEnter(e);
        }

        /// <summary>
        /// <see cref="System.Windows.Forms.ToolStripButton"/>
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Make the button invalidate its parent (ToolStrip) as well as itself.
            // This solves the problem that the tabs don't repaint the correct borders.
            ToolStrip parent = this.Parent;

            if (parent != null)
            {
                parent.Invalidate();
            }

            base.OnMouseLeave(e);
        }
        #endregion
    }
}
