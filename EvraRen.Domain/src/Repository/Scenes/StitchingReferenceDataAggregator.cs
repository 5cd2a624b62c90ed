/*
 * Mirrors edits made on one reference tracked data object onto the other reference objects passed
 * in as receivers. Each position is read from the sender in its own pixels, converted to
 * millimetres with the sender's PointConverter, and converted back to pixels with each receiver's
 * own PointConverter, so all references share one physical location. Added primitives are cloned
 * with CreatePrimitiveAsDecorator and appended to every receiver. Changed primitives are looked up
 * by the same type and index on both sides. Property changes copy flags from the sender to the
 * receivers.
 */
using System;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;


namespace EvraRen.Domain.Repository.Scenes
{
    internal class StitchingReferenceDataAggregator : ReferenceDataAggregator
    {
        /// <summary>
        /// Passes the reference array unchanged to the base aggregator, which keeps it as
        /// _referenceData.
        /// </summary>
        internal StitchingReferenceDataAggregator(ReferenceTrackedData[] referenceData)
            : base(referenceData)
        {
        }

        /// <summary>
        /// Takes the primitive the sender has just gained and, for each receiver, appends a
        /// decorator clone and then sets its geometry in that receiver's pixels. The clone is added
        /// before ChangeProbe or the modifier call. That way the call with index -1 has a primitive
        /// in the receiver to act on.
        /// </summary>
        protected override void AddPrimitiveToTarget(ReferenceTrackedData sender, ReferenceTrackedData[] receivers,
                                                     PrimitiveType primitiveType,
                                                     int endpointOrPointInGroupOrVertexIndex)
        {
            switch (primitiveType)
            {
                case PrimitiveType.PointProbe:
                case PrimitiveType.CalibrationProbe:
                {
                    IPoint addedPoint = (IPoint)sender.FindPrimitiveByTypeIndex(primitiveType, -1);
                    // The millimetre value is computed once, outside the loop, and each receiver
                    // derives its own pixels from it. If the converters were plain scales, a
                    // sender point at (100, 50) px at 2 px/mm would become (50, 25) mm. A receiver
                    // at 4 px/mm would then place its clone at (200, 100) px.
                    DoublePoint position = sender.PointConverter.ConvertPxToMm(addedPoint.Position);
                    foreach (var target in receivers)
                    {
                        var pointClone = ReferencePrimitiveBase.CreatePrimitiveAsDecorator((ReferencePrimitiveBase)addedPoint);
                        var newPosition = target.PointConverter.ConvertMmToPx(position);

                        target.AddPrimitive(pointClone);
                        target.ChangeProbe(primitiveType, -1, newPosition);
                    }
                    break;
                }
                case PrimitiveType.LineProbe:
                case PrimitiveType.PolylineProbe:
                case PrimitiveType.ForceGauge:
                case PrimitiveType.NeckGauge:
                {
                    ILine addedLine = (ILine)sender.FindPrimitiveByTypeIndex(primitiveType, -1);
                    // Start and end are converted together as a two-element array, so index 0
                    // stays the start point and index 1 the end point after both conversions.
                    var positions = sender.PointConverter.ConvertPxToMm(new[] { addedLine.Line.StartPoint, addedLine.Line.EndPoint });
                    foreach (var target in receivers)
                    {
                        var lineClone = ReferencePrimitiveBase.CreatePrimitiveAsDecorator((ReferencePrimitiveBase)addedLine);
                        var newPositions = target.PointConverter.ConvertMmToPx(positions);

                        target.AddPrimitive(lineClone);
                        target.ChangeProbe(primitiveType, -1, newPositions[0], newPositions[1]);
                    }
                    break;
                }
                // Always reads the sender's last point group, as the add path has no group index.
                case PrimitiveType.PointGroup:
                {
                    var group = sender.GetPointGroups().Last();
                    // A negative point index means a whole new group. The clone is appended, then
                    // every converted point is added to it in the sender's order through
                    // PointGroupModifier.AddPoint with group index -1.
                    if (endpointOrPointInGroupOrVertexIndex < 0)
                    {
                        var positions = sender.PointConverter.ConvertPxToMm(group.Points.ToArray());
                        foreach (var target in receivers)
                        {
                            var groupClone = (ReferencePointGroup)ReferencePrimitiveBase.CreatePrimitiveAsDecorator(group);
                            var newPositions = target.PointConverter.ConvertMmToPx(positions);

                            target.AddPrimitive(groupClone);
                            foreach (var position in newPositions)
                            {
                                target.PointGroupModifier.AddPoint(-1, position);
                            }
                        }
                    }
                    else
                    {
                        // A non-negative index means one point was appended to an existing group.
                        // Only that point is converted and added; no new group is cloned into the
                        // receivers.
                        DoublePoint position = sender.PointConverter.ConvertPxToMm(group.Points[endpointOrPointInGroupOrVertexIndex]);
                        foreach (var target in receivers)
                        {
                            var newPosition = target.PointConverter.ConvertMmToPx(position);
                            target.PointGroupModifier.AddPoint(-1, newPosition);
                        }
                    }
                    break;
                }
                case PrimitiveType.StrainGauge:
                {
                    // Uses the sender's last strain gauge. Only the quad's Point0 is converted and
                    // handed to StrainGaugeModifier.Change.
                    var addedStrainGauge = sender.GetStrainGauges().Last();
                    DoublePoint position = sender.PointConverter.ConvertPxToMm(addedStrainGauge.Quad.Point0);
                    foreach (var target in receivers)
                    {
                        var strainGaugeClone = (ReferenceStrainGauge)ReferencePrimitiveBase.CreatePrimitiveAsDecorator(addedStrainGauge);
                        var newPosition = target.PointConverter.ConvertMmToPx(position);

                        target.AddPrimitive(strainGaugeClone);
                        target.StrainGaugeModifier.Change(-1, newPosition);
                    }
                    break;
                }
                case PrimitiveType.GridArea:
                {
                    // Grid areas are accepted only when the sender is the same object as the first
                    // element of _referenceData; any other sender throws. The clone is added
                    // without any position conversion.
                    if (sender != _referenceData[0])
                        throw new InvalidOperationException("Areas can be added only to left reference.");

                    var gridArea = sender.GetGridArea();
                    foreach (var target in receivers)
                    {
                        var gridAreaClone = ReferencePrimitiveBase.CreatePrimitiveAsDecorator(gridArea);
                        target.AddPrimitive(gridAreaClone);
                    }
                    break;
                }
                // Types not listed above, including None, throw rather than being ignored.
                default:
                    throw new InvalidOperationException("AddPrimitiveToTarget - PrimitiveType");
            }
        }

        /// <summary>
        /// Re-reads the sender's current geometry at primitiveOrPolygonIndex and pushes it to the
        /// primitive with the same type and index in each receiver.
        /// endpointOrPointInGroupOrVertexIndex selects which part moved: a point, an endpoint, a
        /// divider, a vertex or the whole primitive.
        /// </summary>
        protected override void ChangePrimitive(ReferenceTrackedData sender, ReferenceTrackedData[] receivers,
                                                PrimitiveType primitiveType,
                                                int primitiveOrPolygonIndex,
                                                int endpointOrPointInGroupOrVertexIndex,
                                                DoublePoint[] positionsMm)
        {
            switch (primitiveType)
            {
                case PrimitiveType.PointProbe:
                case PrimitiveType.CalibrationProbe:
                {
                    IPoint pointPrimitive = (IPoint)sender.FindPrimitiveByTypeIndex(primitiveType, primitiveOrPolygonIndex);
                    var position = sender.PointConverter.ConvertPxToMm(pointPrimitive.Position);
                    foreach (var target in receivers)
                    {
                        var newPosition = target.PointConverter.ConvertMmToPx(position);
                        target.ChangeProbe(primitiveType, primitiveOrPolygonIndex, newPosition);
                    }
                    break;
                }
                case PrimitiveType.LineProbe:
                case PrimitiveType.PolylineProbe:
                case PrimitiveType.ForceGauge:
                case PrimitiveType.NeckGauge:
                {
                    ILine linePrimitive = (ILine)sender.FindPrimitiveByTypeIndex(primitiveType, primitiveOrPolygonIndex);
                    IDividedLine dividedLinePrimitive = linePrimitive as IDividedLine;
                    // Index 0 moves only the start point. The end point passed to ChangeProbe is
                    // read back from the receiver's own line, so the receiver's other endpoint is
                    // kept as it is. positionsMm is forwarded unconverted.
                    if (endpointOrPointInGroupOrVertexIndex == 0)
                    {
                        var startPosition = sender.PointConverter.ConvertPxToMm(linePrimitive.Line.StartPoint);
                        foreach (var target in receivers)
                        {
                            var newStartPosition = target.PointConverter.ConvertMmToPx(startPosition);
                            ILine other = (ILine)target.FindPrimitiveByTypeIndex(primitiveType, primitiveOrPolygonIndex);
                            target.ChangeProbe(primitiveType, primitiveOrPolygonIndex, newStartPosition,
                                                    other.Line.EndPoint, endpointOrPointInGroupOrVertexIndex, positionsMm);
                        }
                    }
                    else if (endpointOrPointInGroupOrVertexIndex == 1)
                    {
                        var endPosition = sender.PointConverter.ConvertPxToMm(linePrimitive.Line.EndPoint);
                        foreach (var target in receivers)
                        {
                            var newEndPosition = target.PointConverter.ConvertMmToPx(endPosition);
                            ILine other = (ILine)target.FindPrimitiveByTypeIndex(primitiveType, primitiveOrPolygonIndex);
                            target.ChangeProbe(primitiveType, primitiveOrPolygonIndex, other.Line.StartPoint,
                                                    newEndPosition, endpointOrPointInGroupOrVertexIndex, positionsMm);
                        }
                    }
                    else if (dividedLinePrimitive != null)
                    {
                        // For divided lines, indices above 1 address dividers shifted past the two
                        // endpoints. For example, index 3 gives dividerIndex 1, and only that
                        // divider is moved through PolylineProbeModifier.ChangeDivider.
                        if (endpointOrPointInGroupOrVertexIndex > 1)
                        {
                            const int dividersOffset = 2;
                            var dividerIndex = endpointOrPointInGroupOrVertexIndex - dividersOffset;
                            var dividerPosition = sender.PointConverter.ConvertPxToMm(dividedLinePrimitive.Dividers[dividerIndex]);
                            foreach (var target in receivers)
                            {
                                var newDividerPosition = target.PointConverter.ConvertMmToPx(dividerPosition);
                                target.PolylineProbeModifier.ChangeDivider(primitiveOrPolygonIndex, dividerIndex, newDividerPosition);
                            }
                        }
                        else
                        {
                            // The supplied positionsMm is used only when it holds the two
                            // endpoints plus one entry per divider. With 3 dividers it needs at
                            // least 5 entries; otherwise the sender's GetAllPoints result is
                            // converted. Entries 0 and 1 are then used as start and end, and the
                            // rest as dividers.
                            var positions = positionsMm != null && positionsMm.Length >= dividedLinePrimitive.Dividers.Length + 2
                                ? positionsMm
                                : sender.PointConverter.ConvertPxToMm(dividedLinePrimitive.GetAllPoints());

                            foreach (var target in receivers)
                            {
                                var newPositions = target.PointConverter.ConvertMmToPx(positions);
                                target.LineProbeModifier.ChangeWithDividers(primitiveType, primitiveOrPolygonIndex,
                                                                            newPositions[0], newPositions[1],
                                                                            newPositions.Skip(2).ToArray());
                            }
                        }
                    }
                    else
                    {
                        // Reached for plain lines when the index is neither 0 nor 1. positionsMm
                        // is used only if it has at least two entries; otherwise the sender's
                        // current start and end are converted.
                        var positions = (positionsMm != null && positionsMm.Length >= 2)
                            ? positionsMm
                            : sender.PointConverter.ConvertPxToMm(new[] { linePrimitive.Line.StartPoint, linePrimitive.Line.EndPoint });
                        foreach (var target in receivers)
                        {
                            var newPositions = target.PointConverter.ConvertMmToPx(positions);
                            target.ChangeProbe(primitiveType, primitiveOrPolygonIndex, newPositions[0], newPositions[1], endpointOrPointInGroupOrVertexIndex, positionsMm);
                        }
                    }
                    break;
                }
                case PrimitiveType.PointGroup:
                {
                    // A negative index moves the whole group by its Position through ChangeProbe.
                    // A non-negative index moves only that point through
                    // PointGroupModifier.ChangePoint.
                    var changingGroup = (ReferencePointGroup)sender.FindPrimitiveByTypeIndex(primitiveType, primitiveOrPolygonIndex);
                    DoublePoint position = sender.PointConverter.ConvertPxToMm(endpointOrPointInGroupOrVertexIndex < 0
                        ? changingGroup.Position : changingGroup.Points[endpointOrPointInGroupOrVertexIndex]);
                    foreach (var target in receivers)
                    {
                        var newPosition = target.PointConverter.ConvertMmToPx(position);
                        if (endpointOrPointInGroupOrVertexIndex < 0)
                            target.ChangeProbe(primitiveType, primitiveOrPolygonIndex, newPosition);
                        else
                            target.PointGroupModifier.ChangePoint(primitiveOrPolygonIndex, endpointOrPointInGroupOrVertexIndex, newPosition);
                    }
                    break;
                }
                case PrimitiveType.StrainGauge:
                {
                    var strainGauge = (ReferenceStrainGauge)sender.FindPrimitiveByTypeIndex(primitiveType, primitiveOrPolygonIndex);
                    // As in the add path, the quad's Point0 is the only position carried over to
                    // the receivers.
                    DoublePoint position = sender.PointConverter.ConvertPxToMm(strainGauge.Quad.Point0);
                    foreach (var target in receivers)
                    {
                        var newPosition = target.PointConverter.ConvertMmToPx(position);
                        target.StrainGaugeModifier.Change(primitiveOrPolygonIndex, newPosition);
                    }
                    break;
                }
                case PrimitiveType.GridArea:
                {
                    // For grid areas, a vertex index of 0 or more moves just that vertex, and a
                    // negative index replaces all vertices. Receivers with no polygon at the same
                    // type and index are skipped rather than failing.
                    PolygonComponent polygon = sender.PolygonalAreaModifier.GetOrNull(primitiveType, primitiveOrPolygonIndex);

                    if (endpointOrPointInGroupOrVertexIndex >= 0)
                    {
                        var vertexPosition = sender.PointConverter.ConvertPxToMm(polygon.Vertices[endpointOrPointInGroupOrVertexIndex]);
                        foreach (var target in receivers)
                        {
                            var targetPolygon = target.PolygonalAreaModifier.GetOrNull(primitiveType, primitiveOrPolygonIndex);
                            if (targetPolygon == null)
                                continue;

                            var newPolyPosition = target.PointConverter.ConvertMmToPx(vertexPosition);
                            // The vertex is moved directly on the polygon object, so the grid is
                            // refreshed right after, once per receiver.
                            targetPolygon.MoveVertex(endpointOrPointInGroupOrVertexIndex, newPolyPosition);
                            target.PolygonalAreaModifier.RefreshGridIfAny(primitiveType);
                        }
                    }
                    else
                    {
                        var polyPositions = sender.PointConverter.ConvertPxToMm(polygon.Vertices.ToArray());
                        foreach (var target in receivers)
                        {
                            if (target.PolygonalAreaModifier.GetOrNull(primitiveType, primitiveOrPolygonIndex) == null)
                                continue;
                            var newPolyPositions = target.PointConverter.ConvertMmToPx(polyPositions);
                            // Sends all converted vertices at once, in the sender's vertex order.
                            target.PolygonalAreaModifier.MoveVertices(primitiveType, primitiveOrPolygonIndex, newPolyPositions);
                        }
                    }
                    break;
                }

                default:
                    // Any other primitive type throws.
                    throw new InvalidOperationException("ChangePrimitive - PrimitiveType");
            }
        }

        /// <summary>
        /// Copies the named property value from the sender onto every receiver. Names not handled
        /// in the switch are ignored, since there is no default branch.
        /// </summary>
        protected override void ChangeProperty(ReferenceTrackedData sender, ReferenceTrackedData[] receivers, ReferenceTrackedDataPropertyName name)
        {

            switch (name)
            {
                case ReferenceTrackedDataPropertyName.ProbePairingActive:
                    receivers.ForEach(item => item.IsProbePairingActive = sender.IsProbePairingActive);
                    break;
                case ReferenceTrackedDataPropertyName.FirstProbeIndexToPair:
                    receivers.ForEach(item => item.FirstProbeIndexToPair = sender.FirstProbeIndexToPair);
                    break;
                case ReferenceTrackedDataPropertyName.ActivePrimitiveType:
                    // When the sender switches to GridArea, receivers are set to None instead.
                    // Grid area entry then stays with the sender, matching the add path, which
                    // accepts areas only from the first reference.
                    if (sender.ActivePrimitiveType == PrimitiveType.GridArea)
                        receivers.ForEach(item => item.ActivePrimitiveType = PrimitiveType.None);
                    else
                        receivers.ForEach(item => item.ActivePrimitiveType = sender.ActivePrimitiveType);
                    break;
                case ReferenceTrackedDataPropertyName.EnteringPrimitive:
                    receivers.ForEach(item => item.EnteringPrimitive = sender.EnteringPrimitive);
                    break;
            }
        }
    }
}
