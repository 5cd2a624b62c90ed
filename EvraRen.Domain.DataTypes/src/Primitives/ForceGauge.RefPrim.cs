using System;
using System.Collections.Generic;
using System.Linq;
using EvraRen.Domain.DataTypes.Geometry;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Primitives
{
	/// <summary>
	/// <para>Reference counterpart of <see cref="DeformedForceGauge"/>.</para>
	/// <para>A case-specific designation of a user-specified <see cref="DoubleLine"/>, for which the product of: (a) the change of length between two corresponding <see cref="DoubleLine"/>s (one from each image), by (b) its <see cref="Stiffness"/>, is reported as the <see cref="DataTypes.GraphData.GraphDataValueType.Force"/> of the respective deformed <see cref="DeformedForceGauge"/>.</para>
	/// </summary>
	/// <remarks>
	/// <para>The "pointy" ends of the <see cref="Line"/> are the <see cref="DoubleLine.StartPoint"/> and <see cref="DoubleLine.EndPoint"/>. </para>
	/// <para> As with <see cref="PointIndicator"/>s, these points may be optionally constrained to move only together with the boundary condition (aka "prime movement").</para>
	/// </remarks>
	/// <seealso cref="DeformedForceGauge"/>
	/// <seealso cref="Stiffness"/>
	/// <seealso cref="IStressableLine"/>
	[DataContract(Name = "ForceGauge")]
	public sealed class ReferenceForceGauge : EstimatedReferencePrimitive<ReferenceForceGauge>, ILockableLine, IFixableLine, IStressableLine
	{
		#region Fields
		/// <summary>Default storage for <see cref="IsStartPointFixed"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "IsStartPointFixed")]
		private bool _isStartPointFixed = false;

		/// <summary>Default storage for <see cref="IsEndPointFixed"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "IsEndPointFixed")]
		private bool _isEndPointFixed = false;

		/// <summary>Default storage for <see cref="IsLengthAndRotationLocked"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "IsLengthAndRotationLocked")]
		private bool _isLengthAndRotationLocked = false;

		/// <summary>Default storage for <see cref="Stiffness"/>.</summary>
		[DataMember(Name = "Stiffness")]
		private double _stiffness;

		/// <summary>Default storage for <see cref="CrossSectionArea"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "CrossSectionArea")]
		private double _crossSectionArea;
		#endregion
		#region Constructors
		/// <summary>Constructs a new instance with explicit initial values for its <see cref="Line"/>.</summary>
		internal ReferenceForceGauge(DoublePoint startPos, DoublePoint endPos)
			: base(2)
		{
			// Start and end positions come from the caller unchanged; the gauge direction follows
			// their order, so swapping them reverses the line vector used for stress values.
			Line = new DoubleLine(startPos, endPos);
			// The default stiffness of 10 applies only to newly created gauges; a decorator reads
			// the same value through CommonSource instead.
			Stiffness = 10.0d;
		}

		/// <summary>Constructs a new instance that decorates the specified <paramref name="primitiveToDecorate"/> instance.</summary>
		internal ReferenceForceGauge(ReferenceForceGauge primitiveToDecorate)
			: base(primitiveToDecorate)
		{
			// Only Line is copied to the decorator; the fixed flags, lock, stiffness and area stay
			// shared through CommonSource, so a setter on either instance changes both.
			Line = primitiveToDecorate.Line;
		}
		#endregion
		#region Public Methods
		/// <summary>Appends estimate transforms for <see cref="ILine.StartPoint"/> and <see cref="ILine.EndPoint"/> to the queue.</summary>
		/// <seealso cref="ITransformable.ApplyTransform"/>
		/// <seealso cref="AppendCorrelablePoints"/>
		public override void AppendCorrelationEstimates(Queue<PerspectiveTransformMatrix?> queue)
		{
			// Estimates are enqueued in the same order and under the same fixed-point tests as
			// AppendCorrelablePoints, so the n-th estimate pairs with the n-th point. Changing one
			// method without the other misaligns the two queues.
			if (!IsStartPointFixed) { queue.Enqueue(Estimates[0]); }
			if (!IsEndPointFixed) { queue.Enqueue(Estimates[1]); }
		}
		#endregion
		#region Public Properties
		/// <summary>Returns an identifier of the type of the <see cref="PrimitiveBase"/> implementation.</summary>
		/// <seealso cref="ReferencePrimitiveBase"/>
		/// <seealso cref="DeformedPrimitiveBase"/>
		/// <seealso cref="CompletePrimitive"/>
		public override PrimitiveType Type
		{
			get { return PrimitiveType.ForceGauge; }
		}

		/// <summary>Updates the <see cref="Line"/> of a <see cref="ReferenceForceGauge"/>.</summary>
		/// <seealso cref="MovableLinearPrimitive.Move"/>
		/// <seealso cref="ILine.Line"/>
		internal override void Move(DoublePoint location0, DoublePoint locationX = new DoublePoint(), DoublePoint locationY = new DoublePoint(), DoublePoint locationXY = new DoublePoint())
		{
			// Only location0 and locationX are used, as start and end; locationY and locationXY
			// are ignored for a line.
			Line = new DoubleLine(location0, locationX);
		}

		/// <summary>Returns the <see cref="GraphDataValueType"/>s supported by the <see cref="PrimitiveBase"/> for 2D-graph selections.</summary>
		/// <seealso cref="PrimitiveBase"/>
		protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
		{
			// 2D selections offer exactly the 3D set: Force, Stress and TrueStress.
			get { return SupportedGraphDataValueTypes3D; }
		}

		/// <summary>Returns the <see cref="GraphDataValueType"/>s supported by the <see cref="PrimitiveBase"/> for 3D-graphs.</summary>
		/// <seealso cref="PrimitiveBase"/>
		public override GraphDataValueType[] SupportedGraphDataValueTypes3D
		{
			get { return new[] { GraphDataValueType.Force, GraphDataValueType.Stress, GraphDataValueType.TrueStress }; }
		}

		/// <summary>Each end point of the <see cref="Line"/> that is not flagged as fixed is appended to the <paramref name="queue"/>.</summary>
		/// <seealso cref="PointIndicator"/>
		internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
		{
			// With one end fixed, one point is enqueued; with both fixed, none.
			// DeformedForceGauge.UpdateCorrelablePoints dequeues by the same rule.
			if (!IsStartPointFixed) { queue.Enqueue(Line.StartPoint); }
			if (!IsEndPointFixed) { queue.Enqueue(Line.EndPoint); }
		}

		#region IStressableLine
		/// <summary>Gets or sets the <see cref="DoubleLine"/> defined for the <see cref="ReferenceForceGauge"/>.</summary>
		[DataMember(EmitDefaultValue = false)]
		public DoubleLine Line
		{
			get;
			private set;
		}
		#endregion
		#endregion
		
		#region Private Members
		/// <summary>Gets or sets whether the <see cref="IFixableLine.StartPoint"/> of the <see cref="IFixableLine"/> is fixed, i.e. that it is instructed to not move upon correlation.</summary>
		/// <seealso cref="IsEndPointFixed"/>
		public bool IsStartPointFixed
		{
			// These setters write through CommonSource, so on a decorator they change the shared
			// state, not a copy.
			get { return CommonSource._isStartPointFixed; }
			set { CommonSource._isStartPointFixed = value; }
		}

		/// <summary>Gets or sets whether the <see cref="IFixableLine.EndPoint"/> of the <see cref="IFixableLine"/> is fixed, i.e. that it is instructed to not move upon correlation.</summary>
		/// <seealso cref="IsStartPointFixed"/>
		public bool IsEndPointFixed
		{
			get { return CommonSource._isEndPointFixed; }
			set { CommonSource._isEndPointFixed = value; }
		}

		/// <summary>Boolean indicating whether or not the length of this gauge shall be kept constant for the duration of a video and whether or not its rotation shall be fixed to its initial value.</summary>
		public bool IsLengthAndRotationLocked
		{
			get { return CommonSource._isLengthAndRotationLocked; }
			set { CommonSource._isLengthAndRotationLocked = value; }
		}

		/// <summary>Gets or sets the stiffness value of the <see cref="ReferenceForceGauge"/>.</summary>
		public double Stiffness
		{
			get { return CommonSource._stiffness; }
			set { CommonSource._stiffness = value; }
		}

		/// <summary>
		/// Gets or sets the cross-sectional area in square millimeters.
		/// </summary>
		public double CrossSectionArea
		{
			get { return CommonSource._crossSectionArea; }
			set { CommonSource._crossSectionArea = value; }
		}
		#endregion
	}
}
