/*
 * Exposes a read-only table of vectors; IGridData builds on it.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IVectorData
    {
        TableOfVectors Vectors { get; }
    }
}
