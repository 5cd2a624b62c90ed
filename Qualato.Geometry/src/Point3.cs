using System;
using System.Collections.Generic;

using Qualato.Arithmetics;

namespace Qualato.Geometry
{
	[Serializable]
	public struct Point3<T>
	{
		private T _x;

		private T _y;

		private T _z;

		public Point3(T x, T y, T z):
			this()
		{			
			X = x;
			Y = y;
			Z = z;
		}

		public T X
		{
			get { return _x; }
			set { _x = value; }
		}

		public T Y
		{
			get { return _y; }
			set { _y = value; }
		}

		public T Z
		{
			get { return _z; }
			set { _z = value; }
		}

		private double DoubleX
		{
			get { return Arithmetics<T>.Default.ToDouble(X); }
		}

		private double DoubleY
		{
			get { return Arithmetics<T>.Default.ToDouble(Y); }
		}

		private double DoubleZ
		{
			get { return Arithmetics<T>.Default.ToDouble(Z); }
		}

		/// <summary>
		/// Computed in double; (1, 2, 2) gives 3.
		/// </summary>
		public double Length
		{
			get { return Math.Sqrt(Math.Pow(DoubleX, 2) + Math.Pow(DoubleY, 2) + Math.Pow(DoubleZ, 2)); }
		}

		public static Point3<T> operator +(Point3<T> left, Point3<T> right)
		{
			var ari = Arithmetics<T>.Default;

			return new Point3<T>(ari.Add(left.X, right.X),
			                     ari.Add(left.Y, right.Y),
			                     ari.Add(left.Z, right.Z));
		}

		public static Point3<T> operator -(Point3<T> left, Point3<T> right)
		{
			var ari = Arithmetics<T>.Default;

			return new Point3<T>(ari.Subtract(left.X, right.X), 
			                     ari.Subtract(left.Y, right.Y),
			                     ari.Subtract(left.Z, right.Z));
		}

		public static Point3<T> operator -(Point3<T> point)
		{
			var ari = Arithmetics<T>.Default;

			return new Point3<T>(ari.Negate(point.X), 
			                     ari.Negate(point.Y),
			                     ari.Negate(point.Z));
		}

		public static Point3<T> operator *(T multiplier, Point3<T> point)
		{
			var ari = Arithmetics<T>.Default;

			return new Point3<T>(ari.Multiply(multiplier, point.X),
			                     ari.Multiply(multiplier, point.Y),
			                     ari.Multiply(multiplier, point.Z));
		}

		public static Point3<T> operator *(Point3<T> point, T multiplier)
		{
			return multiplier*point;
		}

		public static Point3<T> operator /(Point3<T> point, T multiplier)
		{
			var ari = Arithmetics<T>.Default;

			return new Point3<T>(ari.Divide(point.X, multiplier),
			                     ari.Divide(point.Y, multiplier),
			                     ari.Divide(point.Z, multiplier));
		}

		#region Overrides from System.Object
		/// <summary>
		/// Exact per-component comparison with no tolerance; for double, NaN equals NaN.
		/// </summary>
		public bool Equals(Point3<T> other)
		{
			return EqualityComparer<T>.Default.Equals(X, other.X)
				&& EqualityComparer<T>.Default.Equals(Y, other.Y)
				&& EqualityComparer<T>.Default.Equals(Z, other.Z);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			// A Point3 with a different type argument never compares equal.
			return obj is Point3<T> && Equals((Point3<T>) obj);
		}

		public override int GetHashCode()
		{
			// unchecked lets the *397 steps wrap instead of throwing when the build turns on
			// overflow checking.
			unchecked
			{
				int hashCode = EqualityComparer<T>.Default.GetHashCode(X);
				hashCode = (hashCode*397) ^ EqualityComparer<T>.Default.GetHashCode(Y);
				hashCode = (hashCode*397) ^ EqualityComparer<T>.Default.GetHashCode(Z);
				return hashCode;
			}
		}

		public static bool operator ==(Point3<T> left, Point3<T> right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Point3<T> left, Point3<T> right)
		{
			return !left.Equals(right);
		}

		public override string ToString()
		{
			return string.Format("{{X={0}, Y={1}, Z={2}}}", X, Y, Z);
		}
		#endregion

		/// <summary>
		/// Summed as (xx + yy) + zz in T's own arithmetic; DDot does the same in double.
		/// </summary>
		public T Dot(Point3<T> other)
		{
			var ari = Arithmetics<T>.Default;

			var xx = ari.Multiply(X, other.X);
			var yy = ari.Multiply(Y, other.Y);
			var zz = ari.Multiply(Z, other.Z);

			var sum = ari.Add(xx, yy);
			sum = ari.Add(sum, zz);

			return sum;
		}

		public double DDot(Point3<T> other)
		{
			return DoubleX*other.DoubleX + DoubleY*other.DoubleY + DoubleZ*other.DoubleZ;
		}

		/// <summary>
		/// Right-handed: (1, 0, 0) cross (0, 1, 0) = (0, 0, 1). Swapping the operands negates the
		/// result, and parallel vectors give zero.
		/// </summary>
		public Point3<T> Cross(Point3<T> other)
		{
			var ari = Arithmetics<T>.Default;

			var ncx = ari.Subtract(ari.Multiply(Y, other.Z), ari.Multiply(other.Y, Z)); 
			var ncy = ari.Subtract(ari.Multiply(Z, other.X), ari.Multiply(other.Z, X)); 
			var ncz = ari.Subtract(ari.Multiply(X, other.Y), ari.Multiply(other.X, Y)); 

			return new Point3<T>(ncx, ncy, ncz);
		}
	}
}
