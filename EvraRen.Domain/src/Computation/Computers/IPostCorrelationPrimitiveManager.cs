/*
 * Contract for refreshing a primitive after correlation. Recompute works from a computed primitive
 * in millimetres together with measured data. The update methods push reference info, image data
 * with a millimetre-to-pixel converter, and real data.
 */
using System.Collections.Generic;
using DigitalImageCorrelation.Geometry;
using DigitalImageCorrelation.Primitives;
using EvraRen.Domain.DataTypes;
using EvraRen.Domain.DataTypes.GraphData;
using EvraRen.Domain.DataTypes.Primitives;
using EvraRen.Domain.DataTypes.TrackedData;
using EvraRen.Utilities.Geometry;
using GraphDataUnitList = System.Collections.Generic.IReadOnlyList<EvraRen.Domain.DataTypes.GraphData.GraphDataUnitBase>;
using RealTrackedDataList = System.Collections.Generic.IReadOnlyList<EvraRen.Domain.DataTypes.TrackedData.RealTrackedData>;

namespace EvraRen.Domain.Computation.Computers
{
	/// <summary>
	/// Class responsible for abstraction of refreshing all primitives.
	/// </summary>
	internal interface IPostCorrelationPrimitiveManager
	{
		void Recompute(DeformedPrimitiveBase computedPrimitiveMm, MeasuredData measuredData);

		void UpdateReferenceInfo(ReferencePrimitiveBase referenceInfo);

		void UpdateImageData(DeformedPrimitiveBase imageData, IMmToPxConverter vectorConverter);

		void UpdateRealData(DeformedPrimitiveBase realData);
	}
}
