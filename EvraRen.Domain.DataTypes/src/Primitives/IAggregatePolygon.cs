namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>A primitive outlined by one editable polygon.</summary>
    public interface IAggregatePolygon
    {
        PolygonComponent Polygon { get; }
    }
}
