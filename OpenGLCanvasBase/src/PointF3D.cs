using System;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// A point or vector in 3D space, in single precision.
	/// </summary>
	public struct PointF3D
	{
		public PointF3D(float x, float y, float z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public float X { get; set; }

		public float Y { get; set; }

		public float Z { get; set; }

		/// <summary>
		/// Returns the vector scaled to length 1. A zero vector stays zero.
		/// </summary>
		public PointF3D Normalize()
		{
			float length = (float)Math.Sqrt(X * X + Y * Y + Z * Z);
			if (length == 0f)
			{
				return this;
			}
			return new PointF3D(X / length, Y / length, Z / length);
		}

		public static PointF3D operator +(PointF3D a, PointF3D b)
		{
			return new PointF3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		public static PointF3D operator -(PointF3D a, PointF3D b)
		{
			return new PointF3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		public static PointF3D operator *(PointF3D a, float f)
		{
			return new PointF3D(a.X * f, a.Y * f, a.Z * f);
		}

		public static PointF3D operator /(PointF3D a, float f)
		{
			return new PointF3D(a.X / f, a.Y / f, a.Z / f);
		}
	}
}
