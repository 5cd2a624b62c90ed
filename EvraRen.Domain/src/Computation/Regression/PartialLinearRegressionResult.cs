using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Regression
{
    /// <summary>
    /// Contains the result of a partial linear regression computation
    /// </summary>
    public class PartialLinearRegressionResult
    {
        /// <summary>
        /// Created only by LinearRegressionComputer.ComputePartial.
        /// </summary>
        internal PartialLinearRegressionResult() { }

        /// <summary>
        /// Gets the line equation for the points where the data is linear
        /// </summary>
        public DoubleLineEquation LineEquation { get; set; }
        
        /// <summary>
        /// Gets the index of the last point where the linearity ends
        /// </summary>
        public int IndexWhereLinearityEnds { get; set; }

        // Included for debugging
        public override string ToString()
        {
            return string.Format("Line: y = {0} + {1}x    Linearity end index: {2}", LineEquation.A, LineEquation.B, IndexWhereLinearityEnds);
        }
    }
}
