// Stand-in for the chart library DevExpress.XtraCharts (a vendor's library that no registry
// serves): only the members the events report (004) calls. The chart draws itself with GDI+
// (System.Drawing, libgdiplus under Mono): a bar chart as one horizontal bar per point, a pie
// chart as slices with a legend; each point's label is "argument: value" unless a
// CustomDrawSeriesPoint handler sets another.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace DevExpress.XtraCharts
{
    /// <summary>
    /// Renders series to an image, not to a window: ExportToImage builds each point's label, lets
    /// CustomDrawSeriesPoint replace it, then draws every series onto one bitmap from its top-left
    /// corner. Only Bar and Pie exist here, while DevExpress's ViewType offers many more chart
    /// kinds.
    /// </summary>
    public enum ViewType
    {
        Bar,
        Pie
    }

    public class SeriesPoint
    {
        public SeriesPoint(object argument, params double[] values)
        {
            Argument = Convert.ToString(argument);
            Values = values;
        }

        public string Argument { get; private set; }
        public double[] Values { get; private set; }
    }

    public class Series
    {
        public Series(string name, ViewType view)
        {
            Name = name;
            View = view;
            Points = new List<SeriesPoint>();
        }

        public string Name { get; private set; }
        public ViewType View { get; private set; }
        public List<SeriesPoint> Points { get; private set; }
    }

    public class CustomDrawSeriesPointEventArgs : EventArgs
    {
        public CustomDrawSeriesPointEventArgs(SeriesPoint point, string labelText)
        {
            SeriesPoint = point;
            LabelText = labelText;
        }

        public SeriesPoint SeriesPoint { get; private set; }
        public string LabelText { get; set; }
    }

    public delegate void CustomDrawSeriesPointEventHandler(object sender, CustomDrawSeriesPointEventArgs e);

    public class ChartControl : IDisposable
    {
        private static readonly Color[] Palette = {
            Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.Goldenrod, Color.MediumPurple,
            Color.Chocolate, Color.CadetBlue, Color.OliveDrab, Color.HotPink, Color.SlateGray };

        public ChartControl()
        {
            Series = new List<Series>();
            Width = 600;
            Height = 300;
        }

        public List<Series> Series { get; private set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public event CustomDrawSeriesPointEventHandler CustomDrawSeriesPoint;

        public void ExportToImage(Stream stream, ImageFormat format)
        {
            using (Bitmap bitmap = new Bitmap(Width, Height))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            {
                g.Clear(Color.White);
                foreach (Series series in Series)
                {
                    List<string> labels = new List<string>();
                    double max = 0, sum = 0;
                    foreach (SeriesPoint point in series.Points)
                    {
                        CustomDrawSeriesPointEventArgs e = new CustomDrawSeriesPointEventArgs(point, point.Argument + ": " + point.Values[0]);
                        if (CustomDrawSeriesPoint != null)
                            CustomDrawSeriesPoint(this, e);
                        labels.Add(e.LabelText);
                        max = Math.Max(max, point.Values[0]);
                        sum += point.Values[0];
                    }
                    if (series.View == ViewType.Pie)
                        DrawPie(g, font, series, labels, sum);
                    else
                        DrawBars(g, font, series, labels, max);
                }
                bitmap.Save(stream, format);
            }
        }

        private void DrawBars(Graphics g, Font font, Series series, List<string> labels, double max)
        {
            float rowHeight = Math.Min(24f, (Height - 10f) / Math.Max(1, series.Points.Count));
            float labelWidth = Width * 0.4f;
            for (int i = 0; i < series.Points.Count; i++)
            {
                float top = 5 + i * rowHeight;
                float length = max > 0 ? (float)(series.Points[i].Values[0] / max) * (Width - labelWidth - 15) : 0;
                g.DrawString(labels[i], font, Brushes.Black, new RectangleF(5, top, labelWidth - 10, rowHeight));
                using (Brush brush = new SolidBrush(Palette[0]))
                    g.FillRectangle(brush, labelWidth, top + 2, Math.Max(1, length), rowHeight - 4);
            }
        }

        private void DrawPie(Graphics g, Font font, Series series, List<string> labels, double sum)
        {
            float size = Math.Min(Height - 10, Width / 2);
            float start = -90;
            for (int i = 0; i < series.Points.Count; i++)
            {
                float sweep = sum > 0 ? (float)(series.Points[i].Values[0] / sum * 360) : 0;
                using (Brush brush = new SolidBrush(Palette[i % Palette.Length]))
                {
                    g.FillPie(brush, 5, 5, size, size, start, sweep);
                    float top = 5 + i * 16;
                    g.FillRectangle(brush, size + 20, top + 3, 10, 10);
                    g.DrawString(labels[i], font, Brushes.Black, size + 35, top);
                }
                start += sweep;
            }
        }

        /// <summary>
        /// Releases nothing here, whereas DevExpress's ChartControl is a Windows Forms control
        /// whose Dispose frees its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
