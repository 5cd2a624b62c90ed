/*
 * Holds a probe polyline in its deformed state: a line from a start point to an end point, plus
 * intermediate divider points. The points move in and out of shared queues in a fixed order:
 * start, end, then each divider. Start or end is skipped when it is fixed and the call requires
 * it. GetGraphData compares this probe with a reference-state probe of the same kind. It splits
 * both into segments and emits length, strain, coordinate range, deflection and angle values.
 * Per-section values are added only when the reference probe marks its segments as independent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Utilities;



namespace EvraRen.Domain.DataTypes.Primitives
{
	[DataContract(Name = "PoP")]
	public sealed class DeformedPolylineProbe : DeformedPrimitiveBase
		, IDividedLine
	{
		#region Construction

		/// <summary>
		/// Copies the fixed flags from the reference probe and then builds the points for the
		/// chosen category; in every branch Dividers gets the same length as the reference probe's
		/// divider array.
		/// </summary>
		internal DeformedPolylineProbe(
			ReferencePolylineProbe refProbe,
			DeformedPrimitiveCategory primitiveCategory)
		{
			this._isStartPointFixed = refProbe.IsStartPointFixed;
			this._isEndPointFixed = refProbe.IsEndPointFixed;

			switch (primitiveCategory)
			{
				case DeformedPrimitiveCategory.CopiedImagePrimitive:
					this.Line = refProbe.Line;
					// The Select/ToArray pair gives this probe its own array, so later writes into
					// Dividers do not change the reference probe's array.
					this.Dividers = refProbe.Dividers.Select(item => item).ToArray();
					break;
				case DeformedPrimitiveCategory.StrainedShapePrimitive:
					// Only fixed ends keep their reference positions; free ends start as default
					// points and are expected to be filled later from a queue.
					this.Line = new DoubleLine(
						this._isStartPointFixed ? refProbe.Line.StartPoint : default(DoublePoint),
						this._isEndPointFixed ? refProbe.Line.EndPoint : default(DoublePoint));
					this.Dividers = new DoublePoint[refProbe.Dividers.Length];
					break;
				default:
					// Line is left at its default value here; only the divider slots are
					// allocated.
					this.Dividers = new DoublePoint[refProbe.Dividers.Length];
					break;
			}
		}

		#endregion



		#region Data deserialization

		/// <summary>
		/// Dividers is serialized with EmitDefaultValue false, so a null array is omitted and comes
		/// back null; an empty array is substituted so the loops over Dividers do not fail.
		/// </summary>
		[OnDeserialized]
		private void OnValuesDeserialized(StreamingContext context)
		{
			if (this.Dividers == null)
			{
				this.Dividers = new DoublePoint[0];
			}
		}

		/// <summary>
		/// Builds the chain start, dividers..., end and returns one segment per adjacent pair, so n
		/// dividers give n+1 segments; for example, two dividers give points S, D1, D2, E and three
		/// segments.
		/// </summary>
		private static DoubleLine[] GetSegments(DoubleLine line, DoublePoint[] dividers)
		{
			var pointList = new List<DoublePoint>() { line.StartPoint };
			pointList.AddRange(dividers);
			pointList.Add(line.EndPoint);

			var segments = new DoubleLine[pointList.Count - 1];
			for (var i = 0; i < segments.Length; i++)
			{
				segments[i] = new DoubleLine(pointList[i], pointList[i + 1]);
			}
			return segments;
		}

		#endregion



		#region ITyped

		public override PrimitiveType Type { get { return PrimitiveType.PolylineProbe; } }

		#endregion



		#region ILine

		/// <summary>
		/// Resets the line and every divider to default points while keeping the divider count, so
		/// queue-based updates still consume the same number of entries.
		/// </summary>
		internal void Invalidate()
		{
			this.Line = new DoubleLine();
			for (var i = 0; i < this.Dividers.Length; i++)
			{
				this.Dividers[i] = new DoublePoint();
			}
		}

		#endregion



		#region IValidity

		/// <summary>
		/// Validity depends only on the line's end points; dividers are not checked.
		/// </summary>
		public override bool IsValid { get { return this.Line.IsValid; } }

		#endregion



		#region Closed points access

		/// <summary>
		/// Fixed ends keep their current values and take nothing from the queue. The queue must
		/// supply the free ends first and then exactly one point per divider.
		/// </summary>
		internal override void UpdateCorrelablePoints(Queue<DoublePoint> queue)
		{
			this.Line = new DoubleLine(
				this._isStartPointFixed ? this.Line.StartPoint : queue.Dequeue(),
				this._isEndPointFixed ? this.Line.EndPoint : queue.Dequeue());

			for (var i = 0; i < this.Dividers.Length; i++)
			{
				this.Dividers[i] = queue.Dequeue();
			}
		}

		/// <summary>
		/// Writes points in the order that UpdateAllMeasuredPoints reads them. Fixed ends are left
		/// out only when reasonIsMotionRemoval is true; otherwise both ends are always written.
		/// </summary>
		internal override void AppendAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
		{
			if ((!reasonIsMotionRemoval) || (!this._isStartPointFixed)) queue.Enqueue(this.Line.StartPoint);
			if ((!reasonIsMotionRemoval) || (!this._isEndPointFixed)) queue.Enqueue(this.Line.EndPoint);

			this.Dividers.ForEach(queue.Enqueue);
		}

		/// <summary>
		/// Must receive the same reasonIsMotionRemoval value as the matching
		/// AppendAllMeasuredPoints call, or the dequeued points shift onto the wrong slots.
		/// </summary>
		internal override void UpdateAllMeasuredPoints(Queue<DoublePoint> queue, bool reasonIsMotionRemoval)
		{
			this.Line = new DoubleLine(
				((reasonIsMotionRemoval) && (this._isStartPointFixed)) ? this.Line.StartPoint : queue.Dequeue(),
				((reasonIsMotionRemoval) && (this._isEndPointFixed)) ? this.Line.EndPoint : queue.Dequeue());

			for (var i = 0; i < this.Dividers.Length; i++)
			{
				this.Dividers[i] = queue.Dequeue();
			}
		}

		#endregion



		#region Line access

		[DataMember(Name = "L", EmitDefaultValue = false)]
		public DoubleLine Line { get; private set; }

		/// <summary>
		/// These flags are not data members, so deserialization does not restore them.
		/// </summary>
		private readonly bool _isEndPointFixed;

		private readonly bool _isStartPointFixed;

		#endregion



		#region Divided line access

		[DataMember(Name = "D", EmitDefaultValue = false)]
		public DoublePoint[] Dividers { get; set; }

		/// <summary>
		/// Returns the start, the end, then the dividers; this order differs from the segment chain
		/// order built by GetSegments.
		/// </summary>
		public DoublePoint[] GetAllPoints()
		{
			return new[] { this.Line.StartPoint, this.Line.EndPoint }.Concat(this.Dividers).ToArray();
		}

		#endregion



		#region IGraphDataProducer

		/// <summary>
		/// refPrimitiveData is the probe in its reference state, and this instance is the current
		/// state. refPrimitiveInfo supplies the line and dividers used for section records and the
		/// AreSegmentsIndependent switch.
		/// </summary>
		internal override IList<PrimitiveGraphDataUnit> GetGraphData(
			ReferencePrimitiveBase refPrimitiveInfo,
			DeformedPrimitiveBase refPrimitiveData)
		{
			var info = refPrimitiveInfo as ReferencePolylineProbe;
			var data = refPrimitiveData as DeformedPolylineProbe;
			if ((info == null) || (data == null)) { throw new NotSupportedException("Invalid reference primitive type."); }


			var output = new List<PrimitiveGraphDataUnit>();


			var refSegments = GetSegments(data.Line, data.Dividers);
			var segments = GetSegments(this.Line, this.Dividers);

			double? currentLengthInEuclideanUnits = null;
			double? currentLengthChange = null;
			double? currentLengthChangeInPercentages = null;
			double? currentStretchInEuclideanUnits = null;

			// The totals are computed only when every segment in both states is valid; otherwise
			// all four values stay null.
			if ((refSegments.All(item => item.IsValid)) &&
				(segments.All(item => item.IsValid)))
			{
				currentLengthInEuclideanUnits = segments.Sum(item => item.NullableLength);
				currentLengthChange = segments
					.Select((item, id) => item.AbsoluteLengthChangeTo(refSegments[id]))
					.Sum();
				// Change as a share of total reference length; for example, a change of 4 over a
				// reference length of 200 gives 2.0.
				currentLengthChangeInPercentages = currentLengthChange * 100.0 / refSegments.Select(item => item.NullableLength).Sum();
				// Each segment contributes 100·ln(lambda). A segment with no lambda or a
				// non-positive one yields null, which the nullable Sum skips. For example, lambda
				// 1.1 gives about 9.53.
				currentStretchInEuclideanUnits = segments
					.Select((item, id) => PrimitiveGraphDataGeneration.GetStressStrainLambda(item.Vector, refSegments[id].Vector))
					.Select(lambda => lambda.HasValue && lambda.Value > 0 ? (100.0 * Math.Log(lambda.Value)) : default(double?))
					.Sum();
			}

			output.Add(new PrimitiveGraphDataUnit(currentLengthInEuclideanUnits, GraphDataValueType.LengthEuclidean, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));
			output.Add(new PrimitiveGraphDataUnit(currentLengthChange, GraphDataValueType.LengthExtensionMm, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));
			output.Add(new PrimitiveGraphDataUnit(currentLengthChangeInPercentages, GraphDataValueType.LengthExtensionPercentage, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));
			output.Add(new PrimitiveGraphDataUnit(currentStretchInEuclideanUnits, GraphDataValueType.TrueStrain, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));


			var pt0 = data.GetAllPoints();
			var pt = this.GetAllPoints();

			var pt0Valid = pt0.Where(pt3 => pt3.IsValid).ToArray();
			var ptValid = pt.Where(pt4 => pt4.IsValid).ToArray();

			// Widths are the max-minus-min of each coordinate over the valid points only. The
			// change values below use lifted subtraction, so they are null whenever either width
			// is null.
			var widthInX = !data.Line.IsValid ? default(double?) : (pt0Valid.Max(item => item.X) - pt0Valid.Min(item => item.X));
			var widthInY = !data.Line.IsValid ? default(double?) : (pt0Valid.Max(item => item.Y) - pt0Valid.Min(item => item.Y));
			var widthInZ = !data.Line.IsValid ? default(double?) : (pt0Valid.Max(item => item.Z) - pt0Valid.Min(item => item.Z));

			var currentWidthInX = !this.Line.IsValid ? default(double?) : (ptValid.Max(item => item.X) - ptValid.Min(item => item.X));
			var currentWidthInY = !this.Line.IsValid ? default(double?) : (ptValid.Max(item => item.Y) - ptValid.Min(item => item.Y));
			var currentWidthInZ = !this.Line.IsValid ? default(double?) : (ptValid.Max(item => item.Z) - ptValid.Min(item => item.Z));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInX, GraphDataValueType.LengthInX, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInY, GraphDataValueType.LengthInY, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInZ, GraphDataValueType.LengthInZ, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInX - widthInX, GraphDataValueType.LengthChangeInX, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInY - widthInY, GraphDataValueType.LengthChangeInY, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInZ - widthInZ, GraphDataValueType.LengthChangeInZ, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));

			// The same range calculation is repeated on polar forms of the valid points, for rho
			// and for phi in degrees and radians.
			var pt0Polar = pt0Valid.Select(pt3 => pt3.ToPolarDoublePoint()).ToArray();
			var ptPolar = ptValid.Select(pt4 => pt4.ToPolarDoublePoint()).ToArray();

			var widthInRho = !data.Line.IsValid ? default(double?) : (pt0Polar.Max(item => item.NullableRho) - pt0Polar.Min(item => item.NullableRho));
			var widthInPhiDeg = !data.Line.IsValid ? default(double?) : (pt0Polar.Max(item => item.NullablePhiDeg) - pt0Polar.Min(item => item.NullablePhiDeg));
			var widthInPhiRad = !data.Line.IsValid ? default(double?) : (pt0Polar.Max(item => item.NullablePhiRad) - pt0Polar.Min(item => item.NullablePhiRad));

			var currentWidthInRho = !this.Line.IsValid ? default(double?) : (ptPolar.Max(item => item.NullableRho) - ptPolar.Min(item => item.NullableRho));
			var currentWidthInPhiDeg = !this.Line.IsValid ? default(double?) : (ptPolar.Max(item => item.NullablePhiDeg) - ptPolar.Min(item => item.NullablePhiDeg));
			var currentWidthInPhiRad = !this.Line.IsValid ? default(double?) : (ptPolar.Max(item => item.NullablePhiRad) - ptPolar.Min(item => item.NullablePhiRad));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInRho, GraphDataValueType.LengthInRho, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInPhiDeg, GraphDataValueType.LengthInPhiDegrees, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInPhiRad, GraphDataValueType.LengthInPhiRadians, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInRho - widthInRho, GraphDataValueType.LengthChangeInRho, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInPhiDeg - widthInPhiDeg, GraphDataValueType.LengthChangeInPhiDegrees, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));
			output.Add(new PrimitiveGraphDataUnit(currentWidthInPhiRad - widthInPhiRad, GraphDataValueType.LengthChangeInPhiRadians, refPrimitiveInfo, info.Line, GraphDataSelectorType.Profile));

			double? currentMaxDev = null;
			// Pairs points by index across both states, which requires the reference probe to have
			// at least as many dividers as this one. Pairs whose distance is null are skipped, and
			// if every pair is skipped the result stays null.
			for (var i = 0; i < pt.Length; i++)
			{
				var ptxt = pt[i].NullableDistanceTo(pt0[i]);
				if (ptxt.HasValue)
				{
					if (currentMaxDev.HasValue)
					{
						currentMaxDev = Math.Max(currentMaxDev.Value, ptxt.Value);
					}
					else
					{
						currentMaxDev = ptxt;
					}
				}
			}
			output.Add(new PrimitiveGraphDataUnit(currentMaxDev, GraphDataValueType.MaximumDeflection, refPrimitiveInfo, info.Line, GraphDataSelectorType.None));

			double? currTotalAngle = null;
			double? currTotalAngleChange = null;
			// The reference probe's segments label each per-section record; indexing recs[i]
			// assumes the reference probe has the same divider count.
			var recs = GetSegments(info.Line, info.Dividers);
			for (var i = 0; i < segments.Length; i++)
			{
				var id = StringExtensions.GenerateLabelFromId(i);
				if (info.AreSegmentsIndependent)
				{
					output.AddRange(segments[i].Vector.GetLineGraphDataUnits(refSegments[i].Vector, refPrimitiveInfo, recs[i], GraphDataSelectorType.Section, id));
				}
				if (i < (segments.Length - 1))
				{
					// The angle pair label joins the labels of the two adjacent segments with a
					// hyphen.
					var id1 = id + "-" + StringExtensions.GenerateLabelFromId(i + 1);
					var seg1 = refSegments[i].AngleRadTo(refSegments[i + 1]);
					// Radians to degrees; for example, π/2 gives 90.
					var seg1d = seg1 / Math.PI * 180.0;

					var seg2 = segments[i].AngleRadTo(segments[i + 1]);
					var seg2d = seg2 / Math.PI * 180.0;

					if (info.AreSegmentsIndependent)
					{
						output.Add(new PrimitiveGraphDataUnit(seg2d, GraphDataValueType.CurvatureDegrees, refPrimitiveInfo, GraphDataSelectorType.Section, id1));
						output.Add(new PrimitiveGraphDataUnit(seg2, GraphDataValueType.CurvatureRadians, refPrimitiveInfo, GraphDataSelectorType.Section, id1));
						output.Add(new PrimitiveGraphDataUnit(seg2d - seg1d, GraphDataValueType.CurvatureChangeDegrees, refPrimitiveInfo, GraphDataSelectorType.Section, id1));
						output.Add(new PrimitiveGraphDataUnit(seg2 - seg1, GraphDataValueType.CurvatureChangeRadians, refPrimitiveInfo, GraphDataSelectorType.Section, id1));
					}

					// currTotalAngle accumulates the reference-state angles (seg1) and
					// currTotalAngleChange accumulates the current-state angles (seg2). With three
					// segments, the pairs (0,1) and (1,2) are summed.
					if (i == 0)
					{
						currTotalAngle = seg1;
						currTotalAngleChange = seg2;
					}
					else
					{
						currTotalAngle = currTotalAngle + seg1;
						currTotalAngleChange = currTotalAngleChange + seg2;
					}
				}
			}

			// With no dividers there is only one segment, so no pair was visited. Both totals stay
			// null, and every value derived from them below is null too.
			var currTotalAngleDg = currTotalAngle / Math.PI * 180.0;
			var currTotalAngleChangeDg = currTotalAngleChange / Math.PI * 180.0;
			// The current-state angle sum is emitted as the curvature, and its difference from the
			// reference sum is emitted as the curvature change.
			output.Add(new PrimitiveGraphDataUnit(currTotalAngleChangeDg, GraphDataValueType.CurvatureDegrees, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));
			output.Add(new PrimitiveGraphDataUnit(currTotalAngleChange, GraphDataValueType.CurvatureRadians, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));
			output.Add(new PrimitiveGraphDataUnit(currTotalAngleChangeDg - currTotalAngleDg, GraphDataValueType.CurvatureChangeDegrees, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));
			output.Add(new PrimitiveGraphDataUnit(currTotalAngleChange - currTotalAngle, GraphDataValueType.CurvatureChangeRadians, refPrimitiveInfo, info.Line, GraphDataSelectorType.TotalOverSections));

			return output;
		}

		#endregion
	}
}
