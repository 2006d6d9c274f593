/*
 * Declares what every page exposes: its identity and display text, an icon, the caption and ID of
 * its main page, the framework it belongs to, a splitter position, and hooks for being selected,
 * being left and choosing a page part.
 */
using System.Drawing;


namespace CalvaTro.UI
{
    internal interface IPage
    {
        string ID
        {
            get;
            set;
        }

        string Caption
        {
            get;
            set;
        }

        string ToolTipText
        {
            get;
            set;
        }

        string MainPageCaption
        {
            get;
            set;
        }

        string MainPageId
        {
            get;
            set;
        }

        Icon Icon
        {
            get;
            set;
        }

        IFramework Framework
        {
            get;
            set;
        }

        int SplitterPosition
        {
            get;
            set;
        }

        /// <summary>
        /// OnSelect and OnLeave are paired hooks, though the interface itself enforces no call
        /// order.
        /// </summary>
        void OnSelect();

        void OnLeave();

        [System.Obsolete]
        bool ContainsPagePart(string id);

        void SelectPagePart(string id);
    }
}
