using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUtils.Panels
{
    /// <summary>
    /// The strip at the top of a page's content with a line under it and, on the right, the links
    /// to the help and to the quick launch console.
    /// </summary>
    public class HeaderPanelBorder : Panel
    {
        private LinkLabel linkQLConsole = new LinkLabel();
        private LinkLabel linkHelp = new LinkLabel();

        public event EventHandler ShowHelpClick;

        public event EventHandler ShowQLConsoleClick;

        public HeaderPanelBorder()
        {
            linkHelp.Name = "linkHelp";
            linkHelp.Text = "Help";
            linkQLConsole.Name = "linkQLConsole";
            linkQLConsole.Text = "Quick Launch Console";
            FlowLayoutPanel links = new FlowLayoutPanel();
            links.Dock = DockStyle.Right;
            links.AutoSize = true;
            links.WrapContents = false;
            links.Padding = new Padding(0, 6, 6, 0);
            foreach (LinkLabel link in new LinkLabel[] { linkHelp, linkQLConsole })
            {
                link.AutoSize = true;
                link.LinkColor = Color.RoyalBlue;
                links.Controls.Add(link);
            }
            Label line = new Label();
            line.Dock = DockStyle.Bottom;
            line.Height = 1;
            line.BackColor = SystemColors.ControlDark;
            // The line docks first, so the links stand above it.
            Controls.Add(links);
            Controls.Add(line);
            linkHelp.LinkClicked += delegate { if (ShowHelpClick != null) ShowHelpClick(this, EventArgs.Empty); };
            linkQLConsole.LinkClicked += delegate { if (ShowQLConsoleClick != null) ShowQLConsoleClick(this, EventArgs.Empty); };
            Height = 28;
        }
    }
}
