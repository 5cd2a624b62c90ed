/*
 * Tensor contract: GetValue returns a nullable value for a graph value type, and
 * GetPrincipalDirection returns a direction for that type.
 */
using System;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.Computation.Computers
{
	internal interface ITensor
	{
		Double? GetValue(GraphDataValueType type);

		DoublePoint GetPrincipalDirection(GraphDataValueType type);
	}
}
