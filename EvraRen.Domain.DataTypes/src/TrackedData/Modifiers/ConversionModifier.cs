/*
 * Turns one reference primitive into primitives of another type. Each public method marks the
 * reference data as being in a complex operation, looks up the source by type and index, then
 * creates and adds the replacement primitives. It then removes the source by the same type and
 * index and clears the flag. A source type that a method does not handle throws
 * InvalidOperationException. Where possible, endpoints, fixed-end flags and per-point estimates
 * are carried over. The point converter is used only to derive a chain probe's gauge length in
 * millimetres.
 */
using System;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    public class ConversionModifier : ReferenceDataModifierBase
    {
        /// <summary>
        /// Used only by ConvertToChainProbe. When it is null, OriginalGaugeLength is left as Create
        /// set it.
        /// </summary>
        private readonly IPxToMmPointConverter _pointConverter;

        internal ConversionModifier(IReferenceTrackedData referenceData, IPxToMmPointConverter pointConverter)
            : base(referenceData)
        {
            _pointConverter = pointConverter;
        }

        #region Conversion

        #region PointProbe

        /// <summary>
        /// Converts Point probe to Rigid Plane probe.
        /// </summary>
        /// <param name="primitiveIndex">Index of primitive to convert.</param>
        /// <param name="type">Type of primtive to convert.</param>
        public void ConvertToRigidProbe(PrimitiveType type, int primitiveIndex)
        {
            // The flag brackets the add and remove pair so the reference data can treat them as
            // one change.
            ReferenceData.SetComplexOperationInProgress(true);
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            switch (type)
            {
                case PrimitiveType.PointProbe:
                {
                    var tmp = (ReferencePointProbe) primitive;
                    // Only the position is carried over. Estimates and other settings of the point
                    // probe are not copied.
                    ReferencePrimitiveBase newPrimitive = ReferencePrimitiveBase.Create(PrimitiveType.RigidPlaneProbe,
                        tmp.Position);
                    ReferenceData.AddPrimitive(newPrimitive);
                    // AddPrimitive's result is not checked here, so the point probe is removed
                    // whether or not the new rigid probe was added.
                    ReferenceData.RemovePrimitive(type, primitiveIndex);
                    break;
                }
                default:
                    throw new InvalidOperationException("ConvertToRigidProbe - PrimitiveType");
            }
            ReferenceData.SetComplexOperationInProgress(false);
        }

        #endregion

        #region Rigid, Group -> PointProbes

        /// <summary>
        /// Converts Rigid Plane or Point Group probe to Point probe.
        /// </summary>
        /// <param name="primitiveIndex">Index of primitive to convert.</param>
        /// <param name="type">Type of primtive to convert.</param>
        public void ConvertToPointProbe(PrimitiveType type, int primitiveIndex)
        {
            ReferenceData.SetComplexOperationInProgress(true);
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            switch (type)
            {
                case PrimitiveType.RigidPlaneProbe:
                case PrimitiveType.PointGroup:
                {
                    // Both source types expose a single Position through IPoint, and that becomes
                    // the one point probe. Estimates are not copied.
                    var tmp = (IPoint) primitive;
                    ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, tmp.Position));
                    break;
                }
                default:
                    throw new InvalidOperationException("ConvertToPointProbe - PrimitiveType");
            }
            // This runs after the switch, so an unsupported type throws before anything is
            // removed.
            ReferenceData.RemovePrimitive(type, primitiveIndex);
            ReferenceData.SetComplexOperationInProgress(false);
        }

        /// <summary>
        /// Converts Line, Chain or Polyline probe, Point Group, Strain Gauge or Grid Area to Point probes. Retains estimates from original.
        /// </summary>
        /// <param name="primitiveIndex">Index of primitive to convert.</param>
        /// <param name="type">Type of primtive to convert.</param>
        public void ConvertToPointProbes(PrimitiveType type, int primitiveIndex)
        {
            ReferenceData.SetComplexOperationInProgress(true);
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            switch (type)
            {
                case PrimitiveType.LineProbe:
                case PrimitiveType.ChainProbe:
                case PrimitiveType.PolylineProbe:
                {
                    // Estimates are read by index: 0 belongs to the start point, 1 to the end
                    // point, and 2 onward to dividers in order. Example: a chain probe with three
                    // dividers and five estimates gives start 0, dividers 2, 3 and 4, and end 1.
                    var tmp = (ILine) primitive;
                    var estimates = tmp as IEstimated;
                    var startProbe = (ReferencePointProbe) ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                        tmp.Line.StartPoint);
                    if (estimates != null && estimates.Estimates.Count > 0)
                        startProbe.SetEstimate(0, estimates.Estimates[0]);
                    // Every later probe is added only if the start probe was accepted. If it was
                    // refused, nothing else is created from a line source.
                    if (ReferenceData.AddPrimitive(startProbe))
                    {
                        // Only divided lines contribute divider probes, and these are placed
                        // between the start and end probes in the order of addition.
                        var chainProbe = tmp as IDividedLine;
                        if (chainProbe != null)
                        {
                            for (int i = 0; i < chainProbe.Dividers.Length; i++)
                            {
                                var dividerProbe = (ReferencePointProbe) ReferencePrimitiveBase.Create(
                                    PrimitiveType.PointProbe,
                                    chainProbe.Dividers[i]);
                                // A missing estimate leaves that divider probe without one rather
                                // than failing.
                                if (estimates != null && 2 + i < estimates.Estimates.Count)
                                    dividerProbe.SetEstimate(0, estimates.Estimates[2 + i]);

                                // The first refused add stops the remaining dividers, but the end
                                // probe below is still attempted.
                                if (!ReferenceData.AddPrimitive(dividerProbe))
                                    break;
                            }
                        }
                        var endProbe = (ReferencePointProbe) ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                            tmp.Line.EndPoint);
                        // A single estimate is enough for the start probe, but the end probe needs
                        // at least two.
                        if (estimates != null && 1 < estimates.Estimates.Count)
                            endProbe.SetEstimate(0, estimates.Estimates[1]);
                        if (ReferenceData.AddPrimitive(endProbe))
                        {
                            // The width line's two endpoints become extra point probes, added only
                            // after the end probe and only when the width line is valid. Neither
                            // gets an estimate, and the second is added only if the first was
                            // accepted.
                            var polylineProbe = tmp as ISingleWidthLine;
                            if (polylineProbe != null)
                            {
                                if (polylineProbe.WidthLine.IsValid)
                                {
                                    if (
                                        ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                                            polylineProbe.WidthLine.StartPoint)))
                                        ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                                            polylineProbe.WidthLine.EndPoint));
                                }
                            }
                        }
                    }
                    break;
                }
                case PrimitiveType.PointGroup:
                {
                    var tmp = (ReferencePointGroup) primitive;
                    // Points and estimates are matched by index. Points beyond the estimate count
                    // get no estimate, and the first refused add stops the rest.
                    for (int i = 0; i < tmp.Points.Count; i++)
                    {
                        var point = tmp.Points[i];
                        var pointProbe = (ReferencePointProbe) ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, point);
                        if (tmp.Estimates.Count > i)
                            pointProbe.SetEstimate(0, tmp.Estimates[i]);

                        if (!ReferenceData.AddPrimitive(pointProbe))
                            break;
                    }
                    break;
                }
                case PrimitiveType.StrainGauge:
                {
                    var tmp = (ReferenceStrainGauge) primitive;
                    // The four quad corners are added in the order Point0, PointX, PointY,
                    // PointXY. Each is added only if the one before was accepted, and none gets an
                    // estimate.
                    if (
                        ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                            tmp.Quad.Point0)))
                        if (
                            ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                                tmp.Quad.PointX)))
                            if (
                                ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                                    tmp.Quad.PointY)))
                                ReferenceData.AddPrimitive(ReferencePrimitiveBase.Create(PrimitiveType.PointProbe,
                                    tmp.Quad.PointXY));
                    break;
                }
                case PrimitiveType.GridArea:
                {
                    var tmp = (ReferenceGridArea) primitive;
                    for (int i = 0; i < tmp.GridPoints.Length; i++)
                    {
                        var pt = tmp.GridPoints[i];
                        var pointProbe = (ReferencePointProbe) ReferencePrimitiveBase.Create(PrimitiveType.PointProbe, pt);
                        // GridPointEstimates may be null or shorter than GridPoints. In either
                        // case the remaining probes are created without estimates.
                        if (tmp.GridPointEstimates != null && i < tmp.GridPointEstimates.Length)
                            pointProbe.SetEstimate(0, tmp.GridPointEstimates[i]);

                        if (!ReferenceData.AddPrimitive(pointProbe))
                            break;
                    }
                    break;
                }
                default:
                    throw new InvalidOperationException("ConvertToPointProbes - PrimitiveType");
            }
            // The source is removed however many point probes were accepted, including none.
            ReferenceData.RemovePrimitive(type, primitiveIndex);
            ReferenceData.SetComplexOperationInProgress(false);
        }

        #endregion

        #region LineProbe/Chain/Polyline/NeckGauge

        /// <summary>
        /// Converts Chain Probe, Polyline Probe or Neck Gauge to Line Probe. Retains estimates from original.
        /// </summary>
        /// <param name="primitiveIndex">Index of primitive to convert.</param>
        /// <param name="type">Type of primtive to convert.</param>
        public void ConvertToLineProbe(PrimitiveType type, int primitiveIndex)
        {
            ReferenceData.SetComplexOperationInProgress(true);
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            switch (type)
            {
                case PrimitiveType.NeckGauge:
                case PrimitiveType.ChainProbe:
                case PrimitiveType.PolylineProbe:
                {
                    // Only the two endpoints survive. Dividers, width lines and any estimates past
                    // index 1 are dropped.
                    var tmp = (ILine) primitive;
                    var referenceLineProbe = (ReferenceLineProbe)
                        ReferencePrimitiveBase.Create(PrimitiveType.LineProbe,
                            tmp.Line.StartPoint, tmp.Line.EndPoint);
                    // Fixed-end flags are copied only when the source supports them. Otherwise the
                    // new line probe keeps Create's defaults.
                    var fixedLineProbe = tmp as IFixableLine;
                    if (fixedLineProbe != null)
                    {
                        referenceLineProbe.IsStartPointFixed = fixedLineProbe.IsStartPointFixed;
                        referenceLineProbe.IsEndPointFixed = fixedLineProbe.IsEndPointFixed;
                    }
                    var estimates = tmp as IEstimated;
                    // Estimates are copied only when both ends have one. A single estimate is
                    // dropped.
                    if (estimates != null && estimates.Estimates.Count > 1)
                    {
                        referenceLineProbe.SetEstimate(0, estimates.Estimates[0]);
                        referenceLineProbe.SetEstimate(1, estimates.Estimates[1]);
                    }
                    ReferenceData.AddPrimitive(referenceLineProbe);
                    ReferenceData.RemovePrimitive(type, primitiveIndex);
                    break;
                }
                default:
                    throw new InvalidOperationException("ConvertToLineProbe - PrimitiveType");
            }
            ReferenceData.SetComplexOperationInProgress(false);
        }

        /// <summary>
        /// Converts Line Probe or Polyline Probe to Chain Probe.
        /// </summary>
        /// <param name="primitiveIndex">Index of primitive to convert.</param>
        /// <param name="type">Type of primtive to convert.</param>
        public void ConvertToChainProbe(PrimitiveType type, int primitiveIndex)
        {
            ReferenceData.SetComplexOperationInProgress(true);
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            switch (type)
            {
                case PrimitiveType.PolylineProbe:
                case PrimitiveType.LineProbe:
                {
                    var tmp = (ILine) primitive;
                    var referenceChainProbe = (ReferenceChainProbe)
                        ReferencePrimitiveBase.Create(PrimitiveType.ChainProbe,
                            tmp.Line.StartPoint, tmp.Line.EndPoint);
                    // Only the divider count is carried over. The new array holds default points,
                    // not the source's divider positions.
                    if (tmp is IDividedLine)
                        referenceChainProbe.Dividers = new DoublePoint[((IDividedLine) tmp).Dividers.Length];
                    if (_pointConverter != null)
                    {
                        var doubleLine = new DoubleLine(
                            _pointConverter.ConvertPxToMm(tmp.Line.StartPoint),
                            _pointConverter.ConvertPxToMm(tmp.Line.EndPoint));
                        // The millimetre length is split evenly into one more segment than there
                        // are dividers. Example: a 60 mm line with two dividers gives an
                        // OriginalGaugeLength of 20 mm.
                        referenceChainProbe.OriginalGaugeLength = doubleLine.Length/(referenceChainProbe.Dividers.Length + 1);
                    }
                    // Estimates and fixed-end flags are not copied to the chain probe.
                    ReferenceData.AddPrimitive(referenceChainProbe);
                    ReferenceData.RemovePrimitive(type, primitiveIndex);
                    break;
                }
                default:
                    throw new InvalidOperationException("ConvertToChainProbe - PrimitiveType");
            }
            ReferenceData.SetComplexOperationInProgress(false);
        }

        /// <summary>
        /// Converts Line Probe or Chain Probe to Polyline Probe. Retains estimates from original.
        /// </summary>
        /// <param name="primitiveIndex">Index of primitive to convert.</param>
        /// <param name="type">Type of primtive to convert.</param>
        public void ConvertToPolylineProbe(PrimitiveType type, int primitiveIndex)
        {
            ReferenceData.SetComplexOperationInProgress(true);
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            switch (type)
            {
                case PrimitiveType.ChainProbe:
                case PrimitiveType.LineProbe:
                {
                    var tmp = (ILine) primitive;
                    var referencePolylineProbe = (ReferencePolylineProbe)
                        ReferencePrimitiveBase.Create(PrimitiveType.PolylineProbe,
                            tmp.Line.StartPoint, tmp.Line.EndPoint);
                    var fixedLineProbe = tmp as IFixableLine;
                    if (fixedLineProbe != null)
                    {
                        referencePolylineProbe.IsStartPointFixed = fixedLineProbe.IsStartPointFixed;
                        referencePolylineProbe.IsEndPointFixed = fixedLineProbe.IsEndPointFixed;
                    }
                    // A chain source passes on its divider count as an array of default points. A
                    // line probe source leaves Dividers as Create set it.
                    var chainProbe = tmp as IDividedLine;
                    if (chainProbe != null)
                        referencePolylineProbe.Dividers = new DoublePoint[chainProbe.Dividers.Length];
                    var estimates = tmp as IEstimated;
                    if (estimates != null && estimates.Estimates.Count > 1)
                    {
                        referencePolylineProbe.SetEstimate(0, estimates.Estimates[0]);
                        referencePolylineProbe.SetEstimate(1, estimates.Estimates[1]);
                    }
                    ReferenceData.AddPrimitive(referencePolylineProbe);
                    ReferenceData.RemovePrimitive(type, primitiveIndex);
                    break;
                }
                default:
                    throw new InvalidOperationException("ConvertToPolylineProbe - PrimitiveType");
            }
            ReferenceData.SetComplexOperationInProgress(false);
        }

        /// <summary>
        /// Turns a line probe into a neck gauge whose first point is the one with the smaller
        /// coordinate along the line's dominant axis. The dominant-axis distance between the points
        /// is passed as the third argument to Create.
        /// </summary>
        public void ConvertToNeckGauge(PrimitiveType type, int primitiveIndex)
        {
            ReferenceData.SetComplexOperationInProgress(true);
            var primitive = ReferenceData.FindPrimitiveByTypeIndex(type, primitiveIndex);
            switch (type)
            {
                case PrimitiveType.LineProbe:
                    {
                        var tmp = (ReferenceLineProbe)primitive;
                        double xDifference = Math.Abs(tmp.Line.StartPoint.X - tmp.Line.EndPoint.X);
                        double yDifference = Math.Abs(tmp.Line.StartPoint.Y - tmp.Line.EndPoint.Y);
                        // A tie between the differences counts as vertical. Example: start (100,
                        // 50) and end (20, 60) give differences 80 and 10, so the line is
                        // horizontal.
                        bool lineIsHorizontal = xDifference > yDifference;
                        // For that example, start X is 100 and end X is 20, so the start is not
                        // first. The gauge is created from (20, 60) to (100, 50) with a third
                        // argument of 80.
                        bool isStartingPointFirst = lineIsHorizontal
                            ? tmp.Line.StartPoint.X < tmp.Line.EndPoint.X
                            : tmp.Line.StartPoint.Y < tmp.Line.EndPoint.Y;

                        var newPrimitive = ReferencePrimitiveBase.Create(                        
                            isStartingPointFirst ? tmp.Line.StartPoint : tmp.Line.EndPoint,
                            isStartingPointFirst ? tmp.Line.EndPoint : tmp.Line.StartPoint,
                            lineIsHorizontal ? xDifference : yDifference);
                        newPrimitive.LineIsHorizontal = lineIsHorizontal;
                        // Fixed flags are copied from the original start and end. When the points
                        // are swapped, the flags are swapped with them.
                        newPrimitive.IsStartPointFixed = isStartingPointFirst ? tmp.IsStartPointFixed : tmp.IsEndPointFixed;
                        newPrimitive.IsEndPointFixed = isStartingPointFirst ? tmp.IsEndPointFixed : tmp.IsStartPointFixed;
                        
                        ReferenceData.AddPrimitive(newPrimitive);
                        ReferenceData.RemovePrimitive(type, primitiveIndex);
                        break;
                    }
                default:
                    throw new InvalidOperationException("ConvertToNeckGauge - PrimitiveType");
            }
            ReferenceData.SetComplexOperationInProgress(false);
        }
        #endregion

        #endregion
    }
}
