/*
 * Drives the chart controls end to end. Each test puts a chart subclass into a 640 x 480 form,
 * fills it with made series and redraws it. It then checks the OxyPlot model, the axes, the
 * annotations, or the pixels of an exported image. The nested Test* classes expose _plotModel,
 * plus _plotView for the line chart, so tests can read series and map data points to screen
 * points. Mouse input reaches Control's protected handlers through reflection. The fixture runs on
 * an STA thread and is ignored when DISPLAY is unset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.UI.Charts;
using EvraRen.UI.Charts.Annotations;
using EvraRen.UI.Charts.Common;
using EvraRen.UI.Charts.Services;
using NUnit.Framework;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.WindowsForms;

namespace EvraRen.Tests.Charts
{
    /// <summary>
    /// The jobs of 031's charts, each on a chart shown in a window with made series. WinForms needs a
    /// display: run the tests under xvfb-run.
    /// </summary>
    [TestFixture]
    [Apartment(ApartmentState.STA)]
    public class ChartsTests
    {
        /// <summary>
        /// Colour the charts give their first series; the pixel and PDF checks below compare
        /// against it.
        /// </summary>
        private static readonly OxyColor FirstSeriesColor = OxyColor.FromRgb(51, 160, 44);
        /// <summary>
        /// A new form for each test; disposing it in TearDown also disposes the charts it holds.
        /// </summary>
        private Form _form;

        private class TestLineChart : LineChart
        {
            public PlotModel Model => _plotModel;
            public PlotView View => _plotView;
        }

        private class TestStemChart : StemChart
        {
            public PlotModel Model => _plotModel;
        }

        private class TestHeatMapChart : HeatMapChart
        {
            public PlotModel Model => _plotModel;
        }

        [SetUp]
        public void SetUp()
        {
            // Without a display the forms cannot be shown, so the test is ignored rather than
            // failed.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")))
                Assert.Ignore("No X display: run the tests under xvfb-run.");
            _form = new Form { Width = 640, Height = 480 };
        }

        [TearDown]
        public void TearDown()
        {
            _form?.Dispose();
        }

        private T Show<T>(T chart) where T : Chart
        {
            // Fill docking gives the chart the form's client area, so it has its size before the
            // first draw.
            chart.Dock = DockStyle.Fill;
            _form.Controls.Add(chart);
            _form.Show();
            Redraw(chart);
            return chart;
        }

        private static void Redraw(Chart chart)
        {
            // Invalidate marks the chart for repaint and Refresh paints it at once. DoEvents then
            // runs the queued messages before the tests read axes or pixels.
            chart.InvalidateChart();
            chart.Refresh();
            Application.DoEvents();
        }

        // The user's mouse, as WinForms hands it to the plot view.
        private static void Mouse(Control view, string handler, MouseButtons button, ScreenPoint p, int clicks = 1, int delta = 0)
        {
            // OnMouseWheel, OnMouseDown and the other handlers are protected on Control.
            // Reflection calls the view's override with MouseEventArgs built from the screen
            // point, truncated to whole pixels.
            typeof(Control).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(view, new object[] { new MouseEventArgs(button, clicks, (int) p.X, (int) p.Y, delta) });
        }

        private static bool IsNear(Color c, OxyColor expected, int tolerance = 40)
        {
            // Compares each colour channel within the tolerance; alpha is ignored.
            return Math.Abs(c.R - expected.R) <= tolerance && Math.Abs(c.G - expected.G) <= tolerance && Math.Abs(c.B - expected.B) <= tolerance;
        }

        // Whether a pixel within one of p has the colour (lines are antialiased).
        private static bool HasColorAround(Bitmap bitmap, ScreenPoint p, OxyColor expected)
        {
            // Scans the 3 x 3 block around p with a tolerance of 25.
            for (int dx = -1; dx <= 1; dx++)
                for (int dy = -1; dy <= 1; dy++)
                    if (IsNear(bitmap.GetPixel((int) p.X + dx, (int) p.Y + dy), expected, 25))
                        return true;
            return false;
        }

        [Test]
        public void LineChart_DrawsMadeSeries_AndItsPngExportHoldsTheLineColourAtThePoints()
        {
            var chart = Show(new TestLineChart());
            // Eleven points of y = x * x for x from 0 to 10, so the axes must reach at least 10
            // and 100.
            for (int i = 0; i <= 10; i++)
                chart.AddPoint("made", i, i * i);
            Redraw(chart);

            var series = (LineSeries) chart.Model.Series.Single();
            Assert.That(series.ActualColor, Is.EqualTo(FirstSeriesColor));
            Assert.That(chart.AxisX.ActualMaximum, Is.GreaterThanOrEqualTo(10));
            Assert.That(chart.AxisY.ActualMaximum, Is.GreaterThanOrEqualTo(100));

            // Save as PNG goes through the export dialog; its OK button accepts the chart's size.
            string file = Path.Combine(Path.GetTempPath(), "h031_linechart_" + Guid.NewGuid().ToString("N") + ".png");
            Form dialog = null;
            EventHandler accept = null;
            // Runs whenever the message loop goes idle while the export dialog is open. It waits
            // until the dialog is found and visible, detaches itself so it clicks only once, then
            // presses the dialog's accept button.
            accept = (s, e) =>
            {
                // The dialog is looked up among the open forms by its class name.
                dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "ExportGraphImageDialog");
                if (dialog == null || !dialog.Visible)
                    return;
                Application.Idle -= accept;
                ((Button) dialog.AcceptButton).PerformClick();
            };
            Application.Idle += accept;
            chart.SaveToFile(file);

            Assert.That(dialog, Is.Not.Null);
            using (var png = new Bitmap(file))
            {
                // Accepting the dialog's defaults exports the PNG at the view's size.
                Assert.That(png.Size, Is.EqualTo(chart.View.Size));
                // The inner points (the ends lie on the plot area's frame).
                foreach (DataPoint point in series.Points.Skip(1).Take(series.Points.Count - 2))
                    Assert.That(HasColorAround(png, series.Transform(point), FirstSeriesColor), Is.True, point.ToString());
                // Off the line, the white background.
                ScreenPoint off = series.Transform(new DataPoint(2, 80));
                // Point (2, 80) lies far above the curve's y = 4 at x = 2, so the pixel there must
                // be exactly white.
                Assert.That(png.GetPixel((int) off.X, (int) off.Y).ToArgb(), Is.EqualTo(Color.White.ToArgb()));
            }
            File.Delete(file);
        }

        [Test]
        public void Chart_ZoomAndPanChangeTheAxes_AndADoubleClickResetsThem()
        {
            var chart = Show(new TestLineChart());
            // 101 points of a sine wave over x from 0 to 100.
            for (int i = 0; i <= 100; i++)
                chart.AddPoint("made", i, Math.Sin(i / 10.0));
            // Turns interactivity on so mouse input can change the axes.
            chart.EnableInteractivity(true);
            Redraw(chart);
            double min = chart.AxisX.ActualMinimum, max = chart.AxisX.ActualMaximum;
            // Centre of the view, where the zoom and the drag start.
            var centre = new ScreenPoint(chart.View.Width / 2, chart.View.Height / 2);

            // One forward wheel notch (delta 120) zooms in, and the X span must shrink below 90%
            // of the original.
            Mouse(chart.View, "OnMouseWheel", MouseButtons.None, centre, 0, 120);
            Redraw(chart);
            Assert.That(chart.AxisX.ActualMaximum - chart.AxisX.ActualMinimum, Is.LessThan((max - min) * 0.9));

            double zoomedMin = chart.AxisX.ActualMinimum;
            // Dragging left by 100 pixels with the left button pans the view, so the visible
            // minimum grows.
            Mouse(chart.View, "OnMouseDown", MouseButtons.Left, centre);
            Mouse(chart.View, "OnMouseMove", MouseButtons.Left, new ScreenPoint(centre.X - 100, centre.Y));
            Mouse(chart.View, "OnMouseUp", MouseButtons.Left, new ScreenPoint(centre.X - 100, centre.Y));
            Redraw(chart);
            Assert.That(chart.AxisX.ActualMinimum, Is.GreaterThan(zoomedMin));

            // A double click restores the unzoomed range to within 1e-9.
            Mouse(chart.View, "OnMouseDoubleClick", MouseButtons.Left, centre, 2);
            Redraw(chart);
            Assert.That(chart.AxisX.ActualMinimum, Is.EqualTo(min).Within(1e-9));
            Assert.That(chart.AxisX.ActualMaximum, Is.EqualTo(max).Within(1e-9));
        }

        [Test]
        public void DataPointSeriesChart_RegressionLineGivesTheSlope_YieldStrengthGivesItsIntersectionArrow()
        {
            var chart = Show(new TestLineChart());
            chart.SetAxisTitles("strain", "stress");
            // Linear with slope 10 up to x = 1, then flattening to slope 1.
            for (int i = 0; i <= 30; i++)
            {
                // x runs from 0 to 3 in steps of 0.1.
                double x = i / 10.0;
                // y = 10x up to x = 1, then 10 + (x - 1), which is 9 + x.
                chart.AddPoint("made", x, x <= 1 ? 10 * x : 10 + (x - 1));
            }

            chart.ShowLinearRegressionLine("E", 2, 0, 0.8, false, true);
            // The fit must recover slope 10 and intercept 0 from the linear part.
            var regression = chart.Model.Annotations.OfType<LineAnnotation>().Single();
            Assert.That(regression.Slope, Is.EqualTo(10).Within(1e-4));
            Assert.That(regression.Intercept, Is.EqualTo(0).Within(1e-4));
            Assert.That(regression.Text, Is.EqualTo("E = 20.0000"));
            // Hiding the regression removes every annotation it added.
            chart.HideLinearRegressionLine();
            Assert.That(chart.Model.Annotations, Is.Empty);

            // The yield line is the fit shifted by 0.2 along X: y = 10 (x - 0.2), which meets the
            // flat part y = 9 + x at x = 11/9.
            chart.ShowYieldStrength(0, 0.5, false, true);
            var yield = chart.Model.Annotations.OfType<LineAnnotation>().Single();
            Assert.That(yield.Slope, Is.EqualTo(10).Within(1e-4));
            // The intercept is -10 * 0.2 = -2.
            Assert.That(yield.Intercept, Is.EqualTo(-2).Within(1e-4));
            var arrow = chart.Model.Annotations.OfType<IntersectionAnnotation>().Single();
            // Solving 10x - 2 = 9 + x gives x = 11/9 ≈ 1.2222 and y ≈ 10.2222, the stress shown in
            // the label.
            Assert.That(arrow.EndPoint.X, Is.EqualTo(11 / 9.0).Within(1e-3));
            Assert.That(arrow.EndPoint.Y, Is.EqualTo(9 + 11 / 9.0).Within(1e-3));
            Assert.That(arrow.Text, Is.EqualTo("Yield Strength stress = 10.2222"));

            // Drawn, the arrow's tail sits 100 pixels right of and below its head.
            Redraw(chart);
            // Screen positions of the arrow's head and tail, mapped through the axes of the series
            // the arrow belongs to.
            ScreenPoint head = arrow.AssociatedSeries.Transform(arrow.EndPoint);
            ScreenPoint tail = arrow.AssociatedSeries.Transform(arrow.StartPoint);
            // Screen Y grows downward, so a positive difference means the tail lies below the
            // head.
            Assert.That(tail.X - head.X, Is.EqualTo(100).Within(1));
            Assert.That(tail.Y - head.Y, Is.EqualTo(100).Within(1));
        }

        [Test]
        public void StemChart_KeepsItsBaseValueOnALogAxis()
        {
            var chart = Show(new TestStemChart());
            // The base lies below every value, so the stems rise from 1e-3.
            chart.BaseValue = 1e-3;
            chart.AddPoint("spectrum", 1, 10);
            chart.AddPoint("spectrum", 2, 100);
            chart.AddPoint("spectrum", 3, 1);
            // The Y axis becomes logarithmic after the points are added, yet the base must stay
            // 1e-3 and the axis must reach down to it.
            chart.SetAxisYType(AxisType.Logarithmic);
            Redraw(chart);

            var series = (StemSeries) chart.Model.Series.Single();
            Assert.That(series.Base, Is.EqualTo(1e-3));
            Assert.That(chart.AxisY, Is.Not.Null);
            var yAxis = chart.Model.Axes.OfType<LogarithmicAxis>().Single();
            Assert.That(yAxis.ActualMinimum, Is.EqualTo(1e-3).Within(1e-12));
            Assert.That(chart.AxisY.ActualMinimum, Is.EqualTo(1e-3).Within(1e-12));
            Assert.That(chart.AxisY.ActualMaximum, Is.GreaterThanOrEqualTo(100));
        }

        [Test]
        public void HeatMapChart_MapsMadeValuesToThePalette_OnLinearLogAndDecibelScales()
        {
            var chart = Show(new TestHeatMapChart());
            // data[x, y]: 1 and 10 in the bottom row, 100 and 1000 above.
            var data = new double[,] { { 1, 100 }, { 10, 1000 } };
            // RGBA groups, read into the palette from the last: blue, green, yellow, red.
            var rgba = new byte[] { 255, 0, 0, 255, 255, 255, 0, 255, 0, 255, 0, 255, 0, 0, 255, 255 };
            // The same four colours as the RGBA bytes, in reverse group order, indexed by category
            // 0..3.
            OxyColor[] palette = { OxyColors.Blue, OxyColor.FromRgb(0, 255, 0), OxyColor.FromRgb(255, 255, 0), OxyColor.FromRgb(255, 0, 0) };
            chart.SetData("map", data, rgba);
            var series = (HeatMapSeries) chart.Model.Series.Single();
            var colorAxis = chart.Model.Axes.OfType<CategoryColorAxis>().Single();
            // Category of cell i, read from data[i % 2, i / 2]: cell 1 is data[1, 0] = 10 and cell
            // 2 is data[0, 1] = 100, so the cells run 1, 10, 100, 1000.
            Func<int[]> categories = () => Enumerable.Range(0, 4).Select(i => (int) series.Data[i % 2, i / 2]).ToArray();

            // On the linear scale over 1..1000, the values 1, 10 and 100 all fall in the lowest
            // category and only 1000 falls in the highest.
            Assert.That(categories(), Is.EqualTo(new[] { 0, 0, 0, 3 }));
            Assert.That(colorAxis.Labels.First(), Is.EqualTo("1"));
            Assert.That(colorAxis.Labels.Last(), Is.EqualTo("1000"));

            // On the log scale each decade gets its own category: log10 of 1, 10, 100 and 1000 is
            // 0, 1, 2 and 3.
            chart.SetLogColorScale();
            Assert.That(categories(), Is.EqualTo(new[] { 0, 1, 2, 3 }));
            // Label 2 reads 31.6228, which is 10^1.5.
            Assert.That(colorAxis.Labels[2], Is.EqualTo("31.6228"));

            // Each cell is drawn in its category's palette colour.
            Redraw(chart);
            using (var png = new MemoryStream())
            {
                // The export lays the model out at 400 x 300, and the Transform calls below follow
                // that layout.
                new PngExporter { Width = 400, Height = 300 }.Export(chart.Model, png);
                using (var bitmap = new Bitmap(png))
                    for (int i = 0; i < 4; i++)
                    {
                        ScreenPoint cell = series.Transform(new DataPoint(i % 2, i / 2));
                        // A tolerance of only 2 per channel, because the cell centres are solid
                        // fills.
                        Assert.That(IsNear(bitmap.GetPixel((int) cell.X, (int) cell.Y), palette[i], 2), Is.True, "cell " + i);
                    }
            }

            // Decibels relative to the maximum: 1000 is 0 dB and 1 is 10 * log10(1/1000) = -30 dB,
            // while the categories stay 0..3.
            chart.SetDecibelColorScale();
            Assert.That(categories(), Is.EqualTo(new[] { 0, 1, 2, 3 }));
            Assert.That(colorAxis.Labels.First(), Is.EqualTo("-30"));
            Assert.That(colorAxis.Labels.Last(), Is.EqualTo("0"));
        }

        [Test]
        public void DraggableLine_MovesAndRaisesPositionChanged_WithinItsBounds()
        {
            var chart = Show(new TestLineChart());
            for (int i = 0; i <= 10; i++)
                chart.AddPoint("made", i, i);
            // Dragging is bounded to the range 2..8.
            var line = new DraggableVAnnotationLine { Min = 2, Max = 8 };
            chart.AddChartAnnotation(line);
            // The position is set before the handler is attached, so this change is not recorded
            // in positions.
            line.Position = 5;
            var positions = new List<double>();
            line.PositionChanged += (s, e) => positions.Add(line.Position);
            Redraw(chart);

            var series = (LineSeries) chart.Model.Series.Single();
            // Screen point at data x and y = 5, used to drag along X.
            Func<double, ScreenPoint> at = x => series.Transform(new DataPoint(x, 5));
            // Pressing on the line at x = 5 highlights it at thickness 4.
            Mouse(chart.View, "OnMouseDown", MouseButtons.Left, at(5));
            Assert.That(((LineAnnotation) line.Annotation).StrokeThickness, Is.EqualTo(4), "highlighted while held");
            Mouse(chart.View, "OnMouseMove", MouseButtons.Left, at(7));
            // The move to 9.5 lies past Max = 8, and the line is expected to stay at 7 from the
            // previous move.
            Mouse(chart.View, "OnMouseMove", MouseButtons.Left, at(9.5));
            Mouse(chart.View, "OnMouseUp", MouseButtons.Left, at(9.5));

            Assert.That(line.Position, Is.EqualTo(7).Within(0.1));
            // PositionChanged fires exactly once over the whole drag.
            Assert.That(positions.Count, Is.EqualTo(1));
            Assert.That(positions[0], Is.EqualTo(7).Within(0.1));
            // The label shows the position to three decimals, and the thickness returns to 2 after
            // release.
            Assert.That(((LineAnnotation) line.Annotation).Text, Is.EqualTo(line.Position.ToString("0.000")));
            Assert.That(((LineAnnotation) line.Annotation).StrokeThickness, Is.EqualTo(2));
        }

        [Test]
        public void DraggableRange_SnapsToTheClosestPointOfAllSeries()
        {
            // A bare model without a view: snapping works on the model's series alone.
            var model = new PlotModel();
            var first = new LineSeries();
            first.Points.Add(new DataPoint(4.8, 0));
            var second = new LineSeries();
            second.Points.Add(new DataPoint(5.1, 0));
            model.Series.Add(first);
            model.Series.Add(second);
            var range = new DraggableRangeAnnotation { Snap = true };
            model.Annotations.Add(range.Annotation);

            // 5 is 0.2 from 4.8 but only 0.1 from 5.1 in the other series, so MaximumX snaps to
            // 5.1.
            range.MaximumX = 5;

            Assert.That(range.MaximumX, Is.EqualTo(5.1));
        }

        [Test]
        public void ChartRealtimeService_KeepsItsFifoHistory_AndReplaysIt()
        {
            var chart = Show(new TestLineChart());
            var service = new ChartRealtimeService(chart);
            // A history of three points per series.
            service.SetHistorySize(3);
            for (int i = 1; i <= 3; i++)
                service.PushPointToHistory("live", i, i * 10);
            // Pushing only stores the point; nothing reaches the chart until Invalidate.
            Assert.That(chart.GetTotalPoints(), Is.EqualTo(0));
            service.Invalidate();
            Assert.That(chart.GetTotalPoints(), Is.EqualTo(3));

            // The chart is full: each new point drops the oldest.
            service.PushPointToHistory("live", 4, 40);
            service.PushPointToHistory("live", 5, 50);
            service.Invalidate();
            var points = ((LineSeries) chart.Model.Series.Single()).Points;
            // Points 1 and 2 were dropped to make room for 4 and 5.
            Assert.That(points.Select(p => p.X), Is.EqualTo(new double[] { 3, 4, 5 }));
            Assert.That(points.Select(p => p.Y), Is.EqualTo(new double[] { 30, 40, 50 }));

            service.Clear();
            service.Invalidate();
            Assert.That(chart.GetTotalPoints(), Is.EqualTo(0));
        }

        [Test]
        public void ChartRealtimeService_LimitsEachSeriesHistoryOnItsOwn()
        {
            var chart = Show(new TestLineChart());
            var service = new ChartRealtimeService(chart);
            // With a history of 2, pushing three points keeps only 2 and 3. The other series'
            // single point brings the total to 3, so the limit applies to each series separately.
            service.SetHistorySize(2);
            for (int i = 1; i <= 3; i++)
                service.PushPointToHistory("live", i, i * 10);
            service.Invalidate();
            service.PushPointToHistory("other", 1, 1);
            service.Invalidate();
            Assert.That(chart.GetTotalPoints(), Is.EqualTo(3));
        }

        [Test]
        public void AcquireDisplayedImage_WritesAPdfOfTheChart()
        {
            var chart = Show(new TestLineChart());
            chart.Title = "Made chart";
            for (int i = 0; i <= 10; i++)
                chart.AddPoint("made", i, 2 * i);
            Redraw(chart);

            // Returns the path of the file it wrote.
            string file = chart.AcquireDisplayedImage();
            try
            {
                Assert.That(Path.GetExtension(file), Is.EqualTo(".pdf"));
                // ASCII decoding is enough to find the title and the drawing operators as text.
                string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(file));
                Assert.That(pdf, Does.StartWith("%PDF"));
                Assert.That(pdf, Does.Contain("Made chart"));
                // A page of the chart's size, the series stroked in its colour (51, 160, 44).
                Assert.That(pdf, Does.Contain(string.Format("/MediaBox [0 0 {0} {1}]", (int) chart.Model.Width, (int) chart.Model.Height)));
                // 51/255 = 0.2, 160/255 ≈ 0.6275 and 44/255 ≈ 0.1725; RG sets the stroke colour.
                Assert.That(pdf, Does.Contain("0.2 0.6275 0.1725 RG"));
            }
            finally
            {
                File.Delete(file);
                // The .tmp file beside the PDF is deleted as well.
                File.Delete(Path.ChangeExtension(file, "tmp"));
            }
        }
    }
}
