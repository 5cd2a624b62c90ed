/*
 * Reasons attached to a tracked-data change, numbered implicitly from Added = 0 to
 * PostProcessingOrVideoFrameMove = 18, so inserting a member shifts every later value.
 */
namespace EvraRen.Domain.DataTypes.TrackedData
{
    public enum DataChangeReason
    {
        Added, AddedPolygonComponent, Removed, RemovedEverything, Moved, GridPointsChanged, GraphDataValueTypesChanged,
        GraphDataSelectorTypesChanged, ChainProbeSegmentsChanged, StrainGaugeParameterChanged, NeckGaugeSectionsChanged,
        PointGroupIndependenceChanged, SelectedGridPointsChanged, SelectedPathsChanged, Renamed, ComplexOperationFinished,
        Other, ExpressionList, PostProcessingOrVideoFrameMove
    }
}
