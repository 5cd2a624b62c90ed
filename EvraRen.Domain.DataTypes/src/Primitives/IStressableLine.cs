/*
 * Exposes a read-write cross-section area for a stress-capable line.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IStressableLine
    {
        double CrossSectionArea { get; set; }
    }
}
