/*
 * Runs digital image correlation on one camera frame and maps each reference point through its
 * resulting transformation into a point.
 */
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.Misc;
using SharedCvTypes;

namespace EvraRen.Domain.Computation.Computers
{
    /// <summary>
    /// Various DIC extensions.
    /// </summary>
    internal static class DicExtensions
    {
        public static DoublePoint[] ComputePoints(this SequenceCorrelator2D correlator, CameraFrameData image,
            CancellationToken cancellationToken)
        {
            var transformations = correlator.Compute(image.GetDicImage(), cancellationToken);

            // A null transformation yields default(DoublePoint) for that point, keeping output
            // indices aligned with the reference points.
            return
                (correlator.ReferencePoints.Zip(transformations, (PointD p, Transformation t) =>
                    t != null ? new DoublePoint(t.MapPoint(p)) : default(DoublePoint))).ToArray();
        }
    }
}
