/*
 * Multi-gauge line adding original gauge length, span and an extended-gauge measured flag.
 */
namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IReferenceChain : IMultiGaugeLine
    {
        double OriginalGaugeLength { get; }
        int GaugeSpan { get; }
        bool ExtendedGaugeMeasured { get; }
    }
}
