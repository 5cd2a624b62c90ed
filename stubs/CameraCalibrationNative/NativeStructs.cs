// Stand-in for the native C++ calibration library (CameraCalibration, OpenCV) behind 001's
// CameraCalibration_NET classes. It only declares, as opaque structs, the native types those
// class files hold pointers to. Each such pointer leads to a block made by 001's managed
// Module1 thunks, which keeps a handle to the managed object doing the work.
// Compiled into the CameraCalibration_NET assembly as internal types.

namespace CameraCalibration
{
	internal struct CameraCalibrator { }

	internal struct CamerasCalibrator { }

	internal struct StereoCameraCalibrator { }

	internal struct DistortionsRemover { }

	internal struct IntrinsicCameraInfo { }

	internal struct GridFinder { }

	internal struct PerspectiveCoordinateSystemComputer
	{
		internal struct Transform { }
	}

	internal struct PerspectivePointsOffsetter { }

	internal struct StereoCameraTriangulator { }

	internal struct CalibrationInfo { }
}

namespace cv
{
	internal struct Mat { }
}

/// <summary>
/// A std::vector&lt;double&gt; of the native library (per-image errors).
/// </summary>
internal struct ContextHandle { }
