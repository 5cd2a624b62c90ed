/*
 * Edits a chain probe's gauge settings and keeps its divider points consistent with its line. The
 * public setters look up the probe by index, change one field and, for the two settings that
 * affect geometry, call RepositionDividers and raise a Moved change event that carries the
 * returned millimetre positions. RepositionDividers works in millimetres through the point
 * converter. It may lengthen the probe's line symmetrically when AdjustParameters asks for more
 * length, then regenerates the dividers and stores them back on the probe in pixels.
 */
using System.Linq;
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    public class ChainProbeModifier : ReferenceDataModifierBase
    {
        /// <summary>
        /// Converts between image pixels and millimetres. When it is null, RepositionDividers only
        /// resizes the divider array and returns null.
        /// </summary>
        private readonly IPxToMmPointConverter _pointConverter;

        internal ChainProbeModifier(IReferenceTrackedData referenceData, IPxToMmPointConverter pointConverter)
            : base(referenceData)
        {
            _pointConverter = pointConverter;
        }

        /// <summary>
        /// Sets OriginalGaugeLength value and repositions dividers accordingly.
        /// </summary>
        /// <param name="chainProbeIndex">Index of chain probe.</param>
        /// <param name="originalGaugeLength">New original gauge length value.</param>
        public void SetOriginalGaugeLength(int chainProbeIndex, double originalGaugeLength)
        {
            // Zero or negative lengths are ignored silently, so the probe and its dividers stay
            // untouched and no event is raised.
            if (originalGaugeLength <= 0)
                return;

            var chainProbe = GetPrimitive<ReferenceChainProbe>(PrimitiveType.ChainProbe, chainProbeIndex);
            chainProbe.OriginalGaugeLength = originalGaugeLength;

            // The dividers sent in the event are null when the converter is missing or the line
            // has zero length.
            var dividers = RepositionDividers(chainProbe, null);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(
                DataChangeReason.Moved, PrimitiveType.ChainProbe, chainProbeIndex, -1, dividers));
        }

        /// <summary>
        /// Sets new averaging threshold for line of chain probe.
        /// </summary>
        /// <param name="chainProbeIndex">Index of chain probe.</param>
        /// <param name="averagingThreshold">New averaging threshold value.</param>
        public void SetAveragingThreshold(int chainProbeIndex, double? averagingThreshold)
        {
            // Null is accepted and clears the threshold; only a non-positive number is rejected.
            // Unlike the other setters, this one neither repositions dividers nor raises a change
            // event.
            if (averagingThreshold.HasValue && averagingThreshold.Value <= 0)
                return;

            var chainProbe = GetPrimitive<ReferenceChainProbe>(PrimitiveType.ChainProbe, chainProbeIndex);
            chainProbe.AveragingThreshold = averagingThreshold;
        }

        /// <summary>
        /// Sets or unsets final measurement for specified Chain Probe.
        /// </summary>
        /// <param name="chainProbeIndex">Index of chain probe.</param>
        public void ToggleExtendedGaugeMeasured(int chainProbeIndex)
        {
            var chainProbe = GetPrimitive<ReferenceChainProbe>(PrimitiveType.ChainProbe, chainProbeIndex);
            // The flag sets the minimum divider count in RepositionDividers (3 when set, 2
            // otherwise), so turning it on can grow the divider array before the points are
            // regenerated.
            chainProbe.ExtendedGaugeMeasured = !chainProbe.ExtendedGaugeMeasured;

            var dividers = RepositionDividers(chainProbe, null);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(
                DataChangeReason.Moved, PrimitiveType.ChainProbe, chainProbeIndex, -1, dividers));
        }

        /// <summary>
        /// Returns millimetre positions laid out as line start, line end, then the dividers, or
        /// null. When positionsMm has at least two entries, its first two override the endpoints.
        /// When it has more entries than the divider array, it also supplies the dividers.
        /// </summary>
        internal DoublePoint[] RepositionDividers(ReferenceChainProbe chainProbe, DoublePoint[] positionsMm)
        {
            // The array is only ever grown here, never shrunk, so at least two entries exist below
            // and Dividers.Length - 2 cannot go negative when cast to uint. Example: a probe with
            // an empty array and the flag unset gets two default points.
            var originalCount = (chainProbe.ExtendedGaugeMeasured) ? 3 : 2;
            if (chainProbe.Dividers.Length < originalCount)
                chainProbe.Dividers = new DoublePoint[originalCount];

            // A zero-length line has no direction to normalize, so nothing is positioned.
            if (_pointConverter == null || chainProbe.Line.StartPoint.Equals(chainProbe.Line.EndPoint))
                return null;

            var dividersCount = chainProbe.Dividers.Length;
            
            var positions = new DoublePoint[dividersCount + 2];
            var line = chainProbe.Line;

            if (positionsMm != null && positionsMm.Length >= 2)
            {
                positions[0] = positionsMm[0];
                positions[1] = positionsMm[1];
            }
            else
            {
                positions[0] = _pointConverter.ConvertPxToMm(line.StartPoint);
                positions[1] = _pointConverter.ConvertPxToMm(line.EndPoint);
            }
            

            var wholeLine = new DoubleLine(positions[0], positions[1]);
            var center = (wholeLine.StartPoint + wholeLine.EndPoint)/2;
            var vector = wholeLine.Vector.GetNormalized();
            var length = wholeLine.Length;
            // AdjustParameters gets the current length in millimetres and whether a primitive is
            // not being entered. It returns the length the line must have.
            var newXmm = chainProbe.AdjustParameters(length, !ReferenceData.EnteringPrimitive);
            // Example: a length of 40 mm and a newXmm of 50 mm put the endpoints at center ∓ 25 mm
            // along the unit vector. The center is kept, and the probe is moved to the new
            // endpoints in pixels.
            if (newXmm > length)
            {
                // modify line so it will not pass starting position last time
                positions[0] = center - vector*newXmm/2;
                positions[1] = center + vector*newXmm/2;
                chainProbe.Move(_pointConverter.ConvertMmToPx(positions[0]), _pointConverter.ConvertMmToPx(positions[1]),
                    new DoublePoint(), new DoublePoint());
            }

            // In this branch the caller's array is returned as it is, and its entries from index 2
            // onward become the dividers in pixels.
            if (positionsMm != null && positionsMm.Length > dividersCount)
            {
                positions = positionsMm;
                chainProbe.Dividers = _pointConverter.ConvertMmToPx(positionsMm.Skip(2).ToArray());
            }
            else
            {
                // Points are generated around the line center along its direction. The third
                // argument is OriginalGaugeLength divided by GaugeSpan, and the count argument is
                // the divider array length minus two. Example: two entries with the flag unset
                // give 0; three entries with it set give 1.
                var dividersMm = DividedLine.Create(center.ToPointD3D(), vector.ToPointD3D(),
                    chainProbe.OriginalGaugeLength/chainProbe.GaugeSpan, (uint) (chainProbe.Dividers.Length - 2))
                    .GeneratePoints().Select(item => new DoublePoint(item)).ToArray();
                
                // add whole line positions back
                positions = positions.Take(2).Concat(dividersMm).ToArray();

                chainProbe.Dividers = _pointConverter.ConvertMmToPx(dividersMm);
            }
            return positions;
        }
    }
}
