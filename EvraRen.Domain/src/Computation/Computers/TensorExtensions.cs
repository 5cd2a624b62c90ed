/*
 * Builds a principal vector by scaling a tensor's principal direction by its matching strain
 * value.
 */
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.Computation.Computers
{
	internal static class TensorExtensions
	{
		public static DoublePoint GetPrincipalVector(this ITensor tensor, GraphDataValueType type)
		{
			return tensor.GetValue(type) * tensor.GetPrincipalDirection(type);
		}
	}
}
