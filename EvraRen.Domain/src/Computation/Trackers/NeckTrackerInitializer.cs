/*
 * Sets up cross sections across a measured line inside a bounding rectangle and snaps them to
 * image edges in the latest camera frame. SetFrame stores the frame, and DetectEdges copies it for
 * each run. CreateCrossSections places evenly spaced default sections, and DetectEdges moves the
 * ends of each unfixed section to detected edges. MakeCrossSectionsSameLength fits a common start
 * line by RANSAC and rebuilds every section at one real-world length through the perspective
 * computer. The measured line must be an axis of the rectangle, or GetAxisDirection throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CameraCalibration_NET;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.Computation.RANSAC;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Misc;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using PatternFinding;
using PatternFinding.Interop;
using Qualato.Geometry;
using SharedCvTypes;
using PointF = System.Drawing.PointF;

namespace EvraRen.Domain.Computation.Trackers
{
    internal class NeckTrackerInitializer : INeckGaugeInitializer
    {
        private readonly ThreadSafeFrameProvider _frameProvider = new ThreadSafeFrameProvider();
        
        /// <summary>
        /// Pixel tolerance fed into both RANSAC fits. It is the line-fit threshold directly and,
        /// once mapped through the perspective computer, the threshold for averaging lengths.
        /// </summary>
        private static readonly double EdgeConfidence = 3;

        public void Dispose()
        {
            _frameProvider.Dispose();
        }

        public int MinimumSize => 4;
        public int DefaultNumberOfCrossSections => 5;
        /// <summary>
        /// Places section i at relative location (i + 1) / (n + 1) in the rotated direction of the
        /// measured line, so the rectangle's edges are never used. For n = 5 the locations run from
        /// 1/6 to 5/6.
        /// </summary>
        public DoubleLine[] CreateCrossSections(DoubleLine measuredLine, DoubleRectangle boundingRectangle,
            int numberOfCrossSections)
        {
            if (boundingRectangle.Width < MinimumSize)
            {
                throw new ArgumentException("width must be at least MinimumSize.");
            }

            if (boundingRectangle.Height < MinimumSize)
            {
                throw new ArgumentException("height must be at least MinimumSize.");
            }

            if (numberOfCrossSections <= 0)
            {
                throw new ArgumentException("numberOfCrossSections must be positive and non-zero.");
            }

            var axis = new AlmostOrthogonalLine(measuredLine, boundingRectangle.GetAxisDirection(measuredLine));
            var result = new DoubleLine[numberOfCrossSections];
            for (var i = 0; i < numberOfCrossSections; ++i)
            {
                var relativeLoc = (i + 1.0)/(numberOfCrossSections + 1);
                result[i] = boundingRectangle.GetCrossSection(relativeLoc, axis.LineDirection.Rotate());
            }
            return result;
        }

        /// <summary>
        /// On return, isCrossSectionDetected is true for sections that stayed fixed and for
        /// sections whose two edges were both found. A failed edge falls back to the default
        /// position and clears the flag. With no sections or no frame, every flag stays false and
        /// nothing changes.
        /// </summary>
        public void DetectEdges(DoubleLine measuredLine, DoubleRectangle boundingRectangle, DoubleLine[] inOutCrossSections,
            bool[] inOutFixedMask, out bool[] isCrossSectionDetected)
        {
            if (inOutCrossSections == null)
            {
                throw new ArgumentNullException(nameof(inOutCrossSections));
            }
            if (inOutFixedMask == null)
            {
                throw new ArgumentNullException(nameof(inOutFixedMask));
            }
            LegacyContract.Requires<ArgumentException>(inOutCrossSections.Length == inOutFixedMask.Length);
            using (var frame = _frameProvider.GetLocalFrameCopy())
            {
                isCrossSectionDetected = new bool[inOutCrossSections.Length];
                if (inOutCrossSections.Length == 0 || frame == null)
                {
                    return;
                }
                var lineDirection = boundingRectangle.GetAxisDirection(measuredLine);
                var measuredAlmostLine = new AlmostOrthogonalLine(measuredLine, lineDirection);
                var matrix = frame.Value.AsMatrix();
                for (var i = 0; i < inOutCrossSections.Length; i++)
                {
                    // A fixed section is released, and so detected again, if an end lies outside
                    // the rectangle within 0.1 or if both ends lie on the same side of the
                    // measured line.
                    if (inOutFixedMask[i] && IsCrossSectionOutOfBounds(measuredAlmostLine, boundingRectangle, inOutCrossSections[i]))
                    {
                        inOutFixedMask[i] = false;
                    }
                    isCrossSectionDetected[i] = true;
                    if (!inOutFixedMask[i])
                    {
                        // Detection always starts from the default evenly spaced position, not
                        // from the previous section, using the same spacing as
                        // CreateCrossSections.
                        var initLine = boundingRectangle.GetCrossSection((i + 1.0) / (inOutCrossSections.Length + 1),
                       measuredAlmostLine.LineDirection.Rotate());
                        var start = DetectCrossSectionEdge(matrix, initLine.StartPoint, true, measuredAlmostLine);
                        if (!start.IsValid)
                        {
                            isCrossSectionDetected[i] = false;
                            start = initLine.StartPoint;
                        }
                        var end = DetectCrossSectionEdge(matrix, initLine.EndPoint, false, measuredAlmostLine);
                        if (!end.IsValid)
                        {
                            isCrossSectionDetected[i] = false;
                            end = initLine.EndPoint;
                        }
                        inOutCrossSections[i] = new DoubleLine(start, end);
                    }
                }
            }
        }

        /// <summary>
        /// Valid sections must reach the middle index from both sides. For 5 sections, the first
        /// valid index must be at most 2 and the last at least 2; otherwise nothing changes. Fewer
        /// than two valid sections also leave everything unchanged, since the first and last
        /// indices are then equal.
        /// </summary>
        public void MakeCrossSectionsSameLength(DoubleLine[] crossSections, ref DoubleLine measuredLine,
            DoubleRectangle boundingRectangle, int? referenceCrossSectionIndex,
            PerspectiveCoordinateSystemComputer pcsc, double? length, bool[] crossSectionsValidities)
        {
            if (crossSections == null)
            {
                throw new ArgumentNullException("crossSections");
            }

            if (pcsc == null)
            {
                throw new ArgumentNullException("pcsc");
            }
            
            if (crossSectionsValidities == null)
            {
                throw new ArgumentNullException("crossSectionsValidities");
            }

            LegacyContract.Requires<ArgumentException>(crossSectionsValidities.Length == crossSections.Length);
            if (referenceCrossSectionIndex != null && !crossSectionsValidities[referenceCrossSectionIndex.Value])
            {
                throw new ArgumentException("If referenceCrossSectionIndex is not null than corresponding cross section must be valid.");
            }
            var lineDirection = boundingRectangle.GetAxisDirection(measuredLine);
            var measuredAlmostLine = new AlmostOrthogonalLine(measuredLine, lineDirection);
            var firstValidCrossSectionIndex = -1;
            var lastValidCrossSectionIndex = -1;
            for (int i = 0; i < crossSections.Length; i++)
            {
                if (crossSectionsValidities[i])
                {
                    if (firstValidCrossSectionIndex == -1)
                    {
                        firstValidCrossSectionIndex = i;
                    }
                    lastValidCrossSectionIndex = i;
                }
            }

            if (firstValidCrossSectionIndex == lastValidCrossSectionIndex)
            {
                return;
            }

            if (firstValidCrossSectionIndex > crossSections.Length/2 ||
                lastValidCrossSectionIndex < crossSections.Length/2)
            {
                return;
            }

            // Without a reference, every valid section is used. With a reference, it is paired
            // with whichever of the first and last valid sections lies farther from it, the first
            // on a tie. Example: reference 1, first 0 and last 4 give distances 1 and 3, so
            // section 4 is chosen.
            var selectedCrossSections = referenceCrossSectionIndex == null
                ? crossSections.Where((s, i) => crossSectionsValidities[i]).ToArray()
                : new[]
                {
                    crossSections[referenceCrossSectionIndex.Value], crossSections[Math.Abs(referenceCrossSectionIndex.Value - firstValidCrossSectionIndex) <
                                           Math.Abs(referenceCrossSectionIndex.Value - lastValidCrossSectionIndex)
                        ? lastValidCrossSectionIndex
                        : firstValidCrossSectionIndex]
                };

            var medianLength = CalculateLength(length, referenceCrossSectionIndex, pcsc, selectedCrossSections);

            // The fitted start line then drives the rebuild of every section, and both the
            // validity flags and the measured line are rewritten.
            var sectionStartsLine = FindSectionStartsLine(selectedCrossSections, measuredAlmostLine, pcsc, medianLength);
            MakeCrossSectionsSameLength(crossSections, ref measuredLine, boundingRectangle, pcsc, medianLength,
                crossSectionsValidities,
                sectionStartsLine);
        }

        public void SetFrame(CountedRef<CameraFrameData> frame)
        {
            _frameProvider.SetFrame(frame);
        }

        /// <summary>
        /// Converts the seed to relative image coordinates and returns Invalid when it falls
        /// outside the image. The search runs along the cross-section axis, and its maximum
        /// distance is capped at the seed's distance to the measured line. Example: a start seed at
        /// signed distance -12.7 gets sign -1 and a cap of 12 pixels, while a seed on the other
        /// side gets 0. The first reported edge is returned.
        /// </summary>
        private DoublePoint DetectCrossSectionEdge(Matrix<byte> image, DoublePoint initLocation, bool detectingStart, AlmostOrthogonalLine line)
        {
            var center = ConvertPointDtoRelative(initLocation.ToPointD(), image.Width, image.Height);
            if (center.X < 0 || center.X > 1 || center.Y < 0 || center.Y > 1)
            {
                return DoublePoint.Invalid;
            }
            var options = new SimpleEdgeDetectorOptions
            {
                Direction = line.LineDirection == Direction.Horizontal ? Orientation.Y : Orientation.X,
                Center = center,
                AfterCenterCount = (uint) (detectingStart ? 1 : 0),
                BeforeCenterCount = (uint) (detectingStart ? 0 : 1)
            };
            var directionSign = detectingStart ? -1.0 : 1.0;
            options.MaxDistanceFromCenter = (uint) Math.Max(0.0, Math.Floor(directionSign*line.SignedDistanceToPoint(initLocation)));
            var resultss = new SimpleEdgeDetector().Detect(image, options);
            if (!resultss.Any())
            {
                return DoublePoint.Invalid;
            }
            return new DoublePoint(resultss[0]);
        }
        /// <summary>
        /// An explicit length wins. Otherwise a reference section supplies its own real length,
        /// because it is first in the selected list. Without either, the real lengths of all
        /// selected sections are averaged by RANSAC, which needs n / 2 + 1 inliers. Its tolerance
        /// is the largest real size of EdgeConfidence pixels in X or Y at any start point.
        /// </summary>
        private double CalculateLength(double? length, int? referenceCrossSectionIndex,
            PerspectiveCoordinateSystemComputer pcsc, IReadOnlyList<DoubleLine> selectedCrossSections)
        {
            if (length != null)
            {
                return length.Value;
            }
            if (referenceCrossSectionIndex != null)
            {
                return pcsc.Map(selectedCrossSections[0]).Length;
            }
            var maxPixelCrossSectionLevel = selectedCrossSections.Select(s => Math.Max(pcsc.MapDistance(EdgeConfidence, s.StartPoint, new PointD(0, 1)),
                    pcsc.MapDistance(EdgeConfidence, s.StartPoint, new PointD(1, 0)))).Max();

            var crossSections = selectedCrossSections.Select(s => pcsc.Map(s).Length).ToArray();
            var ransac = new RansacAverager(maxPixelCrossSectionLevel);
            var result = ransac.Compute(crossSections, crossSections.Length/2 + 1);
            return result.Value;
        }

        /// <summary>
        /// Every section, valid or not, is regenerated from its old start point. Its start is
        /// projected onto the fitted line, and its end is placed the target real distance away. Its
        /// validity flag becomes whether both new ends lie in the rectangle within 0.1, so a
        /// section may gain or lose validity.
        /// </summary>
        private void MakeCrossSectionsSameLength(DoubleLine[] crossSections, ref DoubleLine measuredLine,
            DoubleRectangle boundingRectangle,
            PerspectiveCoordinateSystemComputer pcsc, double length, bool[] crossSectionValidities,
            TransposableLineEquation sectionStartsLine)
        {
            for (var i = 0; i < crossSections.Length; i++)
            {
                var newCrossSectionMaybe = GetCrossSection(sectionStartsLine, crossSections[i].StartPoint,
                    length, boundingRectangle, pcsc);

                if (newCrossSectionMaybe != null)
                {
                    crossSections[i] = newCrossSectionMaybe.Value;
                    crossSectionValidities[i] = true;
                }
                else
                {
                    crossSectionValidities[i] = false;
                }
            }

            // Both ends of the measured line are moved to half the target length from the start
            // line, which places it midway along the equal-length sections.
            var startPoint = sectionStartsLine.GetPointAtDistance(measuredLine.StartPoint, length/2, pcsc);
            var endPoint = sectionStartsLine.GetPointAtDistance(measuredLine.EndPoint, length/2, pcsc);
            measuredLine = new DoubleLine(startPoint, endPoint);
        }

        private DoubleLine? GetCrossSection(TransposableLineEquation sectionStartsLine, DoublePoint seedPoint,
            double length,
            DoubleRectangle boundingRectangle, PerspectiveCoordinateSystemComputer pcsc)
        {
            var startPoint = sectionStartsLine.GetPointOnLine(seedPoint);
            var endPoint = sectionStartsLine.GetPointAtDistance(seedPoint, length, pcsc);
            if (boundingRectangle.IsPointInside(startPoint, 0.1) && boundingRectangle.IsPointInside(endPoint, 0.1))
            {
                return new DoubleLine(startPoint, endPoint);
            }

            return null;
        }

        /// <summary>
        /// Each section contributes its start point and a point stepped back from its end by the
        /// target real length, which is where its start would be if its length were exact. A line
        /// is fitted through these 2n points by RANSAC, needing n + 1 inliers within
        /// EdgeConfidence. For a vertical measured line the points are swapped to (Y, X), so the
        /// fit gives X as a function of Y, and the returned equation records this.
        /// </summary>
        private TransposableLineEquation FindSectionStartsLine(
            IReadOnlyList<DoubleLine> validCrossSections, AlmostOrthogonalLine measuredLine,
            PerspectiveCoordinateSystemComputer realLocationComputer, double targetLengthOfCrossSections)
        {
            Vec2D crossSectionDirection = measuredLine.LineDirection == Direction.Vertical ? new Vec2D(1, 0): new Vec2D(0, 1);
            var points = new PointF[validCrossSections.Count * 2];
            for (var i = 0; i < validCrossSections.Count; ++i)
            {
                points[2*i] = validCrossSections[i].StartPoint.ToPointF();
                var p = realLocationComputer.FindPixelPointWithGivenRealDistance(validCrossSections[i].EndPoint.ToPointF(), crossSectionDirection, -targetLengthOfCrossSections);
                points[2 * i + 1] = new PointF(p.X, p.Y);
            }
            if (measuredLine.LineDirection == Direction.Vertical)
            {
                points = points.Select(p => new PointF(p.Y, p.X)).ToArray();
            }
            var ransac = new RansacLinearRegression(EdgeConfidence);
            var result = ransac.Compute(points, points.Length/2 + 1);
            return new TransposableLineEquation(result.Value, measuredLine.LineDirection == Direction.Vertical);
        }

        /// <summary>
        /// Divides by size minus one so that the last pixel maps to 1. With width 641, x 320
        /// becomes 0.5.
        /// </summary>
        private static Point2<float> ConvertPointDtoRelative(PointD point, int imageWidth, int imageHeight)
        {
            return new Point2<float>((float) point.X/(imageWidth - 1), (float) point.Y/(imageHeight - 1));
        }

        private bool IsCrossSectionOutOfBounds(AlmostOrthogonalLine measuredLine, DoubleRectangle rect, DoubleLine crossSection)
        {
            var startDistance = measuredLine.SignedDistanceToPoint(crossSection.StartPoint);
            var endDistance = measuredLine.SignedDistanceToPoint(crossSection.EndPoint);
            return !rect.IsPointInside(crossSection.StartPoint, 0.1) || !rect.IsPointInside(crossSection.EndPoint, 0.1) ||
                   startDistance*endDistance > 0;
        }

        /// <summary>
        /// Holds a line equation that may have been fitted in swapped coordinates. GetPointOnLine
        /// keeps the seed's coordinate along the measured line and computes the other coordinate.
        /// GetPointAtDistance steps from that projected point along the cross-section axis, (0,1)
        /// untransposed or (1,0) transposed, to the requested real distance. It keeps the seed's
        /// coordinate on the measured-line axis.
        /// </summary>
        private class TransposableLineEquation
        {
            private readonly PointD _distantPointsDirection;
            private readonly bool _isTransposed;
            private readonly DoubleLineEquation _lineEquation;

            public TransposableLineEquation(DoubleLineEquation lineEquation, bool isTransposed)
            {
                _lineEquation = lineEquation;
                _isTransposed = isTransposed;
                _distantPointsDirection = isTransposed ? new PointD(1, 0) : new PointD(0, 1);
            }

            public DoublePoint GetPointOnLine(DoublePoint seedPoint)
            {
                return _isTransposed
                    ? new DoublePoint(_lineEquation.GetY(seedPoint.Y), seedPoint.Y)
                    : new DoublePoint(seedPoint.X, _lineEquation.GetY(seedPoint.X));
            }

            public DoublePoint GetPointAtDistance(DoublePoint seedPoint, double distance, PerspectiveCoordinateSystemComputer pcsc)
            {
                var startPoint2 = GetPointOnLine(seedPoint);
                var endPointF = pcsc.FindPixelPointWithGivenRealDistance(startPoint2.ToPointF(),
                    new Vec2D(_distantPointsDirection.X, _distantPointsDirection.Y),
                    distance);
                return (Math.Abs(_distantPointsDirection.X) < Double.Epsilon)
                    ? new DoublePoint(seedPoint.X, endPointF.Y)
                    : new DoublePoint(endPointF.X, seedPoint.Y);
            }
        }
    }
}
