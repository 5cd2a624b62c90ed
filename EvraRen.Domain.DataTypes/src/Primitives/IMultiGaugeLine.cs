/*
 * Divided line with selected gauge ids and a method returning gauge lines for a given span.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IMultiGaugeLine : IDividedLine
    {
        int SelectedGaugeId { get; }
        int SelectedExtendedGaugeId { get; }
        DoubleLine[] GetGauges(int gaugeSpan);
    }
}
