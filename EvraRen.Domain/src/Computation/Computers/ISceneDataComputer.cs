/*
 * Disposable contract for the scene computation step. Compute takes one set of deformed frame
 * references, its measured data and a flag telling whether the batch is finished, and the result
 * is read from SceneComputedData. CancelAsync requests stopping.
 */
using System;
using System.Collections.Generic;
using DigitalImageCorrelation.Geometry;
using DigitalImageCorrelation.Primitives;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.AreaDistributions;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Domain.Extensions;
using EvraRen.Domain.Repository;
using EvraRen.Utilities;
using EvraRen.Utilities.Geometry;
using RealTrackedDataList = System.Collections.Generic.IReadOnlyList<EvraRen.Domain.DataTypes.TrackedData.RealTrackedData>;
using GraphDataUnitList = System.Collections.Generic.IReadOnlyList<EvraRen.Domain.DataTypes.GraphData.GraphDataUnitBase>;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Represents a class responisble for doing all the computation.
	/// </summary>
	internal interface ISceneDataComputer : IDisposable
	{
		SceneComputedData SceneComputedData { get; }

		void Compute(IList<CountedRef<CameraFrameData>> defFrameData, MeasuredData measuredData, Boolean batchFinished);
		
		void CancelAsync();
	}
}
