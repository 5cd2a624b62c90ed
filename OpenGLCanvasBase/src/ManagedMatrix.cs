using System;

namespace OpenGLCanvasBase
{
	/// <summary>
	/// A 4x4 homogeneous transform. A matrix made with a chained matrix applies the chained one
	/// first: Transform(p) = this * chained * p, read again at each call, so reloading a matrix in
	/// the chain changes every matrix built on it.
	/// </summary>
	public sealed class ManagedMatrix
	{
		private readonly double[,] m_values = new double[4, 4];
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
			LoadIdentity();
		}

		private void LoadIdentity()
		{
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					m_values[r, c] = r == c ? 1.0 : 0.0;
				}
			}
		}

		public void LoadTranslation(float x, float y, float z)
		{
			LoadIdentity();
			m_values[0, 3] = x;
			m_values[1, 3] = y;
			m_values[2, 3] = z;
		}

		/// <summary>
		/// Rotation about X, then Y, then Z, by the given angles in degrees (right-handed).
		/// </summary>
		public void LoadRotation(float xAngle, float yAngle, float zAngle)
		{
			double ax = xAngle * Math.PI / 180.0, ay = yAngle * Math.PI / 180.0, az = zAngle * Math.PI / 180.0;
			double cx = Math.Cos(ax), sx = Math.Sin(ax);
			double cy = Math.Cos(ay), sy = Math.Sin(ay);
			double cz = Math.Cos(az), sz = Math.Sin(az);
			double[,] rx = { { 1, 0, 0 }, { 0, cx, -sx }, { 0, sx, cx } };
			double[,] ry = { { cy, 0, sy }, { 0, 1, 0 }, { -sy, 0, cy } };
			double[,] rz = { { cz, -sz, 0 }, { sz, cz, 0 }, { 0, 0, 1 } };
			double[,] rzy = Multiply3(rz, ry);
			double[,] r = Multiply3(rzy, rx);
			LoadIdentity();
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					m_values[i, j] = r[i, j];
				}
			}
		}

		public void LoadScale(float x, float y, float z)
		{
			LoadIdentity();
			m_values[0, 0] = x;
			m_values[1, 1] = y;
			m_values[2, 2] = z;
		}

		/// <summary>
		/// Loads a whole matrix given in column-major order (as glLoadMatrix takes it).
		/// </summary>
		public void LoadMatrix(float[] columnMajor)
		{
			for (int c = 0; c < 4; c++)
			{
				for (int r = 0; r < 4; r++)
				{
					m_values[r, c] = columnMajor[c * 4 + r];
				}
			}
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
			return Apply(Invert(GetCombined()), point);
		}

		private double[,] GetCombined()
		{
			if (m_chained == null)
			{
				return (double[,])m_values.Clone();
			}
			return Multiply4(m_values, m_chained.GetCombined());
		}

		private static PointF3D Apply(double[,] m, PointF3D p)
		{
			double x = m[0, 0] * p.X + m[0, 1] * p.Y + m[0, 2] * p.Z + m[0, 3];
			double y = m[1, 0] * p.X + m[1, 1] * p.Y + m[1, 2] * p.Z + m[1, 3];
			double z = m[2, 0] * p.X + m[2, 1] * p.Y + m[2, 2] * p.Z + m[2, 3];
			double w = m[3, 0] * p.X + m[3, 1] * p.Y + m[3, 2] * p.Z + m[3, 3];
			if (w != 0.0 && w != 1.0)
			{
				x /= w;
				y /= w;
				z /= w;
			}
			return new PointF3D((float)x, (float)y, (float)z);
		}

		private static double[,] Multiply3(double[,] a, double[,] b)
		{
			var r = new double[3, 3];
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j];
				}
			}
			return r;
		}

		private static double[,] Multiply4(double[,] a, double[,] b)
		{
			var r = new double[4, 4];
			for (int i = 0; i < 4; i++)
			{
				for (int j = 0; j < 4; j++)
				{
					r[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j] + a[i, 3] * b[3, j];
				}
			}
			return r;
		}

		/// <summary>
		/// Gauss-Jordan inversion with partial pivoting.
		/// </summary>
		private static double[,] Invert(double[,] m)
		{
			var a = (double[,])m.Clone();
			var inv = new double[4, 4];
			for (int i = 0; i < 4; i++)
			{
				inv[i, i] = 1.0;
			}
			for (int col = 0; col < 4; col++)
			{
				int pivot = col;
				for (int r = col + 1; r < 4; r++)
				{
					if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
					{
						pivot = r;
					}
				}
				if (a[pivot, col] == 0.0)
				{
					throw new InvalidOperationException("The matrix cannot be inverted.");
				}
				for (int c = 0; c < 4; c++)
				{
					double t = a[col, c]; a[col, c] = a[pivot, c]; a[pivot, c] = t;
					t = inv[col, c]; inv[col, c] = inv[pivot, c]; inv[pivot, c] = t;
				}
				double d = a[col, col];
				for (int c = 0; c < 4; c++)
				{
					a[col, c] /= d;
					inv[col, c] /= d;
				}
				for (int r = 0; r < 4; r++)
				{
					if (r == col)
					{
						continue;
					}
					double f = a[r, col];
					for (int c = 0; c < 4; c++)
					{
						a[r, c] -= f * a[col, c];
						inv[r, c] -= f * inv[col, c];
					}
				}
			}
			return inv;
		}
	}
}
