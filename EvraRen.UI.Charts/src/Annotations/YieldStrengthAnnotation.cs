using System;
using System.Linq;
using EvraRen.Domain.Computation.Regression;
using EvraRen.Domain.DataTypes.Geometry;
using OxyPlot.Annotations;
using OxyPlot.Series;

namespace EvraRen.UI.Charts.Annotations
{
    /// <summary>
    /// Annotation of series's yield strength, that is intersection part of y-axe with series's linear regression line. Inherited from LinearRegressionLineBase.
    /// </summary>
    internal class YieldStrengthAnnotation : LinearRegressionLineBase
    {
        /// <summary>
        /// Arbitrary hard offset of intersection ("+" is left from axis "-" is right)
        /// </summary>
        private const double YieldStrengthOffset = 0.2;

        /// <summary>
        /// Stays NaN when no line could be fitted.
        /// </summary>
        private double _yWhereLinearyEnds = Double.NaN;

        /// <summary>
        /// For a series switch to determine whether it is on X axis
        /// </summary>
        /// <param name="series"></param>
        /// <param name="xAxisNotY"></param>
        private YieldStrengthAnnotation(DataPointSeries series, bool xAxisNotY)
            :base(series, xAxisNotY)
        {
            // Horizontal text with 10 units of padding is applied before either public constructor
            // adds the line.
            TextOrientation = AnnotationTextOrientation.Horizontal;
            TextPadding = 10;
        }

        /// <summary>
        /// Constructor, min and max are bounds of a linear regression, if isRelative is true bounds will count proportionaly to the max x of series.
        /// </summary>
        /// <param name="series"></param>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <param name="isRelative"></param>
        public YieldStrengthAnnotation(DataPointSeries series, double minimum, double maximum, bool isRelative, bool xAxisNotY) 
            : this(series, xAxisNotY)
        {
            // Fits a plain regression between both bounds; any null or NaN result leaves the
            // annotation off the plot.
            var regressionData = GetRegressionData(minimum, maximum, isRelative);
            if (regressionData != null)
            {
                LinearRegressionResult result = ComputeLinearRegeression(regressionData);
                if (result != null)
                {
                    var lineEquation = GetOffsetLineEquation(result.LineEquation);
                    // The offset equation has either both parts NaN or neither, so this check
                    // passes only for a usable line.
                    if (!double.IsNaN(lineEquation.A) || !double.IsNaN(lineEquation.B))
                    {
                        AddAnnotation(lineEquation);
                        // The last point used in the fit marks where linearity ends.
                        YWhereLinearityEnds = regressionData.Last().Y;
                    }
                }
            }
        }

        /// <summary>
        /// Constructor, min is a bound of a linear regression, if isRelative is true bound will count proportionaly to the max x of series.
        /// </summary>
        /// <param name="series"></param>
        /// <param name="minimum"></param>
        /// <param name="isRelative"></param>
        public YieldStrengthAnnotation(DataPointSeries series, double minimum, bool isRelative, bool xAxisNotY)
            : this(series, xAxisNotY)
        {
            // Open-ended range; the partial regression decides where the linear part stops.
            var regressionData = GetRegressionData(minimum, isRelative);
            if (regressionData != null)
            {
                var result = ComputePartialLinearRegression(regressionData);
                if (result != null)
                {
                    var lineEquation = GetOffsetLineEquation(result.LineEquation);
                    if (!double.IsNaN(lineEquation.A) || !double.IsNaN(lineEquation.B))
                    {
                        AddAnnotation(lineEquation);
                        // IndexWhereLinearityEnds is one past the last point used in the fit, so
                        // subtracting one gives that point.
                        YWhereLinearityEnds = regressionData[result.IndexWhereLinearityEnds - 1].Y; //result.IndexWhereLinearityEnds - 1 is last used index in linear regression algorithm
                    }
                }
            }
        }

        public double YWhereLinearityEnds
        {
            get { return _yWhereLinearyEnds; } 
            private set { _yWhereLinearyEnds = value; }
        }

        /// <summary>
        /// Offsets linear equation by YieldStrengthOffset on x axis and performs return of offset linear equation
        /// </summary>
        /// <param name="lineEquation">The line equation that will be offseted</param>
        /// <returns>Return offseted line equation</returns>
        private DoubleLineEquation GetOffsetLineEquation(DoubleLineEquation lineEquation)
        {
            // A NaN slope or intercept yields an all-NaN equation, which the constructors treat as
            // no line.
            if (double.IsNaN(lineEquation.A) || double.IsNaN(lineEquation.B))
                return new DoubleLineEquation {A = double.NaN, B = double.NaN};

            // Shifts two points on the fitted line right by the offset along X and rebuilds the
            // line; for y = 2 + 5x the points (0.2, 2) and (1.2, 7) give y = 1 + 5x.
            const double x0 = 0;
            const double x1 = 1;
            DoublePoint p0 = new DoublePoint(x0 + YieldStrengthOffset, lineEquation.GetY(x0));
            DoublePoint p1 = new DoublePoint(x1 + YieldStrengthOffset, lineEquation.GetY(x1));
            return new DoubleLineEquation(p0, p1);
        }

        /// <summary>
        /// Adds linear line to a plot
        /// </summary>
        /// <param name="lineEquation"></param>
        private void AddAnnotation(DoubleLineEquation lineEquation)
        {
            Type = LineAnnotationType.LinearEquation;
            // DoubleLineEquation holds the intercept in A and the slope in B.
            Slope = lineEquation.B;
            Intercept = lineEquation.A;
            // The annotation adds itself to the plot model of its series, so that series must
            // already belong to a plot.
            AssociatedSeries.PlotModel.Annotations.Add(this);
        }

    }
}
