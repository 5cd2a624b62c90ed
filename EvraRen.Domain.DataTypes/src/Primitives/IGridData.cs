/*
 * Grid vector data: points, settable index triangles, and nullable values fetched for a chosen
 * data type.
 */
using EvraRen.Domain.DataTypes.Geometry;
using EvraRen.Domain.DataTypes.GraphData;
using SharedCvTypes;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IGridData : IVectorData
    {
        DoublePoint[] GridPoints { get; }

        Vec3I[] Triangles { get; set; }

        double?[] GetValues(GraphDataValueType selectedDataType);
    }
}
