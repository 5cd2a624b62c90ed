/*
 * Disposable contract that processes a list of per-image tracked data, with measured data and a
 * batch-finished flag, into one RealTrackedData read from ComputedSceneData.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.GraphData.Factories;
using EvraRen.Domain.DataTypes.GraphData.Providers;
using EvraRen.Domain.Repository;
using EvraRen.Utilities.Geometry;

namespace EvraRen.Domain.Computation.Computers
{
	internal interface ISceneDataPostProcessor : IDisposable
	{
		RealTrackedData ComputedSceneData { get; }

		void Process(IList<ImageTrackedData> computedImageData, MeasuredData measuredData, Boolean batchFinished);
	}
}
