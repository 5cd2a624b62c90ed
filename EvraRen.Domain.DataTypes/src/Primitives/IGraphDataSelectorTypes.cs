/*
 * Exposes one read-write graph data selector type for an implementer.
 */
using EvraRen.Domain.DataTypes.GraphData;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IGraphDataSelectorTypes
    {
        GraphDataSelectorType GraphDataSelectorTypes { get; set; }
    }
}
