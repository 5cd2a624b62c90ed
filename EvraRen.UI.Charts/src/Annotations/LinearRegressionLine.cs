/*
 * Fits a straight line to a series' data and draws it as a linear-equation annotation. The
 * five-argument constructor uses data between a minimum and a maximum, and the four-argument one
 * runs a partial regression from a minimum. Either adds nothing to the plot when the data or the
 * fit is null.
 */
namespace EvraRen.UI.Charts.Annotations {
    using OxyPlot.Annotations;
    using OxyPlot.Series;

    internal class LinearRegressionLine : LinearRegressionLineBase {
        private LinearRegressionLine(DataPointSeries series, bool xAxisNotY) : base(series, xAxisNotY) {
            this.TextOrientation = AnnotationTextOrientation.Horizontal;
            TextPadding = 20.0;
        }

        public LinearRegressionLine(DataPointSeries series, double minimum, double maximum, bool isRelative, bool xAxisNotY)
            : this(series, xAxisNotY) {
            var doubles = this.GetRegressionData(minimum, maximum, isRelative);
            if (doubles == null)
                return;
            var results = ComputeLinearRegeression(doubles);
            if (results == null)
                return;
            this.AddAnnotation(results.LineEquation);
        }

        public LinearRegressionLine(DataPointSeries series, double minimum, bool isRelative, bool xAxisNotY)
            : this(series, xAxisNotY) {
            var doubles = this.GetRegressionData(minimum, isRelative);
            if (doubles == null)
                return;
            var results = this.ComputePartialLinearRegression(doubles);
            if (results == null)
                return;
            this.AddAnnotation(results.LineEquation);
        }

        private void AddAnnotation(EvraRen.Domain.DataTypes.Geometry.DoubleLineEquation lineEquation) {
            this.Type = LineAnnotationType.LinearEquation;
            // The equation's B becomes the slope and A the intercept, so the line is y = A + B·x;
            // with A 1 and B 2 it passes through (0, 1) and (3, 7).
            this.Slope = lineEquation.B;
            this.Intercept = lineEquation.A;
            this.AssociatedSeries.PlotModel.Annotations.Add(this);
        }
    }
}
