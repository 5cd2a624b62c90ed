/*
 * Identifies which perspective coordinate-system property a value or change refers to.
 */
namespace EvraRen.Domain.Computation
{
	public enum PerspCoordSystemPropertyName
	{
		DistortionsMapShown,
		MetrologyToolShown,
		FreeEditingEnabled,
		PositionLocked,
		Shown,
		CameraCalibration,
		PointCoordinates,
		AOI,
		OffsetMm
	}
}
