/*
 * Adapts a three-dimensional correlation strain tensor to ITensor, exposing the principal strains
 * E1 to E3, the six normal and shear components, and the directions of the three principal
 * strains.
 */
using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.Computation.Computers
{
	internal class TensorXYZ : ITensor
	{
		private readonly DigitalImageCorrelation.TensorXYZ _dicTensor;

		public TensorXYZ(DigitalImageCorrelation.TensorXYZ dicTensor)
		{
			_dicTensor = dicTensor;
		}

		/// <summary>
		/// Returns null when no tensor is wrapped or when the type is not one of the nine strain
		/// components handled here.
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
				case GraphDataValueType.StrainE3:
					return _dicTensor.E3;
				case GraphDataValueType.StrainEXX:
					return _dicTensor.Exx;
				case GraphDataValueType.StrainEYY:
					return _dicTensor.Eyy;
				case GraphDataValueType.StrainEZZ:
					return _dicTensor.Ezz;
				case GraphDataValueType.StrainEXY:
					return _dicTensor.Exy;
				case GraphDataValueType.StrainEXZ:
					return _dicTensor.Exz;
				case GraphDataValueType.StrainEYZ:
					return _dicTensor.Eyz;
				default:
					return null;
			}
		}

		/// <summary>
		/// Directions exist only for E1, E2 and E3; any other type, or a missing tensor, gives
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
				case GraphDataValueType.StrainE3:
					return new DoublePoint(_dicTensor.DirectionE3);
				default:
					return DoublePoint.Invalid;
			}
		}
	}
}
