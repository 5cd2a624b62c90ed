/*
 * Edits the point groups held in a reference tracked-data object and reports each edit to it.
 * AddPoint, RemovePoint and ChangePoint look the group up by index through GetPrimitive, change
 * it, then raise a data-changed event naming the reason, the group index and the affected point
 * index. A group with three or fewer points is deleted whole rather than shrunk. The independence
 * toggle's event carries only its reason.
 */
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.DataTypes.TrackedData.Modifiers
{
    public class PointGroupModifier
        : ReferenceDataModifierBase
    {
        /// <summary>
        /// Internal, so only code inside this assembly can create a modifier bound to a given
        /// reference data object.
        /// </summary>
        internal PointGroupModifier(IReferenceTrackedData referenceData)
            : base(referenceData) { }

        public void AddPoint(int pointGroupIndex, DoublePoint position)
        {
            var pointGroup = GetPrimitive<ReferencePointGroup>(PrimitiveType.PointGroup, pointGroupIndex);
            pointGroup.AddPoint(position);

            // The new point is appended, so its index is Count - 1 after the add; a group growing
            // from 5 to 6 points reports index 5.
            ReferenceData.RaiseDataChanged(
                new ReferenceTrackedDataChangedEventArgs(
                    DataChangeReason.Added,
                    PrimitiveType.PointGroup,
                    pointGroupIndex,
                    pointGroup.Points.Count - 1));
        }

        public void RemovePoint(int pointGroupIndex, int pointIndex)
        {
            var pointGroup = GetPrimitive<ReferencePointGroup>(PrimitiveType.PointGroup, pointGroupIndex);

            // we need to have at least 4 points before trying to remove one
            if (pointGroup.Points.Count <= 3)
            {
                // The whole group is deleted through ReferenceData and the method returns before
                // the point-level Removed event, so none is raised here.
                ReferenceData.RemovePrimitive(PrimitiveType.PointGroup, pointGroupIndex);
                return;
            }

            // if pointIndex is negative, then remove last point
            if (pointIndex < 0)
                pointIndex = pointGroup.Points.Count - 1;

            pointGroup.RemovePoint(pointIndex);

            // The event carries the resolved index, so for a 5-point group called with -1,
            // listeners receive 4.
            ReferenceData.RaiseDataChanged(
                new ReferenceTrackedDataChangedEventArgs(
                    DataChangeReason.Removed,
                    PrimitiveType.PointGroup,
                    pointGroupIndex,
                    pointIndex));
        }

        public void ChangePoint(int pointGroupIndex, int pointIndex, DoublePoint position)
        {
            var pointGroup = GetPrimitive<ReferencePointGroup>(PrimitiveType.PointGroup, pointGroupIndex);

            // if pointIndex is negative, then move last point
            if (pointIndex < 0)
                pointIndex = pointGroup.Points.Count - 1;

            pointGroup.MovePoint(pointIndex, position);

            ReferenceData.RaiseDataChanged(
                new ReferenceTrackedDataChangedEventArgs(
                    DataChangeReason.Moved,
                    PrimitiveType.PointGroup,
                    pointGroupIndex,
                    pointIndex));
        }

        public void TogglePointsIndependent(int pointGroupIndex)
        {
            var pointGroup = GetPrimitive<ReferencePointGroup>(PrimitiveType.PointGroup, pointGroupIndex);
            pointGroup.ArePointsIndependent = !pointGroup.ArePointsIndependent;

            // Unlike the other events, this one names neither the group nor a point.
            ReferenceData.RaiseDataChanged(
                new ReferenceTrackedDataChangedEventArgs(
                    DataChangeReason.PointGroupIndependenceChanged));
        }
    }
}
