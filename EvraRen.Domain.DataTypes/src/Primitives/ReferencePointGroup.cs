/*
 * Models a group of reference points whose Position is their average. The
 * EstimatedReferencePrimitive base holds one perspective estimate slot per point. AddPoint,
 * RemovePoint and SetAllPoints resize those slots to the new point count unless the instance is a
 * decorator, and the first two carry existing estimates across. MovePoint changes only a position.
 * Move shifts every point by the same offset, and AppendCorrelablePoints queues the base's points
 * followed by each group point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract]
    public sealed class ReferencePointGroup : EstimatedReferencePrimitive<ReferencePointGroup>, IPointGroup, IPoint, IValidity
    {
        [DataMember(Name="ArePointsIndependent", EmitDefaultValue = false)]
        private bool _arePointsIndependent;

        [DataMember(Name="Points")]
        private List<DoublePoint> _points = new List<DoublePoint>();

        /// <summary>
        /// A new group starts with two copies of the same position, matching the 2 passed to the
        /// base.
        /// </summary>
        public ReferencePointGroup(DoublePoint position)
            : base(2)
        {
            _points.Add(position);
            _points.Add(position);
        }

        /// <summary>
        /// The decorator starts with its own empty point list; only ArePointsIndependent is read
        /// through CommonSource.
        /// </summary>
        public ReferencePointGroup(ReferencePointGroup primitiveToDecorate)
            : base(primitiveToDecorate)        
        {
        }

        public override PrimitiveType Type
        {            
            get { return PrimitiveType.PointGroup; }
        }

        public bool ArePointsIndependent
        {
            // Reads and writes the flag on CommonSource rather than on this instance's own field.
            get { return CommonSource._arePointsIndependent; }
            internal set { CommonSource._arePointsIndependent = value; }
        }

        /// <summary>
        /// The 2D list is the 3D list plus the polar position, displacement, velocity and
        /// acceleration groups, sorted by enum value.
        /// </summary>
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal { get {
            return SupportedGraphDataValueTypes3D
                .Concat(GraphDataValueTypeExtensions.PolarPositions)
                .Concat(GraphDataValueTypeExtensions.PolarDisplacements)
                .Concat(GraphDataValueTypeExtensions.PolarVelocities)
                .Concat(GraphDataValueTypeExtensions.PolarAccelerations)
                .OrderBy(item => item).ToArray();
        } }

        public override GraphDataValueType[] SupportedGraphDataValueTypes3D { get { 
            return GraphDataValueTypeExtensions.Positions
                .Concat(GraphDataValueTypeExtensions.Displacements)
                .Concat(GraphDataValueTypeExtensions.Velocities)
                .Concat(GraphDataValueTypeExtensions.Accelerations)
                .Concat(GraphDataValueTypeExtensions.AngleChanges)
                .Concat(GraphDataValueTypeExtensions.AngularAccelerations)
                .Concat(GraphDataValueTypeExtensions.AngularVelocities)
                .OrderBy(item => item).ToArray();
        } }

        public IReadOnlyList<DoublePoint> Points
        {
            get { return _points.AsReadOnly(); }
        }
        public DoublePoint Position
        {
            // An empty group has no average, so Invalid is returned; for example, (0,0) and (2,4)
            // give (1,2).
            get { return _points.Count > 0 ? _points.Average() : DoublePoint.Invalid; }
        }
        internal override void Move(DoublePoint location0, DoublePoint locationX = default(DoublePoint),
            DoublePoint locationY = default(DoublePoint), DoublePoint locationXY = default(DoublePoint))
        {
            // Every point gets the same offset, so the average lands on location0. For example,
            // points (0,0) and (2,0) average (1,0); moving to (5,5) adds (4,5), giving (4,5) and
            // (6,5). The other locations are ignored.
            DoublePoint diffPosition = location0 - Position;
            for (int id = 0; id < _points.Count; id++)
            {
                _points[id] += diffPosition;
            }
        }

        internal void AddPoint(DoublePoint position)
        {                                                                       
            _points.Add(position);
            if (!IsDecorator)
            {
                // The snapshot is taken before ReinitEstimates resizes the slots, and the old
                // estimates then refill the first slots. For example, e0..e2 fill slots 0..2 of
                // four, and slot 3 keeps whatever ReinitEstimates left there.
                PerspectiveTransformMatrix?[] estimates = Estimates.ToArray();
                ReinitEstimates(_points.Count);
                for (int id = 0; id < estimates.Length; id++)
                {
                    SetEstimate(id, estimates[id]);
                }
            }
        }

        internal void RemovePoint(int index)
        {
            _points.RemoveAt(index);
            if (!IsDecorator)
            {
                // After removal the estimates are copied by index, skipping the estimate of the
                // removed point, so every remaining point keeps its own estimate.
                PerspectiveTransformMatrix?[] estimates = Estimates.ToArray();
                ReinitEstimates(_points.Count);
                for (int id = 0; id < _points.Count; id++)
                {
                    // For example, removing index 1 of four points gives ids 0, 1 and 2 the
                    // estimates e0, e2 and e3.
                    SetEstimate(id, estimates[id < index ? id : id + 1]);
                }
            }
        }

        internal void MovePoint(int index, DoublePoint position)
        {
            // Only the position changes; the estimates keep their count and order.
            _points[index] = position;
        }

        internal void SetAllPoints(IList<DoublePoint> positions)
        {
            _points.Clear();
            _points.AddRange(positions);
            if (!IsDecorator)
            {
                // Old estimates are dropped rather than copied, and the slots are simply resized
                // to the new count.
                ReinitEstimates(_points.Count);
            }

        }

        internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
        {
            // Base points come first, then each group point in list order.
            base.AppendCorrelablePoints(queue);
            foreach (DoublePoint point in Points)
            {
                queue.Enqueue(point);
            }
        }

        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            // DataContract deserialization skips field initializers, so a stream without Points
            // would leave _points null. This check turns that case into a SerializationException.
            if (_points == null) throw new SerializationException("Required field '_points' was not deserialized.");
        }

    }
}
