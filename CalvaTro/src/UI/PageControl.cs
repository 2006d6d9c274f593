using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalvaTro.UI
{
    /// <summary>
    /// Base of every page and page part: a navigation column on the left (navigationControl, whose
    /// top is panelPlaceHolder), a splitter, and the page content (panelPageContent). The framework
    /// sets ID, Framework and, for a page part, MainPageId and MainPageCaption when it loads the
    /// page; it calls OnSelect and OnLeave as the page is shown and left, and OnRequest for each
    /// request sent to the page.
    /// </summary>
    public class PageControl : UserControl, IPage
    {
        private string id;
        private string caption;
        private string toolTipText = "";
        private string mainPageCaption;
        private string mainPageId;
        private Icon icon;
        private IFramework framework;

        protected NavigationControl navigationControl;
        protected Panel panelPlaceHolder;
        protected Splitter splitter;
        protected Panel panelPageContent;

        public PageControl()
        {
            InitializeComponent();
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        public string ToolTipText
        {
            get { return toolTipText; }
            set { toolTipText = value; }
        }

        /// <summary>
        /// For a page part, the caption of the page that shows it.
        /// </summary>
        public string MainPageCaption
        {
            get { return mainPageCaption; }
            set { mainPageCaption = value; }
        }

        /// <summary>
        /// For a page part, the id of the page that shows it.
        /// </summary>
        public string MainPageId
        {
            get { return mainPageId; }
            set { mainPageId = value; }
        }

        public Icon Icon
        {
            get { return icon; }
            set { icon = value; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IFramework Framework
        {
            get { return framework; }
            set { framework = value; }
        }

        /// <summary>
        /// The width of the navigation column; the tab bar carries it from page to page.
        /// </summary>
        public int SplitterPosition
        {
            get { return navigationControl.Width; }
            set
            {
                if (value >= 0)
                    navigationControl.Width = value;
            }
        }

        public virtual void OnSelect()
        {
        }

        public virtual void OnLeave()
        {
        }

        /// <summary>
        /// Handles a request another page or the framework sends; the result goes back to the
        /// sender. The base handles none and returns null.
        /// </summary>
        public virtual object OnRequest(string senderId, string method, params object[] list)
        {
            return null;
        }

        public virtual bool ContainsPagePart(string id)
        {
            return false;
        }

        /// <summary>
        /// Shows one of the page's parts; a page without parts ignores it.
        /// </summary>
        public virtual void SelectPagePart(string id)
        {
        }

        private void InitializeComponent()
        {
            this.navigationControl = new NavigationControl();
            this.panelPlaceHolder = new Panel();
            this.splitter = new Splitter();
            this.panelPageContent = new Panel();
            this.navigationControl.SuspendLayout();
            this.SuspendLayout();
            this.panelPlaceHolder.Name = "panelPlaceHolder";
            this.panelPlaceHolder.Size = new Size(232, 8);
            this.panelPlaceHolder.Dock = DockStyle.Top;
            this.navigationControl.Controls.Add(this.panelPlaceHolder);
            this.navigationControl.AutoScroll = true;
            this.navigationControl.Dock = DockStyle.Left;
            this.navigationControl.Name = "navigationControl";
            this.navigationControl.Width = 232;
            this.splitter.Dock = DockStyle.Left;
            this.splitter.Name = "splitter";
            this.splitter.Width = 3;
            this.panelPageContent.BackColor = Color.White;
            this.panelPageContent.Dock = DockStyle.Fill;
            this.panelPageContent.Name = "panelPageContent";
            // The last control added docks first: navigation, splitter, then the content fills the
            // rest.
            this.Controls.Add(this.panelPageContent);
            this.Controls.Add(this.splitter);
            this.Controls.Add(this.navigationControl);
            this.Name = "PageControl";
            this.Size = new Size(800, 500);
            this.navigationControl.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }

    /// <summary>
    /// A page whose content pane shows one page part at a time (ActivePagePart), the part chosen
    /// in the page's own navigation.
    /// </summary>
    public class CompositePageControl : PageControl
    {
        private PageControl activePagePart;

        /// <summary>
        /// The page part shown in the content pane, left with OnLeave when another replaces it;
        /// null leaves the pane empty.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PageControl ActivePagePart
        {
            get { return activePagePart; }
            set
            {
                if (value == activePagePart)
                    return;
                if (activePagePart != null)
                {
                    activePagePart.OnLeave();
                    panelPageContent.Controls.Remove(activePagePart);
                }
                activePagePart = value;
                if (activePagePart != null)
                {
                    activePagePart.Dock = DockStyle.Fill;
                    panelPageContent.Controls.Add(activePagePart);
                    activePagePart.BringToFront();
                    activePagePart.OnSelect();
                }
            }
        }

        public override void OnSelect()
        {
            base.OnSelect();
            if (activePagePart != null)
                activePagePart.OnSelect();
        }

        public override void OnLeave()
        {
            if (activePagePart != null)
                activePagePart.OnLeave();
            base.OnLeave();
        }
    }
}
