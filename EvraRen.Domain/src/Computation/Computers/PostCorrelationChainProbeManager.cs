/*
 * Tracks which gauge of a chain probe is currently the longest, for the normal span and, when
 * measured, for the doubled extended span. Recompute updates the two remembered indices from the
 * probe's gauge lengths. UpdateImageData and UpdateRealData copy the indices into the probe as the
 * selected gauge ids. The constructor recomputes once on the reference probe, so the indices are
 * set before any update.
 */
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities;
using EvraRen.Utilities.Contracts;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Computes (per-correlation) data necessary for chain probe primitives.
	/// </summary>
	internal class PostCorrelationChainProbeManager : IPostCorrelationPrimitiveManager
	{
		private readonly bool _extendedGaugeMeasured;
		private readonly int _gaugeSpan;
		/// <summary>
		/// -1 means no gauge has been chosen yet.
		/// </summary>
		private int _longestGaugeIndex = -1;
		private int _longestExtendedGaugeIndex = -1;

		public PostCorrelationChainProbeManager(ReferenceChainProbe referenceInfo, DeformedChainProbe referenceProbeMm)
		{
			_gaugeSpan = referenceInfo.GaugeSpan;
			_extendedGaugeMeasured = referenceInfo.ExtendedGaugeMeasured;

			Recompute(referenceProbeMm);
		}

		void IPostCorrelationPrimitiveManager.Recompute(DeformedPrimitiveBase computedPrimitiveMm, MeasuredData measuredData)
		{
			Recompute((DeformedChainProbe)computedPrimitiveMm);
		}

		/// <summary>
		/// Chain probes change nothing in their reference info.
		/// </summary>
		public void UpdateReferenceInfo(ReferencePrimitiveBase referenceInfo)
		{
		}

		public void UpdateImageData(DeformedPrimitiveBase imageData, IMmToPxConverter vectorConverter)
		{
			UpdateData((DeformedChainProbe)imageData);
		}

		public void UpdateRealData(DeformedPrimitiveBase realData)
		{
			UpdateData((DeformedChainProbe)realData);
		}

		internal void Recompute(DeformedChainProbe computedChainProbeMm)
		{
			// Basics checks
			LegacyContract.Requires<System.ArgumentNullException>(computedChainProbeMm != null, "computedNeckGaugeMm");

			// Selected longest gauge
			_longestGaugeIndex = GetLongestGaugeIndex(computedChainProbeMm, _gaugeSpan, _longestGaugeIndex);

			// Selected longest extended gauge
			if (_extendedGaugeMeasured)
			{
				_longestExtendedGaugeIndex = GetLongestGaugeIndex(computedChainProbeMm, _gaugeSpan * 2, _longestExtendedGaugeIndex);
			}
		}

		private static int GetLongestGaugeIndex(DeformedChainProbe computedChainProbeMm, int gaugeSpan, int currentIndex)
		{
			var longestIndex = currentIndex;
			var gauges = computedChainProbeMm.GetGauges(gaugeSpan);
			// A new search runs only when nothing is chosen yet or the chosen gauge is still
			// valid. Otherwise the previous index is kept.
			if (currentIndex == -1 || gauges[currentIndex].IsValid)
			{
				var max = double.MinValue;
				var firstMaxIndex = -1;
				var lastMaxIndex = -1;

				for (var i = 0; i < gauges.Length; i++)
				{
					var currentValue = gauges[i].Length;

					// Values equal to the maximum still move lastMaxIndex, so a run of equal
					// maxima is spanned from first to last.
					if (currentValue < max)
					{
						continue;
					}

					lastMaxIndex = i;
					if (currentValue > max)
					{
						firstMaxIndex = i;
						max = currentValue;
					}
				}

				// Picks the middle of the tied maxima: lengths [3,5,5,5,2] give first 1 and last
				// 3, so the result is 2. With no gauges both are -1 and the result is -1.
				longestIndex = (firstMaxIndex + lastMaxIndex) / 2;
			}
			return longestIndex;
		}

		private void UpdateData(DeformedChainProbe chainProbe)
		{
			chainProbe.SelectedGaugeId = _longestGaugeIndex;
			chainProbe.SelectedExtendedGaugeId = _longestExtendedGaugeIndex;
		}
	}
}
