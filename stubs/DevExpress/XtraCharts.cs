// Stand-in for DevExpress.XtraCharts (chart control, series, views, diagrams, the chart wizard): a chart
// takes its series' points from DataSource/ArgumentDataMember/ValueDataMembers and paints them simply
// (bars, stacked bars, lines, points, areas, pie), saves and loads its settings and series to a file,
// and exports itself.
namespace DevExpress.XtraCharts.Printing
{
    public enum PrintSizeMode
    {
        None,
        Stretch,
        Zoom
    }
}

namespace DevExpress.XtraCharts
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Linq;
    using DevExpress.Export;
    using DevExpress.XtraCharts.Printing;
    using DevExpress.XtraPrinting;

    public enum ScaleType
    {
        Qualitative,
        Numerical,
        DateTime,
        Auto
    }

    public enum NumericFormat
    {
        General,
        Scientific,
        FixedPoint,
        Currency,
        Percent,
        Number
    }

    public enum LegendAlignmentHorizontal
    {
        Left,
        LeftOutside,
        Center,
        Right,
        RightOutside
    }

    public enum LegendAlignmentVertical
    {
        Top,
        TopOutside,
        Center,
        Bottom,
        BottomOutside
    }

    public enum LegendDirection
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }

    public enum PointView
    {
        Values,
        Argument,
        ArgumentAndValues,
        SeriesName,
        Undefined
    }

    public enum PieSeriesLabelPosition
    {
        Inside,
        Outside,
        TwoColumns,
        Radial,
        Tangential,
        TangentialInside,
        Node
    }

    public class NumericOptions
    {
        public NumericFormat Format { get; set; }

        internal string Apply(double value)
        {
            switch (Format)
            {
                case NumericFormat.Currency: return value.ToString("c", CultureInfo.CurrentCulture);
                case NumericFormat.Percent: return value.ToString("p", CultureInfo.CurrentCulture);
                case NumericFormat.Number: return value.ToString("n", CultureInfo.CurrentCulture);
                case NumericFormat.FixedPoint: return value.ToString("f", CultureInfo.CurrentCulture);
                case NumericFormat.Scientific: return value.ToString("e", CultureInfo.CurrentCulture);
                default: return value.ToString(CultureInfo.CurrentCulture);
            }
        }
    }

    public class PercentOptions
    {
        public bool ValueAsPercent { get; set; }
        public int PercentageAccuracy { get; set; } = 2;
    }

    public class PointOptions
    {
        public NumericOptions ValueNumericOptions { get; } = new NumericOptions();
        public NumericOptions ArgumentNumericOptions { get; } = new NumericOptions();
        public PointView PointView { get; set; }
        public string Pattern { get; set; }
    }

    public class PiePointOptions : PointOptions
    {
        public PercentOptions PercentOptions { get; } = new PercentOptions();
    }

    public class BorderOptions
    {
        public bool Visible { get; set; } = true;
    }

    public class SeriesLabelBase : ISupportInitialize
    {
        public bool Visible { get; set; } = true;
        public int LineLength { get; set; }
        public bool LineVisible { get; set; }
        public bool Antialiasing { get; set; }
        public BorderOptions Border { get; } = new BorderOptions();
        public Color BackColor { get; set; }
        public Color TextColor { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SideBySideBarSeriesLabel : SeriesLabelBase
    {
    }

    public class PieSeriesLabel : SeriesLabelBase
    {
        public PieSeriesLabelPosition Position { get; set; }
        public int ResolveOverlappingMinIndent { get; set; }
    }

    public class Pie3DSeriesLabel : PieSeriesLabel
    {
    }

    public abstract class SeriesViewBase
    {
        internal virtual bool IsPie => false;
        internal virtual bool IsStacked => false;
        internal virtual bool IsFull => false;
        internal virtual string Kind => "Bar";
    }

    public class SideBySideBarSeriesView : SeriesViewBase
    {
    }

    public class StackedBarSeriesView : SeriesViewBase
    {
        internal override bool IsStacked => true;
    }

    public class FullStackedBarSeriesView : StackedBarSeriesView
    {
        internal override bool IsFull => true;
    }

    public class PointSeriesView : SeriesViewBase
    {
        internal override string Kind => "Point";
    }

    public class LineSeriesView : SeriesViewBase
    {
        internal override string Kind => "Line";
    }

    public class StepLineSeriesView : LineSeriesView
    {
        internal override string Kind => "StepLine";
    }

    public class AreaSeriesView : SeriesViewBase
    {
        internal override string Kind => "Area";
    }

    public class StackedAreaSeriesView : AreaSeriesView
    {
        internal override bool IsStacked => true;
    }

    public class FullStackedAreaSeriesView : StackedAreaSeriesView
    {
        internal override bool IsFull => true;
    }

    public class Pie3DSeriesView : SeriesViewBase
    {
        internal override bool IsPie => true;
        internal override string Kind => "Pie";
    }

    public class ValueDataMemberCollection : List<string>
    {
        public new void AddRange(IEnumerable<string> members)
        {
            base.AddRange(members);
        }
    }

    public class SeriesPoint
    {
        public SeriesPoint(string argument, double value)
        {
            Argument = argument;
            Value = value;
        }

        public string Argument { get; }
        public double Value { get; }
    }

    public class Series : ISupportInitialize
    {
        private SeriesViewBase _View = new SideBySideBarSeriesView();

        public string Name { get; set; }
        public SeriesLabelBase Label { get; set; } = new SideBySideBarSeriesLabel();
        public ScaleType ValueScaleType { get; set; } = ScaleType.Numerical;
        public ScaleType ArgumentScaleType { get; set; }
        public PointOptions PointOptions { get; private set; } = new PointOptions();
        public PointOptions LegendPointOptions { get; private set; } = new PointOptions();
        public object DataSource { get; set; }
        public string ArgumentDataMember { get; set; }
        public ValueDataMemberCollection ValueDataMembers { get; } = new ValueDataMemberCollection();

        /// <summary>
        /// A pie view brings pie labels and pie point options.
        /// </summary>
        public SeriesViewBase View
        {
            get { return _View; }
            set
            {
                _View = value;
                // Label and point options are replaced only for a pie view. Switching from a pie
                // view back to a bar or line view keeps the pie label and pie options, whereas
                // DevExpress recreates the label to match each new view.
                if (value.IsPie)
                {
                    Label = new Pie3DSeriesLabel { Visible = Label.Visible };
                    PointOptions = new PiePointOptions();
                    LegendPointOptions = new PiePointOptions();
                }
            }
        }

        /// <summary>
        /// The points from the data source: argument member and first value member of each row.
        /// </summary>
        public List<SeriesPoint> Points
        {
            // The list is rebuilt from DataSource on every read, so points added to it are lost
            // and each call re-reads the data; in DevExpress, Series.Points holds points added by
            // hand as well as bound ones. The series' own DataSource is the only one read here.
            // DevExpress falls back to ChartControl.DataSource when the series has none.
            get
            {
                List<SeriesPoint> points = new List<SeriesPoint>();
                IList list = DataSource is IListSource ? ((IListSource)DataSource).GetList() : DataSource as IList;
                if (list == null || ValueDataMembers.Count == 0)
                {
                    return points;
                }
                PropertyDescriptorCollection properties = list is ITypedList ? ((ITypedList)list).GetItemProperties(null) : list.Count > 0 ? TypeDescriptor.GetProperties(list[0]) : null;
                PropertyDescriptor argument = properties?.Find(ArgumentDataMember ?? string.Empty, true);
                // Only the first value member is read, and null or DBNull values become 0.
                // Arguments always become strings, so ArgumentScaleType and ValueScaleType have no
                // effect here, unlike DevExpress, where they decide how arguments and values are
                // scaled.
                PropertyDescriptor value = properties?.Find(ValueDataMembers[0], true);
                if (value == null)
                {
                    return points;
                }
                foreach (object row in list)
                {
                    object v = value.GetValue(row);
                    double number = v == null || v == DBNull.Value ? 0 : Convert.ToDouble(v, CultureInfo.InvariantCulture);
                    points.Add(new SeriesPoint(argument == null ? string.Empty : Convert.ToString(argument.GetValue(row)), number));
                }
                return points;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SeriesCollection : List<Series>
    {
    }

    public class ChartTitle
    {
        public string Text { get; set; }
    }

    public class ChartTitleCollection : List<ChartTitle>
    {
    }

    public class Legend
    {
        public bool Visible { get; set; } = true;
        public LegendAlignmentHorizontal AlignmentHorizontal { get; set; } = LegendAlignmentHorizontal.RightOutside;
        public LegendAlignmentVertical AlignmentVertical { get; set; }
        public LegendDirection Direction { get; set; }
    }

    public class AxisTitle
    {
        public bool Visible { get; set; }
        public string Text { get; set; }
    }

    public class Tickmarks
    {
        public bool Visible { get; set; } = true;
        public bool MinorVisible { get; set; } = true;
    }

    public class GridLines
    {
        public bool Visible { get; set; }
        public bool MinorVisible { get; set; }
    }

    public class AxisLabel
    {
        public bool Visible { get; set; } = true;
        public bool Staggered { get; set; }
        public int Angle { get; set; }
    }

    public class Axis
    {
        public bool Visible { get; set; } = true;
        public bool Reverse { get; set; }
        public AxisTitle Title { get; } = new AxisTitle();
        public int MinorCount { get; set; } = 4;
        public Tickmarks Tickmarks { get; } = new Tickmarks();
        public GridLines GridLines { get; } = new GridLines();
        public bool Interlaced { get; set; }
        public AxisLabel Label { get; } = new AxisLabel();
    }

    public class AxisX : Axis
    {
    }

    public class AxisY : Axis
    {
    }

    public class Diagram : ISupportInitialize
    {
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class XYDiagram : Diagram
    {
        public bool Rotated { get; set; }
        public AxisX AxisX { get; } = new AxisX();
        public AxisY AxisY { get; } = new AxisY();
    }

    public class SimpleDiagram3D : Diagram
    {
    }

    public class ChartOptionsPrint
    {
        public PrintSizeMode SizeMode { get; set; }
    }

    public class ChartControl : Control, ISupportInitialize, IPrintable
    {
        private static readonly Color[] Palette = { Color.SteelBlue, Color.IndianRed, Color.SeaGreen, Color.Goldenrod, Color.MediumPurple, Color.Chocolate, Color.CadetBlue, Color.Olive };

        public ChartControl()
        {
            BackColor = Color.White;
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
        }

        public string AppearanceName { get; set; }
        public SeriesCollection Series { get; } = new SeriesCollection();
        public ChartTitleCollection Titles { get; } = new ChartTitleCollection();
        public Legend Legend { get; } = new Legend();
        public Diagram Diagram { get; set; } = new XYDiagram();
        /// <summary>
        /// Drawing never reads this property. LoadFromFile copies it into each loaded series, but
        /// series created in other ways are bound only through their own DataSource.
        /// </summary>
        public object DataSource { get; set; }
        public Series SeriesTemplate { get; } = new Series();
        public ChartOptionsPrint OptionsPrint { get; } = new ChartOptionsPrint();

        public Series[] SeriesSerializable
        {
            get { return Series.ToArray(); }
            set
            {
                Series.Clear();
                Series.AddRange(value);
            }
        }

        /// <summary>
        /// Only repaints. That is enough here because Points re-reads the data source on every
        /// paint.
        /// </summary>
        public void RefreshData()
        {
            Invalidate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            Invalidate();
        }

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Draw(e.Graphics, ClientRectangle);
        }

        /// <summary>
        /// Draws title, legend and diagram into the bounds.
        /// </summary>
        internal void Draw(Graphics g, Rectangle bounds)
        {
            // AppearanceName, Legend.Direction and the legend's Center alignments play no part in
            // drawing. Colours come from the fixed palette, and legend items are always stacked
            // top to bottom, unlike DevExpress, which applies the appearance and the legend
            // direction.
            g.SmoothingMode = SmoothingMode.AntiAlias;
            g.FillRectangle(Brushes.White, bounds);
            Rectangle area = Rectangle.Inflate(bounds, -10, -10);
            using (Font titleFont = new Font(Font.FontFamily, 12, FontStyle.Bold))
            {
                foreach (ChartTitle title in Titles.Where(t => !string.IsNullOrEmpty(t.Text)))
                {
                    SizeF size = g.MeasureString(title.Text, titleFont);
                    g.DrawString(title.Text, titleFont, Brushes.Black, area.Left + (area.Width - size.Width) / 2, area.Top);
                    area = new Rectangle(area.Left, area.Top + (int)size.Height + 4, area.Width, area.Height - (int)size.Height - 4);
                }
            }
            List<Series> series = Series.Where(s => s.Points.Count > 0).ToList();
            if (series.Count == 0)
            {
                return;
            }
            bool pie = series[0].View.IsPie;
            List<string> legendItems = pie ? series[0].Points.Select(p => p.Argument).ToList() : series.Select(s => s.Name ?? string.Empty).ToList();
            if (Legend.Visible)
            {
                int width = (int)legendItems.Select(t => g.MeasureString(t, Font).Width).DefaultIfEmpty(0).Max() + 24;
                int top = Legend.AlignmentVertical == LegendAlignmentVertical.Bottom || Legend.AlignmentVertical == LegendAlignmentVertical.BottomOutside ? area.Bottom - legendItems.Count * 16 : area.Top;
                int left = Legend.AlignmentHorizontal <= LegendAlignmentHorizontal.LeftOutside ? area.Left : area.Right - width;
                for (int i = 0; i < legendItems.Count; i++)
                {
                    using (Brush brush = new SolidBrush(Palette[i % Palette.Length]))
                    {
                        g.FillRectangle(brush, left, top + i * 16 + 3, 10, 10);
                    }
                    g.DrawString(legendItems[i], Font, Brushes.Black, left + 14, top + i * 16);
                }
                area = left == area.Left ? new Rectangle(area.Left + width, area.Top, area.Width - width, area.Height) : new Rectangle(area.Left, area.Top, area.Width - width, area.Height);
            }
            // Only the first series with points is drawn as a pie, and it is drawn flat even
            // though the view is Pie3DSeriesView; DevExpress draws a 3D pie.
            if (pie)
            {
                DrawPie(g, area, series[0]);
            }
            else
            {
                DrawXY(g, area, series);
            }
        }

        private void DrawPie(Graphics g, Rectangle area, Series series)
        {
            List<SeriesPoint> points = series.Points;
            double total = points.Sum(p => Math.Abs(p.Value));
            int size = Math.Max(Math.Min(area.Width, area.Height) - 20, 10);
            Rectangle circle = new Rectangle(area.Left + (area.Width - size) / 2, area.Top + (area.Height - size) / 2, size, size);
            float angle = -90;
            for (int i = 0; i < points.Count && total > 0; i++)
            {
                float sweep = (float)(Math.Abs(points[i].Value) / total * 360);
                using (Brush brush = new SolidBrush(Palette[i % Palette.Length]))
                {
                    g.FillPie(brush, circle, angle, sweep);
                }
                g.DrawPie(Pens.White, circle, angle, sweep);
                if (series.Label.Visible)
                {
                    double middle = (angle + sweep / 2) * Math.PI / 180;
                    PiePointOptions options = series.PointOptions as PiePointOptions;
                    string text = options != null && options.PercentOptions.ValueAsPercent
                        ? (Math.Abs(points[i].Value) / total).ToString("P" + options.PercentOptions.PercentageAccuracy, CultureInfo.CurrentCulture)
                        : series.PointOptions.ValueNumericOptions.Apply(points[i].Value);
                    g.DrawString(text, Font, Brushes.Black, (float)(circle.Left + size / 2 + Math.Cos(middle) * size / 3) - 12, (float)(circle.Top + size / 2 + Math.Sin(middle) * size / 3) - 6);
                }
                angle += sweep;
            }
        }

        private void DrawXY(Graphics g, Rectangle area, List<Series> series)
        {
            // Rotated, Axis.Reverse, tickmarks, minor counts, interlacing and staggered or angled
            // labels are not applied. The diagram always plots arguments across and values up,
            // whereas DevExpress swaps the axes when Rotated is set.
            XYDiagram diagram = Diagram as XYDiagram ?? new XYDiagram();
            List<string> arguments = series.SelectMany(s => s.Points.Select(p => p.Argument)).Distinct().ToList();
            SeriesViewBase view = series[0].View;
            Func<string, int, double> value = (argument, index) => series[index].Points.Where(p => p.Argument == argument).Sum(p => p.Value);
            Func<string, double> stackTotal = argument => Enumerable.Range(0, series.Count).Sum(i => Math.Abs(value(argument, i)));
            double max = view.IsFull ? 1 : view.IsStacked ? arguments.Select(stackTotal).DefaultIfEmpty(0).Max() : series.SelectMany(s => s.Points).Select(p => p.Value).DefaultIfEmpty(0).Max();
            max = max <= 0 ? 1 : max;
            Rectangle plot = new Rectangle(area.Left + 50, area.Top + 5, Math.Max(area.Width - 60, 10), Math.Max(area.Height - 30, 10));
            if (diagram.AxisY.Visible)
            {
                g.DrawLine(Pens.Gray, plot.Left, plot.Top, plot.Left, plot.Bottom);
                for (int i = 0; i <= 4; i++)
                {
                    int y = plot.Bottom - plot.Height * i / 4;
                    if (diagram.AxisY.GridLines.Visible)
                    {
                        g.DrawLine(Pens.LightGray, plot.Left, y, plot.Right, y);
                    }
                    if (diagram.AxisY.Label.Visible)
                    {
                        g.DrawString((max * i / 4).ToString(view.IsFull ? "P0" : "G4", CultureInfo.CurrentCulture), Font, Brushes.Black, area.Left, y - 7);
                    }
                }
            }
            if (diagram.AxisX.Visible)
            {
                g.DrawLine(Pens.Gray, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            }
            float slot = (float)plot.Width / Math.Max(arguments.Count, 1);
            double[] baseline = new double[arguments.Count];
            for (int s = 0; s < series.Count; s++)
            {
                List<PointF> line = new List<PointF>();
                using (Brush brush = new SolidBrush(Palette[s % Palette.Length]))
                using (Pen pen = new Pen(Palette[s % Palette.Length], 2))
                {
                    for (int a = 0; a < arguments.Count; a++)
                    {
                        double v = value(arguments[a], s);
                        if (view.IsFull)
                        {
                            double total = stackTotal(arguments[a]);
                            v = total == 0 ? 0 : Math.Abs(v) / total;
                        }
                        float height = (float)(v / max * plot.Height);
                        float bottom = view.IsStacked ? (float)(baseline[a] / max * plot.Height) : 0;
                        float x = plot.Left + slot * a;
                        if (view.Kind == "Bar")
                        {
                            float width = view.IsStacked ? slot * 0.6f : slot * 0.8f / series.Count;
                            float left = view.IsStacked ? x + slot * 0.2f : x + slot * 0.1f + width * s;
                            g.FillRectangle(brush, left, plot.Bottom - bottom - height, width, Math.Max(height, 0));
                        }
                        if (series[s].Label.Visible)
                        {
                            g.DrawString(series[s].PointOptions.ValueNumericOptions.Apply(value(arguments[a], s)), Font, Brushes.Black, x + slot * 0.1f, plot.Bottom - bottom - height - 14);
                        }
                        line.Add(new PointF(x + slot / 2, plot.Bottom - bottom - height));
                        baseline[a] += Math.Abs(v);
                        if (s == 0 && diagram.AxisX.Label.Visible)
                        {
                            g.DrawString(arguments[a], Font, Brushes.Black, new RectangleF(x, plot.Bottom + 2, slot, 16));
                        }
                    }
                    DrawLineKind(g, view.Kind, line, brush, pen, plot.Bottom);
                }
            }
        }

        private static void DrawLineKind(Graphics g, string kind, List<PointF> line, Brush brush, Pen pen, int bottom)
        {
            if (line.Count == 0 || kind == "Bar")
            {
                return;
            }
            if (kind == "Point")
            {
                line.ForEach(p => g.FillEllipse(brush, p.X - 4, p.Y - 4, 8, 8));
                return;
            }
            List<PointF> path = kind == "StepLine"
                ? line.SelectMany((p, i) => i == 0 ? new[] { p } : new[] { new PointF(p.X, line[i - 1].Y), p }).ToList()
                : line;
            if (path.Count > 1)
            {
                g.DrawLines(pen, path.ToArray());
            }
            if (kind == "Area")
            {
                List<PointF> polygon = new List<PointF>(path) { new PointF(path.Last().X, bottom), new PointF(path[0].X, bottom) };
                using (Brush fill = new SolidBrush(Color.FromArgb(120, pen.Color)))
                {
                    g.FillPolygon(fill, polygon.ToArray());
                }
            }
        }

        internal Bitmap CreateImage(Size size)
        {
            Bitmap bitmap = new Bitmap(Math.Max(size.Width, 50), Math.Max(size.Height, 50));
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                Draw(g, new Rectangle(Point.Empty, bitmap.Size));
            }
            return bitmap;
        }

        #endregion

        #region Save and load

        internal static readonly Type[] Views =
        {
            typeof(SideBySideBarSeriesView), typeof(StackedBarSeriesView), typeof(FullStackedBarSeriesView), typeof(PointSeriesView), typeof(LineSeriesView),
            typeof(StepLineSeriesView), typeof(AreaSeriesView), typeof(StackedAreaSeriesView), typeof(FullStackedAreaSeriesView), typeof(Pie3DSeriesView)
        };

        /// <summary>
        /// Writes the chart's settings and series (without their data) to an XML file.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            XYDiagram xy = Diagram as XYDiagram;
            XElement chart = new XElement("Chart",
                new XAttribute("Appearance", AppearanceName ?? string.Empty),
                new XAttribute("Diagram", xy == null ? "Simple3D" : "XY"),
                new XAttribute("Rotated", xy != null && xy.Rotated),
                new XElement("Legend",
                    new XAttribute("Visible", Legend.Visible),
                    new XAttribute("Horizontal", Legend.AlignmentHorizontal),
                    new XAttribute("Vertical", Legend.AlignmentVertical),
                    new XAttribute("Direction", Legend.Direction)));
            foreach (ChartTitle title in Titles)
            {
                chart.Add(new XElement("Title", title.Text));
            }
            foreach (Series series in Series)
            {
                chart.Add(new XElement("Series",
                    new XAttribute("Name", series.Name ?? string.Empty),
                    new XAttribute("View", series.View.GetType().Name),
                    new XAttribute("ArgumentDataMember", series.ArgumentDataMember ?? string.Empty),
                    new XAttribute("ValueDataMembers", string.Join(";", series.ValueDataMembers)),
                    new XAttribute("LabelVisible", series.Label.Visible),
                    new XAttribute("Pattern", series.PointOptions.Pattern ?? string.Empty),
                    new XAttribute("LegendPattern", series.LegendPointOptions.Pattern ?? string.Empty),
                    new XAttribute("ValueFormat", series.PointOptions.ValueNumericOptions.Format)));
            }
            chart.Save(fileName);
        }

        public void LoadFromFile(string fileName)
        {
            XElement chart = XElement.Load(fileName);
            AppearanceName = (string)chart.Attribute("Appearance");
            Diagram = (string)chart.Attribute("Diagram") == "XY" ? new XYDiagram { Rotated = (bool)chart.Attribute("Rotated") } : (Diagram)new SimpleDiagram3D();
            XElement legend = chart.Element("Legend");
            Legend.Visible = (bool)legend.Attribute("Visible");
            Legend.AlignmentHorizontal = (LegendAlignmentHorizontal)Enum.Parse(typeof(LegendAlignmentHorizontal), (string)legend.Attribute("Horizontal"));
            Legend.AlignmentVertical = (LegendAlignmentVertical)Enum.Parse(typeof(LegendAlignmentVertical), (string)legend.Attribute("Vertical"));
            Legend.Direction = (LegendDirection)Enum.Parse(typeof(LegendDirection), (string)legend.Attribute("Direction"));
            Titles.Clear();
            Titles.AddRange(chart.Elements("Title").Select(t => new ChartTitle { Text = t.Value }));
            Series.Clear();
            foreach (XElement element in chart.Elements("Series"))
            {
                Series series = new Series { Name = (string)element.Attribute("Name"), ArgumentDataMember = (string)element.Attribute("ArgumentDataMember") };
                series.View = (SeriesViewBase)Activator.CreateInstance(Views.First(v => v.Name == (string)element.Attribute("View")));
                series.ValueDataMembers.AddRange(((string)element.Attribute("ValueDataMembers")).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries));
                series.Label.Visible = (bool)element.Attribute("LabelVisible");
                series.PointOptions.Pattern = (string)element.Attribute("Pattern");
                series.LegendPointOptions.Pattern = (string)element.Attribute("LegendPattern");
                series.PointOptions.ValueNumericOptions.Format = (NumericFormat)Enum.Parse(typeof(NumericFormat), (string)element.Attribute("ValueFormat"));
                series.DataSource = DataSource;
                Series.Add(series);
            }
            Invalidate();
        }

        #endregion

        #region Export

        /// <summary>
        /// The points as a table: the argument, then one column per series.
        /// </summary>
        internal List<string[]> GetPointRows()
        {
            List<string> arguments = Series.SelectMany(s => s.Points.Select(p => p.Argument)).Distinct().ToList();
            List<string[]> rows = new List<string[]> { new[] { string.Empty }.Concat(Series.Select(s => s.Name ?? string.Empty)).ToArray() };
            foreach (string argument in arguments)
            {
                rows.Add(new[] { argument }.Concat(Series.Select(s => s.PointOptions.ValueNumericOptions.Apply(s.Points.Where(p => p.Argument == argument).Sum(p => p.Value)))).ToArray());
            }
            return rows;
        }

        private Size ExportSize => Width > 50 && Height > 50 ? Size : new Size(800, 600);

        public void ExportToXls(string fileName)
        {
            TableExport.WriteXls(fileName, GetPointRows());
        }

        public void ExportToPdf(string fileName)
        {
            using (Bitmap image = CreateImage(ExportSize))
            {
                TableExport.WritePdf(fileName, image);
            }
        }

        public void ExportToImage(string fileName, ImageFormat format)
        {
            using (Bitmap image = CreateImage(ExportSize))
            {
                image.Save(fileName, format);
            }
        }

        public void ExportToHtml(string fileName)
        {
            using (Bitmap image = CreateImage(ExportSize))
            {
                TableExport.WriteHtml(fileName, GetPointRows(), image);
            }
        }

        public void ExportToMht(string fileName)
        {
            using (Bitmap image = CreateImage(ExportSize))
            {
                TableExport.WriteMht(fileName, GetPointRows(), image);
            }
        }

        #endregion
    }
}

namespace DevExpress.XtraCharts.Wizard
{
    using System;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// The chart wizard: edits the chart's view, title and legend in place; OK keeps the edits.
    /// </summary>
    public class ChartWizard
    {
        private static readonly Type[] Views = ChartControl.Views;

        private readonly ChartControl _Chart;

        public ChartWizard(ChartControl chart)
        {
            _Chart = chart;
        }

        public object DataPage => _Chart.DataSource;

        public DialogResult ShowDialog()
        {
            using (ChartWizardForm form = new ChartWizardForm())
            {
                form.ViewBox.Items.AddRange(Views.Select(v => (object)v.Name).ToArray());
                form.ViewBox.SelectedItem = _Chart.Series.Count > 0 ? _Chart.Series[0].View.GetType().Name : Views[0].Name;
                form.TitleBox.Text = _Chart.Titles.Count > 0 ? _Chart.Titles[0].Text : string.Empty;
                form.LegendBox.Checked = _Chart.Legend.Visible;
                DialogResult result = form.ShowDialog();
                if (result == DialogResult.OK)
                {
                    Type view = Views.First(v => v.Name == (string)form.ViewBox.SelectedItem);
                    foreach (Series series in _Chart.Series)
                    {
                        series.View = (SeriesViewBase)Activator.CreateInstance(view);
                    }
                    _Chart.Diagram = view == typeof(Pie3DSeriesView) ? (Diagram)new SimpleDiagram3D() : new XYDiagram();
                    _Chart.Titles.Clear();
                    if (!string.IsNullOrEmpty(form.TitleBox.Text))
                    {
                        _Chart.Titles.Add(new ChartTitle { Text = form.TitleBox.Text });
                    }
                    _Chart.Legend.Visible = form.LegendBox.Checked;
                    _Chart.Invalidate();
                }
                return result;
            }
        }
    }

    public class ChartWizardForm : Form
    {
        public ChartWizardForm()
        {
            Text = "Chart Wizard";
            Width = 320;
            Height = 190;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            TableLayoutPanel layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, Padding = new Padding(8) };
            layout.Controls.Add(new Label { Text = "View", AutoSize = true });
            layout.Controls.Add(ViewBox);
            layout.Controls.Add(new Label { Text = "Title", AutoSize = true });
            layout.Controls.Add(TitleBox);
            layout.Controls.Add(new Label { Text = "Legend", AutoSize = true });
            layout.Controls.Add(LegendBox);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            layout.Controls.Add(ok);
            layout.Controls.Add(cancel);
            Controls.Add(layout);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public ComboBox ViewBox { get; } = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 180 };
        public TextBox TitleBox { get; } = new TextBox { Width = 180 };
        public CheckBox LegendBox { get; } = new CheckBox();
    }
}
