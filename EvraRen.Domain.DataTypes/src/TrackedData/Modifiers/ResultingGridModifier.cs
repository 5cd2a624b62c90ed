using System;
using System.Linq;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    /// <summary>
    /// Provides functions to modify <see cref="IGridInfo"/> primitives.
    /// </summary>
    public class ResultingGridModifier : ReferenceDataModifierBase
    {
        internal ResultingGridModifier(IReferenceTrackedData referenceData)
            : base(referenceData) { }

        /// <summary>
        /// Changes the color scale of the <see cref="IGridInfo.DisplayedDataType"/> for the specified primitive.
        /// </summary>
        public void ChangeColorScale(PrimitiveType type, DataRangeType rangeType, RangeF range)
        {
            var gridInfo = GetPrimitive<IGridInfo>(type, -1);
            var valueType = gridInfo.DisplayedDataType;
            // Remove before Add keeps one entry per value type, since Add throws on a duplicate
            // key.
            gridInfo.SelectedRangeTypes.Remove(valueType);
            gridInfo.SelectedRangeTypes.Add(valueType, rangeType);
            // Any old custom range is dropped, so a non-custom range type leaves no stale custom
            // range behind.
            gridInfo.CustomRanges.Remove(valueType);
            if (rangeType == DataRangeType.Custom)
                gridInfo.CustomRanges.Add(valueType, range);

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None, -1, -1, null));
        }

        /// <summary>
        /// Toggles the state of the grid point e.g. selects or deselects it and raises <see cref="IReferenceTrackedData.DataChanged"/>.
        /// </summary>
        public void ChangeSelectedGridPoint(PrimitiveType type, int gridPointIndex, int sectorIndex)
        {
            var gridInfo = GetPrimitive<IGridInfo>(type, -1);
            // With independent sectors the index is local to its sector; adding the lengths of the
            // earlier sectors makes it global, e.g. lengths 4 and 6 with sector 1 and point 2 give
            // id 6.
            if (gridInfo.SectorsIndependent && sectorIndex > 0)
                gridPointIndex += gridInfo.SectorLengths.Take(sectorIndex).Sum();

            if (gridInfo.SelectedGridPointIds.Contains(gridPointIndex))
                gridInfo.SelectedGridPointIds.Remove(gridPointIndex);
            else
                gridInfo.SelectedGridPointIds.Add(gridPointIndex);

            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.SelectedGridPointsChanged, type, -1, -1, null));
        }

        /// <summary>
        /// Circulates through all <see cref="GraphDataValueType"/>s of the <see cref="ReferencePrimitiveBase.SelectedValueTypes"/> proceeding to the first when the end it reached.
        /// Raises <see cref="IReferenceTrackedData.DataChanged"/> with <see cref="DataChangeReason.Other"/>.
        /// </summary>
        public void CycleDisplayedDataType(PrimitiveType type)
        {
            var gridInfo = GetPrimitive<IGridInfo>(type, -1);

            var list = ((ReferencePrimitiveBase)gridInfo).SelectedValueTypes;
            if (list.Count == 0)
                return;
            // If the displayed type is not in the list, the index is presumed to start from the
            // first type.
            var index = list.IndexOfFirst(item => item == gridInfo.DisplayedDataType, 0);
            var newIndex = (index + 1) % list.Count;
            // With a single entry the index wraps to itself, so nothing changes and no event is
            // raised.
            if (index == newIndex)
                return;
            gridInfo.DisplayedDataType = list.ElementAt(newIndex);
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None, -1, -1, null));
        }

        /// <summary>
        /// Changes the <see cref="IGridInfo.DisplayedDataType"/> for the specified primitive.
        /// </summary>
        public void ChangeDisplayedDataType(PrimitiveType type, GraphDataValueType dataType)
        {
            var gridInfo = GetPrimitive<IGridInfo>(type, -1);
            gridInfo.DisplayedDataType = dataType;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None, -1, -1, null));
        }

        /// <summary>
        /// Sets the <see cref="IGridInfo.SelectedPaths"/> for the specified <see cref="PrimitiveType"/>.
        /// </summary>
        public void SetSelectedPaths(PrimitiveType type, ISelectedPath[] paths)
        {
            var gridInfo = GetPrimitive<IGridInfo>(type, -1);
            gridInfo.SelectedPaths = paths;
            ReferenceData.RaiseDataChanged(new ReferenceTrackedDataChangedEventArgs(DataChangeReason.SelectedPathsChanged, type, -1, -1, null));
        }

        /// <summary>
        /// Clears all users settings like <see cref="IGridInfo.SelectedPaths"/>, <see cref="IGridInfo.DisplayedDataType"/> and the like for all primitives.
        /// </summary>
        public void Reset()
        {
            // Unlike the other methods, Reset raises no DataChanged event.
            foreach (var gridInfo in ReferenceData.AllPrimitives.OfType<IGridInfo>())
            {
                gridInfo.SelectedRangeTypes.Clear();
                gridInfo.GlobalRanges.Clear();
                gridInfo.CustomRanges.Clear();
                gridInfo.DisplayedDataType = GraphDataValueType.None;
                gridInfo.SelectedPaths = null;
            }
        }
    }
}
