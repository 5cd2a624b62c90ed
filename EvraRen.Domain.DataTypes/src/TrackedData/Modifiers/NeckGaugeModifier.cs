using System;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    public class NeckGaugeModifier : ReferenceDataModifierBase
    {
        private readonly INeckGaugeInitializer _neckGaugeInitializer;
        private readonly IPxToMmPointConverter _pointConverter;

        internal
#if TEST
        public
#endif
            NeckGaugeModifier(IReferenceTrackedData referenceData, INeckGaugeInitializer neckGaugeInitializer, IPxToMmPointConverter pointConverter)
            : base(referenceData)
        {
            _neckGaugeInitializer = neckGaugeInitializer;
            _pointConverter = pointConverter;
        }

        public void Change(int neckGaugeIndex, DoublePoint center, double width, double height, DoublePoint lineStartPoint,
            DoublePoint lineEndPoint)
        {
            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);

            neckGauge.Move(lineStartPoint, lineEndPoint, new DoublePoint(), new DoublePoint());
            neckGauge.Rectangle = new DoubleRectangle(center, width, height);

            Reinit(neckGauge);

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Moved, PrimitiveType.NeckGauge, neckGaugeIndex));
        }

        public void Expand(int neckGaugeIndex, float size)
        {
            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);

            if (neckGauge.LineIsHorizontal)
                neckGauge.Rectangle = new DoubleRectangle(neckGauge.Rectangle.Center, neckGauge.Rectangle.Width, size);
            else
                neckGauge.Rectangle = new DoubleRectangle(neckGauge.Rectangle.Center, size, neckGauge.Rectangle.Height);

            Reinit(neckGauge, false);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        public void SetLineLength(int neckGaugeIndex, double length)
        {
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            if (length <= 0)
                return;

            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);
            var line = neckGauge.Line;
            //  Convert line to MM
            var lineMM = new DoubleLine(_pointConverter.ConvertPxToMm(line.StartPoint), _pointConverter.ConvertPxToMm(line.EndPoint));
            //  Resize line in MM
            var resizedLineMM = lineMM.Resize(length, new DoublePoint());
            //  Convert it back to pixels
            var resizedLine = new DoubleLine(_pointConverter.ConvertMmToPx(resizedLineMM.StartPoint), _pointConverter.ConvertMmToPx(resizedLineMM.EndPoint));

            //  Center stays in pixels
            var center = (resizedLine.StartPoint + resizedLine.EndPoint) * 0.5;
            //  Enforce minimum size
            double width;
            double height;
            if (neckGauge.LineIsHorizontal)
            {
                width = Math.Abs(resizedLine.StartPoint.X - resizedLine.EndPoint.X);
                height = Math.Max(Math.Abs(resizedLine.StartPoint.Y - resizedLine.EndPoint.Y), neckGauge.Rectangle.Height);
            }
            else
            {
                width = Math.Max(Math.Abs(resizedLine.StartPoint.X - resizedLine.EndPoint.X), neckGauge.Rectangle.Width);
                height = Math.Abs(resizedLine.StartPoint.Y - resizedLine.EndPoint.Y);
            }
            if (width < _neckGaugeInitializer.MinimumSize)
            {
                width = _neckGaugeInitializer.MinimumSize;
                if (neckGauge.LineIsHorizontal)
                    resizedLine = new DoubleLine(new DoublePoint(neckGauge.Rectangle.Center.X - width * 0.5, resizedLine.StartPoint.Y),
                    new DoublePoint(neckGauge.Rectangle.Center.X + width * 0.5, resizedLine.EndPoint.Y));
            }
            if (height < _neckGaugeInitializer.MinimumSize)
            {
                height = _neckGaugeInitializer.MinimumSize;
                if (!neckGauge.LineIsHorizontal)
                    resizedLine = new DoubleLine(new DoublePoint(resizedLine.StartPoint.X, neckGauge.Rectangle.Center.Y - height * 0.5),
                    new DoublePoint(resizedLine.EndPoint.X, neckGauge.Rectangle.Center.Y + height * 0.5));
            }

            Change(neckGaugeIndex, center, width, height, resizedLine.StartPoint, resizedLine.EndPoint);
        }

        public void ChangeWidthLine(int neckGaugeIndex, int widthLineIndex, DoubleLine location)
        {
            if (_neckGaugeInitializer == null)
                throw new InvalidOperationException("Neck gauge initializer was not assigned!");
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);

            neckGauge.WidthLines[widthLineIndex] = location;
            neckGauge.WidthFixedFlags[widthLineIndex] = true;
            neckGauge.WidthLinesValidities[widthLineIndex] = true;

            if (neckGauge.IsWidthEqualized)
            {
                var guageLine = neckGauge.Line;
                _neckGaugeInitializer.MakeCrossSectionsSameLength(neckGauge.WidthLines, ref guageLine, neckGauge.Rectangle, widthLineIndex,
                    _pointConverter.PcsComputer, neckGauge.EnforcedWidth, neckGauge.WidthLinesValidities);
                neckGauge.Line = guageLine;
                RefreshAnchorPoints(neckGauge);
            }

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        public void Cut(int neckGaugeIndex, int numCrossSections)
        {
            if (numCrossSections <= 0)
                return;
            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);
            Reinit(neckGauge, true, numCrossSections);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        public void Rotate(int neckGaugeIndex)
        {
            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);
            neckGauge.LineIsHorizontal = !neckGauge.LineIsHorizontal;
            neckGauge.Rectangle = new DoubleRectangle(neckGauge.Rectangle.Center, neckGauge.Rectangle.Height, neckGauge.Rectangle.Width);
            if (neckGauge.LineIsHorizontal)
                neckGauge.Move(
                    new DoublePoint(neckGauge.Rectangle.Center.X - neckGauge.Rectangle.Width / 2, neckGauge.Rectangle.Center.Y),
                    new DoublePoint(neckGauge.Rectangle.Center.X + neckGauge.Rectangle.Width / 2, neckGauge.Rectangle.Center.Y),
                    new DoublePoint(),
                    new DoublePoint());
            else
                neckGauge.Move(
                    new DoublePoint(neckGauge.Rectangle.Center.X, neckGauge.Rectangle.Center.Y - neckGauge.Rectangle.Height / 2),
                    new DoublePoint(neckGauge.Rectangle.Center.X, neckGauge.Rectangle.Center.Y + neckGauge.Rectangle.Height / 2),
                    new DoublePoint(),
                    new DoublePoint());
            Reinit(neckGauge);

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        public void ToggleWidthLinesIndependent(int neckGaugeIndex)
        {
            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);

            neckGauge.AreWidthLinesIndependent = !neckGauge.AreWidthLinesIndependent;

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        public void ToggleWidthEqualized(int neckGaugeIndex)
        {
            if (_neckGaugeInitializer == null)
                throw new InvalidOperationException("Neck gauge initializer was not assigned!");
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);

            neckGauge.IsWidthEqualized = !neckGauge.IsWidthEqualized;

            if (neckGauge.IsWidthEqualized)
            {
                var guageLine = neckGauge.Line;
                _neckGaugeInitializer.MakeCrossSectionsSameLength(neckGauge.WidthLines, ref guageLine, neckGauge.Rectangle, null,
                    _pointConverter.PcsComputer, neckGauge.EnforcedWidth, neckGauge.WidthLinesValidities);
                neckGauge.Line = guageLine;
                RefreshAnchorPoints(neckGauge);
            }
            else
                neckGauge.EnforcedWidth = null;

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        public void ToggleAnchorPoints(int neckGaugeIndex)
        {
            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);
            if (neckGauge.AnchorPointsEnabled)
                neckGauge.AnchorPoints = null;
            else
                neckGauge.AnchorPoints = new DoublePoint[neckGauge.WidthLines.Length];

            RefreshAnchorPoints(neckGauge);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other));
        }

        public void SetEnforcedWidth(int neckGaugeIndex, double? width)
        {
            if (_neckGaugeInitializer == null)
                throw new InvalidOperationException("Neck gauge initializer was not assigned!");
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            if (width.HasValue && width <= 0)
                return;

            var neckGauge = GetPrimitive<ReferenceNeckGauge>(PrimitiveType.NeckGauge, neckGaugeIndex);

            neckGauge.IsWidthEqualized = true;
            neckGauge.EnforcedWidth = width;
            var guageLine = neckGauge.Line;
            _neckGaugeInitializer.MakeCrossSectionsSameLength(neckGauge.WidthLines, ref guageLine, neckGauge.Rectangle, null,
                _pointConverter.PcsComputer, neckGauge.EnforcedWidth, neckGauge.WidthLinesValidities);
            neckGauge.Line = guageLine;
            RefreshAnchorPoints(neckGauge);

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        public void ReinitAllGauges()
        {
            ReferenceData.AllPrimitives.OfType<ReferenceNeckGauge>().ForEach(gauge => Reinit(gauge));
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.NeckGaugeSectionsChanged));
        }

        internal
#if !TEST
        void
#else
            public
#endif
            Reinit(ReferenceNeckGauge neckGauge, bool recreateCrossSections = true, int numCrossSections = 0)
        {
            if (_neckGaugeInitializer == null)
                throw new InvalidOperationException("Neck gauge initializer was not assigned!");
            if (_pointConverter == null)
                throw new InvalidOperationException("Point converter was not assigned!");

            if (numCrossSections == 0)
                numCrossSections = neckGauge.WidthLines.Length;

            var crossSections = recreateCrossSections
                ? _neckGaugeInitializer.CreateCrossSections(neckGauge.Line, neckGauge.Rectangle, numCrossSections)
                : neckGauge.WidthLines;
            var crossSectionFixedFlags = recreateCrossSections ? Enumerable.Repeat(false, crossSections.Length).ToArray() : neckGauge.WidthFixedFlags;
            bool[] newValidities;
            _neckGaugeInitializer.DetectEdges(neckGauge.Line, neckGauge.Rectangle, crossSections, crossSectionFixedFlags, out newValidities);

            if (neckGauge.IsWidthEqualized)
            {
                var crossSectionLocation = neckGauge.Line;
                _neckGaugeInitializer.MakeCrossSectionsSameLength(crossSections, ref crossSectionLocation, neckGauge.Rectangle, null,
                    _pointConverter.PcsComputer, neckGauge.EnforcedWidth, newValidities);
                neckGauge.Line = crossSectionLocation;
            }

            neckGauge.WidthLines = crossSections;
            neckGauge.WidthFixedFlags = crossSectionFixedFlags;
            neckGauge.WidthLinesValidities = newValidities;
            neckGauge.SelectedWidthLineId = -1;

            RefreshAnchorPoints(neckGauge);
        }

        private void RefreshAnchorPoints(ReferenceNeckGauge neckGauge)
        {
            if (!neckGauge.AnchorPointsEnabled)
                return;

            if (neckGauge.AnchorPoints.Length != neckGauge.WidthLines.Length)
                neckGauge.AnchorPoints = new DoublePoint[neckGauge.WidthLines.Length];

            for (int i = 0; i < neckGauge.AnchorPoints.Length; i++)
                neckGauge.AnchorPoints[i] = neckGauge.Line.Intersect2D(neckGauge.WidthLines[i]);
        }
    }
}
