/*
 * Fits a straight line to PointF data by RANSAC, using LineFitting.FitLine as the model. A point
 * is an inlier when its vertical distance from the line is within _maxError, and two points form
 * the minimal sample.
 */
using System;
using System.Drawing;
using EvraRen.Domain.Computation.Regression;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.RANSAC
{
    public class RansacLinearRegression : RansacComputer<PointF, DoubleLineEquation?>
    {
        private readonly double _maxError;

        public RansacLinearRegression(double maxError)
        {
            // The tolerance must be strictly positive, unlike the averager, which also accepts
            // zero.
            LegacyContract.Requires<ArgumentException>(maxError > 0);
            _maxError = maxError;
        }

        protected override int MinimumSubsetSize
        {
            get { return 2; }
        }

        protected override DoubleLineEquation? Fit(PointF[] data)
        {
            // Points that all share one X define no line in this form.
            if (data.Length > 1 && Array.TrueForAll(data, p => p.X == data[0].X))
                return null;
            return LineFitting.FitLine(data);
        }

        protected override bool Validate(PointF point, DoubleLineEquation? model)
        {
            if (!model.HasValue)
                return false;
            // Only the vertical residual is measured: for the line y = 2x and the point (1, 2.3),
            // the error is 0.3.
            return Math.Abs(model.Value.GetY(point.X) - point.Y) <= _maxError;
        }
    }
}
