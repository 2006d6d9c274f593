/*
 * Holds the string pieces of one report group (header, body template, chart top and bottom, header
 * cells, table rows and footer row), set through one of two constructors and read back through
 * public fields.
 */
namespace Report
{
    internal class ReportElement
    {
        public string GroupHeader;
        /// <summary>
        /// Both constructors overwrite this empty-string default with the bodyTemplate they
        /// receive.
        /// </summary>
        public string GroupBodyTemplate = string.Empty;
        public string ChartTop;
        public string HeaderCells;
        public string TableRows;
        /// <summary>
        /// Only the eight-argument constructor sets this; the seven-argument one leaves it null.
        /// </summary>
        public string TableRowsForThumb;
        public string FooterRow;
        public string ChartBottom;
        public ReportElement(string groupHeader, string bodyTemplate, string chartTop,
                string headerCells, string tableRows, string footerRow, string chartBottom)
        {
            GroupHeader = groupHeader;
            GroupBodyTemplate = bodyTemplate;
            ChartTop = chartTop;
            ChartBottom = chartBottom;
            HeaderCells = headerCells;
            FooterRow = footerRow;
            TableRows = tableRows;
        }
        /// <summary>
        /// Does what the seven-argument constructor does, and also stores tableRowsForThumbs in
        /// TableRowsForThumb.
        /// </summary>
        public ReportElement(string groupHeader, string bodyTemplate, string chartTop, 
                string headerCells, string tableRows, string tableRowsForThumbs,
                string footerRow, string chartBottom)
        {
            GroupHeader = groupHeader;
            GroupBodyTemplate = bodyTemplate;
            ChartTop = chartTop;
            ChartBottom = chartBottom;
            HeaderCells = headerCells;
            FooterRow = footerRow;
            TableRows = tableRows;
            TableRowsForThumb = tableRowsForThumbs;
        }
    }

}
