using System;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    public class LineProbeModifier : ReferenceDataModifierBase
    {
        private readonly ChainProbeModifier _chainProbeModifier;
        private readonly IPxToMmPointConverter _pointConverter;
        private readonly PolylineProbeModifier _polylineProbeModifier;

        internal
#if TEST
        public
#endif
            LineProbeModifier(IReferenceTrackedData referenceData, IPxToMmPointConverter pointConverter, ChainProbeModifier chainProbeModifier, PolylineProbeModifier polylineProbeModifier)
            : base(referenceData)
        {
            _pointConverter = pointConverter;
            _chainProbeModifier = chainProbeModifier;
            _polylineProbeModifier = polylineProbeModifier;
        }

        //  Note: Length is set using ChangeProbe.

        public void SetCrossSectionAreaOfSpecimen(PrimitiveType type, int lineProbeIndex, double value)
        {
            var stresableLine = GetPrimitive<IStressableLine>(type, lineProbeIndex);
            if (value <= 0)
                return;
            stresableLine.CrossSectionArea = value;

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None));
        }

        public void ToggleStartPointFixed(PrimitiveType type, int lineProbeIndex)
        {
            var fixableLine = GetPrimitive<IFixableLine>(type, lineProbeIndex);
            fixableLine.IsStartPointFixed = !fixableLine.IsStartPointFixed;

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None));
        }

        public void ToggleEndPointFixed(PrimitiveType type, int lineProbeIndex)
        {
            var fixableLine = GetPrimitive<IFixableLine>(type, lineProbeIndex);
            fixableLine.IsEndPointFixed = !fixableLine.IsEndPointFixed;

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None));
        }

        public void ToggleLengthAndRotationLocked(PrimitiveType type, int lineProbeIndex)
        {
            var lockableLine = GetPrimitive<ILockableLine>(type, lineProbeIndex);
            lockableLine.IsLengthAndRotationLocked = !lockableLine.IsLengthAndRotationLocked;
            if (lockableLine.IsLengthAndRotationLocked)
            {
                var polylineProbe = lockableLine as IReferencePolyline;
                if (polylineProbe != null && polylineProbe.FreeEdit)
                    _polylineProbeModifier.ToggleFreeEdit(lineProbeIndex);
            }
        }

        /// <summary>
        ///     Align the line probe with axis and enforce its length to be the same as original
        /// </summary>
        /// <param name="type"></param>
        /// <param name="lineProbeIndex"></param>
        /// <param name="axis">axis in PCS, dimensionless</param>
        public void AlignWithAxis(PrimitiveType type, int lineProbeIndex, DoublePoint axis)
        {
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            var line = GetPrimitive<ILine>(type, lineProbeIndex).Line;
            var lineMmStart = _pointConverter.ConvertPxToMm(line.StartPoint);
            var lineMmEnd = _pointConverter.ConvertPxToMm(line.EndPoint);

            var center = (lineMmStart + lineMmEnd) * 0.5;
            var direction = lineMmEnd - lineMmStart;
            var length = direction.Length;

            //  New line direction is axis normalized times the original length
            direction = axis * length;

            //  Derive new start and end points
            lineMmStart = center - direction * 0.5;
            lineMmEnd = center + direction * 0.5;

            //  Move the line primitive
            ReferenceData.ChangeProbe(type, lineProbeIndex, _pointConverter.ConvertMmToPx(lineMmStart), _pointConverter.ConvertMmToPx(lineMmEnd), -1,
                new[] { lineMmStart, lineMmEnd });
        }

        public void SetLength(PrimitiveType type, int lineProbeIndex, double length)
        {
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            if (length <= 0)
                return;

            var line = GetPrimitive<ILine>(type, lineProbeIndex).Line;
            //  Convert line to MM
            var lineMM = new DoubleLine(_pointConverter.ConvertPxToMm(line.StartPoint), _pointConverter.ConvertPxToMm(line.EndPoint));
            //  Resize line in MM
            var resizedLineMM = lineMM.Resize(length, new DoublePoint());
            //  Convert it back to pixels
            var resizedLine = new DoubleLine(_pointConverter.ConvertMmToPx(resizedLineMM.StartPoint), _pointConverter.ConvertMmToPx(resizedLineMM.EndPoint));

            ReferenceData.ChangeProbe(type, lineProbeIndex, resizedLine.StartPoint, resizedLine.EndPoint, -1,
                new[] { resizedLineMM.StartPoint, resizedLineMM.EndPoint });
        }

        /// <summary>
        /// Checks if both the line position is locked and the cursor given by the user is on the line. If so, changes the line position.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="lineProbeIndex"></param>
        /// <param name="pointLocation">Point returned from File View</param>
        /// <param name="relativePositionOnLine">The point on the line to be changed to pointLocation</param>
        /// <returns>true if change suceeded, false if not.</returns>
        public bool ChangeRelativelyIfAble(PrimitiveType type, int lineProbeIndex, double relativePositionOnLine, DoublePoint pointLocation)
        {
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            if ((relativePositionOnLine < 0) || (relativePositionOnLine > 1))
                return false;
            var lineProbe = GetPrimitive<ILine>(type, lineProbeIndex);
            var lockableLine = lineProbe as ILockableLine;
            if (lockableLine == null || !lockableLine.IsLengthAndRotationLocked)
            {
                if (Math.Abs(relativePositionOnLine) < Double.Epsilon || Math.Abs(relativePositionOnLine - 1) < Double.Epsilon)
                    return false; //not locked or cursor not on line!
            }

            var polylineProbe = lineProbe as ReferencePolylineProbe;
            if (polylineProbe != null && polylineProbe.FreeEdit)
                return false;

            var line = lineProbe.Line;
            var startMm = _pointConverter.ConvertPxToMm(line.StartPoint);
            var endMm = _pointConverter.ConvertPxToMm(line.EndPoint);
            var cursorMm = _pointConverter.ConvertPxToMm(pointLocation);

            //Calculate new line end and start point in pixels (if possible).
            var globalDelta = endMm - startMm;
            startMm = cursorMm - globalDelta * relativePositionOnLine;
            endMm = cursorMm + globalDelta * (1 - relativePositionOnLine);

            ReferenceData.ChangeProbe(type, lineProbeIndex, _pointConverter.ConvertMmToPx(startMm), _pointConverter.ConvertMmToPx(endMm), -1,
                new[] { startMm, endMm });
            return true;
        }

        public void ChangeWithDividers(PrimitiveType type, int dividedLineIndex, DoublePoint startLocation, DoublePoint endLocation,
            DoublePoint[] dividerLocations)
        {
            var dividedLineProbe = GetPrimitive<IDividedLine>(type, dividedLineIndex);
            ((ReferencePrimitiveBase)dividedLineProbe).Move(startLocation, endLocation, new DoublePoint(), new DoublePoint());
            dividedLineProbe.Dividers = dividerLocations;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, type, dividedLineIndex));
        }

        public void SetNumberOfDividers(PrimitiveType type, int dividedLineIndex, int numDividers)
        {
            //  At least one divider must exist
            if (numDividers <= 0)
                return;
            var dividedLineProbe = GetPrimitive<IDividedLine>(type, dividedLineIndex);
            dividedLineProbe.Dividers = new DoublePoint[numDividers];
            var newDividerPositions = RepositionDividersIfNeeded(type, dividedLineIndex, true, null);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, type, dividedLineIndex, -1, newDividerPositions));
        }

        /// <summary>
        ///     If the block is a reference probe block, repositions the dividers equidistantly, due to true probe manipulation
        /// </summary>
        /// <param name="type"></param>
        /// <param name="primitiveIndex"></param>
        /// <param name="forceReset"></param>
        /// <param name="positionsMm"></param>
        /// <returns>
        ///     Dividers orientation in MM
        /// </returns>
        internal DoublePoint[] RepositionDividersIfNeeded(PrimitiveType type, int primitiveIndex, bool forceReset, DoublePoint[] positionsMm)
        {
            var refProbe = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            var chainProbe = refProbe as ReferenceChainProbe;

            if (chainProbe != null)
                return _chainProbeModifier.RepositionDividers(chainProbe, positionsMm);

            var polylineProbe = refProbe as ReferencePolylineProbe;
            if (polylineProbe != null && !polylineProbe.FreeEdit | forceReset)
                return _polylineProbeModifier.RepositionDividers(polylineProbe, positionsMm);

            return positionsMm;
        }
    }
}
