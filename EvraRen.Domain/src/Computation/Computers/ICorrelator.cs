/*
 * Disposable correlator contract: it correlates a list of shared frame references and exposes the
 * results as a jagged array and as a flat point array, and CancelAsync requests stopping.
 */
using System.Collections.Generic;
using EvraRen.Domain.Cameras;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Utilities;

namespace EvraRen.Domain.Computation.Computers
{
	internal interface ICorrelator : System.IDisposable
	{
		DoublePoint[][] ComputedImagePoints { get; }

		DoublePoint[] ComputedPoints { get; }

		void Correlate(IList<CountedRef<CameraFrameData>> frames);

		void CancelAsync();
	}
}
