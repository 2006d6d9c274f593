using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// A titled panel of a page's navigation column; subclasses add their content below
    /// labelTitle.
    /// </summary>
    [ToolboxItem(false)]
    public class NavigationPanel : UserControl
    {
        protected Label labelTitle;

        public NavigationPanel()
        {
            this.labelTitle = new Label();
            this.SuspendLayout();
            this.labelTitle.Dock = DockStyle.Top;
            this.labelTitle.Font = new Font(this.Font, FontStyle.Bold);
            this.labelTitle.Height = 22;
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Padding = new Padding(4, 0, 0, 0);
            this.labelTitle.TextAlign = ContentAlignment.MiddleLeft;
            this.Controls.Add(this.labelTitle);
            this.BackColor = SystemColors.Window;
            this.Name = "NavigationPanel";
            this.Size = new Size(232, 100);
            this.ResumeLayout(false);
        }

        [Localizable(true)]
        public string Title
        {
            get { return labelTitle.Text; }
            set { labelTitle.Text = value; }
        }
    }

    /// <summary>
    /// A navigation panel listing action links (ActionsList) one under the other, below the title
    /// (a link's Location is relative to the area under the title); a link that StartsGroup gets a
    /// gap before it. The list is laid out again whenever it changes, and by RefreshList after
    /// links were changed.
    /// </summary>
    [ToolboxItem(false)]
    public class ActionsNavigationPanel : NavigationPanel
    {
        private const int LinkIndent = 10;
        private const int LinkSpacing = 2;
        private const int GroupSpacing = 8;

        private CollectionEx<ActionLinkLabel> actionsList = new CollectionEx<ActionLinkLabel>();
        private Panel panelLinks = new Panel();

        public ActionsNavigationPanel()
        {
            panelLinks.Dock = DockStyle.Fill;
            this.Controls.Add(panelLinks);
            panelLinks.BringToFront();
            actionsList.Change += delegate { RefreshList(); };
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CollectionEx<ActionLinkLabel> ActionsList
        {
            get { return actionsList; }
        }

        public void RefreshList()
        {
            this.SuspendLayout();
            Control[] controls = new Control[panelLinks.Controls.Count];
            panelLinks.Controls.CopyTo(controls, 0);
            foreach (Control control in controls)
            {
                if (control is ActionLinkLabel && !actionsList.Contains((ActionLinkLabel)control))
                    panelLinks.Controls.Remove(control);
            }
            int y = LinkSpacing;
            foreach (ActionLinkLabel link in actionsList)
            {
                if (link.StartsGroup)
                    y += GroupSpacing;
                if (link.Parent != panelLinks)
                    panelLinks.Controls.Add(link);
                link.Location = new Point(LinkIndent, y);
                y += link.Height + LinkSpacing;
            }
            this.Height = labelTitle.Height + y + LinkSpacing;
            this.ResumeLayout(true);
        }
    }
}
