/*
 * Draws an arrow to the point where a line equation meets a series, labelled with that point's Y.
 * The constructor computes the intersection and adds the arrow to the series' plot only when the
 * result is valid. The first draw places the arrow's tail a fixed pixel offset from its head, and
 * after that the tail can be moved with the mouse.
 */
using System.Drawing;
using System.Linq;
using EvraRen.Domain.Computation.Geometry;
using EvraRen.Domain.DataTypes.Geometry;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Series;

namespace EvraRen.UI.Charts.Annotations {
    public class IntersectionAnnotation : ArrowAnnotation {
        public IntersectionAnnotation(DataPointSeries associatedSeries, string label, DoubleLineEquation lineEquation, double minY) {
            AssociatedSeries = associatedSeries;
            AddIntersection(lineEquation, label, minY);
        }

        public DataPointSeries AssociatedSeries { get; private set; }

        bool _arrowPosCalculated = false;

        private void AddIntersection(DoubleLineEquation lineEquation, string label, double minY)
        {
            // A NaN coefficient or lower bound leaves the arrow unplaced and off the plot.
            if (double.IsNaN(lineEquation.A) || double.IsNaN(lineEquation.B) || double.IsNaN(minY)) {
                return;
            }

            // Undefined points are dropped first. Leading points whose Y is below minY are then
            // skipped, but skipping stops at the first point at or above it, so lower points after
            // that remain.
            var pSeries =
                AssociatedSeries.Points.Where(p => p.IsDefined())
                    .SkipWhile(p => p.Y < (float) minY)
                    .Select(p => new PointF((float) p.X, (float) p.Y));

            var intersect = Intersections.LineAndDatasetIntersection(lineEquation, pSeries.ToArray());

            // An invalid result stores NaN coordinates, which keep Render from placing the tail.
            EndPoint = new DataPoint(intersect.IsValid ? intersect.X : double.NaN, intersect.IsValid ? intersect.Y : double.NaN);

            if (intersect.IsValid) {
                // The label "Cross" with a Y of 2.71828 gives "Cross = 2.7183".
                Text = string.Format("{0} = {1:0.0000}", label, EndPoint.Y);
                AssociatedSeries.PlotModel.Annotations.Add(this);
            }
        }

        public override void Render(IRenderContext rc)
        {
            if (AssociatedSeries == null || AssociatedSeries.IsVisible) {
                if (AssociatedSeries != null && !_arrowPosCalculated) {
                    if (EndPoint.IsDefined()) {
                        var p1 = AssociatedSeries.Transform(this.EndPoint);

                        // The tail sits 100 pixels from the head on both screen axes before it is
                        // mapped back to data coordinates.
                        var p2 = new ScreenPoint(p1.X + 100, p1.Y + 100);

                        StartPoint = AssociatedSeries.InverseTransform(p2);

                        // Set once, so later draws keep a tail the user has dragged instead of
                        // resetting it.
                        _arrowPosCalculated = true;
                    }
                }

                base.Render(rc);
            }
        }

        protected override void OnMouseDown(OxyMouseDownEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.ChangedButton != OxyMouseButton.Left || !e.IsControlDown || !_arrowPosCalculated)
                return;
            this.FontWeight = FontWeights.Bold;
            AssociatedSeries.PlotModel.InvalidatePlot(false);
            e.Handled = true;
        }

        protected override void OnMouseUp(OxyMouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.FontWeight = FontWeights.Normal;
            AssociatedSeries.PlotModel.InvalidatePlot(false);
            e.Handled = true;
        }

        protected override void OnMouseMove(OxyMouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.StartPoint = new DataPoint(this.InverseTransform(e.Position).X, this.InverseTransform(e.Position).Y);
            AssociatedSeries.PlotModel.InvalidatePlot(false);
            e.Handled = true;
        }

        protected override HitTestResult HitTestOverride(HitTestArguments args)
        {
            return _arrowPosCalculated ? base.HitTestOverride(args) : new HitTestResult(this, ScreenPoint.Undefined);
        }
    }
}
