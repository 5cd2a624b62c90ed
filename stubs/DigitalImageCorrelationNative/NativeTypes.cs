// Stand-in for the native structs of the DIC engine that 002's class files only point at.
// They are opaque here: the managed halves of those classes hold their data in managed fields,
// so these pointers stay null except for WidthDetectorOptions (see Module1).
// Compiled into the DigitalImageCorrelation assembly as internal types.

namespace DigitalImageCorrelation_native
{
	internal struct zs { }
	internal struct zv { }
	internal struct IDeformationRecomputer { }
	internal struct SurfaceDeformation { }
	internal struct WidthDetector { }
	internal struct WidthDetectorOptions { }
}

namespace utils_opencv
{
	internal struct Transformation { }
}

namespace CameraCalibration
{
	internal struct StereoCameraTriangulator { }
}

namespace std
{
	internal struct vector { }
}

namespace cv
{
	internal struct Mat { }
}
