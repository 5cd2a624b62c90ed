using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Primitives
{
    /// <summary>A primitive with a correlation estimate per tracked point.</summary>
    public interface IEstimated
    {
        IReadOnlyList<PerspectiveTransformMatrix?> Estimates { get; }
        void SetEstimate(int index, PerspectiveTransformMatrix? value);
    }

    /// <summary>A primitive that hands its estimates to the correlation, in tracked-point order.</summary>
    public interface ICorrelationEstimated
    {
        void AppendCorrelationEstimates(Queue<PerspectiveTransformMatrix?> queue);
    }
}
