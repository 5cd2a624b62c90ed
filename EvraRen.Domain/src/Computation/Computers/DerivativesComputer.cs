/*
 * Turns successive sets of point positions in millimetres into velocities and accelerations by
 * finite differences over elapsed time. It writes the requested per-point values, their averages
 * and the vectors into the tables passed to each call. The constructor seeds the state, and each
 * RecomputeDerivatives call differences against that state and then advances it, so each call's
 * results depend on the one before.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.TrackedData;

namespace EvraRen.Domain.Computation.Computers
{
    /// <summary>
    /// Computes derivatives from points in spatial domain, for points supplied data.
    /// </summary>
    internal class DerivativesComputer
    {
        /// <summary>
        /// When true, positions keep being differenced against the reference points, while the time
        /// step still runs from the previous call.
        /// </summary>
        private readonly bool _keepReferencePointsAsPrevious; 
        private IReadOnlyList<DoublePoint> _previousPointsMm;
        private double _previousTime;
        private IReadOnlyList<DoublePoint> _previousVelocities;

        public DerivativesComputer(IReadOnlyList<DoublePoint> referencePointsMm, double referenceTime, bool keepReferencePointsAsPrevious)
        {
            _previousPointsMm = referencePointsMm;
            // Elements start as default values, so the first acceleration is the first velocity
            // minus a default point, divided by the time step.
            _previousVelocities = new DoublePoint[referencePointsMm.Count];
            _previousTime = referenceTime;

            _keepReferencePointsAsPrevious = keepReferencePointsAsPrevious;
        }

        /// <summary>
        /// Recompute derivatives with given parameters.
        /// </summary>
        /// <param name="currentPositions">Current positions in mm</param>
        public void RecomputeDerivatives(IReadOnlyList<DoublePoint> currentPositions, double currentTime, GraphDataValueType[] computedGraphTypes, TableOfValues valuesTable, TableOfAverages averagesTable, TableOfVectors vectorsTable)
        {
            double timeDiff = currentTime - _previousTime;

            // Zip pairs points by index and stops at the shorter list. Example without the flag:
            // x=2 at t=1, then x=6 at t=3 gives (6-2)/2 = 2. With the flag and a reference of x=0,
            // it gives (6-0)/2 = 3.
            var velocitiesMm = currentPositions.Zip(_previousPointsMm, (curr, prev) => (curr - prev) / timeDiff).ToArray();

            // Intersect drops repeats from computedGraphTypes, so each type is added once per
            // call.
            foreach (GraphDataValueType graphType in computedGraphTypes.Intersect(GraphDataValueTypeExtensions.Velocities))
            {
                var velocities = velocitiesMm.Select(v => v.GetGraphDataValue(graphType)).ToArray();

                valuesTable.Add(graphType, velocities);
                averagesTable.Add(graphType, velocities.Average());
            }

            if (computedGraphTypes.Contains(GraphDataValueType.Velocity))
            {
                vectorsTable.Add(GraphDataValueType.Velocity, velocitiesMm);
            }

            var accelerationsMm = velocitiesMm.Zip(_previousVelocities, (curr, prev) => (curr - prev) / timeDiff).ToArray();

            foreach (GraphDataValueType graphType in computedGraphTypes.Intersect(GraphDataValueTypeExtensions.Accelerations))
            {
                var accelerations = accelerationsMm.Select(a => a.GetGraphDataValue(graphType)).ToArray();

                valuesTable.Add(graphType, accelerations);
                averagesTable.Add(graphType, accelerations.Average());
            }
            if (computedGraphTypes.Contains(GraphDataValueType.Acceleration))
            {
                vectorsTable.Add(GraphDataValueType.Acceleration, accelerationsMm);
            }

            _previousTime = currentTime;
            _previousVelocities = velocitiesMm;
            if (!_keepReferencePointsAsPrevious)
            {
                _previousPointsMm = currentPositions;
            }
        }
    }
}
