/*
 * Null-propagating coordinate accessors for nullable 2D and 3D points: each returns null when the
 * point is null and otherwise the coordinate, so callers can read optional points without
 * unwrapping them.
 */
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes
{
	public static class DicPointExtensions
	{
		public static double? X(this PointD? point)
		{
			if (point == null)
				return null;
			return point.Value.X;
		}

		public static double? Y(this PointD? point)
		{
			if (point == null)
				return null;
			return point.Value.Y;
		}

		public static double? X(this PointD3D? point)
		{
			if (point == null)
				return null;
			return point.Value.X;
		}

		public static double? Y(this PointD3D? point)
		{
			if (point == null)
				return null;
			return point.Value.Y;
		}

		public static double? Z(this PointD3D? point)
		{
			if (point == null)
				return null;
			return point.Value.Z;
		}
	}
}
