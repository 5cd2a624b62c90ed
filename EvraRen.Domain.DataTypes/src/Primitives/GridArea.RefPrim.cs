using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.LicenseManager;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;
using EvraRen.Utilities.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
	/// <summary>
	/// Reference counterpart of <see cref="DeformedGridArea"/>. A case-specific implementation of the <see cref="ReferencePolygonalArea"/>, whose grid points are correlated together with the vertices of its included polygons.
	/// </summary>
	/// <seealso cref="DeformedGridArea"/>
	/// <seealso cref="GridPoints"/>
	[DataContract(Name = "GridArea")]
	public sealed class ReferenceGridArea : ReferencePolygonalArea, ICorrelationEstimated
	{
		/// <summary>
		/// Default storage for <see cref="DefaultRangeType"/>.
		/// </summary>
		private const DataRangeType DefaultRangeTypePrivate = DataRangeType.Global;

		#region Constructors
		/// <summary>Constructs a new instance in its default state.</summary>
		internal ReferenceGridArea()
			: base(DataRangeType.Global)
		{
			// Vectors are hidden by default for grid areas.
			HideVectors = true;
			// Without the point-displacement license feature, X and Y displacements are removed
			// from the default selection. They are still listed among the supported types.
			if (!RegistrationManager.Instance.CurrentMapper.GetFeatureBool(LicensedBoolFeature.IxEnablePointDisplacements))
			{
				SelectedValueTypes.Remove(GraphDataValueType.DisplacementInX);
				SelectedValueTypes.Remove(GraphDataValueType.DisplacementInY);
			}
		}

		/// <summary>Constructs a new instance that decorates the <paramref name="primitiveToWrap"/>.</summary>
		internal ReferenceGridArea(ReferenceGridArea primitiveToWrap)
			: base(primitiveToWrap)
		{ }
		#endregion

		protected override DataRangeType DefaultRangeType
		{
			get { return DefaultRangeTypePrivate; }
		}

		/// <summary>
		/// Gets or sets the material constants used to determine macroscopic stresses in the GridArea.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public double? YoungsModulusMPa { get; set; }

		/// <summary>
		/// Gets or sets the material constants used to determine macroscopic stresses in the GridArea.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public double? PoissonRatio { get; set; }

		#region Public Methods
		/// <summary>Appends estimate transforms for all <see cref="IncludedPolygons"/> and <see cref="GridPoints"/> to the queue.</summary>
		public void AppendCorrelationEstimates(Queue<PerspectiveTransformMatrix?> queue)
		{
			// Decorators must not supply estimates, because the included polygons would be
			// enqueued a second time.
			LegacyContract.Requires<InvalidOperationException>(!IsDecorator);
			foreach (var component in IncludedPolygons)
				component.AppendCorrelationEstimates(queue);

			// This uses the same count as AppendCorrelablePoints: the actual grid points when
			// present, otherwise NumberOfGridPoints.
			var gridPointCount = GridPoints != null ? GridPoints.Length : NumberOfGridPoints;
			// Missing or short GridPointEstimates are padded with null, so each grid point still
			// has one entry. For example, with 5 points and 3 estimates, the last 2 entries are
			// null.
			for (var i = 0; i < gridPointCount; i++)
				queue.Enqueue((GridPointEstimates != null && i < GridPointEstimates.Length) ? GridPointEstimates[i] : null);
		}
		#endregion

		#region Public Properties
		/// <summary>Returns an identifier of the type of the <see cref="PrimitiveBase"/> implementation.</summary>
		public override PrimitiveType Type
		{
			get { return PrimitiveType.GridArea; }
		}

		/// <summary>Gets or sets the <see cref="GraphDataValueType"/>s supported by the <see cref="PrimitiveBase"/> for 2D-graph selections.</summary>
		protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
		{ get { return SupportedGraphDataValueTypes3D.Concat(GraphDataValueTypeExtensions.PolarDisplacements).Concat(GraphDataValueTypeExtensions.PolarVelocities).Concat(GraphDataValueTypeExtensions.PolarAccelerations).OrderBy(item => item).ToArray(); } }
		
		/// <summary>Returns the <see cref="GraphDataValueType"/>s supported by the <see cref="PrimitiveBase"/> for 3D-graph selections.</summary>
		public override GraphDataValueType[] SupportedGraphDataValueTypes3D
		{
			get
			{
				return GraphDataValueTypeExtensions.Displacements.Concat(GraphDataValueTypeExtensions.Strains).Concat(GraphDataValueTypeExtensions.Velocities).Concat(GraphDataValueTypeExtensions.Accelerations).Concat(GraphDataValueTypeExtensions.AllStresses)
					.OrderBy(item => item).ToArray();
			}
		}

		/// <summary>Meta data used in correlation procedure to fill in GridPointEstimates for the current frame.</summary>
		[DataMember(EmitDefaultValue = false)]
		internal PerspectiveTransformMatrix?[] GridPointEstimates { get; set; }
		#endregion

		#region Private Methods
		/// <summary>
		/// Enqueues the vertices of each of the <see cref="IncludedPolygons"/>, followed by the <see cref="GridPoints"/>, or a <see cref="DoublePoint.Invalid"/> for each grid point if these are not available yet.
		/// </summary>
		/// <seealso cref="IncludedPolygons"/>
		/// <seealso cref="GridPoints"/>
		internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
		{
			// Polygon vertices are enqueued first and the grid points after them; DeformedGridArea
			// skips exactly that many vertices before reading grid points.
			IncludedPolygons.ForEach(item => item.Vertices.ForEach(queue.Enqueue));
			if (GridPoints != null)
			{
				GridPoints.ForEach(queue.Enqueue);
			}
			else
			{
				// When grid points do not exist yet, invalid placeholders keep the queue length
				// equal to NumberOfGridPoints.
				for (var i = 0; i < NumberOfGridPoints; i++)
				{
					queue.Enqueue(DoublePoint.Invalid);
				}
			}
		}
		#endregion
	}
}
