using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;
using EvraRen.Utilities.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
	/// <summary>
	/// <para>A user-specified <see cref="DoubleLine"/> with a secondary <see cref="WidthLine"/>, for which lengths, widths, angles and stresses are reported.</para>
	/// </summary>
	/// <remarks>
	/// <para>The "pointy" ends of the <see cref="Line"/> are the <see cref="DoubleLine.StartPoint"/> and <see cref="DoubleLine.EndPoint"/>. </para>
	/// <para> As with <see cref="PointIndicator"/>s, these points may be optionally constrained to move only together with the boundary condition (aka "prime movement").</para>
	/// </remarks>
	/// <seealso cref="IStressableLine"/>
	[DataContract(Name = "LineProbe")]
	public sealed class ReferenceLineProbe : EstimatedReferencePrimitive<ReferenceLineProbe>, ISingleWidthLine, ILockableLine, IFixableLine, IStressableLine
	{
		#region Fields
		/// <summary>Default storage for <see cref="CrossSectionArea"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "CrossSectionArea")]
		private double _crossSectionArea;

		/// <summary>Default storage for <see cref="IsEndPointFixed"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "IsEndPointFixed")]
		private bool _isEndPointFixed = false;

		/// <summary>Default storage for <see cref="IsLengthAndRotationLocked"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "IsLengthAndRotationLocked")]
		private bool _isLengthAndRotationLocked = false;

		/// <summary>Default storage for <see cref="IsStartPointFixed"/>.</summary>
		[DataMember(EmitDefaultValue = false, Name = "IsStartPointFixed")]
		private bool _isStartPointFixed = false;
		#endregion
		#region Constructors
		/// <summary>Constructs a new instance with explicit initial values for its <see cref="Line"/>.</summary>
		internal ReferenceLineProbe(DoublePoint startPos, DoublePoint endPos)
			: base(2)
		{
			// Only Line is set here; WidthLine stays at its default until it is assigned.
			Line = new DoubleLine(startPos, endPos);
			// The default area of 1.0 applies only to new probes; decorators share the value
			// through CommonSource.
			CrossSectionArea = 1.0;
		}

		/// <summary>Constructs a new instance that decorates the specified <paramref name="primitiveToDecorate"/> instance.</summary>
		internal ReferenceLineProbe(ReferenceLineProbe primitiveToDecorate)
			: base(primitiveToDecorate)
		{
			// Line and WidthLine are copied to the decorator. The flags and cross-section area are
			// read through the shared CommonSource.
			Line = primitiveToDecorate.Line;
			WidthLine = primitiveToDecorate.WidthLine;
		}
		#endregion
		#region Public Properties
		/// <summary>Returns an identifier of the type of the <see cref="PrimitiveBase"/> implementation.</summary>
		/// <seealso cref="ReferencePrimitiveBase"/>
		/// <seealso cref="DeformedPrimitiveBase"/>
		/// <seealso cref="CompletePrimitive"/>
		public override PrimitiveType Type { get { return PrimitiveType.LineProbe; } }

		/// <summary>Gets or sets the <see cref="GraphDataValueType"/>s supported by the <see cref="PrimitiveBase"/> for 2D-graph selections.</summary>
		protected override GraphDataValueType[] SupportedGraphDataValueTypes2DInternal
		{
			get
			{
				// 2D selections add width, polar and Poisson-ratio types on top of the 3D set. The
				// combined list is sorted so it has a stable order.
				return SupportedGraphDataValueTypes3D
				.Concat(GraphDataValueTypeExtensions.Widths)
				.Concat(GraphDataValueTypeExtensions.WidthChanges)
				.Concat(GraphDataValueTypeExtensions.PolarLengths)
				.Concat(GraphDataValueTypeExtensions.PolarLengthChanges)
				.Concat(GraphDataValueTypeExtensions.PolarWidths)
				.ConcatOne(GraphDataValueType.PoissonRatio)
				.OrderBy(item => item).ToArray();
			}
		}

		/// <summary>Returns the <see cref="GraphDataValueType"/>s supported by the <see cref="PrimitiveBase"/> for 3D-graphs.</summary>
		public override GraphDataValueType[] SupportedGraphDataValueTypes3D
		{
			get
			{
				return GraphDataValueTypeExtensions.Lengths.Concat(GraphDataValueTypeExtensions.LengthChanges)
					.Concat(GraphDataValueTypeExtensions.Angles)
					.Concat(GraphDataValueTypeExtensions.AngleChanges)
					.Concat(GraphDataValueTypeExtensions.AngularAccelerations)
					.Concat(GraphDataValueTypeExtensions.AngularVelocities)
					.Concat(new[] { GraphDataValueType.Stress, GraphDataValueType.TrueStress })
					.OrderBy(item => item).ToArray();
			}
		}

		#region IStressableLine
		/// <summary>Gets or sets the <see cref="DoubleLine"/> defined for the <see cref="ReferenceLineProbe"/>.</summary>
		[DataMember(EmitDefaultValue = false)]
		public DoubleLine Line { get; private set; }
		#endregion

		#region ISingleWidthLine
		/// <inheritdoc />
		DoublePoint ISingleWidthLine.WidthAnchorPoint { get { return Line.Intersect2D(WidthLine); } }

		/// <summary>
		/// Gets or sets the secondary <see cref="DoubleLine"/> involved in the direct computation.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		public DoubleLine WidthLine { get; set; }

		/// <summary>Gets or sets the cross-sectional area of the <see cref="ReferenceLineProbe"/>.</summary>
		public double CrossSectionArea
		{
			get { return CommonSource._crossSectionArea; }
			set { CommonSource._crossSectionArea = value; }
		}
		#endregion
		#endregion
		#region Internal Methods
		/// <summary>Updates the <see cref="Line"/> of a <see cref="ReferenceLineProbe"/>.</summary>
		/// <seealso cref="MovableLinearPrimitive.Move"/>
		/// <seealso cref="ILine.Line"/>
		internal override void Move(DoublePoint location0, DoublePoint locationX = new DoublePoint(), DoublePoint locationY = new DoublePoint(), DoublePoint locationXY = new DoublePoint())
		{
			// Only location0 and locationX are used; WidthLine is not moved along with the line.
			Line = new DoubleLine(location0, locationX);
		}

		/// <summary>Each end point of the <see cref="Line"/> that is not flagged as fixed is appended to the <paramref name="queue"/>.</summary>
		/// <seealso cref="PointIndicator"/>
		internal override void AppendCorrelablePoints(Queue<DoublePoint> queue)
		{
			// The order and the skipping of fixed ends must match AppendCorrelationEstimates and
			// the deformed probe's dequeue order.
			if (!IsStartPointFixed) { queue.Enqueue(Line.StartPoint); }
			if (!IsEndPointFixed) { queue.Enqueue(Line.EndPoint); }
		}
		#endregion
		#region Public Methods
		/// <summary>Appends Estimates[0] for <see cref="ILine.StartPoint"/> and Estimates[1] for <see cref="ILine.EndPoint"/> to the queue (in case there will be an estimate for the current primitive).</summary>
		/// <seealso cref="ITransformable.ApplyTransform"/>
		/// <seealso cref="AppendCorrelablePoints"/>
		public override void AppendCorrelationEstimates(Queue<PerspectiveTransformMatrix?> queue)
		{
			// Estimates[0] belongs to the start point and Estimates[1] to the end point; a fixed
			// end contributes no entry to either queue.
			if (!IsStartPointFixed) { queue.Enqueue(Estimates[0]); }
			if (!IsEndPointFixed) { queue.Enqueue(Estimates[1]); }
		}

		#endregion
		#region Private Members
		/// <summary>Gets or sets whether the <see cref="IFixableLine.StartPoint"/> of the <see cref="IFixableLine"/> is fixed, i.e. that it is instructed to not move upon correlation.</summary>
		/// <seealso cref="IsEndPointFixed"/>
		public bool IsStartPointFixed
		{
			// These setters write through CommonSource, so a decorator and its source always see
			// the same flags.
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

		/// <summary>Boolean indicating whether or not the length of this <see cref="ReferenceLineProbe"/> instance shall be fixed to its initial value (excluding jitter) and whether or not its rotation shall be fixed to its initial value for the duration of a video.</summary>
		/// <seealso cref="ReferenceLineProbe"/>
		/// <seealso cref="ILockableLine"/>
		public bool IsLengthAndRotationLocked
		{
			get { return CommonSource._isLengthAndRotationLocked; }
			set { CommonSource._isLengthAndRotationLocked = value; }
		}
		#endregion
	}
}
