/*
 * Contract for updating the triangles of deformed areas based on a reference polygon area that has
 * a grid.
 */
using System;
using System.Collections.Generic;
using DigitalImageCorrelation.Primitives;
using EvraRen.Domain.DataTypes.Primitives;
using SharedCvTypes.Geometry;
using CoordinatesPair = System.Tuple<SharedCvTypes.IntPointU, SharedCvTypes.IntPointU>;

namespace EvraRen.Domain.Computation
{
	public interface IAreaTriangulator
	{
		void UpdateTrianglesInDeformedAreas(IAggregatedPolygonsWithGrid refArea, IEnumerable<IGridData> defAreas);
	}
}
