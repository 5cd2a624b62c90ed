using System;
using System.Collections.Generic;

using Qualato.Arithmetics;

namespace Qualato.Geometry
{
	[Serializable]
	public struct Point2<T>
	{
		private T _x;

		private T _y;

		/// <summary>
		/// this() zeroes both fields first, which C# requires before a struct constructor can
		/// assign through properties.
		/// </summary>
		public Point2(T x, T y):
			this()
		{			
			X = x;
			Y = y;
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

		private double DoubleX
		{
			get { return Arithmetics<T>.Default.ToDouble(X); } 
		}

		private double DoubleY
		{
			get { return Arithmetics<T>.Default.ToDouble(Y); }
		}

		/// <summary>
		/// Squares are taken in double, so int coordinates cannot overflow here; (3, 4) gives 5.
		/// </summary>
		public double Length
		{
			get { return Math.Sqrt(Math.Pow(DoubleX, 2) + Math.Pow(DoubleY, 2)); }
		}

		public static Point2<T> operator +(Point2<T> left, Point2<T> right)
		{
			var ari = Arithmetics<T>.Default;

			return new Point2<T>(ari.Add(left.X, right.X),
			                     ari.Add(left.Y, right.Y));
		}

		public static Point2<T> operator -(Point2<T> left, Point2<T> right)
		{
			var ari = Arithmetics<T>.Default;

			return new Point2<T>(ari.Subtract(left.X, right.X),
			                     ari.Subtract(left.Y, right.Y));
		}

		public static Point2<T> operator -(Point2<T> point)
		{
			var ari = Arithmetics<T>.Default;

			return new Point2<T>(ari.Negate(point.X), ari.Negate(point.Y));
		}

		public static Point2<T> operator *(T multiplier, Point2<T> point)
		{
			var ari = Arithmetics<T>.Default;

			return new Point2<T>(ari.Multiply(multiplier, point.X),
			                     ari.Multiply(multiplier, point.Y));
		}

		public static Point2<T> operator *(Point2<T> point, T multiplier)
		{
			return multiplier*point;
		}

		public static Point2<T> operator /(Point2<T> point, T multiplier)
		{
			var ari = Arithmetics<T>.Default;

			return new Point2<T>(ari.Divide(point.X, multiplier),
			                     ari.Divide(point.Y, multiplier));
		}

		#region Overrides from System.Object
		/// <summary>
		/// Exact per-component comparison with no tolerance; for double, NaN equals NaN.
		/// </summary>
		public bool Equals(Point2<T> other)
		{
			return EqualityComparer<T>.Default.Equals(X, other.X) && EqualityComparer<T>.Default.Equals(Y, other.Y);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			// A Point2 with a different type argument never compares equal.
			return obj is Point2<T> && Equals((Point2<T>) obj);
		}

		public override int GetHashCode()
		{
			// Multiplying by 397 can overflow; this runs in whatever overflow-checking context the
			// build sets.
			return (EqualityComparer<T>.Default.GetHashCode(X)*397) ^ EqualityComparer<T>.Default.GetHashCode(Y);
		}

		public static bool operator ==(Point2<T> left, Point2<T> right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Point2<T> left, Point2<T> right)
		{
			return !left.Equals(right);
		}

		public override string ToString()
		{
			return string.Format("{{X={0}, Y={1}}}", X, Y);
		}
		#endregion

		/// <summary>
		/// Products and sum are computed in T's own arithmetic; DDot converts each coordinate to
		/// double first.
		/// </summary>
		public T Dot(Point2<T> other)
		{
			var ari = Arithmetics<T>.Default;

			return ari.Add(ari.Multiply(X, other.X), ari.Multiply(Y, other.Y));
		}

		public double DDot(Point2<T> other)
		{
			return DoubleX*other.DoubleX + DoubleY*other.DoubleY;
		}

		/// <summary>
		/// Для декартовой системы работает как детерминант.
		/// </summary>
		public T Cross(Point2<T> other)
		{
			var ari = Arithmetics<T>.Default;

			// Positive when other lies counterclockwise of this: (1, 0) cross (0, 1) = 1, (0, 1)
			// cross (1, 0) = -1, and parallel vectors give 0.
			return ari.Subtract(ari.Multiply(X, other.Y), ari.Multiply(Y, other.X));
		}

		/// <summary>
		/// Для декартовой системы работает как детерминант.
		/// </summary>
		public double DCross(Point2<T> other)
		{
			// Same sign rule as Cross, but each coordinate is converted to double before
			// multiplying.
			return DoubleX*other.DoubleY - DoubleY*other.DoubleX;
		}
	}
}
