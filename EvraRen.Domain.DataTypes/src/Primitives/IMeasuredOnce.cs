/*
 * Gives read-only access to one table of averages for an implementer.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IMeasuredOnce
    {
        TableOfAverages Averages { get; }
    }
}
