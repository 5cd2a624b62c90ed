using System;
using OpenTK;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// A 4x4 homogeneous transform. A matrix made with a chained matrix applies the chained one
	/// first: Transform(p) = this * chained * p, read again at each call, so reloading a matrix in
	/// the chain changes every matrix built on it. The values are kept as OpenTK keeps them, for
	/// row vectors, so the chain is multiplied the other way round.
	/// </summary>
	public sealed class ManagedMatrix
	{
		private Matrix4d m_values = Matrix4d.Identity;
		private readonly ManagedMatrix m_chained;

		public ManagedMatrix(int dimension)
			: this(dimension, null)
		{
		}

		public ManagedMatrix(int dimension, ManagedMatrix chained)
		{
			if (dimension != 4)
			{
				throw new ArgumentOutOfRangeException("dimension", "Only 4x4 matrices are supported.");
			}
			m_chained = chained;
		}

		public void LoadTranslation(float x, float y, float z)
		{
			m_values = Matrix4d.CreateTranslation(x, y, z);
		}

		/// <summary>
		/// Rotation about X, then Y, then Z, by the given angles in degrees (right-handed).
		/// </summary>
		public void LoadRotation(float xAngle, float yAngle, float zAngle)
		{
			m_values = Matrix4d.CreateRotationX(xAngle * Math.PI / 180.0)
				* Matrix4d.CreateRotationY(yAngle * Math.PI / 180.0)
				* Matrix4d.CreateRotationZ(zAngle * Math.PI / 180.0);
		}

		public void LoadScale(float x, float y, float z)
		{
			m_values = Matrix4d.Scale(x, y, z);
		}

		/// <summary>
		/// Loads a whole matrix given in column-major order (as glLoadMatrix takes it), which is
		/// OpenTK's row-major order of the same transform.
		/// </summary>
		public void LoadMatrix(float[] columnMajor)
		{
			float[] m = columnMajor;
			m_values = new Matrix4d(
				m[0], m[1], m[2], m[3],
				m[4], m[5], m[6], m[7],
				m[8], m[9], m[10], m[11],
				m[12], m[13], m[14], m[15]);
		}

		/// <summary>
		/// Applies the whole chain to the point, with the perspective division.
		/// </summary>
		public PointF3D Transform(PointF3D point)
		{
			return Apply(GetCombined(), point);
		}

		/// <summary>
		/// Applies the inverse of the whole chain to the point.
		/// </summary>
		public PointF3D InverseTransform(PointF3D point)
		{
			return Apply(Matrix4d.Invert(GetCombined()), point);
		}

		private Matrix4d GetCombined()
		{
			return m_chained == null ? m_values : m_chained.GetCombined() * m_values;
		}

		private static PointF3D Apply(Matrix4d m, PointF3D p)
		{
			Vector4d v = Vector4d.Transform(new Vector4d(p.X, p.Y, p.Z, 1.0), m);
			if (v.W != 0.0 && v.W != 1.0)
			{
				v /= v.W;
			}
			return new PointF3D((float)v.X, (float)v.Y, (float)v.Z);
		}
	}
}
