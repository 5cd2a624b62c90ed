/*
 * Divided, lockable line that adds read-only segment-independence and free-edit flags.
 */
using EvraRen.Domain.DataTypes.Geometry;

namespace EvraRen.Domain.DataTypes.Primitives
{
    public interface IReferencePolyline : IDividedLine, ILockableLine
    {
        bool AreSegmentsIndependent { get; }
        bool FreeEdit { get; }
    }
}
