using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Regression
{
    /// <summary>
    /// Contains the result of a full linear regression computation
    /// </summary>
    public class LinearRegressionResult
    {
        /// <summary>
        /// Holds the fit over all added points.
        /// </summary>
        internal LinearRegressionResult(DataTypes.Geometry.DoubleLineEquation line)
        {
            LineEquation = line;
        }
        internal LinearRegressionResult() { }

        /// <summary>
        /// Gets the line equation for the regression result
        /// </summary>
        public DoubleLineEquation LineEquation { get; set; }
    }
}
