/*
 * Contract that supplies graph data units for a frame index, or for the reference when isReference
 * is true, and refreshes its source indices.
 */
using System;
using System.Collections.Generic;
using EvraRen.Domain.DataTypes.GraphData;
using GraphDataUnitList = System.Collections.Generic.IReadOnlyList<EvraRen.Domain.DataTypes.GraphData.GraphDataUnitBase>;
using EvraRen.Utilities;

namespace EvraRen.Domain.Repository
{
	internal interface IExternalGraphDataProvider
	{
		GraphDataUnitList GetGraphData(Int32 frameIndex, Boolean isReference);

		void UpdateSourceGraphDataIndices();
	}
}
