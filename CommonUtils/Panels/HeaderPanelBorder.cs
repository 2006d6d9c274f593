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
            foreach (LinkLabel link in new LinkLabel[] { linkHelp, linkQLConsole })
            {
                link.AutoSize = true;
                link.Dock = DockStyle.Right;
                link.Padding = new Padding(4, 7, 4, 0);
                link.LinkColor = Color.RoyalBlue;
                Controls.Add(link);
            }
            linkHelp.LinkClicked += delegate { if (ShowHelpClick != null) ShowHelpClick(this, EventArgs.Empty); };
            linkQLConsole.LinkClicked += delegate { if (ShowQLConsoleClick != null) ShowQLConsoleClick(this, EventArgs.Empty); };
            Height = 28;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }
    }
}
