/*
 * Removes rigid-body motion by fitting a perspective transform from fixed reference points to
 * their moved positions, then mapping other points through it. Construct with the reference
 * points, call SetRigidBodyPosition each time the body moves, then call Convert. Convert throws
 * until a valid transform has been computed.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using DigitalImageCorrelation;

namespace EvraRen.Domain.Computation.Trackers
{
    internal class MotionRemover : IDisposable
    {
        private readonly RigidPerspectiveMapper _mapper = new RigidPerspectiveMapper();

        public MotionRemover(DoublePoint[] referencePoints)
        {
            // An empty reference set throws because no transform can be fitted from it.
            if (referencePoints.Length == 0)
            {
                throw new ArgumentException("At least one reference point is needed.");
            }
            
            _mapper.SetReferencePoints(referencePoints.Select(item => item.ToPointD()).ToArray());
        }

        public PerspectiveTransformMatrix TransformMatrix { get; private set; }

        public void Dispose()
        {
            _mapper.Dispose();
        }

        public void SetRigidBodyPosition(DoublePoint[] movedRigidPoints)
        {
            // Replaced up front so a previous frame's transform is never kept when no point is
            // valid.
            TransformMatrix = new PerspectiveTransformMatrix();
            
            if (movedRigidPoints.Count(pt => pt.IsValid) == 0)
            {
                return;
            }

            // PointD array for the mapper
            var tmpPoints = movedRigidPoints.Select(pt => pt.ToIgnoredPointD()).ToArray();
            // Invalid points stay in place in the array; the parallel flags tell the mapper which
            // indices to use.
            var reflags = movedRigidPoints.Select(pt => pt.IsValid).ToArray();
            _mapper.SetTransformedPointsAndCalculate(tmpPoints, reflags);
            
            TransformMatrix = new PerspectiveTransformMatrix(_mapper.TransformMatrix);
        }

        public DoublePoint[] Convert(DoublePoint[] pts)
        {
            if (!TransformMatrix.IsValid)
            {
                throw new InvalidOperationException("Cannot perform mapping as there is no valid transform available.");
            }

            var prunedPoints = pts.PruneToPointD().ToArray();

            var mappedPoints = _mapper.MapPoints(prunedPoints);

            return pts.ExpandFromPrunedPointD(mappedPoints).ToArray();
        }
    }
}
