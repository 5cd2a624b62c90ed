/*
 * Wraps a correlation-library surface tensor as an ITensor. Both methods switch on the requested
 * type and return null or DoublePoint.Invalid when the tensor is missing or the type is not E1 or
 * E2.
 */
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Surface tensors expose only the two principal strains and their directions.
	/// </summary>
	internal class TensorSurface : ITensor
	{
		/// <summary>
		/// May be null; both methods check it before switching.
		/// </summary>
		private readonly DigitalImageCorrelation.TensorSurface _dicTensor;

		public TensorSurface(DigitalImageCorrelation.TensorSurface dicTensor)
		{
			_dicTensor = dicTensor;
		}

		public double? GetValue(GraphDataValueType type)
		{
			// A missing tensor gives null for every type.
			if (_dicTensor == null)
				return null;

			switch (type)
			{
				case GraphDataValueType.StrainE1:
					return _dicTensor.E1;
				case GraphDataValueType.StrainE2:
					return _dicTensor.E2;
				// Any other type, such as StrainEXX, returns null here.
				default:
					return null;
			}
		}

		public DoublePoint GetPrincipalDirection(GraphDataValueType type)
		{
			// Matches GetValue's null check, returning an invalid point instead of null.
			if (_dicTensor == null)
				return DoublePoint.Invalid;

			switch (type)
			{
				case GraphDataValueType.StrainE1:
					return new DoublePoint(_dicTensor.DirectionE1);
				case GraphDataValueType.StrainE2:
					return new DoublePoint(_dicTensor.DirectionE2);
				default:
					return DoublePoint.Invalid;
			}
		}
	}
}
