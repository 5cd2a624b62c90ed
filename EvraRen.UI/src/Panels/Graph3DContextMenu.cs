using System.Linq;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.UI.Base.Controls.ContextMenus;

namespace EvraRen.UI.Panels
{
    /// <summary>
    /// Context menu of the 3D graph: one item per <see cref="Graph3DContextMenuActionType"/>, then
    /// the rotation pivot and displayed value combo boxes.
    /// </summary>
    class Graph3DContextMenu : AggregatedEnumMenuBase
    {
        public Graph3DContextMenu()
            : base(false)
        {
            AddNewMenuItems<Graph3DContextMenuActionType>();

            AddNewSeparator();
            AddNewComboBoxes(Graph3DContextMenuComboBoxType.ViewRotationPivot | Graph3DContextMenuComboBoxType.DisplayedValue, false);
        }

        /// <summary>
        /// Offers the value types of the grid's ranges that a 3D graph can show, selecting the
        /// grid's displayed one.
        /// </summary>
        public void UpdateDisplayedValueItems(ReferenceGridArea gridInfo)
        {
            var visibleTypes = gridInfo.GlobalRanges.GetValueTypes().Except(GetNotSupportedTensorTypes(false)).ToArray();
            UpdateDisplayedValueItems(visibleTypes, gridInfo.DisplayedDataType, Graph3DContextMenuComboBoxType.DisplayedValue);
        }
    }
}
