/*
 * Picks which of a neck gauge's width lines marks the neck by comparing each tracked width line
 * with its reference counterpart. Settings decide whether the shortest or longest section wins and
 * how cost is measured. The constructor runs one selection on the reference gauge itself, and each
 * Recompute updates the index. Both Update methods only write that index onto the gauge.
 */
using System;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities.DomainTools;

namespace EvraRen.Domain.Computation.Computers
{
	internal class PostCorrelationNeckGaugeManager : IPostCorrelationPrimitiveManager
	{
		private readonly DoubleLine[] _referenceWidthLinesMm;
		private readonly bool _selectShortest;
		private readonly SectionSelectionMode _selectionMode;
		/// <summary>
		/// Holds -1 until a selection succeeds; -1 is also what gets written to the gauge if the
		/// reference line was invalid at construction.
		/// </summary>
		private int _shortestLineIndex = -1;

		public PostCorrelationNeckGaugeManager(DeformedNeckGauge referenceGaugeMm)
		{
			var settings = SettingsLocator.Instance.GetSettings<ComputationSettings>();
			_selectShortest = !settings.WidthMeasurementParameters.NeckDetectionParameters.SelectLongest;
			_selectionMode = settings.WidthMeasurementParameters.NeckDetectionParameters.SelectionMode;
			_referenceWidthLinesMm = referenceGaugeMm.WidthLines;
			Recompute(referenceGaugeMm);
		}

		void IPostCorrelationPrimitiveManager.Recompute(DeformedPrimitiveBase computedPrimitiveMm, MeasuredData measuredData)
		{
			Recompute((DeformedNeckGauge)computedPrimitiveMm);
		}

		public void UpdateReferenceInfo(ReferencePrimitiveBase referenceInfo)
		{

		}

		public void UpdateImageData(DeformedPrimitiveBase imageData, IMmToPxConverter vectorConverter)
		{
			UpdateData((DeformedNeckGauge)imageData);
		}

		public void UpdateRealData(DeformedPrimitiveBase realData)
		{
			UpdateData((DeformedNeckGauge)realData);
		}


		internal void Recompute(DeformedNeckGauge computedNeckGaugeMm)
		{
			if (computedNeckGaugeMm == null)
			{
				throw new ArgumentNullException(nameof(computedNeckGaugeMm));
			}

			var currentWidthLinesMm = computedNeckGaugeMm.WidthLines;

			// An invalid gauge line, or a previously selected width line that is now invalid,
			// keeps the last index. Width lines are matched to reference lines by position, so the
			// current array must not be longer than the reference array.
			if (!computedNeckGaugeMm.Line.IsValid || (_shortestLineIndex != -1 && !currentWidthLinesMm[_shortestLineIndex].IsValid))
				return;

			var minCost = double.MaxValue;
			var minId = -1;
			var maxId = -1;

			for (var i = 0; i < currentWidthLinesMm.Length; i++)
			{
				var cost = CalculateLineCost(currentWidthLinesMm[i], _referenceWidthLinesMm[i], _selectShortest, _selectionMode);

				// minId ends at the first index with the lowest cost and maxId at the last one,
				// since any lower cost resets both.
				if (cost > minCost)
					continue;

				maxId = i;
				if (cost >= minCost)
					continue;

				minCost = cost;
				minId = i;
			}

			// Takes the midpoint of the first and last minimum, rounded down; with five equal
			// costs, (0 + 4) / 2 gives index 2. A line between two minima is chosen even if it
			// costs more.
			_shortestLineIndex = (minId + maxId) / 2;
		}


		private static double CalculateLineCost(DoubleLine trackedSection, DoubleLine referenceSection, bool selectShortest, SectionSelectionMode selectionMode)
		{
			// Invalid sections cost MaxValue, so any valid section beats them.
			if (!trackedSection.IsValid)
				return double.MaxValue;

			var trackedLength = trackedSection.Length;
			var referenceLength = referenceSection.Length;
			double costValue;
			// For tracked length 9 and reference length 10, RelativeChange gives -0.1,
			// AbsoluteChange gives -1 and AbsoluteLength gives 9.
			switch (selectionMode)
			{
				case SectionSelectionMode.RelativeChange:
					costValue = ((trackedLength / referenceLength) - 1);
					break;
				case SectionSelectionMode.AbsoluteChange:
					costValue = (trackedLength - referenceLength);
					break;
				case SectionSelectionMode.AbsoluteLength:
					costValue = trackedLength;
					break;
				default:
					throw new NotSupportedException(nameof(selectionMode));
			}

			// Negating when the longest is wanted lets the same minimum search pick the largest
			// value.
			return selectShortest ? costValue : -costValue;
		}


		private void UpdateData(DeformedNeckGauge neckGauge)
		{
			neckGauge.SelectedWidthLineId = _shortestLineIndex;
		}
	}
}
