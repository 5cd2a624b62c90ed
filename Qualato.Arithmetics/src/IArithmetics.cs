using System;
using JetBrains.Annotations;

namespace Qualato.Arithmetics
{
	/// <summary>
	///   Generic operations on a number type.
	/// </summary>
	public interface IArithmetics<T>
	{
		/// <summary>
		///   Adds a and b.
		/// </summary>
		/// <returns> a+b </returns>
		[Pure]
		T Add(T a, T b);

		/// <summary>
		///   a-b
		/// </summary>
		/// <returns> a-b </returns>
		[Pure]
		T Subtract(T a, T b);

		/// <summary>
		///   -a
		/// </summary>
		/// <returns> -a </returns>
		[Pure]
		T Negate(T a);

		/// <summary>
		///   a*b
		/// </summary>
		/// <returns> a*b </returns>
		[Pure]
		T Multiply(T a, T b);

		/// <summary>
		///   a/b
		/// </summary>
		/// <returns> a/b </returns>
		[Pure]
		T Divide(T a, T b);

		/// <summary>
		///   Type conversion: T to double
		/// </summary>
		/// <param name="a"> The value to convert </param>
		/// <returns> a </returns>
		[Pure]
		double ToDouble(T a);

		/// <summary>
		///   Type conversion: double to T
		/// </summary>
		/// <param name="val"> The value to convert </param>
		/// <returns> val </returns>
		[Pure]
		T FromDouble(double val);
	}
}
