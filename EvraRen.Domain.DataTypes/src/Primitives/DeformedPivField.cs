namespace EvraRen.Domain.DataTypes.Primitives
{
    using EvraRen.Domain.DataTypes.Geometry;
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    /// <summary>
    ///     "Deformed" implementation of PivField.
    /// </summary>
    [DataContract(Name = "PF")]
    public sealed class DeformedPivField : ComputedPolygonArea
    {
        /// <summary>
        ///     Initializes a new instance of the DeformedPivField class.
        /// </summary>
        internal DeformedPivField(ReferencePivField refArea, DeformedPrimitiveCategory primitiveCategory)
            : base(refArea, primitiveCategory)
        {
        }

        /// <summary>
        ///     Gets the type of this primitive.
        /// </summary>
        public override PrimitiveType Type
        {
            get
            {
                return PrimitiveType.PivField;
            }
        }

        /// <summary>
        /// Takes exactly GridPoints.Length points, in grid order; the queue must hold at least that
        /// many or Dequeue throws. Extra points stay in the queue for the next primitive.
        /// </summary>
        internal void UpdateGridPoints(Queue<DoublePoint> queue)
        {
            for (int i = 0; i < GridPoints.Length; i++)
            {
                GridPoints[i] = queue.Dequeue();
            }
        }
    }
}
