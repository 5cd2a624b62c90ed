using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using System.Runtime.Serialization;
using EvraRen.Utilities.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
	/// <summary>
	/// Case-specific implementation of the <see cref="ComputedPolygonArea"/> for a <see cref="ReferenceGridArea"/>. 
	/// </summary>
	/// <seealso cref="ReferenceGridArea"/>
	[DataContract(Name = "GA")]
	public sealed class DeformedGridArea : ComputedPolygonArea
	{
		/// <summary>
		/// This is the total vertex count of the included polygons, fixed when the object is
		/// constructed. If vertices are added later, the skip count no longer matches the queue.
		/// </summary>
		private readonly int _numDiscaredPoints;

		#region Constructors
		/// <summary>Constructs a new instance based on the specified <paramref name="refArea"/>.</summary>
		internal DeformedGridArea(ReferenceGridArea refArea, DeformedPrimitiveCategory primitiveCategory) : base(refArea, primitiveCategory)
		{
			// For example, two polygons with 4 and 3 vertices give 7 entries to discard before the
			// grid points.
			_numDiscaredPoints = refArea.IncludedPolygons.Sum(item => item.Vertices.Count);
		}
		#endregion

		/// <summary>Returns an identifier of the type of the <see cref="PrimitiveBase"/> implementation.</summary>
		/// <seealso cref="CompletePrimitive"/>
		public override PrimitiveType Type
		{ get { return PrimitiveType.GridArea; } }

		#region Private Methods
		internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
		{
			// the polygon vertices are not updated, so they are skipped
			for (var i = 0; i < _numDiscaredPoints; i++)
				queue.Dequeue();
			// GridPoints must already exist and be as long as the reference count, or too few or
			// too many points are dequeued.
			for (var i = 0; i < GridPoints.Length; i++)
				GridPoints[i] = queue.Dequeue();
		}
		#endregion
	}
}
