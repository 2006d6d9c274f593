using System.Drawing;

namespace CalvaTro.Data
{
    /// <summary>
    /// What the tab bar shows of a page before the page itself is loaded: its id, caption and
    /// icon, as the framework configuration gives them.
    /// </summary>
    public class BasicPageData
    {
        public BasicPageData(string id, string caption, Icon icon)
        {
            ID = id;
            Caption = caption;
            Icon = icon;
        }

        public string ID { get; private set; }

        public string Caption { get; private set; }

        public Icon Icon { get; private set; }
    }
}
