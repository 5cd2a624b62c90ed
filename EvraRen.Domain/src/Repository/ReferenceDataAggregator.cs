/*
 * Keeps two or more ReferenceTrackedData instances in step by catching each instance's data and
 * property change events and replaying the change onto all the other instances. Removals,
 * clear-all, strain gauge refreshes and grid refreshes are replayed directly here. Additions,
 * moves and property changes go to abstract methods that a subclass supplies. Two flags stop
 * re-entry, so changes applied to the receivers, which raise their own events, are not echoed
 * back. Each synced data change is then re-raised as the aggregator's own DataChanged event, and
 * Dispose detaches the handlers the constructor attached.
 */
using System;
using System.Linq;
using EvraRen.Utilities;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.Primitives;

namespace EvraRen.Domain.Repository
{
    public abstract class ReferenceDataAggregator : IDisposable
    {
        //---------------------------------------------------------
        // Attributes.
        //---------------------------------------------------------

        protected readonly ReferenceTrackedData[] _referenceData;
        /// <summary>
        /// True while a data change is being replayed. Any data event raised during that time,
        /// including events from the receivers, is ignored. The field is protected, so subclasses
        /// can read or set it.
        /// </summary>
        protected bool _dataSyncInProgress;
        private bool _propertySyncInProgress;

        //---------------------------------------------------------
        // Events.
        //---------------------------------------------------------

        /// <summary>
        /// A PointGroup, LineGroup or polygonal area was added/changed/deleted.
        /// </summary>
        public event EventHandler<ReferenceTrackedDataChangedEventArgs> DataChanged;

        //---------------------------------------------------------
        // Initialization and cleanup.
        //---------------------------------------------------------

        internal ReferenceDataAggregator(ReferenceTrackedData[] referenceData)
        {
            if (referenceData == null)
            {
                throw new ArgumentNullException("referenceData");
            }

            // At least two instances are required, because a single instance would have nothing to
            // sync with.
            if (referenceData.Length <= 1)
            {
                throw new ArgumentException("referenceData");
            }

            _referenceData = referenceData;

            // Every entry except index 0 is marked secondary, so the first array element is the
            // only one left as primary.
            for (var i = 1; i < referenceData.Length; i++)
            {
                referenceData[i].IsSecondary = true;
            }

            // The same handlers are detached in Dispose, so this set and the set there must stay
            // matched.
            foreach (var item in referenceData)
            {
                item.DataChanged += ReferenceData_DataChanged;
                item.PropertyChanged += ReferenceData_PropertyChanged;
            }
        }

        public virtual void Dispose()
        {
            foreach (var item in _referenceData)
            {
                item.DataChanged -= ReferenceData_DataChanged;
                item.PropertyChanged -= ReferenceData_PropertyChanged;
            }
        }

        //---------------------------------------------------------
        // Protected methods.
        //---------------------------------------------------------

        protected void FireMiscDataChanged()
        {
            // The arguments carry reason Other, PrimitiveType.None, both indexes at -1 and no
            // positions. Listeners learn only that something changed, not what changed.
            DataChanged.SafeInvoke(this,
                new ReferenceTrackedDataChangedEventArgs(DataChangeReason.Other, PrimitiveType.None, -1, -1, null));
        }

        //---------------------------------------------------------
        // Protected abstract methods.
        //---------------------------------------------------------

        #region --- Abstract implementation -----

        protected abstract void AddPrimitiveToTarget(ReferenceTrackedData sender, ReferenceTrackedData[] receivers,
            PrimitiveType primitiveType, int endpointOrPointInGroupOrVertexIndex);
        protected abstract void ChangePrimitive(ReferenceTrackedData sender, ReferenceTrackedData[] receivers,
            PrimitiveType primitiveType, int primitiveOrPolygonIndex, int endpointOrPointInGroupOrVertexIndex, DoublePoint[] positionsMm);
        protected abstract void ChangeProperty(ReferenceTrackedData sender, ReferenceTrackedData[] receivers,
            ReferenceTrackedDataPropertyName name);

        #endregion

        //---------------------------------------------------------
        // Private methods.
        //---------------------------------------------------------

        private void ReferenceData_DataChanged(object sender, ReferenceTrackedDataChangedEventArgs e)
        {
            // This drops events raised by receivers while they are being updated, which would
            // otherwise be replayed back onto the sender.
            if (_dataSyncInProgress)
            {
                return;
            }

            _dataSyncInProgress = true;

            var left = (ReferenceTrackedData)sender;
            // Receivers are all instances other than the sender, compared by reference. For
            // example, with three instances and the sender at index 1, the receivers are the
            // instances at indexes 0 and 2.
            var right = _referenceData.Where(item => item != sender).ToArray();
            // The sender's complex-operation state is copied to the receivers before any change is
            // applied to them.
            right.ForEach(item => item.SetComplexOperationInProgress(e.ComplexOperationInProgress));

            switch (e.Reason)
            {
                case DataChangeReason.Added:
                    AddPrimitiveToTarget(left, right, e.PrimitiveType, e.EndpointOrPointInGroupOrVertexIndex);
                    break;

                case DataChangeReason.Removed:
                    // A negative point index means the whole primitive was removed. Otherwise only
                    // one point is removed from the point group at that primitive index.
                    if (e.EndpointOrPointInGroupOrVertexIndex < 0)
                    {
                        right.ForEach(receiver => receiver.RemovePrimitive(e.PrimitiveType, e.PrimitiveOrPolygonIndex));
                    }
                    else
                    {
                        right.ForEach(receiver => receiver.PointGroupModifier.RemovePoint(e.PrimitiveOrPolygonIndex, e.EndpointOrPointInGroupOrVertexIndex));
                    }
                    break;

                case DataChangeReason.Moved:
                    // The change is skipped only when the polygon index is -1 and the sender has
                    // hole entry active. Every other move is passed on.
                    if (e.PrimitiveOrPolygonIndex != -1 ||
                        !left.IsHoleEntryActive)
                    {
                        ChangePrimitive(left, right, e.PrimitiveType, e.PrimitiveOrPolygonIndex,
                            e.EndpointOrPointInGroupOrVertexIndex, e.PositionsMm);
                    }
                    break;

                case DataChangeReason.AddedPolygonComponent:
                    if (e.PrimitiveOrPolygonIndex != -1 ||
                        !left.IsHoleEntryActive)
                    {
                        var poly = left.PolygonalAreaModifier.GetOrNull(e.PrimitiveType, e.PrimitiveOrPolygonIndex);
                        // Each vertex of the polygon is sent through ChangePrimitive separately,
                        // using its vertex index and the same PositionsMm.
                        for (var i = 0; i < poly.Vertices.Count; i++)
                        {
                            ChangePrimitive(left, right, e.PrimitiveType, e.PrimitiveOrPolygonIndex,
                                i, e.PositionsMm);
                        }
                    }
                    break;

                case DataChangeReason.RemovedEverything:
                    right.ForEach(receiver => receiver.RemoveEverything());
                    break;

                case DataChangeReason.StrainGaugeParameterChanged:
                    right.ForEach(receiver => receiver.StrainGaugeModifier.Refresh(e.PrimitiveOrPolygonIndex));
                    break;

                case DataChangeReason.GridPointsChanged:
                    right.ForEach(receiver => receiver.PolygonalAreaModifier.RefreshGridIfAny(e.PrimitiveType));
                    break;
            }

            // The flag is cleared before the event is re-raised. If a listener of the aggregator
            // changes data, that change is synced normally.
            _dataSyncInProgress = false;

            // The original event arguments are forwarded unchanged, with the aggregator as sender.
            DataChanged.SafeInvoke(this, e);
        }

        /// <summary>
        /// This uses a separate flag from data changes, so a property sync does not block a data
        /// sync, or the other way round.
        /// </summary>
        private void ReferenceData_PropertyChanged(object sender, ReferenceTrackedDataPropertyName name)
        {
            if (_propertySyncInProgress)
            {
                return;
            }

            _propertySyncInProgress = true;

            var left = (ReferenceTrackedData)sender;
            var right = _referenceData.Where(item => item != sender).ToArray();

            ChangeProperty(left, right, name);
            // Unlike data changes, property changes are not re-raised by the aggregator.
            _propertySyncInProgress = false;
        }
    }
}
