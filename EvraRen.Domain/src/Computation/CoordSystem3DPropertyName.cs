/*
 * Identifies which property of a 3D coordinate system a value or change refers to.
 */
namespace EvraRen.Domain.Computation
{
	public enum CoordSystem3DPropertyName
	{
		IsEnabled,
		IsShown,
		IsMotionRemovalActive,
		IsFixed,
		PointCoordinates,
		AOI,
	}
}
