/*
 * Passes measured points through unchanged and ignores time and batch flags; only a contract check
 * on a non-null list runs, and the caller's own list object is returned.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.Computers
{
    internal class PointIdentityFilter : IPointFilter
    {
        public IReadOnlyList<DoublePoint> Filter(IReadOnlyList<DoublePoint> measuredPoints, double measurementTime, bool batchFinished)
        {
            LegacyContract.Requires<ArgumentNullException>(measuredPoints != null, "measuredPoints");
            return measuredPoints;
        }
    }
}
