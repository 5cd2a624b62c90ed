/*
 * Mutable value-type x-y pair, one sample passed to IRegressionAnalyzer.Fit.
 */
namespace EvraRen.Domain.DataTypes.Regression
{
    public struct RegressionPoint
    {
        public double X;
        public double Y;
    }
}
