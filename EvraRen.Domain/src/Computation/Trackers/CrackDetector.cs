/*
 * Tracks a crack point across camera frames using digital image correlation. Create always returns
 * a DicCrackDetector, which builds one correlation detector from the reference frame, the probe
 * axis endpoints, the analyzed area width, the reference anchor points and an optional detection
 * constraint. DetectCrack then matches each later frame, with its current anchor points, against
 * that reference. Only the concrete DicCrackDetector implements IDisposable, so a holder of the
 * base type must test for it to release the wrapped detector.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.Misc;
using DigitalImageCorrelation;

namespace EvraRen.Domain.Computation.Trackers
{
    internal abstract class CrackDetector
    {
        public abstract DoublePoint DetectCrack(Cameras.CameraFrameData frame, IList<DoublePoint> anchorPoints);

        public static CrackDetector Create(ReferenceCrackProbe refProbe, Cameras.CameraFrameData refFrame,
            IList<DoublePoint> refAnchorPoints, CrackDetectionConstraint detectionConstraint)
        {
            return new DicCrackDetector(refProbe, refFrame, refAnchorPoints, detectionConstraint);
        }
    }

    internal sealed class DicCrackDetector : CrackDetector, IDisposable
    {
        private readonly DigitalImageCorrelation.CrackDetector _detector;

        public DicCrackDetector(ReferenceCrackProbe refProbe,
            Cameras.CameraFrameData refFrame, IList<DoublePoint> refAnchorPoints, CrackDetectionConstraint detectionConstraint)
        {
            // Invalid reference anchors throw here, whereas invalid anchors at detection time only
            // yield DoublePoint.Invalid.
            if (refAnchorPoints.Any(a => !a.IsValid))
            {
                throw new ArgumentException("refAnchorPoints must be all valid.", "refAnchorPoints");
            }

            DicImage refImg = refFrame.GetDicImage();

            // A null constraint passes null clipping polygons; the blur radius is fixed at 0.5.
            _detector = new DigitalImageCorrelation.CrackDetector(refImg,
                refProbe.Axis.StartPoint.ToPoint(), refProbe.Axis.EndPoint.ToPoint(), refProbe.AnalyzedAreaWidth,
                refAnchorPoints.ToArrayOfPointF(), blurRadius: 0.5,
                premaskClippingPolygons: detectionConstraint == null ? null : detectionConstraint.ToClippedPolygons());
        }

        public override DoublePoint DetectCrack(Cameras.CameraFrameData frame, IList<DoublePoint> anchorPoints)
        {
            if (anchorPoints.Any(a => !a.IsValid))
            {
                return DoublePoint.Invalid;
            }

            // The constraint is only for reference detection. Do not pass it on here.
            PointF? crack = _detector.Detect(frame.GetDicImage(), anchorPoints.ToArrayOfPointF());

            // No value from the detector means no crack was found in this frame.
            if (!crack.HasValue)
            {
                return DoublePoint.Invalid;
            }

            return new DoublePoint(crack.Value);
        }

        public void Dispose()
        {
            _detector.Dispose();
        }
    }
}
