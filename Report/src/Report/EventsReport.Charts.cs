using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using selmcrmi.Reporting;
using DevExpress.XtraCharts;

namespace Report
{
    public partial class EventsReport
    {
        /// <summary>
        /// A value of a group column and the number of rows that have it.
        /// </summary>
        private class GroupObject
        {
            public string Id { get; set; }
            public int Value { get; set; }
        }

        /// <summary>
        /// A value of the chart's X axis column and the number of rows that have it.
        /// </summary>
        private class ChartObject
        {
            public string Id { get; set; }
            public int Value { get; set; }
        }

        /// <summary>
        /// Draws the chart of the rows (the ten most frequent values of the X axis column) and
        /// returns it as an image tag holding the PNG. With the chart-data table layout the table
        /// becomes one row per charted value (the X axis, count and count percentage columns),
        /// with their total in the footer.
        /// </summary>
        private static string GetChartImage(ReportHeader reportInfo, System.Data.DataRow[] rows,
            ref StringBuilder tableRows, ref StringBuilder footerRow)
        {
            ChartInfo chartInfo = reportInfo.ChartInfo;
            string axisColumn = GetSafeColumnName(chartInfo.XAxis.Name);
            List<ChartObject> chartSource = SortChartSource(rows.GroupBy(row => row.Field<string>(axisColumn))
                .Select(grp => new ChartObject() { Id = grp.Key, Value = grp.Count() }).ToList());
            pieSum = chartSource.Sum(item => item.Value);

            string image;
            using (ChartControl chart = new ChartControl())
            {
                Series series = new Series(chartInfo.XAxis.Name, chartInfo.Type == ChartType.Pie ? ViewType.Pie : ViewType.Bar);
                foreach (ChartObject item in chartSource)
                    series.Points.Add(new SeriesPoint(item.Id, item.Value));
                chart.Series.Add(series);
                if (chartInfo.Type == ChartType.Pie)
                    chart.CustomDrawSeriesPoint += chart_CustomDrawSeriesPoint;
                using (MemoryStream stream = new MemoryStream())
                {
                    chart.ExportToImage(stream, ImageFormat.Png);
                    image = "data:image/png;base64," + Convert.ToBase64String(stream.ToArray());
                }
            }

            if (!UseQueryData(reportInfo))
            {
                tableRows = new StringBuilder();
                for (int index = 0; index < chartSource.Count; index++)
                {
                    tableRows.Append(index % 2 == 0 ? "<tr>" : "<tr class='Alternate'>");
                    AppendChartDataCells(tableRows, reportInfo, chartSource[index].Id ?? Properties.Resources.NA, chartSource[index].Value);
                    tableRows.AppendLine("</tr>");
                }
                footerRow = new StringBuilder("<tr class='Total'>");
                AppendChartDataCells(footerRow, reportInfo, "Total", (int)pieSum);
                footerRow.AppendLine("</tr>");
            }

            return string.Format(chartImageTemplate, image, HttpUtility.HtmlEncode(chartInfo.XAxis.Name));
        }

        // The cells in the order of the header cells the chart-data layout shows.
        private static void AppendChartDataCells(StringBuilder cells, ReportHeader reportInfo, string axisValue, int count)
        {
            foreach (ReportColumn column in reportInfo.Columns)
            {
                if (column.IsGroup || !column.IsVisible)
                    continue;
                string name = column.Definitions.Count > 0 ? column.Definitions[0].Name.ToLowerInvariant() : string.Empty;
                if (column.Name == reportInfo.ChartInfo.XAxis.Name)
                    cells.AppendFormat("<td>{0}</td>", HttpUtility.HtmlEncode(axisValue));
                else if (name == SpecialColumnItems.KeyCount.ToLowerInvariant())
                    cells.AppendFormat("<td>{0}</td>", count);
                else if (name == SpecialColumnItems.KeyCountPercentage.ToLowerInvariant())
                    cells.AppendFormat("<td>{0}%</td>", (pieSum > 0 ? count * 100 / pieSum : 0).ToString("##0.00"));
            }
        }
    }
}
