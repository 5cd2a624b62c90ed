using System;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    /// <summary>
    /// Provides functions to modify <see cref="ReferencePolylineProbe"/> primitives.
    /// </summary>
    public class PolylineProbeModifier : ReferenceDataModifierBase
    {
        private readonly IPxToMmPointConverter _pointConverter;

        internal PolylineProbeModifier(IReferenceTrackedData referenceData, IPxToMmPointConverter pointConverter)
            : base(referenceData)
        {
            _pointConverter = pointConverter;
        }

        /// <summary>
        /// Moves the divider with the specified index of the <see cref="ReferencePolylineProbe"/> with the specified index.
        /// Only allowed for secondary cameras or when free editing is enabled.
        /// Raises <see cref="IReferenceTrackedData.DataChanged"/> with <see cref="DataChangeReason.Moved"/> as parameter.
        /// </summary>
        public void ChangeDivider(int polylineProbeIndex, int dividerIndex, Geometry.DoublePoint dividerLocation)
        {
            var probe = GetPrimitive<ReferencePolylineProbe>(PrimitiveType.PolylineProbe, polylineProbeIndex);
            // Primary cameras only accept divider moves while free editing is on; secondary
            // cameras always accept them.
            if (!ReferenceData.IsSecondary && !probe.FreeEdit)
                throw new NotSupportedException("Only polyline probes in secondary cameras or free editing mode can be modified this way!");

            probe.Dividers[dividerIndex] = dividerLocation;
            // The event index is offset by 2 because slots 0 and 1 hold the start and end points,
            // matching the array layout returned by RepositionDividers.
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, PrimitiveType.PolylineProbe, polylineProbeIndex, dividerIndex + 2, null));
        }

        /// <summary>
        /// Toggles whether the segments of the <see cref="ReferencePolylineProbe"/> with the specified index are independent.
        /// Raises <see cref="IReferenceTrackedData.DataChanged"/> with <see cref="DataChangeReason.ChainProbeSegmentsChanged"/> as parameter.
        /// </summary>
        public void ToggleSegmentsIndependent(int polylineProbeIndex)
        {
            var probe = GetPrimitive<ReferencePolylineProbe>(PrimitiveType.PolylineProbe, polylineProbeIndex);
            probe.AreSegmentsIndependent = !probe.AreSegmentsIndependent;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.ChainProbeSegmentsChanged, PrimitiveType.None, -1, -1, null));
        }

        /// <summary>
        /// Toggles the free editing mode of the <see cref="ReferencePolylineProbe"/> with the specified index.
        /// Leaving free editing repositions the dividers evenly along the line.
        /// </summary>
        public void ToggleFreeEdit(int polylineProbeIndex)
        {
            var probe = GetPrimitive<ReferencePolylineProbe>(PrimitiveType.PolylineProbe, polylineProbeIndex);
            // Entering free editing unlocks length and rotation and leaves the dividers where they
            // are; leaving it snaps them back to even spacing.
            probe.FreeEdit = !probe.FreeEdit;
            if (probe.FreeEdit)
            {
                probe.IsLengthAndRotationLocked = false;
                ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None, -1, -1, null));
                return;
            }

            var positionsMm = RepositionDividers(probe, null);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, PrimitiveType.PolylineProbe, polylineProbeIndex, -1, positionsMm));
        }

        /// <summary>
        /// Places the dividers of the probe either at the given positions (in mm) or evenly between start and end point.
        /// Returns the start, end and divider positions in mm or null if no point converter is assigned.
        /// </summary>
        internal Geometry.DoublePoint[] RepositionDividers(ReferencePolylineProbe polylineProbe, Geometry.DoublePoint[] positionsMm)
        {
            // A secondary camera without a converter is left untouched; a primary one still gets
            // its dividers placed, in pixels.
            if (_pointConverter == null && ReferenceData.IsSecondary)
                return null;

            var dividerCount = polylineProbe.Dividers.Length;
            var points = new Geometry.DoublePoint[dividerCount + 2];
            // Start and end come from the caller only when at least two positions are given;
            // otherwise they are taken from the line.
            if (positionsMm != null && positionsMm.Length >= 2)
            {
                points[0] = positionsMm[0];
                points[1] = positionsMm[1];
            }
            else
            {
                points[0] = _pointConverter != null ? _pointConverter.ConvertPxToMm(polylineProbe.Line.StartPoint) : polylineProbe.Line.StartPoint;
                points[1] = _pointConverter != null ? _pointConverter.ConvertPxToMm(polylineProbe.Line.EndPoint) : polylineProbe.Line.EndPoint;
            }

            // Dividers split the line into dividerCount + 1 equal parts, e.g. 3 dividers give
            // fractions 0.25, 0.5 and 0.75.
            var step = 1f / (dividerCount + 1);
            var fraction = step;
            for (var i = 0; i < dividerCount; i++)
            {
                // Given divider positions are used only with a converter, and only up to the array
                // length; missing ones are interpolated.
                points[i + 2] = _pointConverter != null && positionsMm != null && positionsMm.Length > i + 2
                    ? positionsMm[i + 2]
                    : new Geometry.DoublePoint((1f - fraction) * points[0].X + fraction * points[1].X,
                                               (1f - fraction) * points[0].Y + fraction * points[1].Y);
                polylineProbe.Dividers[i] = _pointConverter != null ? _pointConverter.ConvertMmToPx(points[i + 2]) : points[i + 2];
                fraction += step;
            }

            // Without a converter the points are in pixels, so none are returned even though the
            // dividers were updated.
            if (_pointConverter == null)
                return null;

            return points;
        }
    }
}
