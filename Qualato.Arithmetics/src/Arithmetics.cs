using System;

namespace Qualato.Arithmetics
{
	/// <summary>
	///   Hands out the <see cref="IArithmetics{T}"/> of a number type (int, float, double).
	/// </summary>
	public static class Arithmetics<T>
	{
		private static readonly IArithmetics<T> _default = Create();

		/// <summary>
		///   The operations of T; throws <see cref="NotSupportedException"/> for a type without them.
		/// </summary>
		public static IArithmetics<T> Default
		{
			get
			{
				if (_default == null)
					throw new NotSupportedException("No arithmetics for " + typeof(T).FullName);
				return _default;
			}
		}

		private static IArithmetics<T> Create()
		{
			if (typeof(T) == typeof(int))
				return (IArithmetics<T>)(object)new Int32Arithmetics();
			if (typeof(T) == typeof(float))
				return (IArithmetics<T>)(object)new SingleArithmetics();
			if (typeof(T) == typeof(double))
				return (IArithmetics<T>)(object)new DoubleArithmetics();
			return null;
		}
	}

	internal sealed class Int32Arithmetics : IArithmetics<int>
	{
		public int Add(int a, int b) { return a + b; }
		public int Subtract(int a, int b) { return a - b; }
		public int Negate(int a) { return -a; }
		public int Multiply(int a, int b) { return a * b; }
		public int Divide(int a, int b) { return a / b; }
		public double ToDouble(int a) { return a; }
		public int FromDouble(double val) { return (int)val; }
	}

	internal sealed class SingleArithmetics : IArithmetics<float>
	{
		public float Add(float a, float b) { return a + b; }
		public float Subtract(float a, float b) { return a - b; }
		public float Negate(float a) { return -a; }
		public float Multiply(float a, float b) { return a * b; }
		public float Divide(float a, float b) { return a / b; }
		public double ToDouble(float a) { return a; }
		public float FromDouble(double val) { return (float)val; }
	}

	internal sealed class DoubleArithmetics : IArithmetics<double>
	{
		public double Add(double a, double b) { return a + b; }
		public double Subtract(double a, double b) { return a - b; }
		public double Negate(double a) { return -a; }
		public double Multiply(double a, double b) { return a * b; }
		public double Divide(double a, double b) { return a / b; }
		public double ToDouble(double a) { return a; }
		public double FromDouble(double val) { return val; }
	}
}
