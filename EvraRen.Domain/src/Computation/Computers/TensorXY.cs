/*
 * Adapts a two-dimensional correlation strain tensor to ITensor, mapping graph value types to its
 * strain components and to the principal directions of E1 and E2.
 */
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.Computation.Computers
{
	internal class TensorXY : ITensor
	{
		private readonly DigitalImageCorrelation.TensorXY _dicTensor;

		public TensorXY(DigitalImageCorrelation.TensorXY dicTensor)
		{
			_dicTensor = dicTensor;
		}

		/// <summary>
		/// A missing tensor, or any type without an in-plane component such as StrainE3, yields
		/// null.
		/// </summary>
		public double? GetValue(GraphDataValueType type)
		{
			if (_dicTensor == null)
				return null;

			switch (type)
			{
				case GraphDataValueType.StrainE1:
					return _dicTensor.E1;
				case GraphDataValueType.StrainE2:
					return _dicTensor.E2;
				case GraphDataValueType.StrainEXX:
					return _dicTensor.Exx;
				case GraphDataValueType.StrainEYY:
					return _dicTensor.Eyy;
				case GraphDataValueType.StrainEXY:
					return _dicTensor.Exy;
				default:
					return null;
			}
		}

		/// <summary>
		/// Only E1 and E2 have directions; other types and a missing tensor give
		/// DoublePoint.Invalid.
		/// </summary>
		public DoublePoint GetPrincipalDirection(GraphDataValueType type)
		{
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
