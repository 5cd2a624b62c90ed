using DigitalImageCorrelation;
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Adapts a three-dimensional correlation tensor; it is the only adapter that holds E3 and the
	/// z components.
	/// </summary>
	internal class TensorXYZ : ITensor
	{
		private readonly DigitalImageCorrelation.TensorXYZ _dicTensor;

		public TensorXYZ(DigitalImageCorrelation.TensorXYZ dicTensor)
		{
			_dicTensor = dicTensor;
		}

		public double? GetValue(GraphDataValueType type)
		{
			if (_dicTensor == null)
				return null;

			switch (type)
			{
				case GraphDataValueType.E1:
					return _dicTensor.E1;
				case GraphDataValueType.E2:
					return _dicTensor.E2;
				case GraphDataValueType.E3:
					return _dicTensor.E3;
				case GraphDataValueType.Exx:
					return _dicTensor.Exx;
				case GraphDataValueType.Eyy:
					return _dicTensor.Eyy;
				case GraphDataValueType.Ezz:
					return _dicTensor.Ezz;
				case GraphDataValueType.Exy:
					return _dicTensor.Exy;
				case GraphDataValueType.Exz:
					return _dicTensor.Exz;
				case GraphDataValueType.Eyz:
					return _dicTensor.Eyz;
				default:
					return null;
			}
		}

		public DoublePoint GetPrincipalDirection(GraphDataValueType type)
		{
			// Shear and normal components have no direction, so only principal types return a
			// valid point.
			if (_dicTensor == null)
				return DoublePoint.Invalid;

			switch (type)
			{
				case GraphDataValueType.E1:
					return new DoublePoint(_dicTensor.DirectionE1);
				case GraphDataValueType.E2:
					return new DoublePoint(_dicTensor.DirectionE2);
				case GraphDataValueType.E3:
					return new DoublePoint(_dicTensor.DirectionE3);
				default:
					return DoublePoint.Invalid;
			}
		}
	}
}
