/*
 * Drives post-correlation work for every tracked primitive through one manager per primitive. The
 * constructor pairs the reference info and reference data primitives by position and asks the
 * factory for a manager for each pair. Every later call walks the managers by index against the
 * AllPrimitives list of the tracked data it receives, skipping null managers. The data passed in
 * must therefore list its primitives in the same order as the reference info.
 */
using System;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Settings;
using EvraRen.Domain.DataTypes.TrackedData;
using System.Linq;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Handles the post-correlation computation of reference primitives and computed primitives.
	/// </summary>
	internal class PostCorrelationComputer
	{
		private readonly IPostCorrelationPrimitiveManager[] _managers;
		private readonly IMmToPxConverter _mmToPxConverter;

		public PostCorrelationComputer(
			ReferenceTrackedData refInfo,
			RealTrackedData refData,
			MeasuredData measuredData,
			bool isStereo,
			IMmToPxConverter mmToPxConverter)
		{
			if (refInfo == null)
			{
				throw new ArgumentNullException("refInfo");
			}

			if (refData == null)
			{
				throw new ArgumentNullException("refData");
			}

			// The consistency check runs before the two primitive lists are paired by position.
			refData.CheckConsistency(refInfo);

			var refInfoPrimitives = refInfo.AllPrimitives;
			var refDataPrimitives = refData.AllPrimitives;

			// Zip stops at the shorter list, and manager i serves primitive i from then on.
			_managers = refInfoPrimitives.Zip(refDataPrimitives,
				(info, data) => PostCorrelationManagerFactory.Create(info, data, measuredData, isStereo)).ToArray();
			// Used only by UpdateImageData to convert between millimetres and pixels.
			_mmToPxConverter = mmToPxConverter;
		}

		public void Recompute(RealTrackedData data, MeasuredData measuredData)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			if (measuredData == null)
			{
				throw new ArgumentNullException("measuredData");
			}

			var computedPrimitives = data.AllPrimitives;

			for (var i = 0; i < _managers.Length; i++)
			{
				// Primitives for which the factory returned no manager get no post-correlation
				// work.
				if (_managers[i] == null) continue;

				_managers[i].Recompute(computedPrimitives[i], measuredData);
			}
		}

		public void UpdateDataInfo(ReferenceTrackedData info)
		{
			if (info == null)
			{
				throw new ArgumentNullException("info");
			}

			for (var i = 0; i < _managers.Length; i++)
			{
				if (_managers[i] == null) continue;

				// Indexes the info's primitives directly, relying on the same order as at
				// construction.
				_managers[i].UpdateReferenceInfo(info.AllPrimitives[i]);
			}
		}

		public void UpdateImageData(ImageTrackedData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			var imagedPrimitives = data.AllPrimitives;

			for (var i = 0; i < _managers.Length; i++)
			{
				if (_managers[i] == null) continue;

				_managers[i].UpdateImageData(imagedPrimitives[i], _mmToPxConverter);
			}
		}

		public void UpdateRealData(RealTrackedData data)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}

			var computedPrimitives = data.AllPrimitives;

			for (var i = 0; i < _managers.Length; i++)
			{
				if (_managers[i] == null) continue;

				_managers[i].UpdateRealData(computedPrimitives[i]);
			}
		}
	}
}
