/*
 * Marks a series' smallest Y value with a labelled line on that series' plot, and joins the plot
 * only when the minimum is a number.
 */
namespace EvraRen.UI.Charts.Annotations {
    using System;

    using OxyPlot;
    using OxyPlot.Series;

    internal class AxisMinimum : ChartLineAnnotation {
        public AxisMinimum(DataPointSeries series, string description) : base(series) {
            if (description == null)
                throw new ArgumentNullException("description");
            if (!double.IsNaN(this.AssociatedSeries.MinY)) {
                this.Intercept = this.AssociatedSeries.MinY;
                this.Text = string.Format("{0} = {1:0.0000}", description, this.AssociatedSeries.MinY);
                // Bottom alignment places the label below the line's anchor, while the maximum
                // line keeps the default alignment.
                this.TextVerticalAlignment = VerticalAlignment.Bottom;
                this.AssociatedSeries.PlotModel.Annotations.Add(this);
            }
        }
    }
}
