using System.Collections.Generic;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using System.Runtime.Serialization;

namespace EvraRen.Domain.DataTypes.Primitives
{
    [DataContract(Name = "CalibrationProbe")]
    public sealed class ReferenceCalibrationProbe : EstimatedReferencePrimitive<ReferenceCalibrationProbe>, IPoint
    {
        #region Constructors

        internal ReferenceCalibrationProbe(DoublePoint position)
            : base(1)
        {
            Position = position;
        }

        internal ReferenceCalibrationProbe(ReferenceCalibrationProbe primitiveToDecorate)
            : base(primitiveToDecorate)
        {
            Position = primitiveToDecorate.Position;
        }
        #endregion

        #region Public properties
        [DataMember(EmitDefaultValue = false)]
        public DoublePoint Position { get; private set; }

        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.CalibrationProbe;
            }
        }
        #endregion

        #region Internal methods
        internal override void Move(DoublePoint location0, DoublePoint locationX = new DoublePoint(), DoublePoint locationY = new DoublePoint(), DoublePoint locationXY = new DoublePoint())
        {
            Position = location0;
        }

        internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
        {
            queue.Enqueue(Position);
        }
        #endregion

        #region GraphData methods

        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get
            {
                return GraphDataValueTypeExtensions.Displacements;
            }
        }
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D
        {
            get
            {
                return GraphDataValueTypeExtensions.Displacements;
            }
        }
        #endregion
    }
}
