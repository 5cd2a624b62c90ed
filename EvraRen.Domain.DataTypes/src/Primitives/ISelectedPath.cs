using System.Collections.Generic;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface ISelectedPath
    {
        string Name { get; }

        IList<ISelectedPoint> Points { get; }
    }

    public interface ISelectedPoint
    {
        // May not have bounds checked.
        int[] AssociatedGridPoints { get; }

        // Mind that they have to be normalized, i.e. sum = 1.0.
        float[] AssociatedGridPointsWeights { get; }
    }
}
