namespace EvraRen.Domain.DataTypes.GraphData
{
    /// <summary>A value that gives its graph data values by value type.</summary>
    public interface IGraphDataProvider
    {
        double? GetGraphDataValue(GraphDataValueType graphDataValueType);
    }
}
