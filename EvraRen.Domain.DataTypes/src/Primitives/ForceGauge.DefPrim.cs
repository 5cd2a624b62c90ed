using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.Geometry;
using System.Runtime.Serialization;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
	/// <summary>Case-specific implementation of the <see cref="DeformedPrimitiveBase"/> abstraction for a rectilinear <see cref="ReferenceForceGauge"/>.</summary>
	/// <seealso cref="DeformedPrimitiveBase"/>
	[DataContract(Name = "FG")]
	public sealed class DeformedForceGauge : DeformedPrimitiveBase, ILine, IStressComputable
	{
		#region Fields
		/// <summary>Whether the end point of the reference gauge is fixed.</summary>
		private readonly bool _isEndPointFixed;

		/// <summary>Whether the start point of the reference gauge is fixed.</summary>
		private readonly bool _isStartPointFixed;

		[DataMember(Name = "SV")]
		private ValueNamePair[] _stressValues = new ValueNamePair[0];
		#endregion

		#region Constructors
		
		/// <summary>Constructs a new instance based on the specified <paramref name="refGauge"/>.</summary>
		internal DeformedForceGauge(ReferenceForceGauge refGauge, DeformedPrimitiveCategory primitiveCategory)
		{
			// The fixed flags are copied once here. Later changes on the reference gauge do not
			// reach an existing deformed gauge.
			_isStartPointFixed = refGauge.IsStartPointFixed;
			_isEndPointFixed = refGauge.IsEndPointFixed;
			// A copied-image primitive takes the reference line as it is. For Normal, a free end
			// starts as a default point until correlation supplies a value. Any other category
			// leaves Line at its default.
			if (primitiveCategory == DeformedPrimitiveCategory.CopiedImagePrimitive) { Line = refGauge.Line; } else if (primitiveCategory == DeformedPrimitiveCategory.Normal)
			{
				var startP = _isStartPointFixed ? refGauge.Line.StartPoint : new DoublePoint();
				var endP = _isEndPointFixed ? refGauge.Line.EndPoint : new DoublePoint();
				Line = new DoubleLine(startP, endP);
			}
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// The array is stored by reference, not copied; a null argument is kept until the next
		/// deserialization.
		/// </summary>
		public void SetStressValues(ValueNamePair[] stressValues)
		{
			_stressValues = stressValues;
		}
		#endregion

		[OnDeserialized]
		private void OnValuesDeserialized(StreamingContext context)
		{
			// Older or trimmed data may omit "SV"; replacing null with an empty array keeps
			// GetGraphData from receiving null.
			if (_stressValues == null)
			{
				_stressValues = new ValueNamePair[0];
			}
		}

		#region Public Properties
		/// <summary>Returns an identifier of the type of the <see cref="PrimitiveBase"/> implementation.</summary>
		/// <seealso cref="CompletePrimitive"/>
		public override PrimitiveType Type
		{
			get { return PrimitiveType.ForceGauge; }
		}

		/// <summary>Sets the CorrelableLineSegment to Invalid.</summary>
		internal void Invalidate() { Line = new DoubleLine(); }

		#region IStressableLine
		/// <summary>
		/// The last-known <see cref="DoubleLine"/> of the <see cref="DeformedForceGauge"/> <see cref="PrimitiveBase"/>. 
		/// </summary>
		[DataMember(Name = "L", EmitDefaultValue = false)]
		public DoubleLine Line
		{
			get;
			private set;
		}
		#endregion

		/// <inheritdoc/>
		public override bool IsValid
		{
			get { return Line.IsValid; }
		}
		#endregion

		#region Private Methods
		/// <summary>Dequeues the new positions of those end points of the <see cref="Line"/> that are not fixed.</summary>
		internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
		{
			// Arguments are evaluated left to right, so the start point is dequeued before the end
			// point, matching the enqueue order in ReferenceForceGauge.AppendCorrelablePoints.
			Line = new DoubleLine(_isStartPointFixed ? Line.StartPoint : queue.Dequeue(), _isEndPointFixed ? Line.EndPoint : queue.Dequeue());
		}

		/// <summary>Enqueues the <see cref="DoubleLine.StartPoint"/> and <see cref="DoubleLine.EndPoint"/> of the <see cref="Line"/> to the <paramref name="queue"/>, skipping fixed points when the reason is motion removal.</summary>
		/// <seealso cref="UpdateAllMeasuredPoints"/>
		internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
		{
			// Fixed ends are skipped only for motion removal; in every other case both ends are
			// enqueued. UpdateAllMeasuredPoints must use the same condition to keep the queue
			// aligned.
			if (!reasonIsMotionRemoval || !_isStartPointFixed) { queue.Enqueue(Line.StartPoint); }
			if (!reasonIsMotionRemoval || !_isEndPointFixed) { queue.Enqueue(Line.EndPoint); }
		}

		/// <summary>Dequeues the end points of the <see cref="Line"/> that were appended by <see cref="AppendAllMeasuredPoints"/>.</summary>
		/// <seealso cref="AppendAllMeasuredPoints"/>
		internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
		{
			Line = new DoubleLine(reasonIsMotionRemoval && _isStartPointFixed ? Line.StartPoint : queue.Dequeue(), reasonIsMotionRemoval && _isEndPointFixed ? Line.EndPoint : queue.Dequeue());
		}

		/// <summary>
		/// This instance supplies the first-frame line, and refPrimitiveData supplies the current
		/// line. For example, with stiffness 10 and an absolute length change of 0.5, Force is 5.
		/// When no length change is available, Force is null.
		/// </summary>
		internal override IList<PrimitiveGraphDataUnit> GetGraphData(ReferencePrimitiveBase refPrimitiveInfo, DeformedPrimitiveBase refPrimitiveData)
		{
			var refForceGauge = refPrimitiveInfo as ReferenceForceGauge;
			var forceGauge = refPrimitiveData as DeformedForceGauge;
			// A mismatched pair of primitive types is rejected rather than reported as empty data.
			if (refForceGauge == null || forceGauge == null)
			{
				throw new NotSupportedException("Invalid reference primitive type.");
			}
			var newForce = Line.AbsoluteLengthChangeTo(forceGauge.Line);
			var result = new List<PrimitiveGraphDataUnit>
			{
				new PrimitiveGraphDataUnit(Line.NullableLength, GraphDataValueType.LengthEuclidean, refPrimitiveInfo, refForceGauge.Line, GraphDataSelectorType.None),
				new PrimitiveGraphDataUnit((newForce.HasValue) ? refForceGauge.Stiffness*newForce.Value : (double?)null, GraphDataValueType.Force, refPrimitiveInfo,
					refForceGauge.Line, GraphDataSelectorType.None)
			};

			// Stress units are appended after Length and Force, so those two always come first in
			// the list.
			result.AddRange(PrimitiveGraphDataGeneration.GetStressGraphDataUnits(_stressValues, Line.Vector, forceGauge.Line.Vector, refPrimitiveInfo, refForceGauge.Line, GraphDataSelectorType.None, null));
			return result;
		}
		#endregion
	}
}
