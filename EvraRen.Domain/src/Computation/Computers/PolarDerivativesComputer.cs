/*
 * Mirrors the Cartesian derivative computer for points in polar coordinates. Each call differences
 * the current positions against stored previous points and velocities over the elapsed time, adds
 * the requested polar velocity and acceleration values and their averages to the tables, then
 * advances the stored state. No vector table is filled here.
 */
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.Computation.Computers
{
    /// <summary>
    /// Compute derivatives from points in polar coordinates, returns a list of just polar derivatives.
    /// </summary>
    internal class PolarDerivativesComputer
    {
        /// <summary>
        /// When true, the reference points stay the position baseline for every call, while the
        /// time step is still measured from the previous call.
        /// </summary>
        private readonly bool _keepReferencePointsAsPrevious;
        private IReadOnlyList<PolarDoublePoint> _previousPoints;
        private double _previousTime;
        private IReadOnlyList<PolarDoublePoint> _previousVelocities;

        public PolarDerivativesComputer(IReadOnlyList<PolarDoublePoint> referencePoints, double referenceTime, bool keepReferencePointsAsPrevious)
        {
            _previousPoints = referencePoints;
            // These are default elements, so the first call's accelerations are the velocities
            // minus default points, divided by the time step.
            _previousVelocities = new PolarDoublePoint[referencePoints.Count];
            _previousTime = referenceTime;

            _keepReferencePointsAsPrevious = keepReferencePointsAsPrevious;
        }

        /// <summary>
        /// Recompute polar derivatives.
        /// </summary>
        public void RecomputeDerivatives(IReadOnlyList<PolarDoublePoint> currentPositions, double currentTime, GraphDataValueType[] computedGraphTypes, TableOfValues valuesTable, TableOfAverages averagesTable)
        {
            double timeDiff = currentTime - _previousTime;

            var velocities = currentPositions.Zip(_previousPoints, (curr, prev) => (curr - prev)/timeDiff).ToArray();

            foreach (GraphDataValueType graphType in computedGraphTypes.Intersect(GraphDataValueTypeExtensions.PolarVelocities))
            {
                var dpValues = velocities.Select(v => v.GetGraphDataValue(graphType)).ToArray();

                valuesTable.Add(graphType, dpValues);
                averagesTable.Add(graphType, dpValues.Average());
            }

            // Zip pairs by index, so the shorter list limits the count. The subtraction and
            // division use the PolarDoublePoint operators.
            var accelerations = velocities.Zip(_previousVelocities, (curr, prev) => (curr - prev) / timeDiff).ToArray();

            foreach (GraphDataValueType graphType in computedGraphTypes.Intersect(GraphDataValueTypeExtensions.PolarAccelerations))
            {
                var dpAccelerations = accelerations.Select(a => a.GetGraphDataValue(graphType)).ToArray();

                valuesTable.Add(graphType, dpAccelerations);
                averagesTable.Add(graphType, dpAccelerations.Average());
            }

            // Velocities are stored only after the accelerations have used the old ones.
            _previousTime = currentTime;
            _previousVelocities = velocities;
            if (!_keepReferencePointsAsPrevious)
            {
                _previousPoints = currentPositions;
            }
        }
    }
}
