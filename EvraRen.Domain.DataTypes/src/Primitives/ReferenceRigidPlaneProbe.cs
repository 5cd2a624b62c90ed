using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.ImageRenderingSource;
using EvraRen.Domain.DataTypes.PotApplication;
using EvraRen.Domain.DataTypes.XmlIO;
using Qualato.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>
    /// A rigid plane probe is placed at one point. It supports no graph values in 2D or 3D, so
    /// selecting values for it has no effect on graphs.
    /// </summary>
    [DataContract(Name = "RigidPlaneProbe")]
    public sealed class ReferenceRigidPlaneProbe : ReferencePrimitiveBase, IPoint, IValidity
    {
        #region Constructors and Destructor

        /// <summary>
        /// Only the Create factory builds it. It cannot be decorated, because
        /// CreatePrimitiveAsDecorator has no case for it.
        /// </summary>
        internal ReferenceRigidPlaneProbe(DoublePoint position)
        {
            Position = position;
        }
        #endregion
        #region IReferencePrimitive Members

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <value>
        /// The position.
        /// </value>
        [DataMember(EmitDefaultValue = false)]
        public DoublePoint Position { get; private set; }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.RigidPlaneProbe;
            }
        }

        /// <summary>
        /// Only the first location matters; the other corners are ignored.
        /// </summary>
        internal override void Move(DoublePoint location0, DoublePoint locationX = default(DoublePoint),
            DoublePoint locationY = default(DoublePoint), DoublePoint locationXY = default(DoublePoint))
        {
            Position = location0;
        }

        #endregion

        /// <summary>
        /// This property defines GraphData value types supported for 2D camera models.
        /// </summary>
        /// <value>
        /// The supported graph data value types.
        /// </value>
        protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
        {
            get { return new GraphDataValueType[0]; }
        }

        /// <summary>
        /// Defines 3D supported GraphData types.
        /// </summary>
        /// <value>
        /// The supported graph data value types.
        /// </value>
        public override GraphDataValueType[] SupportedGraphDataValueTypes3D
        {
            get
            {
                return new GraphDataValueType[0];
            }
        }
    }
}
