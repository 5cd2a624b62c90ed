using System;
using System.Collections.Generic;

using Qualato.Arithmetics;

namespace Qualato.Geometry
{
	/// <summary>
	/// Width and Height are settable, but a Size2 read from a property such as Matrix.Size is a
	/// copy, so changing it leaves the source unchanged.
	/// </summary>
	[Serializable]
	public struct Size2<T>
	{
		private T _width;

		private T _height;

		/// <summary>
		/// Width comes first here, the reverse of Matrix(height, width, ...).
		/// </summary>
		public Size2(T width, T height):
			this()
		{
			_width = width;
			_height = height;
		}

		public T Width
		{
			get { return _width; }
			set { _width = value; }
		}

		public T Height
		{
			get { return _height; }
			set { _height = value; }
		}

		/// <summary>
		/// Matrix checks its array length against this, e.g. {Width=3, Height=2} requires 6
		/// elements.
		/// </summary>
		public T Area
		{
			get { return Arithmetics<T>.Default.Multiply(Width, Height); }
		}

		#region Overrides from System.Object
		public override string ToString()
		{
			return string.Format("{{Width={0}, Height={1}}}", Width, Height);
		}

		/// <summary>
		/// Compares both fields exactly; a size with a different type argument is never equal.
		/// </summary>
		public bool Equals(Size2<T> other)
		{
			return EqualityComparer<T>.Default.Equals(_width, other._width) && EqualityComparer<T>.Default.Equals(_height, other._height);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			return obj is Size2<T> && Equals((Size2<T>) obj);
		}

		public override int GetHashCode()
		{
			return (EqualityComparer<T>.Default.GetHashCode(_width)*397) ^ EqualityComparer<T>.Default.GetHashCode(_height);
		}

		public static bool operator ==(Size2<T> left, Size2<T> right)
		{
			return left.Equals(right);
		}

		public static bool operator !=(Size2<T> left, Size2<T> right)
		{
			return !left.Equals(right);
		}
		#endregion 
		public static Size2<T> operator *(T factor, Size2<T> size)
		{
			var ari = Arithmetics<T>.Default;

			var w = ari.Multiply(factor, size.Width);
			var h = ari.Multiply(factor, size.Height);

			return new Size2<T>(w, h);
		}

		public static Size2<T> operator *(Size2<T> size, T factor)
		{
			return factor*size;
		}

		/// <summary>
		/// Each dimension is divided separately by factor in T's own arithmetic.
		/// </summary>
		public static Size2<T> operator /(Size2<T> size, T factor)
		{
			var ari = Arithmetics<T>.Default;

			var w = ari.Divide(size.Width, factor);
			var h = ari.Divide(size.Height, factor);

			return new Size2<T>(w, h);
		}
	}
}
