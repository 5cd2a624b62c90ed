/*
 * Marks a series' largest Y value with a labelled line on that series' plot, and joins the plot
 * only when the maximum is a number.
 */
namespace EvraRen.UI.Charts.Annotations {
    using System;

    using OxyPlot;
    using OxyPlot.Series;

    internal class AxisMaximum : ChartLineAnnotation {
        public AxisMaximum(DataPointSeries series, string description) : base(series) {
            if (description == null)
                throw new ArgumentNullException("description");
            if (!double.IsNaN(this.AssociatedSeries.MaxY)) {
                this.Intercept = this.AssociatedSeries.MaxY;
                // Four decimals are kept: description "Peak" with MaxY 3.14159 gives "Peak =
                // 3.1416".
                this.Text = string.Format("{0} = {1:0.0000}", description, this.AssociatedSeries.MaxY);
                this.AssociatedSeries.PlotModel.Annotations.Add(this);
            }
        }
    }
}
