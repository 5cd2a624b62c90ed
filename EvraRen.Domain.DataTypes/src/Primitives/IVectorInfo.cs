/*
 * Holds one read-write flag for hiding vectors; IGridInfo extends it.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IVectorInfo
    {
        bool HideVectors { get; set; }
    }
}
