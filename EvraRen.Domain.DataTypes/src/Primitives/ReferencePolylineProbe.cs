/*
 * Models a reference probe made of a straight line, its two end points, and an array of divider
 * points. The Dividers setter resizes the estimates to two plus the number of dividers, except on
 * a decorator, which keeps the estimates of the primitive it wraps. AppendCorrelablePoints queues
 * the start point, then the end point, then the dividers in order, and skips any end point that is
 * fixed. The fixing and locking flags are read and written on the CommonSource object's fields
 * rather than directly on this instance's own fields.
 */
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "PolylineProbe")]
    public sealed class ReferencePolylineProbe : EstimatedReferencePrimitive<ReferencePolylineProbe>, IReferencePolyline, IFixableLine
    {
        #region constants and serialization fields

        /// <summary>
        /// The same value serves as the default divider count and as the count of end points added
        /// to the divider count in the Dividers setter.
        /// </summary>
        private const int DefaultNumberOfDividers = 2;
        [DataMember(Name = "AreSegmentsIndependent", EmitDefaultValue = false)]
        private bool _areSegmentsIndependent;
        [DataMember(Name = "Dividers", EmitDefaultValue = true)]
        private DoublePoint[] _dividers;
        [DataMember(Name = "FreeEdit", EmitDefaultValue = false)]
        private bool _freeEdit;
        [DataMember(Name = "IsEndPointFixed", EmitDefaultValue = false)]
        private bool _isEndPointFixed;
        [DataMember(Name = "IsLengthAndRotationLocked", EmitDefaultValue = false)]
        private bool _isLengthAndRotationLocked;
        [DataMember(Name = "IsStartPointFixed", EmitDefaultValue = false)]
        private bool _isStartPointFixed;

        #endregion

        #region core

        internal ReferencePolylineProbe(DoublePoint startPos, DoublePoint endPos)
            : base(4)
        {
            Line = new DoubleLine(startPos, endPos);
            // Assigning through the property runs ReinitEstimates(2 + 2), so the estimate count
            // matches the 4 passed to the base constructor.
            Dividers = new DoublePoint[DefaultNumberOfDividers];
        }

        //copy constructor for decorators
        internal ReferencePolylineProbe(ReferencePolylineProbe primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            Line = primitiveToDecorate.Line;
            // The divider points are copied into a new array, and a
            // decorator does not reinitialise estimates.
            Dividers = (DoublePoint[])primitiveToDecorate.Dividers.Clone();
        }

        #endregion

        #region serialization event handlers

        [OnDeserialized]
        private void OnValuesDeserialized(StreamingContext context)
        {
            // Deserialization writes the _dividers field directly and bypasses the setter, so a
            // missing array is replaced here; the assignment also resets the estimates on a
            // non-decorator.
            if (Dividers == null)
            {
                Dividers = new DoublePoint[DefaultNumberOfDividers];
            }
        }

        #endregion

        #region instance properties

        public override PrimitiveType Type => PrimitiveType.PolylineProbe;

        #endregion

        #region instance methods

        internal override void Move(DoublePoint location0, DoublePoint locationX = default(DoublePoint), DoublePoint locationY = default(DoublePoint), DoublePoint locationXY = default(DoublePoint))
        {
            // Only location0 and locationX are used, as the new start and end points; any dividers
            // stay unchanged.
            Line = new DoubleLine(location0, locationX);
        }

        #endregion

        #region supported graph datatypes

        /// <summary>
        /// The 2D set is the 3D set plus the polar lengths and polar length changes, sorted into
        /// enum order.
        /// </summary>
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal => SupportedGraphDataValueTypes3D
            .Concat(GraphDataValueTypeExtensions.PolarLengths)
            .Concat(GraphDataValueTypeExtensions.PolarLengthChanges)
            .OrderBy(item => item).ToArray();

        public override GraphDataValueType[] SupportedGraphDataValueTypes3D => 
            GraphDataValueTypeExtensions.Lengths
           .Concat(GraphDataValueTypeExtensions.LengthChanges)
           .Concat(GraphDataValueTypeExtensions.Curvatures)
           .ConcatOne(GraphDataValueType.MaximumDeflection)
           .OrderBy(item => item).ToArray();

        #endregion

        #region IReferencePolyline

        internal override void AppendCorrelablePoints(System.Collections.Generic.Queue<DoublePoint> queue)
        {
            // A fixed end point is not queued, so with the start fixed and two dividers only three
            // points go in: end, divider 0 and divider 1.
            if (!IsStartPointFixed)
            {
                queue.Enqueue(Line.StartPoint);
            }
            if (!IsEndPointFixed)
            {
                queue.Enqueue(Line.EndPoint);
            }
            // Dividers are queued after the end points and in array order, and any reader of the
            // queue must dequeue them in that same order.
            Dividers.ForEach(queue.Enqueue);
        }

        #endregion

        #region IDividedLine

        /// <summary>
        /// Gets the line of <see cref="EvraRen.Domain.DataTypes.Primitives.IReferencePolyline"/>.
        /// This member can be serialized.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public DoubleLine Line { get; private set; }

        /// <summary>
        /// Gets the dividers of <see cref="EvraRen.Domain.DataTypes.Primitives.IDividedLine"/>.
        /// This member can be serialized.
        /// </summary>
        public DoublePoint[] Dividers
        {
            get { return _dividers; }
            // For example, three dividers give ReinitEstimates(5). A decorator keeps its existing
            // estimates.
            set { _dividers = value; if (IsDecorator == false) ReinitEstimates(DefaultNumberOfDividers + value.Length); }
        }

        #endregion

        #region IFixableLine

        public bool IsStartPointFixed
        {
            // The flag lives on CommonSource, so a value written through one object is seen by
            // every object that shares the same CommonSource.
            get { return CommonSource._isStartPointFixed; }
            set { CommonSource._isStartPointFixed = value; }
        }
        public bool IsEndPointFixed
        {
            get { return CommonSource._isEndPointFixed; }
            set { CommonSource._isEndPointFixed = value; }
        }

        public bool IsLengthAndRotationLocked
        {
            get { return CommonSource._isLengthAndRotationLocked; }
            set { CommonSource._isLengthAndRotationLocked = value; }
        }

        public bool AreSegmentsIndependent
        {
            get { return CommonSource._areSegmentsIndependent; }
            // Only code in the same assembly can change this flag.
            internal set { CommonSource._areSegmentsIndependent = value; }
        }

        public bool FreeEdit
        {
            get { return CommonSource._freeEdit; }
            internal set { CommonSource._freeEdit = value; }
        }

        public DoublePoint[] GetAllPoints()
        {
            // Unlike AppendCorrelablePoints, this always includes both end points, even fixed
            // ones, and returns a new array ordered start, end, then dividers.
            return new[] { Line.StartPoint, Line.EndPoint }.Concat(Dividers).ToArray();
        }

        #endregion
    }
}
