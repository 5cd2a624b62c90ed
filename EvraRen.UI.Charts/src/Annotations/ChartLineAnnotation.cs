/*
 * Base for line annotations tied to a series. A line draws only while its series is visible or it
 * has no series, and once drawn it can be hit. A Ctrl+left press makes its label bold, the release
 * restores it, and mouse moves carry the label to the cursor.
 */
namespace EvraRen.UI.Charts.Annotations {
    using OxyPlot;
    using OxyPlot.Annotations;
    using OxyPlot.Series;

    internal class ChartLineAnnotation : LineAnnotation {
        /// <summary>
        /// Becomes true on the first draw and is never reset, so the mouse handlers and hit test
        /// stay active if the series is hidden later.
        /// </summary>
        private bool _rendered;
        protected ChartLineAnnotation(DataPointSeries series)
        {
            this.AssociatedSeries = series;
        }

        public DataPointSeries AssociatedSeries { get; private set; }

        public override void Render(IRenderContext rc)
        {
            if (this.AssociatedSeries == null || this.AssociatedSeries.IsVisible) {
                base.Render(rc);
                this._rendered = true;
            }
        }

        protected override void OnMouseDown(OxyMouseDownEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a Ctrl+left press on a line that has been drawn makes the text bold; other
            // presses leave the event unhandled.
            if (e.ChangedButton != OxyMouseButton.Left || !e.IsControlDown || !this._rendered)
                return;
            this.FontWeight = FontWeights.Bold;
            this.AssociatedSeries.PlotModel.InvalidatePlot(false);
            e.Handled = true;
        }

        protected override void OnMouseUp(OxyMouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.FontWeight = FontWeights.Normal;
            this.AssociatedSeries.PlotModel.InvalidatePlot(false);
            e.Handled = true;
        }

        protected override void OnMouseMove(OxyMouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.TextPosition = new DataPoint(this.InverseTransform(e.Position).X, this.InverseTransform(e.Position).Y);
            this.AssociatedSeries.PlotModel.InvalidatePlot(false);
            e.Handled = true;
        }

        protected override HitTestResult HitTestOverride(HitTestArguments args)
        {
            // Before the first draw, a result with an undefined point is returned in place of the
            // base hit test.
            return this._rendered ? base.HitTestOverride(args) : new HitTestResult(this, ScreenPoint.Undefined);
        }
    }
}
