/*
 * Describes one change to reference tracked data: why it happened, which primitive type it
 * affected, which primitive or polygon and which endpoint, point or vertex, and any new positions
 * in millimetres. Two predicates sort the reason into changes that alter primitive data and
 * changes to existing data such as renames.
 */
using System;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData
{
    public class ReferenceTrackedDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the reason is required; PrimitiveType.None and -1 indices mean the change names no
        /// particular primitive or point.
        /// </summary>
        public ReferenceTrackedDataChangedEventArgs(DataChangeReason reason,
                                                    PrimitiveType type = PrimitiveType.None,
                                                    int primitiveOrPolygonIndex = -1,
                                                    int endpointOrPointInGroupOrVertexIndex = -1,
                                                    DoublePoint[] positionsMm = null)
        {
            Reason = reason;
            PrimitiveType = type;
            PrimitiveOrPolygonIndex = primitiveOrPolygonIndex;
            EndpointOrPointInGroupOrVertexIndex = endpointOrPointInGroupOrVertexIndex;
            PositionsMm = positionsMm;
        }

        public DataChangeReason Reason { get; private set; }
        public PrimitiveType PrimitiveType { get; private set; }
        public int PrimitiveOrPolygonIndex { get; private set; }
        public int EndpointOrPointInGroupOrVertexIndex { get; private set; }
        public DoublePoint[] PositionsMm { get; private set; }
        /// <summary>
        /// The internal setter means only this assembly can mark the event as part of a longer
        /// operation, after construction.
        /// </summary>
        public bool ComplexOperationInProgress { get; internal set; }


        public bool IsPrimitiveDataChanged()
        {
            // GraphDataValueTypesChanged counts here only for GridArea, PivField and NeckGauge;
            // for a LineProbe the same reason returns false.
            return
                Reason == DataChangeReason.Added ||
                Reason == DataChangeReason.Removed ||
                Reason == DataChangeReason.RemovedEverything ||
                Reason == DataChangeReason.Moved ||
                Reason == DataChangeReason.GridPointsChanged ||
                Reason == DataChangeReason.GraphDataSelectorTypesChanged ||
                Reason == DataChangeReason.ChainProbeSegmentsChanged ||
                Reason == DataChangeReason.StrainGaugeParameterChanged ||
                Reason == DataChangeReason.NeckGaugeSectionsChanged ||
                Reason == DataChangeReason.PointGroupIndependenceChanged ||
                Reason == DataChangeReason.SelectedGridPointsChanged ||
                Reason == DataChangeReason.ComplexOperationFinished ||
                (Reason == DataChangeReason.GraphDataValueTypesChanged &&
                 (PrimitiveType == PrimitiveType.GridArea ||
                  PrimitiveType == PrimitiveType.PivField ||
                  PrimitiveType == PrimitiveType.NeckGauge));
        }
        public bool IsExistingDataChanged()
        {
            // This overlaps IsPrimitiveDataChanged: GraphDataValueTypesChanged on a GridArea makes
            // both return true, while Renamed makes only this one true.
            return Reason == DataChangeReason.GraphDataValueTypesChanged || Reason == DataChangeReason.Renamed;
        }
    }
}
