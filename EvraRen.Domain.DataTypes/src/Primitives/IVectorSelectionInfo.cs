/*
 * Holds the read-write graph data value type used for shown vectors.
 */
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IVectorSelectionInfo
    {
        GraphDataValueType ShownVectorType { get; set; }
    }
}
