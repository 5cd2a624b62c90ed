using System;
using System.Collections.Generic;
using CameraCalibration_NET;
using SharedCvTypes;

namespace DigitalImageCorrelation
{
	/// <summary>
	/// The camera geometry of a stereo calibration as the engine uses it: projection into either
	/// camera, triangulation with its error, and epipolar lines. The maths is CameraCalibration's.
	/// </summary>
	internal class StereoGeometry
	{
		readonly StereoCalibrationInfo m_calibration;

		public StereoGeometry(StereoCalibrationInfo calibration)
		{
			m_calibration = calibration;
		}

		public PointD? Project(PointD3D point, int camera)
		{
			throw new NotImplementedException();
		}

		public PointD3D Triangulate(PointD left, PointD right, out double error)
		{
			throw new NotImplementedException();
		}

		public IList<PointD> EpipolarCandidates(PointD left, int width, int height)
		{
			throw new NotImplementedException();
		}
	}
}
